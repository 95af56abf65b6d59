/*
 * Imports one typical operation document from an XML node, all inside the constructor. It reads ID
 * and Name, looks the ID up in CutOperDoctList, and then saves the node as new, asks the user
 * through the conflict dialog, or applies a result carried over from an earlier node. Saving and
 * replacing each run in one save-provider transaction that save commits; failures roll back and
 * show a message. The caller reads Repeat and ConflictResult back so a decision can be reused for
 * the next node.
 */
using System;
using System.Windows;
using System.Xml;
using QUARATOR.Business.Financial;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.TypeManager;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Activity.TypeManager
{
  public class LoadOperDocFromXml
  {
    private decimal _loadedId;
    private string _tup;
    /// <summary>
    /// Collects one line per saved or deleted document; the caller shows it at the end.
    /// </summary>
    public string ErrorLog = string.Empty;

    public bool Repeat { get; private set; }

    public ConflictResult ConflictResult { get; private set; }

    public decimal LoadedId
    {
      get
      {
        return this._loadedId;
      }
      set
      {
        this._loadedId = value;
      }
    }

    public RTypicalOperationDocument OperDoc { get; private set; }

    public LoadOperDocFromXml(XmlNode xml, bool repeat, ConflictResult conflictResult)
      {
      string name = string.Empty;
      this._tup = xml.Attributes["TypeID"].Value;
      this.Repeat = repeat;
      this.ConflictResult = conflictResult;
      try
      {
        // A missing or non-numeric ID throws here; the outer catch shows the exception and leaves
        // OperDoc null.
        this._loadedId = Convert.ToDecimal(xml.Attributes["ID"].Value);
        bool hasName = true;
        try
        {
          name = xml.Attributes["Name"].Value;
        }
        catch
        {
          // A node with no Name gets a generated unique "noName_N" name; hasName then stops the
          // dialog from overwriting that name.
          hasName = false;
          XmlAttribute xmlAttribute = xml.OwnerDocument.CreateAttribute("Name");
          xmlAttribute.Value = this.GetNewName("noName");
          xml.Attributes.Append(xmlAttribute);
        }
        bool isUserDefined = this._loadedId > 10000M;
        // The list is reloaded before the lookup so documents saved for earlier nodes in the same
        // run are found.
        CutOperDoctList.Reload();
        CutObject existing = CutOperDoctList.GetById(this._loadedId);
        REnvironment.Current.Protocol.PutDebugMessage(string.Format("Загрузка Операционного документа id={0} имя={1}", (object) this._loadedId, (object) name));
        if (existing != null)
        {
          REnvironment.Current.Protocol.PutDebugMessage(string.Format("В базе есть операционный документ с таким же ID id={0} имя={1} пользовательский={2}", (object) existing.ID, (object) existing.Name, (object) isUserDefined));
          // The dialog appears only when no earlier decision is being repeated; with repeat set,
          // the passed-in ConflictResult is used as is.
          if (!repeat)
          {
            Window window = (Window) new ConflictOperDocDialog();
            ConflictOperDocDialogModel docDialogModel = new ConflictOperDocDialogModel(window, name, this._loadedId);
            window.Topmost = true;
            window.ShowDialog();
            if (docDialogModel.Result == ConflictResult.MadeNew)
            {
              // Without a manual ID the node's ID is written as "0" instead of the conflicting
              // one; only nodes that came with a Name take the dialog's name.
              if (docDialogModel.SetIDManual)
                xml.Attributes["ID"].Value = docDialogModel.ID.ToString();
              else
                xml.Attributes["ID"].Value = "0";
              if (hasName)
                xml.Attributes["Name"].Value = docDialogModel.Name;
              this.saveOperDoc(xml);
              return;
            }
            else
            {
              // Any result other than MadeNew is handed back to the caller together with Repeat,
              // and the switch below acts on it.
              this.Repeat = docDialogModel.Repeat;
              this.ConflictResult = docDialogModel.Result;
            }
          }
          // Only Cancel and ChangeExisting have cases, so a carried-over MadeNew matches neither
          // and the node is not saved.
          switch (this.ConflictResult)
          {
            case ConflictResult.Cancel:
              return;
            case ConflictResult.ChangeExisting:
              // ChangeExisting replaces the existing record: it is loaded, removed, then recreated from
              // the XML.
              this.ReloadConditionTree(xml, this._loadedId);
              break;
          }
        }
        else
          this.saveOperDoc(xml);
      }
      catch (Exception ex)
      {
        REnvironment.Current.ShowExceptionMessage(ex);
      }
    }

    /// <summary>
    /// Replaces the stored document with the node's content: the current record is loaded by ID,
    /// then deleted and rebuilt from the XML on one provider. The commit in save therefore covers
    /// both the delete and the insert.
    /// </summary>
    private void ReloadConditionTree(XmlNode xml, decimal Id)
      {
      try
      {
        this.OperDoc = new RTypicalOperationDocument();
        this.OperDoc.ID = Id;
        this.OperDoc.New = false;
        this.OperDoc.Load();
      }
      catch (Exception ex)
      {
        // If the record cannot be loaded, the exception is only logged and the XML is saved as a
        // new document in its own transaction.
        REnvironment.Current.Protocol.PutExceptionMessage(new Exception("Не могу загрузить   " + (object) Id + " для удаления возможно он удален! Без рассылки сообщений", ex));
        this.OperDoc = new RTypicalOperationDocument();
        this.saveOperDoc(xml);
      }
      using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
      {
        provider.BeginTransaction((QUARATOR.Core.OperationEngine.IScriptState) null);
        // On failure delete has already rolled back and shown the error, so the replacement is
        // skipped.
        if (!this.delete(provider))
          return;
        this.OperDoc = new RTypicalOperationDocument();
        this.OperDoc.LoadFromXmlNode(xml);
        this.save(provider);
      }
    }

    private void saveOperDoc(XmlNode xml)
      {
      this.OperDoc = new RTypicalOperationDocument();
      this.OperDoc.LoadFromXmlNode(xml);
      using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
      {
        provider.BeginTransaction((QUARATOR.Core.OperationEngine.IScriptState) null);
        this.save(provider);
      }
    }

    /// <summary>
    /// The cached list is reloaded and the log line added before Commit. Any exception rolls back
    /// and is shown rather than rethrown, so the caller carries on with the next node.
    /// </summary>
    private void save(IRSaveProvider pConnection)
      {
      try
      {
        this.OperDoc.Save(pConnection);
        CutOperDoctList.Reload();
        this.ErrorLog = this.ErrorLog + "Типовой операционный документ \"" + this.OperDoc.Name + "\" сохранен \n";
        pConnection.Commit();
      }
      catch (RDBSavedException ex)
      {
        pConnection.Rollback();
        string errorText = string.Empty;
        foreach (IError error in ex.ErrorCollection)
          errorText = errorText + error.Text + "\n";
        REnvironment.Current.ShowExceptionMessage(new Exception("Ошибка сохранения Типового операционного документа \"" + this.OperDoc.Name + "\"\n" + errorText));
      }
      catch (Exception ex)
      {
        pConnection.Rollback();
        REnvironment.Current.ShowExceptionMessage(new Exception("Ошибка сохранения Типового операционного документа\"" + this.OperDoc.Name + "\"\n", ex));
      }
    }

    private bool delete(IRSaveProvider pConnection)
      {
      bool deleted = false;
      try
      {
        string name = this.OperDoc.Name;
        this.OperDoc.Delete(pConnection);
        // The document is removed from RConditionTreeList as well as from the database.
        RConditionTreeList.Delete((RObject) this.OperDoc);
        this.ErrorLog = this.ErrorLog + "Дерево  \"" + name + "\" удален \n";
        deleted = true;
      }
      catch (RDBSavedException ex)
      {
        pConnection.Rollback();
        string errorText = string.Empty;
        foreach (IError error in ex.ErrorCollection)
          errorText = errorText + error.Text + "\n";
        REnvironment.Current.ShowExceptionMessage(new Exception("Ошибка удаления Типового операционного документа \"" + this.OperDoc.Name + "\"\n" + errorText));
      }
      catch (Exception ex)
      {
        pConnection.Rollback();
        REnvironment.Current.ShowExceptionMessage(new Exception("Ошибка удаления Типового операционного документа \"" + this.OperDoc.Name + "\"\n", ex));
      }
      return deleted;
    }

    private string GetNewName()
      {
      int suffix = 1;
      string name;
      do
      {
        name = this.OperDoc.Name + "_" + (object) suffix;
        ++suffix;
      }
      while (RConditionTreeList.ExistName(name, new Decimal(-1)));
      return name;
    }

    /// <summary>
    /// Appends _1, _2 and so on until RConditionTreeList has no such name; for "noName" with
    /// "noName_1" already taken, it returns "noName_2".
    /// </summary>
    private string GetNewName(string name)
      {
      int suffix = 1;
      string candidate;
      do
      {
        candidate = name + "_" + (object) suffix;
        ++suffix;
      }
      while (RConditionTreeList.ExistName(candidate, new Decimal(-1)));
      return candidate;
    }
  }
}
