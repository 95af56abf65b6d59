/*
 * Lets the user pick OperDocXML files and imports every operation document in them. The file
 * dialog runs in the constructor. onStarting then either ends the activity when the dialog was
 * cancelled, or merges the OperDocList contents of all files into one in-memory document and hands
 * each OperDoc node to LoadOperDocFromXml while updating the progress texts. The conflict decision
 * and repeat flag returned for one node are passed into the next. All log lines and errors are
 * shown in one message before the activity terminates.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Threading;
using System.Xml;
using Microsoft.Win32;
using QUARATOR.Activity.Core;
using QUARATOR.Common;
using QUARATOR.CoreActivities.ProgressBar;
using QUARATOR.TypeManager;
using QUARATOR.View.Core;

namespace QUARATOR.Activity.TypeManager
{
  internal class LoadOperDocFromXmlModel : RProgressBarModel
  {
    private OpenFileDialog dlg = new OpenFileDialog();
    private bool _ret;
    /// <summary>
    /// Static, so the remembered folder is shared by all instances for the life of the process; it
    /// holds the folder the dialog was opened with.
    /// </summary>
    private static string _last_Directory;

    public LoadOperDocFromXmlModel(IActivity Activity)
      : base(Activity)
    {
      this.Title = "Процесс загрузки операционных документов";
      this.dlg.RestoreDirectory = true;
      this.dlg.Filter = "OperDocXML |*.OperDocXML";
      this.dlg.DefaultExt = "OperDocXML";
      this.dlg.Multiselect = true;
      string directoryName = LoadOperDocFromXmlModel._last_Directory;
      if (string.IsNullOrWhiteSpace(directoryName))
      {
        // DirOPERATIONS is read only when no folder is remembered; a missing setting is reported,
        // but the dialog still opens.
        try
        {
          Helper.GetConfigFileDirectory("DirOPERATIONS", out directoryName);
        }
        catch
        {
          REnvironment.Current.ShowExceptionMessage(new Exception("В конфигурационном файле не определен праметр DirOPERATIONS"));
        }
      }
      if (!string.IsNullOrEmpty(directoryName) && !System.IO.Directory.Exists(directoryName))
      {
        REnvironment.Current.ShowExceptionMessage(new Exception("В конфигурационном файле в параметре  DirOPERATIONS определена не существующая директория " + directoryName));
        directoryName = string.Empty;
      }
      this.dlg.InitialDirectory = directoryName;
      bool? dialogResult = this.dlg.ShowDialog();
      // True unless the dialog returned true, so closing or cancelling it marks the run to be
      // ended in onStarting.
      if (!dialogResult.GetValueOrDefault() || !dialogResult.HasValue)
        this._ret = true;
      LoadOperDocFromXmlModel._last_Directory = directoryName;
    }

    public override void onStarting()
    {
      base.onStarting();
      if (this._ret)
      {
        this.Activity.Terminate();
      }
      else
      {
        XmlDocument document = new XmlDocument();
        XmlNode node = document.CreateElement("root");
        document.AppendChild(node);
        string strErr = string.Empty;
        this.MaxValue = 100;
        foreach (string fileName in this.dlg.FileNames)
        {
          XmlDocument xmlDocument = new XmlDocument();
          try
          {
            xmlDocument.Load(fileName);
          }
          catch (XmlException ex)
          {
            MessageBox.Show("Ошибка чтения XML из файла \"" + fileName + "\"" + ex.Message);
            continue;
          }
          foreach (XmlNode selectNode in xmlDocument.DocumentElement.SelectNodes("//OperDocList"))
          {
            try
            {
              XmlNode newChild = document.CreateElement(selectNode.Name);
              // Only the inner XML is copied into a new element of the merged document, because a
              // node from one XmlDocument cannot be appended to another directly.
              newChild.InnerXml = selectNode.InnerXml;
              node.AppendChild(newChild);
            }
            catch (Exception ex)
            {
              MessageBox.Show(ex.ToString());
            }
          }
        }
        XmlNodeList OperList = document.DocumentElement.SelectNodes("//OperDoc");
        this.MaxValue = OperList.Count;
        int I = 0;
        // Runs the import on the application dispatcher, which the conflict dialog's window needs;
        // an exception stops the remaining nodes and only its message goes into the report.
        System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Delegate) new Action(() =>
    {
          try
          {
            ConflictResult conflictResult = ConflictResult.Cancel;
            bool repeat = false;
            foreach (XmlNode operNode in OperList)
            {
              LoadOperDocFromXml operDocFromXml = new LoadOperDocFromXml(operNode, repeat, conflictResult);
              // Stops when a node reports Cancel while the repeat flag from the previous node is
              // set; a Cancel with repeat off only skips this node.
              if (operDocFromXml.ConflictResult == ConflictResult.Cancel && repeat)
                break;
              conflictResult = operDocFromXml.ConflictResult;
              repeat = operDocFromXml.Repeat;
              if (!string.IsNullOrEmpty(operDocFromXml.ErrorLog))
                strErr = strErr + operDocFromXml.ErrorLog + "\n";
              this.Text1 = " " + (object) I + " из " + (object) this.MaxValue;
              this.Text2 = operDocFromXml.OperDoc == null ? "" : "\"" + operDocFromXml.OperDoc.Name + "\" (" + (object) operDocFromXml.LoadedId + ")";
              this.Progress = I;
              ++I;
            }
          }
          catch (Exception ex)
          {
            strErr += ex.Message;
          }
        }));
        if (!string.IsNullOrEmpty(strErr))
        {
          MessageBox.Show(strErr);
        }
        this.Activity.Terminate();
      }
    }
  }
}
