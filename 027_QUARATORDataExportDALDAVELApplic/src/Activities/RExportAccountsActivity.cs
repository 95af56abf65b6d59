/*
 * Writes the account-export XML built by the database service to a file named by the script.
 * Process calls ExportAllAccounts. That method reads the target path from PathToAccFile, runs
 * RABSExportAccountsAdapter through a save provider, and writes its XmlFileText after a
 * windows-1251 XML declaration. Failures are not rethrown; they are appended to
 * ScriptState.ErrorCollection.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Common = QUARATOR.Common;
using QUARATOR.Core.OperationEngine;
using Core = QUARATOR.Core;
using Activity = QUARATOR.Activity;
using QUARATOR.Core;
using QUARATOR.BankTopology.Applications.Activities;
using QUARATOR.Controls.RMessageBox;
using System.IO;
 

namespace QUARATOR.DataExport.DALDAVEL.Applications.Activities
{
  public class RExportAccountsActivity : Activity.Core.RNonInterfacePhaseActivity
  {

    private string m_PathToAccFile;

    public RExportAccountsActivity(IScriptState scriptState)
      : base(scriptState)
    {

      Visible = true;

    }


    protected override void OnStarting(Activity.Core.IActivityParameters parameters)
    {
      base.OnStarting(parameters);      
    }

    protected override void Process(Activity.Core.IActivityParameters parameters)
    {
           ExportAllAccounts();
    }



    private void ExportAllAccounts()
    {
      try
      {
             // A missing wrapper and a null value both collapse to an empty path, which the next
             // check rejects.
             m_PathToAccFile = PathToAccFile == null || PathToAccFile.Value == null ? string.Empty : PathToAccFile.Value.ToString();
             if(m_PathToAccFile == string.Empty)
             {
                // Thrown inside the try, so the first catch copies its error collection into the
                // script state and the exception does not escape.
                throw new Common.RGeneralException("Путь к файлу выгрузки счетов не определён.");
             }
             
             Common.IRSaveProvider provider = Common.REnvironment.Current.SaveProviderPool.GetProvider();
             RABSExportAccountsAdapter exportAccountAdapter = new RABSExportAccountsAdapter();
             exportAccountAdapter.Execute(provider);
             // Append is false, so an existing file is overwritten. Code page 1251 matches the
             // declaration written on the next line.
             StreamWriter sw = new StreamWriter(m_PathToAccFile, false, System.Text.Encoding.GetEncoding(1251));
             sw.Write("<?xml version=\"1.0\" encoding=\"windows-1251\"?>");
             sw.Write(exportAccountAdapter.XmlFileText);
             sw.Close();
             
             RMessageBox.Show("Выгрузка файла завершена успешно");

      }
      catch (Common.RGeneralException e)
      {
        ScriptState.ErrorCollection.AddRange(e.ErrorCollection);
      }
       catch (Exception exc)
      {
                // Any other exception, including I/O errors, is wrapped with the file path, stack
                // trace and message, and its errors are copied into the script state.
                Common.RGeneralException exchange = new Common.RGeneralException("Ошибка выгрузки файла: " 
                + m_PathToAccFile + " \n StackTrace: " + exc.StackTrace + ". \n Message: " + exc.Message, exc);
                ScriptState.ErrorCollection.AddRange(exchange.ErrorCollection);
      }
    }

    #region Общие свойства

    public Core.StringWrapper PathToAccFile { get; set; }
    #endregion
  }
}
