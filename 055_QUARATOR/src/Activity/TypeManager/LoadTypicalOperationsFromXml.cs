/*
 * Imports typical operations from XML files the user picks and saves them to the database.
 * LoadTypicalOperationFromXmlActivity builds LoadTypicalOperationFromXmlModel on the UI thread.
 * The model's onStarting asks for files, gathers every TypicalOperation node, and constructs one
 * LoadTypicalOperationFromXml per node on the UI thread. Each constructor compares the node's ID,
 * Name and ConstantName with the refreshed ROperationList and lets the user resolve any clash in
 * ConflictOperationDialog. It then either merges the node into the stored operation or saves it as
 * a new one. Each save runs in its own transaction on a pooled provider and is refused while
 * unfinished operations of that type exist.
 */
using System;
using System.Xml;
using System.Windows;
using System.Windows.Threading;
using System.Text;
using System.IO;

using QUARATOR.CoreActivities.ProgressBar;
using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.View.Core;
using QUARATOR.Activity.Core;

namespace QUARATOR.Activity.TypeManager
{
	/// <summary>
	/// All work happens in the constructor, and callers read Operation, LoadedId, ErrorLog,
	/// ConflictResult and Repeat afterwards. Operation stays null when the user cancels the
	/// conflict dialog or an exception is caught before a save starts.
	/// </summary>
	public class LoadTypicalOperationFromXml	
	{
		QUARATOR.Core.OperationEngine.IScriptState _scriptState = null;
		/// <summary>
		/// Resolved lazily from the view model's activity when that activity is an
		/// RBasePhaseActivity. While it cannot be resolved it stays null, the lookup is retried on
		/// the next read, and null is what BeginTransaction then receives.
		/// </summary>
		public QUARATOR.Core.OperationEngine.IScriptState ScriptState
		{
			get
			{
				if ((_scriptState == null) && (_baseVM != null))
				{
					var  ba = _baseVM.Activity as Activity.Core.RBasePhaseActivity;
					if (ba != null) 
						_scriptState = ba.ScriptState;
				}
				return _scriptState;
			}
		}
		
		/// <summary>
		/// Repeat and ConflictResult only hold the values given to the constructor, which does not
		/// reassign them; the model passes each loader's pair on to the next loader.
		/// </summary>
		bool repeat;
		public bool Repeat
		{
			get{
				return repeat;
			}
		}
		
		QUARATOR.TypeManager.ConflictResult _conflictResult;
		public QUARATOR.TypeManager.ConflictResult ConflictResult
		{
			get{
				return _conflictResult;
			}
		}
		
		decimal loadedId;
		public decimal LoadedId{
			get{return loadedId;}
			set{loadedId = value;}
		}
		private Business.TypeManager.RTypicalOperation operation;
		public Business.TypeManager.RTypicalOperation Operation
		{
			get{return operation;}
		}
		
		QUARATOR.ViewModel.Core.RBaseViewModel _baseVM;
		
		/// <summary>
		/// Used only by delete; ReloadOperation creates its own BackUpHelper.
		/// </summary>
		QUARATOR.TypeManager.BackUpHelper _backUpHelper = new QUARATOR.TypeManager.BackUpHelper();
		
		/// <summary>
		/// Gets one line for every successful save, not only errors; the model appends it to the
		/// text it shows after the import.
		/// </summary>
		public string ErrorLog = "";

