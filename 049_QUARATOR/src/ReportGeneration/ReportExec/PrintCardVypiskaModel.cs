/*
 * View model for choosing one card of an agreement and printing its statement. Init reads the
 * agreement code and client name, then the agreement's cards, and selects the first card. The OK
 * command stays disabled until a card is selected. When run, it builds a parameter string from the
 * card number and any dates that are set, and starts an RBaseReportActivity as a child. When that
 * child terminates, errors collected in this model are shown and then cleared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.ViewModel.Core;
using System.Data;
using QUARATOR.TypeManager.Report;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Activity.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Business.BankOperation;

namespace QUARATOR.ReportGeneration.ReportExec
{
  public class PrintCardVypiskaModel : RBaseEditablePhaseViewModel
  {
    #region Свойства
    /// <summary>
    /// свойство со значением даты начала периода
    /// </summary>
    private DateTime? _dateBegin;
    public DateTime? DateBegin
    {
      get { return _dateBegin; }
      set
      {
        _dateBegin = value;
        RaisePropertyChanged(() => DateBegin);
      }
    }

    /// <summary>
    /// свойство со значением даты окончания периода
    /// </summary>
    private DateTime? _dateEnd;
    public DateTime? DateEnd
    {
      get
      {
        return _dateEnd;
      }
      set
      {
        _dateEnd = value;
        RaisePropertyChanged(() => DateEnd);
      }
    }

    private DateTime? _dateRealForm;
    /// <summary>
    /// Unlike DateBegin and DateEnd, this setter and the DateRealTo setter raise no
    /// PropertyChanged.
    /// </summary>
    public DateTime? DateRealFrom
    {
      get { return _dateRealForm; }
      set { _dateRealForm = value; }
    }

    private DateTime? _dateRealTo;
    public DateTime? DateRealTo
    {
      get { return _dateRealTo; }
      set { _dateRealTo = value; }
    }


    string _agree;
    public string AgreeName
    {
      get { return _agree; }
      set { _agree = value; RaisePropertyChanged(() => AgreeName); }
    }

    string _ClientFIO;
    public string ClientFIO
    {
      get { return _ClientFIO; }
      set { _ClientFIO = value; RaisePropertyChanged(() => ClientFIO); }
    }

    List<CutCard> _cardList;
    /// <summary>
    /// Selects the first card before announcing the new list. An empty or null list leaves
    /// SelectedCard as it was.
    /// </summary>
    public List<CutCard> CardList
    {
      get { return _cardList; }
      set { _cardList = value;
      if (_cardList != null && _cardList.Count > 0)
      {
        SelectedCard = _cardList[0];
      }
      
      RaisePropertyChanged(() => CardList); }
    }

    CutCard _selectedCard;
    public CutCard SelectedCard
    {
      get { return _selectedCard; }
      set { _selectedCard = value; RaisePropertyChanged(() => SelectedCard); }
    }

    string _reportName;
    /// <summary>
    /// Read-only; set only through Init.
    /// </summary>
    public string ReportName
    {
      get { return _reportName; }
    }
    #endregion

    #region Конструктор
    public PrintCardVypiskaModel(IActivity activity) : base(activity)
    {

    }
    #endregion


    #region Методы переоределяемые

    /// <summary>
    /// проверка на доступность кнопки по шаблону сочетания клавиш Ctrl + Enter
    /// </summary>
    /// <remarks>
    /// проверка выбора карты
    /// </remarks>
    /// <param name="param">параметр</param>
    /// <returns>true/false - успех/ошибка</returns>
    protected override bool OnCanOkCommand(object param)
    {
      return SelectedCard != null;    }

    /// <summary>
    /// запуск отчета-выписки по выбранной карте
    /// </summary>
    protected override void OnOkCommand(object param)
    {
      // reportParameters stays empty; the report receives its values through ReportNameBase and
      // ParametersStringBase instead.
      RBaseReportActivity repActivity = new RBaseReportActivity(ScriptState);
      ActivityParameters reportParameters = new ActivityParameters();

      repActivity.ReportNameBase = _reportName;

      if (string.IsNullOrWhiteSpace(_reportName))
        repActivity.ReportNameBase = "ncd_g04_0017";
      // A command parameter whose text is "Print" sends the report to the "Print" directory; any
      // other value, or null, leaves the directory unchanged.
      if (param != null && param.ToString() == "Print")
        repActivity.ReportDirBase = "Print";

       // Every part ends in ";". With all dates set the text reads "Карты=<NUMB>;Дата с=…;Дата
       // по=…;Дата с=…;Дата по=…;", each date in dd.MM.yyyy format.
       repActivity.ParametersStringBase = string.Format("Карты={0};", SelectedCard.NUMB);
       if (DateBegin != null)
         repActivity.ParametersStringBase += string.Format("Дата с={0:dd.MM.yyyy};", DateBegin);
       if (DateEnd != null)
         repActivity.ParametersStringBase += string.Format("Дата по={0:dd.MM.yyyy};", DateEnd);
       // The real-date pair uses the same "Дата с" and "Дата по" keys as DateBegin and DateEnd, so
       // if both pairs are set each key appears twice.
       if (DateRealFrom != null)
         repActivity.ParametersStringBase += string.Format("Дата с={0:dd.MM.yyyy};", DateRealFrom);
       if (DateRealTo != null)
         repActivity.ParametersStringBase += string.Format("Дата по={0:dd.MM.yyyy};", DateRealTo);

      repActivity.ShowFilterBase = "ShowIfNecessary";
      Activity.AddChildActivity(repActivity);
      // Subscribed after the child is added and before Start, so the handler is attached before
      // the report runs.
      repActivity.Terminated += new TerminateEventHandler(printAct_Terminated);
      repActivity.Start(reportParameters);

    }


    private void printAct_Terminated(IActivity sender)
    {
      // Detaching the handler keeps a terminated report activity from holding a reference back to
      // this model.
      sender.Terminated -= new TerminateEventHandler(printAct_Terminated);
      // Shows this model's own ErrorCollection, then clears it so the same errors are not shown
      // again after the next report.
      if (ErrorCollection.Count > 0)
      {
        ShowErrors(ErrorCollection);
        ErrorCollection.Clear();
      }
    }
    #endregion
    #region Методы открытые
    /// <summary>
    /// Both queries read the agreement ID from the first operation document rather than from
    /// agreeId, which is only stored.
    /// </summary>
    internal void Init(decimal agreeId, string reportName)
    {
      _reportName = reportName;
      _agreeId = agreeId;
      List<CutCard> cards = new List<CutCard>();
      using (var pConnection = REnvironment.Current.SaveProviderPool.GetProvider())
      {
        // If several rows come back, the last one's values win; if none come back, AgreeName and
        // ClientFIO keep their previous values.
        RBaseCommand agreeTypeNameComServer = new RBaseCommand(agreeAndClientSql);
        agreeTypeNameComServer.Parameters.Add("AGID", ((IDraftOperationDocument)this.ScriptState.OperationDocuments[0]).PrimaryObjectID);
        using (IDataReader reader = pConnection.ExecuteReader(agreeTypeNameComServer.SQL, agreeTypeNameComServer.Parameters))
          while (reader.Read())
          {
            object val = reader["N30AGCD"];
            if (val != DBNull.Value)
              AgreeName = val.ToString();
            val = reader["FIO"];
            if (val != DBNull.Value)
              ClientFIO = val.ToString();
          }



        // Cards are ordered by B31PACT descending, then B31SPCF, then number, so the card that
        // ends up auto-selected is the first row in that order.
        RBaseCommand cardComServer = new RBaseCommand(cardsSql);
        cardComServer.Parameters.Add("AGID", ((IDraftOperationDocument)this.ScriptState.OperationDocuments[0]).PrimaryObjectID);
        using (IDataReader reader = pConnection.ExecuteReader(cardComServer.SQL, cardComServer.Parameters))
          while (reader.Read())
          {
            CutCard cut = new CutCard();

            object val = reader["NUMB"];
            if (val != DBNull.Value)
              cut.NUMB = val.ToString();
            val = reader["CUTNUMB"];
            if (val != DBNull.Value)
              cut.CUTNUMB = val.ToString();

            val = reader["T1"];
            if (val != DBNull.Value)
              cut.T1 = val.ToString();
            val = reader["T2"];
            if (val != DBNull.Value)
              cut.T2 = val.ToString();
            val = reader["B31RNDT"];
            if (val != DBNull.Value)
              cut.StartDate = Convert.ToDateTime(val);
            val = reader["B31EXDT"];
            if (val != DBNull.Value)
              cut.EndDate = Convert.ToDateTime(val);

            
            cards.Add(cut);
          }
        
        // Assigned once with the complete list so the setter selects the first card and raises a
        // single change.
        CardList = cards;
      }  
    }
    #endregion

    /// <summary>
    /// Returns the agreement code and the client name produced by REPORT.GetClientName for the
    /// agreement's client.
    /// </summary>
    private static string agreeAndClientSql = "select  "+
       "      N30AGCD, "+
       "   REPORT.GetClientName(n30clid, 8)as FIO"+
        " from "+
       "  N30 WHERE  " +
       "  N30AGID = :AGID " +
 " " ;
    decimal _agreeId;
    /// <summary>
    /// T1 is 'главная' when B31SPCF is 0 and 'привязанная' otherwise. CUTNUMB keeps the first 19
    /// characters of RCARD.P002 applied to the card number. T2 is the P04 name matched on object
    /// type and code.
    /// </summary>
    private static string cardsSql = "select" +
       "     B31P002 as NUMB" +
       ",SUBSTR(RCARD.P002(B31P002),1,19) as CUTNUMB" +

       " ,    decode(B31SPCF, 0, 'главная', 'привязанная') as T1, P04NAME as  T2" +
       "    ,B31RNDT,B31EXDT" +
       " from" +
       "    N30," +
       "    b31 ,P04" +
       " WHERE" +
       "    N30AGID = :AGID" +

       "  and" +
       "    B31AGID = N30AGID " +
       "and" +
       "   P04TPID=B31OBTP and   P04SCDE=B31SCDE" +
       " order by" +

       "    B31PACT desc," +
"       B31SPCF," +
       "    B31P002";
  }

  /// <summary>
  /// One row of the card query. NUMB is the value put into the "Карты" report parameter, and the
  /// other fields are filled only when their columns are not DBNull.
  /// </summary>
  public class CutCard
  {
    public string NUMB { get; set; }
    public string CUTNUMB { get; set; }
    public string T1 { get; set; }
    public string T2 { get; set; }
    public DateTime? StartDate { get; set; }
    public DateTime? EndDate { get; set; }
  }
}
