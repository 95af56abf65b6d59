/*
 * Loads phases, operations, actions and reports from QUARATOR.XML files into the database in a
 * single transaction. onStarting lets the user pick files, MakeDocument merges every QUARATOR
 * element under one root, and an RLoadList built from that document reports HaveConflict and
 * NeedToSave. With no conflict and something to save, SaveObjects runs at once; otherwise
 * ConflictListView lets the user decide, and saving follows only on OK. SaveObject dispatches each
 * object by its type and writes one protocol line per object, which commitAndProtocol shows and
 * logs.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using System.Xml;

using QUARATOR.Activity.Core;
using QUARATOR.CoreActivities.ProgressBar;
using QUARATOR.TypeManager;
using Microsoft.Win32;
using QUARATOR.Common;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.View.Core.Mdi;

namespace QUARATOR.Activity.TypeManager
{
    /// \~english
	/// <summary>
	/// A Model for a form of load objects from xml
	/// </summary>
	/// \~russian
	/// <summary>
	/// Модель формы загрузки объектов системы из Xml файла 
	/// </summary> 
	public class RLoadObjectsFromXmlModel : RProgressBarModel
	{
		
		/// <summary>
		/// Static, so one dialog, with its last folder and selection, is shared by every instance
		/// of this model.
		/// </summary>
		private static OpenFileDialog _dlg;
		
		/// <summary>
		/// Set on the UI thread when the dialog is not confirmed, and read on the starting thread
		/// after the synchronous Invoke returns.
		/// </summary>
		private bool _close = false;
		
		/// <summary>
		/// Created lazily on first use; the filter only lists files ending in .QUARATOR.XML.
		/// </summary>
		public OpenFileDialog Dlg{
			get{
				if (_dlg == null)
				{
					_dlg = new OpenFileDialog();
					_dlg.RestoreDirectory = true;
					_dlg.Filter = "QUARATOR.XML |*.QUARATOR.XML";
					_dlg.DefaultExt = "QUARATOR.XML";
				}
				return _dlg;
			}
		}
		
		public RLoadObjectsFromXmlModel(IActivity Activity):base(Activity)
		{
			this.Title = "Загрузка объектов системы из файла";
		}
		
		public override void onStarting()
		{
			System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
			                                      new ThreadStart(
			                                      	delegate
			                                      	{
			                                      		var result = Dlg.ShowDialog();
			                                      		if (result != true)
			                                      		{
			                                      			_close = true;
			                                      		}}));
			// On the starting thread Terminate throws and ends the activity, so nothing is read
			// after a cancelled dialog.
			if (_close && this.Activity != null)
				this.Activity.Terminate();
			
			// Every element matching //QUARATOR in each chosen file is gathered under one synthetic
			// root, so all files are checked for conflicts as a single list.
			XmlDocument xdoc = MakeDocument("//QUARATOR", Dlg.FileNames);
			
			// When there is no conflict and nothing needs saving, the user is asked whether to
			// load anyway, and only a yes opens the conflict list. A conflict always opens it.
			System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
			                                      new ThreadStart(
			                                      	delegate
			                                      	{
			                                      		RLoadList list =  new RLoadList(xdoc);
			                                      		if (!list.HaveConflict)
			                                      		{
			                                      			if (list.NeedToSave)
			                                      				SaveObjects(list);
			                                      			else
			                                      			{
			                                      				if (MessageBox.Show("Ни один объект не нуждается в перезагрузке. Все равно перегрузить ?","Объекты в файле полностью идентичны обектам в базе",MessageBoxButton.YesNo, MessageBoxImage.Information) == MessageBoxResult.Yes)
			                                      				{
			                                      					ShowDialog(list);
			                                      				}
			                                      			}
			                                      		}
			                                      		else
			                                      		{
			                                      			ShowDialog(list);
			                                      		}}));
			
			if (this.Activity != null)
				this.Activity.Terminate();
		}
		
		/// <summary>
		/// Opens the conflict list modally and saves only when its model reports OK; otherwise
		/// nothing is written.
		/// </summary>
		private void ShowDialog(RLoadList loadList)
		{
			ConflictListView list = new ConflictListView();
			list.LoadList= loadList;
			list.ShowDialog();
			if (list.Model.OK)
			{
				SaveObjects(loadList);
			}
		}		
		#region Create XmlDocument From Files
		
		/// <summary>
		/// Each matched element's attributes are copied as well as its inner XML. A file that fails
		/// to parse is reported and skipped, and an element that fails to copy is shown and
		/// skipped. MaxValue is set to 100 but no progress is reported here.
		/// </summary>
		internal XmlDocument MakeDocument(string xPath,string[] fileNames)
		{
			XmlDocument xout = new XmlDocument();
			XmlNode rootout = xout.CreateElement("root");
			xout.AppendChild(rootout); // Создание пустого xml

			this.MaxValue = 100;
			foreach (string fileName in fileNames)
			{
				XmlDocument xin = new XmlDocument();
				xin.XmlResolver = null;
				try
				{
					xin.Load(fileName);
				}
				catch (XmlException ex)
				{
					MessageBox.Show("Ошибка чтения XML файла \"" + fileName + "\"" + ex.Message);
					continue;
				}

				foreach (XmlNode childNodeIn in xin.DocumentElement.SelectNodes(xPath))
				{
					try
					{
						var childNodeOut = xout.CreateElement(childNodeIn.Name);
						foreach(XmlAttribute attr in childNodeIn.Attributes)
						{
							QUARATOR.Core.XMLHelper.SetOrCreateAttr(childNodeOut, attr.Name, attr.Value);
						}
						
						childNodeOut.InnerXml = childNodeIn.InnerXml;
						rootout.AppendChild(childNodeOut);
					}
					catch (Exception ex)
					{
						MessageBox.Show(ex.ToString());
					}
				}
			}
			return xout;
		}
		
		#endregion
		
		#region Save loaded objects
		
		private void SaveObjects(RLoadList loadList)
		{
			// One provider and one transaction cover all objects. The script state comes from the
			// activity when it is an RBasePhaseActivity; otherwise null is passed.
			using (IRSaveProvider saveProvider = Common.REnvironment.Current.SaveProviderPool.GetProvider())
			{
				QUARATOR.Core.OperationEngine.IScriptState _scriptState = null;
				
				var ba = this.Activity as RBasePhaseActivity;
				if (ba != null)
					_scriptState = ba.ScriptState;
				saveProvider.BeginTransaction(_scriptState);
				System.Text.StringBuilder sb = new System.Text.StringBuilder();
				try
				{
					SaveObject(loadList, saveProvider, sb);
					commitAndProtocol(saveProvider, ba, sb);
				}
				catch(QUARATOR.Common.RGeneralException ge)
				{
					// For an RGeneralException, ShowErrors decides: true commits whatever was
					// saved before the error, and false rolls back. Any other exception, such as
					// the unfinished-operations check in SaveObject, is shown, and this method
					// calls neither Commit nor Rollback for it.
					if (ShowErrors(ge.ErrorCollection))
					{
						commitAndProtocol(saveProvider, ba, sb);
					}
					else
					{
						saveProvider.Rollback();
					}
				}
				catch (Exception gexp)
				{
					ShowErrors(gexp);
				}
			}
		}

		/// <summary>
		/// Commits first. The protocol text is shown to the user unless there is no phase activity
		/// or its script state hides the user interface, and it is always written to the protocol
		/// log.
		/// </summary>
		private static void commitAndProtocol(IRSaveProvider saveProvider, RBasePhaseActivity a, System.Text.StringBuilder sb) {
			saveProvider.Commit();
			if (a != null && a.ScriptState.IsHideUserInterface == false)
				REnvironment.Current.ShowMessage(sb.ToString(), "", View.Core.MessageBoxServiceButton.OK, View.Core.MessageBoxServiceImage.Information);
			REnvironment.Current.Protocol.PutMessage(Protocol.Core.RProtocolMessageTypes.Info, sb.ToString(), "комплексная загрузка");
		}

		/// <summary>
		/// Objects flagged Ignore are skipped even when they need saving. Each object gets one
		/// line: a saved object gets its type and name, tab-separated, followed by the saved
		/// marker, while a skipped one gets only the reason text. A thrown exception stops the
		/// loop, so later objects are neither saved nor listed.
		/// </summary>
		internal static void SaveObject(RLoadList loadList, IRSaveProvider saveProvider, System.Text.StringBuilder protocol) {
			int cnt = 0;
			foreach (RLoadedObject obj in loadList)
			{
				if (obj.NeedToSave && !obj.Ignore)
				{
					protocol.AppendFormat("{0}\t{1}\t", obj.ObjectType, obj.ObjectName);
					switch (obj.ObjectType)
					{
						case LoadedObjectsType.Report:
							reloadReport(obj, saveProvider);
							break;
						case LoadedObjectsType.Phase:
							// New is set true only when the ID is missing from the matching cached
							// list; the same rule applies to operations and actions.
							reloadObject(obj, saveProvider, !RPhaseList.ExistId(obj.ObjectID));
							break;
						case LoadedObjectsType.Operation:
							// An operation with unfinished instances throws here, which aborts the
							// whole load.
							cnt = LoadTypicalOperationFromXml.GetExisistingOperCount(obj.ObjectID);
							if (cnt > 0)
								throw new Exception("Существуют незавершенные типовые операции \"" + obj.BaseObject.Name + "\"\n Незавершенных операций " + cnt);
							reloadObject(obj, saveProvider, !ROperationList.ExistId(obj.ObjectID));
							break;
						case LoadedObjectsType.Action:
							reloadObject(obj, saveProvider, !RActionList.ExistId(obj.ObjectID));
							break;
						default:
							throw new NotSupportedException("Не поддерживаемый тип " + obj.ObjectType);
					}
					protocol.Append("СОХРАНЕН!");
				}
				else if (obj.Ignore)
					protocol.Append("стоит флаг проигнорировать");
				else if (!obj.NeedToSave)
					protocol.Append("не нуждается в сохранении");
				protocol.AppendLine();
			}
		}

		/// <summary>
		/// Reports are matched by their initial short name rather than by ID. A matching report is
		/// deleted first, inside the same transaction, and the loaded report is always saved with
		/// New set.
		/// </summary>
		private static void reloadReport(RLoadedObject loadOpj, IRSaveProvider provider)
		{
			if (QUARATOR.TypeManager.Report.RReportsList.ExistShortName(((RLoadedReport)loadOpj).InitialShortName, -1))
			{
				CydaLixReport report =  CydaLixReport.GetReport(((RLoadedReport)loadOpj).InitialShortName);
				report.Delete(provider);
			}
			
			loadOpj.LoadedObject.New = true;
			loadOpj.LoadedObject.NeedUserValidate = false;
			loadOpj.LoadedObject.Save(provider);
		}

		private static void reloadObject(RLoadedObject loadOpj, IRSaveProvider provider, bool new_obj)
		{
			loadOpj.LoadedObject.New = new_obj;
			loadOpj.LoadedObject.NeedUserValidate = false;
			loadOpj.LoadedObject.Save(provider);
		}
		
		#endregion
		
        /// <summary>
        /// Empty override, so the base class's OnClose logic does not run for this model.
        /// </summary>
        protected override void OnClose()
		{
		}
	}
}