		public LoadTypicalOperationFromXml(QUARATOR.ViewModel.Core.RBaseViewModel baseVM, XmlNode xml, QUARATOR.TypeManager.ConflictResult conflictResult, Boolean repeat)
		{
			_baseVM = baseVM;
			string nameIn = "";
			string constantName = "";
			string author = "";
			bool newSt = false;
			_conflictResult = conflictResult;
			this.repeat = repeat;
			
			try {
				// An ID attribute selects the attribute layout, and then Name must also be an
				// attribute, since it is read without a safety helper. Without it, values come
				// from child content and newSt becomes true, which every later SetValueToWay call
				// receives.
				var idOb = xml.Attributes["ID"];
				if (idOb != null)
				{
				 	loadedId = Convert.ToDecimal(xml.Attributes["ID"].Value);
				 	nameIn = xml.Attributes["Name"].Value;
				 	
				 	author = XMLHelper.GetAttrSafety(xml, "Author");
					constantName = XMLHelper.GetAttrSafety(xml, "ConstantName");
				}else{
					newSt = true;
					loadedId = Convert.ToDecimal(XMLHelper.GetValueDecimal(xml, "ID"));
				 	nameIn = XMLHelper.GetValueSafety(xml, "Name");
				 	
				 	author = XMLHelper.GetValueSafety(xml, "Author");
					constantName =XMLHelper.GetValueSafety(xml, "ConstantName");
				}
				
				// An ID match counts as a conflict only above 10000. For example, a loadedId of
				// 500 already in the list raises no ID conflict and, with no other clash, is
				// merged in place by ReloadOperation.
				bool IdStandard = loadedId > 10000;
				
				bool equalID = false;
				bool equalName = false;
				bool equalConstantName = false;
				bool equalOldConstantName = false;
				bool equalNewConstantName = false;
				
				// The cached list is refreshed before each node is compared, and all three lookups
				// below read from it.
				QUARATOR.TypeManager.ROperationList.Reload();
				QUARATOR.TypeManager.cutOperation operationById = QUARATOR.TypeManager.ROperationList.GetByID(loadedId);
				QUARATOR.TypeManager.cutOperation operationByName = null;
				QUARATOR.TypeManager.cutOperation operationByConstantName = null;
				if (IdStandard && operationById != null)
					equalID = true;
				// Name is looked up only when no operation has this ID or the one that does has
				// another name. For example, incoming 12000 named A against stored 12000 named A
				// gives no name conflict, while stored 12000 named B plus some operation named A
				// gives one.
				if (operationById == null || nameIn != operationById.Name)
				{
					operationByName = QUARATOR.TypeManager.ROperationList.GetByName(nameIn);
					if (operationByName != null)
						equalName = true;	
				}
				// An empty constant name is never checked. A non-empty one is looked up only when
				// it differs from the constant name of the operation found by ID.
				if (!String.IsNullOrEmpty(constantName))
				{
					if (operationById == null || constantName != operationById.ConstantName)
					{
						operationByConstantName = QUARATOR.TypeManager.ROperationList.GetByConstantName(constantName);
						if (operationByConstantName != null)
							equalConstantName = true;
					}
				}
				
				// Both flags compare incoming and stored constant names for the same ID. A
				// different non-empty name is a dialog conflict. An empty incoming name against a
				// non-empty stored one is not a conflict; it only causes the stored name to be
				// copied into the XML further down.
				if (operationById != null)
				{
					if (!String.IsNullOrEmpty(operationById.ConstantName) && !String.IsNullOrEmpty(constantName) && constantName != operationById.ConstantName)
						equalNewConstantName = true;
					if (String.IsNullOrEmpty(constantName) && !String.IsNullOrEmpty(operationById.ConstantName))
						equalOldConstantName = true;	
				}
				if (equalID || equalName || equalConstantName || equalNewConstantName)
				{
					// Each raised flag adds one entry, and when there is exactly one entry its
					// description becomes the dialog title.
					var listOfConflicedObj = new System.Collections.ObjectModel.ObservableCollection<ConflictedObject>();
					ConflictedObject obj;
					if (equalID)
					{
						obj = new ConflictedObject(operationById, "Операция с таким же Идентификатором", "Заменить или Создать новую с другим именем");
						listOfConflicedObj.Add(obj);
					}
					if (equalName)
					{
						obj = new ConflictedObject(operationByName, "Операция с таким же именем", "Необходимо переименовать загружаемую операцию");
						listOfConflicedObj.Add(obj);
					}
					if (equalConstantName)
					{
						obj = new ConflictedObject(operationByConstantName, "Операция с таким же константным именем", "Необходимо выбрать какой операции присвоить системное имя");
						listOfConflicedObj.Add(obj);
					}
					if (equalNewConstantName)
					{
						obj = new ConflictedObject(operationById, "Предыдущая версия операции имеет другое системное имя", "Необходимо выбрать какое системное имя присвоить операции");
						listOfConflicedObj.Add(obj);
					}
					ConflictOperationDialog conflictOperationDialog = new ConflictOperationDialog();
					if (listOfConflicedObj.Count == 1)
						conflictOperationDialog.Title = listOfConflicedObj[0].Decription;
					// The dialog model receives the incoming values and which constant-name and
					// name conflicts occurred. ShowDialog blocks until the dialog closes, after
					// which Result selects the branch.
					ConflictOperationDialogModel conflictOperationDialogModel = new ConflictOperationDialogModel(conflictOperationDialog, nameIn, loadedId, constantName, author, listOfConflicedObj, equalConstantName, equalNewConstantName, equalName);
					conflictOperationDialog.Topmost = true;
					conflictOperationDialog.ShowDialog();
					switch (conflictOperationDialogModel.Result) {
						// Cancel leaves this node unsaved and Operation null.
						case QUARATOR.TypeManager.ConflictResult.Cancel:
							return;
						case QUARATOR.TypeManager.ConflictResult.Ok:
						
							// The XML is rewritten before it is saved as a new, non-standard
							// operation; an ID of 0 is written unless the user set one manually.
							if (conflictOperationDialogModel.SetIDManual)
								XMLHelper.SetValueToWay(xml, "ID", conflictOperationDialogModel.ID.ToString(), newSt);
							else
								XMLHelper.SetValueToWay(xml, "ID", "0", newSt);
							XMLHelper.SetValueToWay(xml, "Name", conflictOperationDialogModel.Name, newSt);
							changeConstantName(xml, conflictOperationDialogModel, newSt);
							saveNewOperation(xml, false);
							break;
						// Keeps the dialog's name and constant-name choice but merges into the
						// operation the user selected, whose ID may differ from loadedId.
						case QUARATOR.TypeManager.ConflictResult.Reload:
							XMLHelper.SetValueToWay(xml, "Name", conflictOperationDialogModel.Name, newSt);
							changeConstantName(xml, conflictOperationDialogModel, newSt);
							ReloadOperation(xml, conflictOperationDialogModel.SelectedOperationID.Value);
							break;
					}	
				}
				else{ 
					// With no conflict, an ID already in the list is merged by ReloadOperation;
					// otherwise the node is saved as a new, non-standard operation.
					if (equalOldConstantName)
						setOldConstantName(xml, loadedId, newSt);
					if (operationById != null)
						ReloadOperation(xml, loadedId);
					else
						saveNewOperation(xml, false);
				}
			} catch(Exception exc){
				// Any exception from parsing, lookups or the dialog is shown and ends processing
				// of this node only.
				Common.REnvironment.Current.ShowExceptionMessage(exc);
			}
		}
		
