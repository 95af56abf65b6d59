/*
 * Loads objects from XML or zip files, or from a directory, through a lazily created RLoader. The
 * loader is built on first use from DirectoryOrFileName and from the protocol chosen at that
 * moment. Both the path and LogFileName must therefore be set before anything reads Loader, Items
 * or Protocol. Choosing files clears the loader, and Items is then rebuilt from the loader's file
 * wrappers. The OK command saves the objects while at least one item is still eligible.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using QUARATOR.TypeManager.Overloader;
using QUARATOR.Activity.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Interfaces.Controls;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using System.Windows.Input;
using QUARATOR.Core;
using System.Collections.ObjectModel;
using QUARATOR.Common;

using Microsoft.Win32;
using System.IO;

using ICSharpCode.AvalonEdit.Highlighting;
using ICSharpCode.AvalonEdit.Highlighting.Xshd;
using System.Xml;
using System.Windows.Threading;
using System.Threading;
using System.Windows;

namespace QUARATOR.SpecialControls.Overloader
{
	public class RLoaderModel : QUARATOR.ViewModel.Core.RBaseEditablePhaseViewModel
	{
		public QUARATOR.TypeManager.Overloader.OverloaderMode Mode { get; set; }

		public bool CommitOnEveryObject { get; set; }


		RLoader _loader = null;

		public RLoader Loader
		{
			get
			{
				if (this._loader == null)
				{
					// Protocol is read only here, so a later change of LogFileName does not reach
					// an existing loader.
					this._loader = new RLoader(this.DirectoryOrFileName);
					this._loader.Protocol = this.Protocol;

				}
				return this._loader;
			}
		}

		private QUARATOR.Protocol.Core.IProtocol _protocol;

		public QUARATOR.Protocol.Core.IProtocol Protocol
		{
			get
			{
				if (_protocol == null)
				{
					// Choice order: a separate file log when LogFileName is set, falling back to
					// the global protocol if that log cannot be created. Otherwise the script
					// state is used, and failing that the global protocol.
					if (string.IsNullOrWhiteSpace(_logFileName) == false)
					{
						try
						{
							_protocol = new QUARATOR.Protocol.Core.RFileProtocol(this._logFileName, false, true);
							REnvironment.Current.Protocol.PutDebugMessage("Создан отдельный протокол " + this.LogFileName);
						}
						catch(Exception ex)
						{
							REnvironment.Current.Protocol.PutExceptionMessage(new Exception( "Ошибка создания протокола",ex));
							_protocol = Common.REnvironment.Current.Protocol;
						}						
					}
					else if (ScriptState != null)
						_protocol = ScriptState;
					else
						_protocol = QUARATOR.Common.REnvironment.Current.Protocol;
				}
				return _protocol;
			}
		}

		IHighlightingDefinition _customHighlighting;
		public IHighlightingDefinition LogHighlighting
		{
			get
			{
				if (_customHighlighting == null)
				{
					_customHighlighting = _madeHighlighting();
				}

				return _customHighlighting;
			}
		}

		/// <summary>
		/// Builds an AvalonEdit syntax definition that shows whole log lines starting with E:, W:
		/// or I: in bold red, purple or green. If loading the definition fails, the error is
		/// reported and null is returned.
		/// </summary>
		IHighlightingDefinition _madeHighlighting()
		{
			StringBuilder xsh = new StringBuilder(1000);
			xsh.AppendLine(@"<?xml version=""1.0""?>");
			xsh.AppendLine(@"<SyntaxDefinition name=""Custom Highlighting"" xmlns=""http://icsharpcode.net/sharpdevelop/syntaxdefinition/2008"">");
			xsh.AppendLine(@"<RuleSet  >");
			xsh.AppendLine(@"<Rule fontWeight=""bold"" foreground=""Red"">^E:.*</Rule>");
			xsh.AppendLine(@"<Rule fontWeight=""bold"" foreground=""Purple"">^W:.*</Rule>");
			xsh.AppendLine(@"<Rule fontWeight=""bold"" foreground=""Green"">^I:.*</Rule>");
			xsh.AppendLine(@"</RuleSet>");
			xsh.AppendLine(@"</SyntaxDefinition>");
			var xshString = xsh.ToString();

			StringReader _fstr = new StringReader(xshString);

			using (XmlReader reader = new XmlTextReader(_fstr))
			{
				try
				{
					return HighlightingLoader.Load(reader, HighlightingManager.Instance);
				}
				catch (Exception ex)
				{

					REnvironment.Current.ShowExceptionMessage(new Exception("Ошибка создания подсветки", ex));
					return null;
				}
			}
		}

		#region OpenFileCommand

		ICommand _openFileCommand;

		public ICommand OpenFileCommand
		{
			get
			{
				if (_openFileCommand == null)
					_openFileCommand = new RDelegateCommand(p => { this.OnOpenFileCommand(p); }, p => CanOpenFileCommand(p));
				return _openFileCommand;
			}
		}

		private bool CanOpenFileCommand(Object o)
		{
			return true;
		}

		private void OnOpenFileCommand(Object p)
		{
			// A parameter of exactly "file" selects file mode; null or any other value selects a
			// folder.
			bool folderMode = true;
			if (p != null)
				folderMode = p.ToString() != "file";
			// Items and the loader are cleared before the dialog opens, so cancelling it leaves an
			// empty list. The refresh flag and the change notification then make the Items getter
			// rebuild the list.
			_items = null;
			Loader.Clear();
			SelectFileOrDir(folderMode);
			_refreshItems = true;
			RaisePropertyChanged(() => Items);
		}

		/// <summary>
		/// «Отмена» ends the step without loading, as closing it does.
		/// </summary>
		public ICommand CancelCommand
		{
			get { return CloseCommand; }
		}

		public string DirectoryOrFileName { get; set; }

		private string _logFileName;

		public string LogFileName
		{
			get
			{
				return _logFileName;
			}
			set
			{
				this._logFileName = value;
			}
		}

		ObservableCollection<RLoadedItem> _items;

		public ObservableCollection<RLoadedItem> Items
		{
			get
			{
				// Reading Loader here creates it if needed, so the first read of Items fixes the
				// loader's path and protocol.
				if (_items == null && Loader != null)
				{
					_items = new ObservableCollection<RLoadedItem>();

				}
				if (this.Loader != null && _items != null && this._refreshItems)
				{
					// The list is rebuilt only when _refreshItems is set. Each item is resolved
					// and takes the configured not-load flag as its UserDisabled value.
					_items.Clear();
					_refreshItems = false;

					foreach (var item in this.Loader.FileWrapperCollection)
					{
						if (item.ItemCollection != null)
						{
							foreach (var i in item.ItemCollection)
							{
								i.AutoResolveObject();
								i.UserDisabled = SetFlagNotLoadForEachObject;
								_items.Add(i);

							}

						}

					}
				}
				return _items;
			}
		}

		internal bool SetFlagNotLoadForEachObject
		{
			get
			{
				return this._setFlagNotLoadForEachObject;
			}
			set
			{
				this._setFlagNotLoadForEachObject = value;
			}
		}

		bool _refreshItems = true;

		#endregion

		public RLoaderModel(IActivity activity)
			: base(activity)
		{
		}

		public void SaveObjects()
		{
			this.Loader.SaveObjects(CommitOnEveryObject, ScriptState);
		}

		bool _setFlagNotLoadForEachObject;

		internal void SelectFile(Nullable<bool> folderMode)
		{
			// The choice runs on the UI dispatcher while this thread polls every 100 ms until done
			// is set.
			bool done = false;
			System.Windows.Application.Current.Dispatcher.BeginInvoke(new ThreadStart(delegate
			{
				if (folderMode == null)
				{
					var answ = QUARATOR.Controls.RMessageBox.RMessageBox.Show(
						"Загружать объекты из файла или директории?",
						"Выберите режим загрузки",
						"Из директории",
						"Из файла");
					// OK from the first button means directory and No means file. Any other answer
					// leaves the mode unset, and no dialog opens.
					if (answ == MessageBoxResult.OK)
						folderMode = true;
					if (answ == MessageBoxResult.No)
						folderMode = false;
				}

				if (folderMode.HasValue)
					SelectFileOrDir(folderMode.Value);

				done = true;
			}));
			while (!done)
				Thread.Sleep(100);

			// In NotInterfaseLoad, choosing neither a directory nor any file ends the activity.
			if (this.Mode == QUARATOR.TypeManager.Overloader.OverloaderMode.NotInterfaseLoad &&
				string.IsNullOrEmpty(this.Loader.DirName) &&
				this.Loader.FileNames.Count == 0)
				this.Activity.Terminate();

		}

		private void SelectFileOrDir(bool folderMode)
		{
			if (folderMode)
				using (var dg = new System.Windows.Forms.FolderBrowserDialog())
				{
					dg.ShowNewFolderButton = false;
					var r = dg.ShowDialog();
					// Both Yes and OK count as confirmation.
					if (r == System.Windows.Forms.DialogResult.Yes || r == System.Windows.Forms.DialogResult.OK)
					{
						Loader.DirName = dg.SelectedPath;

					}
				}
			else
			{
				var od = new OpenFileDialog();

				od.Filter = "Все поддерживаемые форматы|*.xml;*.zip|Все файлы с расширением оканчивающимся на *XML|*XML|Файлы комплексной выгрузки (Zip)|*.zip|все файлы|*.*";

				od.Multiselect = true;

				var dialogResult = od.ShowDialog();
				// True only when the dialog returned a value and that value is true, meaning the
				// user confirmed.
				if (dialogResult.GetValueOrDefault() && dialogResult.HasValue)
				{
					Loader.FileNames = od.FileNames.ToList();
				}
			}
		}

		protected override bool OnCanOkCommand()
		{
			bool can = false;

			foreach (var item in this.Items)
			{
				// OK is enabled when at least one item is not blocked, not disabled by the user,
				// not a NewObject result and not yet saved. An empty list keeps it disabled.
				if (item.BlockLoad == false && item.UserDisabled == false
					&& item.Result != LoadResult.NewObject &&
					item.SaveCalled == false)
				{
					can = true;
					break;
				}
			}
			return can;
		}

		protected override void OnOkCommand()
		{

			this.SaveObjects();
		}
	}
}
