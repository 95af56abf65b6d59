/*
 * Backs an editor for one text condition. Setting ConditionText parses it into a tree whose single
 * root sits in LexomCollection. Any property change inside that tree bubbles up through
 * innerPropertyChanged into OnRezultCommand, which rebuilds ConditionText from the root and raises
 * OnRezult, while _chandedInsiseFlag keeps that rebuilt text from being parsed again. Commands add
 * groups and simple conditions to the tree, and the test commands page through, load, save and run
 * a collection of test cases against a database function.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using QUARATOR.Activity.Core;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.TypeManager.Common;
using QUARATOR.TypeManager.ConditionTree;
using QUARATOR.Wpf.DragDrop;
using Microsoft.Win32;

namespace QUARATOR.TypeManager.TextCondition
{
	public class RTextConditionModel_old : ObservableObject, QUARATOR.TypeManager.ConditionTree.ILexomCollectionParent
	{
		#region Public Events

		/// <summary>
		/// Raised after ConditionText has been rebuilt from the tree.
		/// </summary>
		public event EventHandler OnRezult; 

		#endregion

		#region DropHandler

		private IDropTarget _dropHandler;
		public IDropTarget DropHandler
		{
			get
			{
				if (this._dropHandler == null)
				{
					_dropHandler = new TextConditionDropHandler();
				}
				return _dropHandler; }
			set { _dropHandler = value; }
		}

		#endregion DropHandler

		#region Variables

		/// <summary>
		/// The dialogs are created once and kept, so LoadTest and SaveTest read FileName from the
		/// same instance that was shown.
		/// </summary>
		private SaveFileDialog _saveFileDialog;
		internal SaveFileDialog SaveFileDialog
		{
			get
			{
				if (_saveFileDialog == null)
				{
					this._saveFileDialog = new SaveFileDialog();
					_saveFileDialog.DefaultExt = "XMLTest";
					_saveFileDialog.RestoreDirectory = true;
					_saveFileDialog.Filter = "тест  значения |*.XMLTest|Все файлы|*.*";
				}
				return _saveFileDialog;
			}
		}
		private OpenFileDialog _openFileDialog;
		internal OpenFileDialog OpenFileDialog
		{
			get
			{
				if (_openFileDialog == null)
				{
					this._openFileDialog = new OpenFileDialog();
					_openFileDialog.DefaultExt = "XMLTest";
					_openFileDialog.RestoreDirectory = true;
					_openFileDialog.Filter = "тест  значения |*.XMLTest|Все файлы|*.*";
				}
				return _openFileDialog;
			}
		}

		/// <summary>
		/// Conditions reach this list through their parent chain. The test collection receives
		/// whatever value is set here at its first access.
		/// </summary>
		private ICollection<IVariableDescription> _availableVariables;
		public ICollection<IVariableDescription> AvailableVariables
		{
			get { return this._availableVariables; }
			set
			{
				this._availableVariables = value;
			}
		}

		private int _currentTest;

		/// <summary>
		/// Текущий тестовый пример
		/// </summary>
		public int CurrentTest
		{
			get
			{
				return this._currentTest;
			}
			set
			{
				this._currentTest = value;
				// An out-of-range index is still stored, but the selected case is then left as it
				// was.
				if (this.TestTestCollection.Count > this._currentTest && _currentTest >=0)
				{
					this.SelectedVarValues = TestTestCollection[_currentTest];
				}
				RaisePropertyChanged(() => this.CurrentTest);
			}
		}

		private RTestCaseCollection _testTestCollection;

		/// <summary>
		/// Коллекция тестовых примеров
		/// </summary>
		public RTestCaseCollection TestTestCollection
		{
			// The change handler is attached when the collection is created, and the setter moves
			// it from the old collection to the new one.
			get
			{
				if (_testTestCollection == null)
				{
					this._testTestCollection = new RTestCaseCollection(this.AvailableVariables);
					_testTestCollection.CollectionChanged += TestTestCollectionCollectionChanged;
				}
				return this._testTestCollection;
			}
			set
			{
				if (this._testTestCollection!=null)
				{
					_testTestCollection.CollectionChanged -= TestTestCollectionCollectionChanged;
				}
				this._testTestCollection = value;
				this._testTestCollection.CollectionChanged += TestTestCollectionCollectionChanged;
				RaisePropertyChanged(() => this.TestTestCollection);
			}
		}

		private void TestTestCollectionCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			// Resets the index when it points past the end. For example, with three cases and
			// CurrentTest 2, removing one gives Count 2, which is <= 2, so the index returns to 0.
			if (TestTestCollection.Count<=CurrentTest)
			{
				CurrentTest = 0;
			}
		   
		}

		private RTestCase _selectedVarValues;
		/// <summary>
		/// Текущий выбранный пример
		/// </summary>
		public RTestCase SelectedVarValues
		{
			get
			{
				// Reading this when nothing is selected and no cases exist adds an empty case, so
				// a plain read can change the collection and fire its handler.
				if (this._selectedVarValues == null && this.TestTestCollection.Count() == 0)
				{
					this.TestTestCollection.AddEmpty();
					this._selectedVarValues = TestTestCollection[0];
				}
				return this._selectedVarValues;
			}
			set
			{
				this._selectedVarValues = value;
				RaisePropertyChanged(() => this.SelectedVarValues);
			}
		}

		/// <summary>
		/// True only while OnRezultCommand writes ConditionText, so that the setter does not parse
		/// the text back and replace the tree being edited.
		/// </summary>
		private bool _chandedInsiseFlag;
		/// <summary>
		/// Текст условия записанный в строчном варианте
		/// </summary>
		public string ConditionText
		{
			get
			{
				return this._conditionText;
			}
			set
			{
				this._conditionText = value;
				if (!_chandedInsiseFlag)
				{
					// Clear detaches the old root's handler. The new root is subscribed only after
					// it is fully built, so parsing itself does not trigger OnRezultCommand.
					LexomCollection.Clear();
					RBaseTextCondition bs = TextComditionHelper.MadeCondition(_conditionText, this);
					LexomCollection.Add(bs);
				}
				RaisePropertyChanged("ConditionText");
			}
		}

		private RBaseTextCondition _selectedTextCondition;

		/// <summary>
		/// Текущий элемент в условии
		/// </summary>
		public RBaseTextCondition SelectedTextCondition
		{
			get
			{
				return this._selectedTextCondition;
			}
			set
			{
				this._selectedTextCondition = value;
				// SelectedSimpleTextCondition is derived from this field, so both names are
				// raised.
				RaisePropertyChanged("SelectedTextCondition");
				RaisePropertyChanged("SelectedSimpleTextCondition");
			}
		}
		/// <summary>
		/// Текущий простой элемент в условии
		/// </summary>
		public RSimpleTextCondition SelectedSimpleTextCondition
		{
			get
			{
				return this._selectedTextCondition as RSimpleTextCondition;
			}
		}
		/// <summary>
		/// Элементы лексемы в текущем выражении
		/// </summary>
		public RLexomCollection LexomCollection
		{
			get;
			set;
		}

		private string _conditionText = string.Empty;
        
		#endregion Variables

		#region Construction
		public RTextConditionModel_old()
		{
			LexomCollection = new RLexomCollection();
			LexomCollection.innerPropertyChanged += new EventHandler(LexomCollection_innerPropertyChanged);
		}

		
		/// <summary>
		/// Fires for a change in any node, because each group re-raises its children's changes up
		/// to this root collection.
		/// </summary>
		void LexomCollection_innerPropertyChanged(object sender, EventArgs e)
		{
			this.OnRezultCommand();
		}

		/// <summary>
		/// This constructor subscribes to innerPropertyChanged, so edits to the tree made
		/// through it update ConditionText.
		/// </summary>
		public RTextConditionModel_old(IActivity activity, System.Windows.Window parentWindow)
		{
			LexomCollection = new RLexomCollection();
			LexomCollection.innerPropertyChanged += new EventHandler(LexomCollection_innerPropertyChanged);
		}

		protected virtual void OnRezultCommand()
		{
			// With an empty tree, neither the text nor the event changes.
			if (LexomCollection.Count>0)
			{
				_chandedInsiseFlag = true;
				ConditionText =LexomCollection[0].getRezult();
				if (OnRezult != null)
				{
					OnRezult(this, EventArgs.Empty);
				}
				_chandedInsiseFlag = false;
			}
		}

		#endregion Construction

		#region RSaveDataCommon

			#region AddConditionCommand

			private ICommand _addCommand;

			public ICommand AddConditionCommand
			{
				get
				{
					if (_addCommand == null)
					{
						_addCommand =
								new RDelegateCommand(
										new Action<object>(p => this.OnAddConditionCommand(p)),
										new Func<object, bool>(p => this.CanAddConditionCommand(p))
							   );
					}
					return this._addCommand;
				}
			}


			protected virtual void OnAddConditionCommand(object par)
			{
				// The parameter is parsed case-insensitively as a delimiter name.
				RTextConditionDelimiter delimiter = (RTextConditionDelimiter)Enum.Parse(typeof(RTextConditionDelimiter), par.ToString(),true);

				// With one root: a selected group gets a new empty subgroup. Otherwise a simple
				// root is wrapped in a new group, and a group root gets an empty subgroup. With
				// more than one root nothing happens. Additions raise no property change, so
				// ConditionText is not rebuilt until a node later changes.
				if (LexomCollection.Count==1)
				{
					RLexomTextCondition lexemCondition = this.SelectedTextCondition as RLexomTextCondition;
					if (lexemCondition!=null)
					{
						lexemCondition.LexomCollection.Add(new RLexomTextCondition(string.Empty, lexemCondition, delimiter));
					}
					else
					{
						RSimpleTextCondition simpl = LexomCollection[0] as RSimpleTextCondition;
						if (simpl!=null)
						{
							LexomCollection.Clear();

							RLexomTextCondition newLexemCodition = new RLexomTextCondition(string.Empty, this, delimiter);
							// The simple node is re-parented so its variable lookups go through
							// the new group, which in turn asks this model.
							simpl._parent = newLexemCodition;
							newLexemCodition.LexomCollection.Add(simpl);
							LexomCollection.Add(newLexemCodition);

						}
						else
						{
							RLexomTextCondition eLexem = LexomCollection[0] as RLexomTextCondition;
							if (eLexem != null)
							{
								eLexem.LexomCollection.Add(new RLexomTextCondition(string.Empty, eLexem, delimiter));
							}
						}
					}
				}
				else if (LexomCollection.Count == 0)
				{
					LexomCollection.Add(new RLexomTextCondition(string.Empty, this, delimiter));
				}
			}

			/// <summary>
			/// Always enabled, whatever the parameter.
			/// </summary>
			private bool CanAddConditionCommand(object par)
			{
				return true;
			}
			#endregion

			#region DeleteConditionCommand

			private ICommand _deleteCommand;

			public ICommand DeleteConditionCommand
			{
				get
				{
					if (_deleteCommand == null)
					{
						_deleteCommand =
								new RDelegateCommand(
										new Action<object>(p => this.OnDeleteConditionCommand(p)),
										new Func<object, bool>(p => this.CanDeleteConditionCommand(p))
							   );
					}
					return this._deleteCommand;
				}
			}
			protected virtual void OnDeleteConditionCommand(object par)
			{
				RBaseTextCondition baseCondition = this.SelectedTextCondition;

			}

			private bool CanDeleteConditionCommand(object par)
			{
				// Enabled whenever any node is selected.
				return this.SelectedTextCondition != null;
			}

			#endregion

			#region AddSimpleConditionCommand

			private ICommand _addSimpleCommand;

			public ICommand AddSimpleConditionCommand
			{
				get
				{
					if (_addSimpleCommand == null)
					{
						_addSimpleCommand =
								new RDelegateCommand(
										new Action(this.OnAddSimpleConditionCommand),
										new Func<bool>(this.CanAddSimpleConditionCommand)
							   );
					}
					return this._addSimpleCommand;
				}
			}

			protected virtual void OnAddSimpleConditionCommand()
			{
				// The cast result is used without a check; CanAddSimpleConditionCommand keeps the
				// command disabled unless a group is selected. The new node has empty text, so it
				// stays unanalyzed and renders through the base text.
				RLexomTextCondition lexemCondition = this.SelectedTextCondition as RLexomTextCondition;
				lexemCondition.LexomCollection.Add(new RSimpleTextCondition(string.Empty,lexemCondition));
			}

			private bool CanAddSimpleConditionCommand()
			{
				return this.SelectedTextCondition is RLexomTextCondition; ;
			}

			#endregion

		#endregion

		#region Test
			private ICommand __testCommand;

			public ICommand TestConditionCommand
			{
				get
				{
					if (__testCommand == null)
					{
						__testCommand =
								new RDelegateCommand(
										new Action<object>(p => this.OnTestConditionCommand(p)),
										new Func<object, bool>(p => this.CanTestConditionCommand(p))
							   );
					}
					return this.__testCommand;
				}
			}

			protected virtual void OnTestConditionCommand(object p)
			{
				if (p == null)
				{
					return; 
				}

				// Dispatch is case-sensitive ("Add" but "next"), and unknown values do nothing.
				switch (p.ToString())
				{
					case "Add":
						this.TestTestCollection.AddEmpty();
						this.SelectedVarValues = this.TestTestCollection[this.TestTestCollection.Count-1];
						break;
					case "next":
						// These bounds match CanTestConditionCommand, so next and back never move
						// outside the collection.
						if (this.TestTestCollection.Count > _currentTest + 1)
						{
							this.CurrentTest++;
						}
						break;
					case "back":
						if (_currentTest > 0)
						{
							this.CurrentTest--;
						}
						break;
					case "Load":
						this.LoadTest();
						break;
					case "Save":
						this.SaveTest();
						break;
					case "Test":
						this.Test();
						break;
				}
			}

			private void Test()
			{
				string sql = "select  a_test_2.TestCondition(:testCond,:testVars) from dual";
				string rezult ="0";
				if (this.LexomCollection.Count == 0)
				{
					return;
				}
				// This assignment happens with the flag cleared, so the setter parses the rebuilt
				// text again and replaces the root node.
				string testCond = this.ConditionText = this.LexomCollection[0].getRezult();

				string errorMessage = string.Empty;
				string testVar = "xx,0,6;xxx,2,xy";

				if (!String.IsNullOrEmpty(errorMessage))
				{
					MessageBox.Show("Не заполнены переменные \n" + errorMessage);
					return ;
				}

				// The provider is disposed when the block ends. Execution errors inside the try
				// are reported to the user rather than thrown, and every returned row is shown.
				using (var provider = REnvironment.Current.SaveProviderPool.GetProvider())
				{
					var command = new RBaseCommand(sql);
					command.Parameters.Add("testCond", testCond);
					command.Parameters.Add("testVars", testVar);

					try
					{

						using (var reader = provider.ExecuteReader(command.SQL, command.Parameters))
						{
							while (reader.Read())
							{
								rezult = reader[0].ToString();
								MessageBox.Show(rezult.ToString());
							}
						}
					}
					catch (Exception ex)
					{
						REnvironment.Current.ShowExceptionMessage(ex);
					}
				}

			}

			private void LoadTest()
			{
				Nullable<bool> dialogResult = this.OpenFileDialog.ShowDialog();
				if (dialogResult == true)
				{
					// Test files are read in code page 1251, the same encoding SaveTest writes.
					string fileText = File.ReadAllText(this.OpenFileDialog.FileName, Encoding.GetEncoding(1251));
					RTestCaseCollection newCollection = new RTestCaseCollection(this.AvailableVariables);
					newCollection.Load(fileText);
					// Setting CurrentTest to 0 after the swap selects the first loaded case, if
					// there is one.
					this._testTestCollection = newCollection;
					RaisePropertyChanged(() => this.TestTestCollection);
					this.CurrentTest = 0;
				}

			}

			private void SaveTest()
			{
				Nullable<bool> dialogResult = this.SaveFileDialog.ShowDialog();
				if (dialogResult == true)
				{
					// The collection is serialized before writing, and write failures are reported
					// rather than thrown.
					string fileText = this.TestTestCollection.Serialaze();
					try
					{
						File.WriteAllText(this.SaveFileDialog.FileName, fileText, Encoding.GetEncoding(1251));
					}
					catch (Exception ex)
					{
						REnvironment.Current.ShowExceptionMessage(ex);
					}
				}

			}

			private bool CanTestConditionCommand(object p)
			{
				// A null or unknown parameter disables the command. next and back are enabled only
				// while a case exists in that direction.
				if (p != null)
				{
					switch (p.ToString())
					{
						case "Add":
						case "Save":
						case "Load":
						case "Test":
							return true;
						case "next":
							if (this.TestTestCollection.Count > _currentTest + 1)
							{
								return true;
							}
							break;
						case "back":
							if (_currentTest > 0)
							{
								return true;
							}
							break;
					}
				}
				return false;
			}

			#endregion
	}
}