		/// <summary>
		/// Acts only when a constant-name conflict was flagged, and later steps override earlier
		/// ones. For example, SetConstantName true with SetFileConstantName false first writes the
		/// dialog's name, then replaces it with the name of operation OldId. SetConstantName false
		/// with SetFileConstantName true writes the name and then clears it.
		/// </summary>
		private static void changeConstantName(XmlNode xml, ConflictOperationDialogModel conflictOperationDialogModel, bool newSt)
		{
			if (conflictOperationDialogModel.ConflintConstantName1 || conflictOperationDialogModel.ConflintConstantName2)
			{
				if ( (conflictOperationDialogModel.SetConstantName == true) || (conflictOperationDialogModel.SetFileConstantName == true) )
					XMLHelper.SetValueToWay(xml, "ConstantName", conflictOperationDialogModel.ConstantName, newSt);
				if (conflictOperationDialogModel.SetConstantName == false)
					XMLHelper.SetValueToWay(xml, "ConstantName", string.Empty, newSt);
				if (conflictOperationDialogModel.SetFileConstantName == false)
					setOldConstantName(xml, conflictOperationDialogModel.OldId, newSt);
			}
		}
		 
		/// <summary>
		/// Copies the constant name of the listed operation with this ID into the XML; the GetByID
		/// result is dereferenced without a null check.
		/// </summary>
		private static void setOldConstantName(XmlNode xml, decimal Id, bool newSt){
			string constName = QUARATOR.TypeManager.ROperationList.GetByID(Id).ConstantName;
			XMLHelper.SetValueToWay(xml, "ConstantName", constName, newSt);
		}
		
