using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Xml;
using QUARATOR.Activity.Core;
using QUARATOR.Business.Financial;
using QUARATOR.Common;
using QUARATOR.View.Core;

namespace QUARATOR.Activity.TypeManager
{
  /// <summary>
  /// Exports the selected typical operation documents into one file, in the form that
  /// LoadOperDocFromXmlModel reads back: an &lt;OperDocList&gt; root holding one &lt;OperDoc&gt;
  /// element per document.
  /// </summary>
  public class OperDocToXmlModel : ObjectToFile
  {
    public OperDocToXmlModel(IActivity activity, List<decimal> selectedItems)
      : base(activity, selectedItems)
    {
      this.defaultExt = "OperDocXML";
      this.saveFileDialog.Filter = this.defaultExt + " |*." + this.defaultExt;
      this.saveFileDialog.DefaultExt = this.defaultExt;
      this.Title = "Процесс выгрузки операционных документов в Файл";
      this.saveFileDialog.InitialDirectory = Helper.GetСonfigFileDirectorySafety("DirOPERATIONS");
      // One document gives its name to the file; several give their IDs.
      if (selectedItems.Count == 1)
      {
        string name = CutOperDoctList.GetName(selectedItems[0]);
        this.saveFileDialog.FileName = Helper.GetCorrectFileName(string.IsNullOrEmpty(name) ? selectedItems[0].ToString() : name) + "." + this.defaultExt;
      }
      else
        this.saveFileDialog.FileName = this.FormFileName();
      if (this.saveFileDialog.ShowDialog() == true)
        this.FileName = this.saveFileDialog.FileName;
    }

    public override void onStarting()
    {
      base.onStarting();
      if (!string.IsNullOrEmpty(this.FileName))
      {
        this.MaxValue = this.items.Count;
        XmlDocument document = new XmlDocument();
        string errorString = this.AppendDocuments(document);
        this.FileWrite(this.FileName, new StringBuilder(document.OuterXml));
        if (!string.IsNullOrEmpty(errorString))
          MessageBox.Show(errorString, "Не удалось выгрузить операционные документы", MessageBoxButton.OK, MessageBoxImage.Warning);
      }
      if (this.Activity != null)
        this.Activity.Terminate();
    }

    /// <summary>
    /// Fills the document with the XML of each selected operation document as the database gives
    /// it. A document that fails is named in the returned text and the others are still exported.
    /// </summary>
    private string AppendDocuments(XmlDocument document)
    {
      XmlNode root = document.AppendChild(document.CreateElement("OperDocList"));
      string errorString = string.Empty;
      int i = 0;
      using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
      {
        foreach (decimal id in this.items)
        {
          if (this.interputed)
            break;
          try
          {
            XmlDocument operDoc = new XmlDocument();
            operDoc.LoadXml(RTypicalOperationDocument.ToXml(id, provider));
            foreach (XmlNode node in operDoc.SelectNodes("//OperDoc"))
              root.AppendChild(document.ImportNode(node, true));
            this.Text2 = "Выгружен операционный документ \"" + CutOperDoctList.GetName(id) + "\"";
          }
          catch (Exception ex)
          {
            errorString = errorString + "Операционный документ " + id + ": " + ex.Message + "\n";
          }
          ++i;
          this.Progress = i;
          this.Text1 = "Выгружено " + i + " из " + this.MaxValue;
        }
      }
      return errorString;
    }
  }
}
