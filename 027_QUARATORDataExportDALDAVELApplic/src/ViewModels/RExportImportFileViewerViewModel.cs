/*
 * Backs the file viewer window. The constructor reads ClobId and FileName from its activity and
 * builds the title. ClobObject loads the stored large string through the business object factory
 * on first use. ClobObjectValue returns that text indented when it parses as XML, and raw
 * otherwise. The close command delegates to the base CloseCommand.
 */
using Common = QUARATOR.Common;
using QUARATOR.Core.OperationEngine;
using System;
using QUARATOR.Controls.RMessageBox;
using Activity = QUARATOR.Activity;
using QUARATOR.ViewModel.Core;
using QUARATOR.DataExport.DALDAVEL.Applications.Activities;
using System.Xml.Linq;
using System.Windows;
using QUARATOR.DataExport.DALDAVEL.Applications.Views;
using QUARATOR.Activity.Core;
using QUARATOR.BusinessFactory;


namespace QUARATOR.DataExport.DALDAVEL.Applications.ViewModels
{
  /// <summary>
  /// Модель представления для активности "Просмотр содержимого файла".
  /// </summary>
  public class RExportImportFileViewerViewModel :  QUARATOR.ViewModel.Core.RBaseEditablePhaseViewModel
  {
    /// <summary>
    /// Идентификатор разбираемого файла
    /// </summary>
    private decimal m_ClobId;

    /// <summary>
    /// Объект, содержащий информация о текущем файле
    /// </summary>
    private Common.RLargeStringObject m_ClobObject = null;
    
    private string m_FileName;

    /// <summary>
    /// Конструктор
    /// </summary>
    public RExportImportFileViewerViewModel(IActivity activity)
      : base(activity)
    {
      // The cast throws if the activity is of another type. A missing ClobId becomes -1, and a
      // missing FileName becomes an empty string, which selects the generic title.
      RExportImportFileViewerActivity clobFileViewerActivity = (RExportImportFileViewerActivity)Activity;
      m_ClobId = clobFileViewerActivity.ClobId == null || clobFileViewerActivity.ClobId.Value == null ? -1 : clobFileViewerActivity.ClobId.Value.Value;
      m_FileName = clobFileViewerActivity.FileName == null || clobFileViewerActivity.FileName.Value == null ? string.Empty : clobFileViewerActivity.FileName.Value.ToString();
      Title = m_FileName != string.Empty ? "Просмотр содержимого файла - " + m_FileName : "Просмотр содержимого сообщения";
    }

    #region Свойства, Команды
        /// <summary>
    /// Объект, типа RLargeStringObject, отображающего сообщение из банка.
    /// </summary>
    public Common.RLargeStringObject ClobObject
    {
      get
      {
        // The object is loaded on first read and cached. The setter replaces the cache and raises
        // the change notification; the lazy load does not raise it.
        if (m_ClobObject == null)
          m_ClobObject = RBusinessObjectFactory.Current.GetObject(m_ClobId, typeof (Common.RLargeStringObject))
            as Common.RLargeStringObject;

        return m_ClobObject;
      }
      set
      {
        m_ClobObject = value;
        RaisePropertyChanged<Common.RLargeStringObject>(() => ClobObject);
      }
    }

    /// <summary>
    /// Содержимое сообщения из банка, с отступами между тегами в соответствии с уровнем вложенности.
    /// </summary>
    public string ClobObjectValue
    {
      get
      {
        string clobValue = string.Empty;

        try
        {
          // XElement.Parse followed by ToString re-serialises the XML with indentation. A parse
          // failure is swallowed and leaves the empty string.
          clobValue = XElement.Parse(ClobObject.Value).ToString();
        }
        catch (Exception)
        {
        }

        // Falls back to the raw text, for example plain text or a fragment with two root elements
        // that XElement cannot parse.
        if (clobValue == string.Empty)
        {
          clobValue = ClobObject.Value.ToString();
        }


        return clobValue;

      }
     }  


    private void closeForm()
    {
      CloseCommand.Execute(null);
    }

    /// <summary>
    /// Закрыть окно просмотра
    /// </summary>
    public System.Windows.Input.ICommand СloseFormCommand
    {
        get
        {
           // Each get builds a new command instance, and each one runs the base CloseCommand with
           // a null parameter.
           return new QUARATOR.Core.RDelegateCommand
                   (() => 
                   {
                      closeForm();
                   }
                   );
        }
    }
    #endregion
  }
}