		/// <summary>
		/// Loads the stored operation for editing. When BackUpHelper asks for it, the current XML,
		/// wrapped in a TypicalOperations root, is written as a backup before anything changes.
		/// </summary>
		private void ReloadOperation(XmlNode xml, Decimal Id)
		{
			string log = "";
			try{
				operation = new Business.TypeManager.RTypicalOperation(Id, ObjectUsingMode.Edit);
				
				QUARATOR.TypeManager.BackUpHelper backUp = new QUARATOR.TypeManager.BackUpHelper();
				if (backUp.NeedBackUp)
				{
					string content = Business.TypeManager.Service.TypicalOperationXml.OperationToXml(Id);
					backUp.BackUP("<TypicalOperations>"+content +"</TypicalOperations>",operation.Name,"TypicalOperationXML");
				}
			}catch(Exception){
				// If loading or the backup fails, the failure goes to the protocol and the node is
				// saved as a new operation, keeping the IsStandard value read from the XML instead
				// of forcing false.
				REnvironment.Current.Protocol.PutExceptionMessage(new Exception("Не могу загрузить операцию  " + Id + " для удаления возможно она удалена! Без рассылки сообщений"));
				this.operation = new Business.TypeManager.RTypicalOperation(xml,true);
				saveNewOperation(xml, operation.IsStandard);
				return;
			}
				
			using (IRSaveProvider pConnection = Common.REnvironment.Current.SaveProviderPool.GetProvider())
			{
				// The incoming XML is merged into the stored object with KeepUsersMetadata, so
				// save writes the stored operation rather than a fresh one.
				Business.TypeManager.RTypicalOperation operationIn = new Business.TypeManager.RTypicalOperation(xml, true);
				operation.Merge(operationIn, Business.Core.MergeMode.KeepUsersMetadata);
				// The provider is locked while the transaction starts and save runs; save itself
				// ends the transaction by committing or rolling back.
				lock (pConnection)
				{
	
					pConnection.BeginTransaction(ScriptState, true);
					save(pConnection, log);
				}
			}
		}
		
		/// <summary>
		/// Builds a fresh operation from the XML, forces IsStandard to the argument, and saves it
		/// in its own transaction.
		/// </summary>
		private void saveNewOperation(XmlNode xml, bool isStandart)
		{
			this.operation = new Business.TypeManager.RTypicalOperation(xml, true);
			operation.IsStandard = isStandart;
			using (IRSaveProvider pConnection = Common.REnvironment.Current.SaveProviderPool.GetProvider())
			{
				pConnection.BeginTransaction(ScriptState, true);
				save(pConnection, string.Empty);
			}
		}
		
		private void save(IRSaveProvider pConnection, string log)
		{
			try
			{
				try
				{
					// Only positive IDs are checked for unfinished operations of this type. If any
					// exist, the message shows their count and the transaction is rolled back.
					if (operation.ID > 0)
					{
						
						int cnt = GetExisistingOperCount(operation.ID);
						if (cnt > 0)
						{
							REnvironment.Current.ShowExceptionMessage(new Exception("Существуют незавершенные типовые операции \"" + operation.Name + "\"\n Незавершенных операций " + cnt));
							pConnection.Rollback();
							return;
						}
					}
					operation.NeedUserValidate = false;
					operation.Save(pConnection);				
				}
				catch (QUARATOR.Common.RGeneralException ge)
				{
					// If ShowErrors returns true, the save still goes on to the list update and
					// commit despite the reported errors; if it returns false, the transaction is
					// rolled back.
					if (!_baseVM.ShowErrors(ge))
					{
						pConnection.Rollback();
						return;
					}
				}
				// On success the operation is added to the cached list and a line, prefixed with
				// the log argument, is appended to ErrorLog before the commit.
				QUARATOR.TypeManager.ROperationList.Add(operation);
				ErrorLog = ErrorLog + log + " Типовая операция \"" + operation.Name + "\" сохранена \n";
				pConnection.Commit();
			}
			catch (QUARATOR.Common.RDBSavedException e)
			{
				// Database save errors are rolled back, and their texts are joined one per line
				// into a single message.
				pConnection.Rollback();
				string outError = string.Empty;
				foreach (QUARATOR.Core.IError error in e.ErrorCollection)
				{
					outError = outError + error.Text + "\n";
				}
				REnvironment.Current.ShowExceptionMessage(new Exception("Ошибка сохранения типовой операции \"" + operation.Name + "\"\n" + outError));
			}
			catch (Exception exc)
			{
				pConnection.Rollback();
				REnvironment.Current.ShowExceptionMessage(new Exception("Ошибка сохранения типовой операции \"" + operation.Name + "\"\n",exc));
			}
		}
		
