/*
 * Finds the agreements of the current operation that have reports in a print group and starts one
 * print activity per report or per row. It then writes print history and completes operation
 * documents. Init runs everything in order on one provider. First it reads the rows into
 * _printingDocuments. Then it sorts operation document IDs into completed ones and ones with a
 * missing report, and it adds errors for the missing ones. Next it groups rows by report short
 * name into parameter strings and starts child print activities through StartSimpleReportActivity.
 * Last, inside one transaction, it inserts N39 history rows via SetPrintHistory and calls
 * CompleteElement. The N39 rows written here are the ones the printOnlyFirstTime filter later
 * checks against.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using QUARATOR.Activity.Core;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Interfaces.BusinessProcessing.User;
using QUARATOR.TypeManager.ParametersVisitor;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Business.BankOperation;
using System.Data;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.TypeManager.Report;
using System.Diagnostics;
using QUARATOR.ReportGeneration;
using System.Windows;

namespace QUARATOR.ReportGeneration
{
  public class AgreePrintViewModel : RBasePhaseViewModel
  {
    /// <summary>
    /// Inserts one print-history row with the same agreement, report short name and print group
    /// columns that the printOnlyFirstTime NOT EXISTS filter in Init matches on, so a row written
    /// here hides that report for that agreement on the next first-time-only run.
    /// </summary>
    static string _printHistorySql = "insert into N39(N39AGID, N39DCFC,    N39DCFG,         N39DNUM,     N39DATE,  N39SEID)" +
                                        "values(:AGID,  :ReportName, :PRINTGROUP, :AgreeNumber, sysdate, :SEID)";

    private RListCollectionView _printingDocumentsView;
    /// <summary>
    /// Created lazily on first read, wrapping the _printingDocuments collection that Init fills.
    /// </summary>
    public RListCollectionView PrintingDocumentsView
    {
      get
      {
        if (_printingDocumentsView == null)
          _printingDocumentsView = new RListCollectionView(_printingDocuments);
        return _printingDocumentsView;
      }
    }
    private ObservableCollection<printData> _printingDocuments = new ObservableCollection<printData>();
    //
    //конструктор модели вида
    //
    public AgreePrintViewModel(IActivity A)
      : base(A)
    {
    }

    /// <summary>
    /// A null copies value means each row takes its copy count from the T34 COPYES column. A
    /// non-null value overrides every row. An empty result terminates the activity before anything
    /// is printed or recorded, and in that case Visibility is left unchanged.
    /// </summary>
    public void Init(int printGroup, bool printSecondaryObjects, bool printOnlyFirstTime, decimal? copies,
                      NumberWrapper outputMode, StringWrapper outputDevice)
    {
      // The same provider serves the select, the history inserts and the transaction that
      // completes the documents, so all of them share one connection.
      using (var pConnection = REnvironment.Current.SaveProviderPool.GetProvider())
      {
        // One row per agreement and report: the operation's N02 rows are tied to agreements in
        // N30, and the agreement type is matched to T34 report settings of the requested print
        // group, with R04 supplying the full report name.
        string sql = "SELECT" +
            "  N02SEID" +
            "  , N02OPID" +
            "  , N30AGID  AS  AGID" +
            "      ,T34DCFC  AS  SHORTNAME " +
            ",T34NOHC  AS  COPYES" +
            "    ,R04NAME  AS  REPORTNAME " +
            "FROM     N30, T34, N02, R04" +
            "  WHERE    " +
            " N02OPID = :OPID" +
            " AND" +
            "        T34DCFC = R04RNSM " +
            " AND" +
            "     T34AGRC = N30AGTP" +
            " AND" +
            "      T34DCFG = :PRINTGROUP";

        // The SEID filter and its bound parameter are added under the same condition, so the SQL
        // text and the parameter list stay in step.
        if (ScriptState.SEID != null)
          sql += " and " + " N02SEID = :SEID ";
        // Chooses whether the agreement is taken from the operation's secondary object columns or
        // from its document columns, both restricted to the same two object types.
        if (printSecondaryObjects)
          sql += " AND N30AGID = N02SDID AND N02SDTP IN (101, 109) ";
        else
          sql += " AND N30AGID = N02DCID AND N02DCTP IN (101, 109)";

        if (printOnlyFirstTime)
          sql += " AND not " +
                " EXISTS" +
                " (SELECT *" +
                " FROM N39" +
                "  WHERE" +
                " N39AGID = N30AGID" +
                "        AND N39DCFG = T34DCFG" +
                "        AND N39DCFC = T34DCFC" +
                ")";

        RBaseCommand comm = new RBaseCommand(sql);
        comm.Parameters.Add("OPID", ScriptState.OPID);
        comm.Parameters.Add("PRINTGROUP", printGroup);
        if (ScriptState.SEID != null)
          comm.Parameters.Add("SEID", ScriptState.SEID);


        using (IDataReader reader = pConnection.ExecuteReader(comm.SQL, comm.Parameters))
          while (reader.Read())
          {
            printData pd = new printData();
            // Each column is copied only when not DBNull, so a missing value leaves the printData
            // default: zero for IDs, an empty string for names.
            object val = reader["REPORTNAME"];
            if (val != DBNull.Value)
              pd.FullName = val.ToString();
            val = reader["N02SEID"];
            if (val != DBNull.Value)
              pd.Seid = Convert.ToDecimal(val);
            val = reader["N02OPID"];
            if (val != DBNull.Value)
              pd.Opid = Convert.ToDecimal(val);

            val = reader["AGID"];
            if (val != DBNull.Value)
              pd.Agid = Convert.ToDecimal(val);

            val = reader["SHORTNAME"];
            if (val != DBNull.Value)
              pd.ShortName = val.ToString();

            // A caller-supplied count is cast from decimal to int, which truncates toward zero
            // (2.7 becomes 2) and throws OverflowException when it is outside the int range.
            if (copies == null)
            {
              val = reader["COPYES"];
              if (val != DBNull.Value)
                pd.Copies = Convert.ToInt32(val);
            }
            else
              pd.Copies = (int)(decimal)copies;

            // Setting ShortName above already computed ExistReport. A row whose SHORTNAME was
            // DBNull never ran that setter and keeps ExistReport false.
            _printingDocuments.Add(pd);

          }

        if (_printingDocuments.Count == 0)
        {
          Activity.Terminate();
          return;
        }
        //запускаем печать
        List<decimal> completedDocs = new List<decimal>();
        // Keyed by operation document ID (Seid). One missing report among several rows for the
        // same Seid moves that Seid from completedDocs into this dictionary, so only documents
        // whose every report exists get completed. For example, Seid 7 with report A found and
        // report B missing first goes into completedDocs, then is removed and recorded with B's
        // short name.
        Dictionary<decimal, string> notExistReport = new Dictionary<decimal, string>();

        foreach (var pd in _printingDocuments)
        {
          if (notExistReport.ContainsKey(pd.Seid))
            continue;
          if (completedDocs.Contains(pd.Seid))
          {
            if (!pd.ExistReport)
            {
              completedDocs.Remove(pd.Seid);
              notExistReport.Add(pd.Seid, pd.ShortName);
            }
          }
          else
            if (!pd.ExistReport)
              notExistReport.Add(pd.Seid, pd.ShortName);
            else
              completedDocs.Add(pd.Seid);
        }
        //добавление ошибок по неопределенным отчетам
        foreach (IOperationDocument od in ScriptState.OperationDocuments)
        {
          // Only the first missing report name found for a document goes into its error text.
          if (notExistReport.ContainsKey(od.ID))
            od.Errors.Add(new RError("Не найден отчет " + notExistReport[od.ID]));
        }

        // Each tuple holds the first row seen for a report short name, plus the growing DocumentID
        // and Операция value lists that later rows with the same short name append to.
        var reportsList = new List<Tuple<printData, StringBuilder, StringBuilder>>();

        //бежим по отчетам, которые необходимо запустить
        foreach (var pd in _printingDocuments)
        {
          //проверка существования отчета
          if (notExistReport.ContainsKey(pd.Seid))
            continue;

          // Fresh builders for each row. They only end up in use when this row is the first for
          // its report or the report runs once per agreement.
          StringBuilder agreeIds = new StringBuilder();
          StringBuilder operIds = new StringBuilder();
          bool runByEachAgree = false;
          Tuple<printData, StringBuilder, StringBuilder> repTupl = null;
          // Only reports that accept several values were added to reportsList, so a single-value
          // report is never found here and is looked up and started again for every row.
          foreach (var item in reportsList)
          {
            if (item.Item1.ShortName == pd.ShortName)
            {
              repTupl = item;
              break;
            }
          }

          if (repTupl == null)
          {
            // The report is loaded only to inspect its parameters. A parameter prefix is written
            // only when the report declares that parameter, and a parameter limited to one value
            // forces a separate run for each row.
            CydaLixReport report = CydaLixReport.GetReport(pd.ShortName);
            if (report.Parameters.FindByName("DocumentID") != null)
            {
              if (((IParameterMetaData)report.Parameters.FindByName("DocumentID")).OnlyOneValue)
              {
                runByEachAgree = true;
                REnvironment.Current.Protocol.PutDebugMessage(string.Format("В  отчете \"{0}\" параметр \"DocumentID\" имеет только одно значение следовательно отчет будет запущен по каждому договору", pd.ShortName));
              }
              agreeIds.Append("DocumentID=");
            }
            if (report.Parameters.FindByName("Операция") != null)
            {
              if (((IParameterMetaData)report.Parameters.FindByName("Операция")).OnlyOneValue)
              {
                runByEachAgree = true;
                REnvironment.Current.Protocol.PutDebugMessage(string.Format("В  отчете \"{0}\" параметр \"Операция\" имеет только одно значение следовательно отчет будет запущен по каждому договору", pd.ShortName));
              }
              operIds.Append("Операция=");
            }
            // Thrown outside the try block below, so it leaves Init after any child activities
            // already started, and without history rows or completed documents.
            if (agreeIds.Length == 0 && operIds.Length == 0)
              throw new Exception(string.Format("В отчете {0} Не найдены параметры DocumentID или Операция", pd.ShortName));

            repTupl = new Tuple<printData, StringBuilder, StringBuilder>(pd, agreeIds, operIds);
            // Per-row reports are kept out of the list, so their builders hold this row's IDs
            // only.
            if (!runByEachAgree)
              reportsList.Add(repTupl);
          }

          // A builder is non-empty only if its prefix was written, so IDs go only to parameters
          // the report has. Two rows of one multi-value report with Agid 10 and 11 and Opid 5 give
          // "DocumentID=10,11," and "Операция=5,5,".
          if (repTupl.Item2.Length > 0)
          {
            repTupl.Item2.Append(pd.Agid);
            repTupl.Item2.Append(',');
          }
          if (repTupl.Item3.Length > 0)
          {
            repTupl.Item3.Append(pd.Opid);
            repTupl.Item3.Append(',');
          }

          if (runByEachAgree)
          {
            REnvironment.Current.Protocol.PutDebugMessage(string.Format("Отчет \"{0}\" запускается   договору  {1}", pd.ShortName, pd.Agid));
            StartSimpleReportActivity(outputMode, outputDevice, repTupl);
          }
        }


        // Multi-value reports start only after every row has been appended, so each one runs once
        // with the complete ID lists.
        foreach (var repTupl in reportsList)
          StartSimpleReportActivity(outputMode, outputDevice, repTupl);

        //проставление статутов 
        try
        {
          // History rows and document completion are committed together, and any failure rolls
          // back both; the print activities started above are not part of this transaction.
          pConnection.BeginTransaction(ScriptState);
          //запись в печатаемые договора
          foreach (var pd in _printingDocuments)
          {
            // Rows whose operation document has a missing report get no history row, even when
            // their own report exists.
            if (notExistReport.ContainsKey(pd.Seid))
              continue;

            SetPrintHistory(printGroup, pd, pConnection);
          }
          //на второй проход выставляются статусы операциям
          foreach (decimal decSeid in completedDocs)
          {
            // Only the first operation document with a matching ID is completed for each Seid.
            foreach (IOperationDocument od in ScriptState.OperationDocuments)
              if (od.ID == decSeid)
              {
                od.CompleteElement(pConnection);
                break;
              }
          }

          pConnection.Commit();
        }
        catch (Exception exc)
        {
          // The exception is shown rather than rethrown, so Init still goes on to collapse the
          // view.
          pConnection.Rollback();
          REnvironment.Current.ShowExceptionMessage(exc);
        }


        Visibility = System.Windows.Visibility.Collapsed;
      }
    }

    /// <summary>
    /// One row of the Init query. Seid is the operation document ID used for grouping, Opid the
    /// operation, Agid the agreement.
    /// </summary>
    class printData
    {
      decimal _seid;
      decimal _opid;
      decimal _agid;


      string _fullName = string.Empty;

      string _shortName = string.Empty;

      int _copies;

      public decimal Seid
      {
        get { return _seid; }
        set { _seid = value; }
      }
      public decimal Opid
      {
        get { return _opid; }
        set { _opid = value; }
      }
      public decimal Agid
      {
        get { return _agid; }
        set { _agid = value; }
      }

      public string FullName
      {
        get { return _fullName; }
        set { _fullName = value; }
      }
      public bool ExistReport { get; private set; }

      public string ShortName
      {
        get { return _shortName; }
        set
        {
          _shortName = value;
          // Recomputed on every assignment, so ExistReport always reflects the current short name.
          ExistReport = RReportsList.ExistShortName(_shortName, -1);
        }
      }
      public int Copies
      {
        get { return _copies; }
        set { _copies = value; }
      }

      public override string ToString()
      {
        return FullName;
      }
    }
    #region Методы приватные
    /// <summary>
    /// Joins the agreement list and the operation list with a semicolon after trimming the trailing
    /// commas. For "DocumentID=10,11," and "Операция=5,5," the report parameters become
    /// "DocumentID=10,11;Операция=5,5". If the report has only DocumentID, the result is
    /// "DocumentID=10,11;".
    /// </summary>
    private void StartSimpleReportActivity(NumberWrapper outputMode, StringWrapper outputDevice, Tuple<printData, StringBuilder, StringBuilder> repTupl)
    {
      string AgStr = repTupl.Item2.ToString().TrimEnd(',');
      string recStr = ";";
      string opStr = repTupl.Item3.ToString().TrimEnd(',');
      string parStr = AgStr + recStr + opStr.Trim(';');

      // Copies, output mode and device come from the tuple's first row and the Init arguments, so
      // every row merged into one report prints with the first row's copy count.
      ActivityParameters aCollection = new ActivityParameters();
      aCollection.Add(new RNamedNullableValue("OutputMode", outputMode));
      aCollection.Add(new RNamedNullableValue("OutputDeviceName", outputDevice));
      aCollection.Add(new RNamedNullableValue("ИмяОтчета", new StringWrapper(repTupl.Item1.ShortName)));
      aCollection.Add(new RNamedNullableValue("ПараметрыОтчета", new StringWrapper(parStr)));
      aCollection.Add(new RNamedNullableValue("Copies", new NumberWrapper(repTupl.Item1.Copies)));



      // Started as a child of this activity with the same script state.
      SimpleRecordsPrintActivity simpleReportPrintActivity = new SimpleRecordsPrintActivity(ScriptState);
      StartChildActivity(simpleReportPrintActivity, aCollection);
    }
    /// <summary>
    /// запись в историю печати отчетов по договорам
    /// </summary>
    /// <param name="printGroup"></param>
    /// <param name="pd"></param>
    /// <param name="pConnection"></param>
    private static void SetPrintHistory(int printGroup, printData pd, IRSaveProvider pConnection)
    {
      // The SQL text is passed directly to ExecuteDml together with the command's parameters,
      // which are bound by the names used in _printHistorySql.
      RBaseCommand insertCommand = new RBaseCommand(_printHistorySql);
      insertCommand.Parameters.Add("SEID", pd.Seid);
      insertCommand.Parameters.Add("AGID", pd.Agid);
      insertCommand.Parameters.Add("ReportName", pd.ShortName);
      insertCommand.Parameters.Add("PRINTGROUP", printGroup);
      insertCommand.Parameters.Add("AgreeNumber", "");

      pConnection.ExecuteDml(_printHistorySql, insertCommand.Parameters);
    }

    #endregion
  }
}