		/// <summary>
		/// Backs up the operation's XML with a Windows-1251 declaration, deletes the operation from
		/// the database and the cached list, and returns a log line that includes the backup
		/// message. It returns true only when no exception occurred; an RGeneralException accepted
		/// by ShowErrors keeps the transaction open but still returns false.
		/// </summary>
		private bool delete(IRSaveProvider pConnection, out string log)
		{
			bool succesful = false;
			log = string.Empty;
			try
			{
				string backUPMsg = _backUpHelper.BackUP("<?xml version=\"1.0\" encoding=\"Windows-1251\"?><TypicalOperations>" + Business.TypeManager.Service.TypicalOperationXml.OperationToXmlOb(operation.ID, false).Content + "</TypicalOperations>", operation.Name, "TypicalOperationXML");
				operation.NeedUserValidate = false;
				operation.Delete(pConnection);
				QUARATOR.TypeManager.ROperationList.Delete(operation);
				log = log + "Операция \"" +  operation.Name + "\" удалена " + backUPMsg + "\n";
				succesful = true;
			}
			catch (QUARATOR.Common.RGeneralException ge)
			{
				if (!_baseVM.ShowErrors(ge))
				{
					pConnection.Rollback();
					log = string.Empty;
				}
			}
			catch (Exception exc)
			{
				pConnection.Rollback();
				REnvironment.Current.ShowExceptionMessage(new Exception("Ошибка удаления операции \"" + operation.Name + "\"\n",exc));
			}
			return succesful;
		}
		
		/// <summary>
		/// Counts rows of N01 whose n01optp equals the given ID and whose n01stat is not 3, -2 or
		/// 4, using its own pooled provider. It returns 0 when no row is read. It is also called by
		/// RLoadObjectsFromXmlModel before an operation is saved.
		/// </summary>
		public static int GetExisistingOperCount(decimal optp)
		{
			int cnt = 0;
			var cmd = new Common.RBaseCommand(@"Select count(*) from N01 where   n01stat not in (3,-2,4)   and n01optp =:OPTP");
				cmd.Parameters.Add("OPTP", optp);
				using (IRSaveProvider pConnection = Common.REnvironment.Current.SaveProviderPool.GetProvider())
				using (var d = pConnection.ExecuteReader(cmd.SQL, cmd.Parameters))
				{
					while (d.Read())
					{
						cnt = Convert.ToInt32(d[0]);
					}
				}
			return cnt;
		}
	}
	
	internal class LoadTypicalOperationFromXmlActivity : RProgressBarActivity
	{
		public LoadTypicalOperationFromXmlActivity(QUARATOR.Core.OperationEngine.IScriptState ScriptState) : base(ScriptState)
		{}
		
		private LoadTypicalOperationFromXmlModel _model; 
		
		protected override View.Core.IView OnGetView()
		{
			return base.OnGetView();
		}

		/// <summary>
		/// Dispatcher.Invoke runs the delegate synchronously on the application's UI thread, so
		/// _model is assigned before it is returned, and the model and its OpenFileDialog are
		/// created on that thread.
		/// </summary>
		protected override ViewModel.Core.IViewModel OnGetViewModel()
		{
			System.Windows.Application.Current.Dispatcher.Invoke(new Action(
			                                      	delegate
			                                      	{
			                                      		_model = new LoadTypicalOperationFromXmlModel(this);
			                                      	}
			                                      	));
			
			return _model;
		}
	}
	
	internal class LoadTypicalOperationFromXmlModel : RProgressBarModel
	{
		Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
		System.Collections.IList items;
		string fileName;
		bool interputed;
		
		/// \~english
		/// <summary>
		/// A Model for a form of load Typical Operation from Xml
		/// </summary>

		/// \~russian
		/// <summary>
		/// Модель формы загрузки типовых операций из Xml файла 
		/// </summary> 
		public LoadTypicalOperationFromXmlModel(QUARATOR.Activity.Core.IActivity Activity):base(Activity)
		{
			Title = "Процесс загрузки операций из файла";
			dlg.RestoreDirectory = true;
			dlg.Filter = "TypicalOperationXML |*.TypicalOperationXML";
			dlg.DefaultExt = "TypicalOperationXML";
			// The starting folder comes from the configured directory key DirOPERATIONS.
			dlg.InitialDirectory = View.Core.Helper.GetСonfigFileDirectorySafety("DirOPERATIONS");
		}

		public override void onStarting()
		{
			// The file dialog is shown on the UI thread, and the activity is terminated if the
			// dialog does not return true.
			System.Windows.Application.Current.Dispatcher.Invoke(
										          DispatcherPriority.Normal, 
										          new System.Threading.ThreadStart(
										          	delegate
										          	{
										          		var result = dlg.ShowDialog();
                                                        if ((result != true)
                                                            && (this.Activity != null))
                                                            this.Activity.Terminate();
										          	}));

			// TypicalOperations elements from every chosen file are copied under one root. Only
			// their inner XML is copied, not their own attributes, and an element that fails is
			// shown and skipped.
			XmlDocument xout = new XmlDocument();
			XmlNode rootout = xout.CreateElement("root");
			xout.AppendChild(rootout); // Создание пустого xml
			string Error = "";
			this.MaxValue = 100;
			foreach (string fileName in dlg.FileNames)
			{
				XmlDocument xin = new XmlDocument();
				xin.XmlResolver = null;
				try
				{
					// If the first parse throws, the file is read as code page 1251 text and
					// parsed again; an XmlException from that attempt is reported and the file is
					// skipped.
					try{
						xin.LoadXml(fileName);
					}catch(Exception){
						string str = File.ReadAllText(fileName, Encoding.GetEncoding(1251)); 
					    xin.LoadXml(str);
					}
				}
				catch (XmlException ex)
				{
					MessageBox.Show("Ошибка чтения XML из файла \"" + fileName + "\"" + ex.Message);
					continue;
				}

				foreach (XmlNode node in xin.DocumentElement.SelectNodes("//TypicalOperations"))
				{
					try
					{
						XmlNode nodeOut = xout.CreateElement(node.Name);
						nodeOut.InnerXml = node.InnerXml;
						rootout.AppendChild(nodeOut);
					}
					catch (Exception ex)
					{
						MessageBox.Show(ex.ToString());
					}
				}
			}
			
			XmlNodeList operList = xout.DocumentElement.SelectNodes("//TypicalOperation");
			// The progress maximum becomes the number of operation nodes across all files.
			MaxValue = operList.Count;
			int i = 0;
			// Every node is processed on the UI thread because the loaders open WPF dialogs. Each
			// loader's ConflictResult and Repeat are carried over to the next node.
			System.Windows.Application.Current.Dispatcher.Invoke(
										DispatcherPriority.Normal, 
										new System.Threading.ThreadStart(
										delegate
										{
											try
											{
												QUARATOR.TypeManager.ConflictResult returnValue = QUARATOR.TypeManager.ConflictResult.Cancel;
												Boolean repeat = false;
												foreach (System.Xml.XmlNode node in operList)
												{
													LoadTypicalOperationFromXml load = new LoadTypicalOperationFromXml(this, node, returnValue, repeat);
													// The loop stops early only when a loader reports
													// Cancel with Repeat set. An exception escaping a
													// loader ends the whole loop, and its message is
													// added to Error.
													if (load.ConflictResult == QUARATOR.TypeManager.ConflictResult.Cancel && load.Repeat == true)
														break;
													returnValue = load.ConflictResult;
													repeat = load.Repeat;
													
													if (!String.IsNullOrEmpty(load.ErrorLog))
														Error = Error + load.ErrorLog + "\n";
													
													// The counter is shown before it is incremented, so
													// with 5 operations the first status reads 0 and the
													// last reads 4, each against a maximum of 5.
													Text1 = " " + i + " из " + MaxValue;
													if (load.Operation != null)
														Text2 = "\"" + load.Operation.Name + "\" (" + load.LoadedId + ")";
													else
														Text2 = "";
													
													
													this.Progress = i;
													i++;
												}
											}
											catch (Exception e)
											{
												Error = Error + e.Message;
											}
										}));
			// Error holds each loader's success lines as well as failures, so this message appears
			// whenever anything was saved.
			if (!String.IsNullOrEmpty(Error))
			{
				MessageBox.Show(Error);
			}
			
			if (this.Activity != null)
				this.Activity.Terminate();
		}
		
		protected override void OnCloseCommand()
		{
			base.OnCloseCommand();
			// Set after the base close handling has run.
			interputed = true;
		}
	}
}
