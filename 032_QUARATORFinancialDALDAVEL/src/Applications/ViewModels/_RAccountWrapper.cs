/*
 * Wraps one RAccount for the account card view model and turns its data into display strings,
 * related objects and amounts. Most getters fill a private field on first read and return it
 * afterwards, and several of them use the view model's operational date (ScriptState.ODDT). The
 * agreement found through the account owner feeds the client, product, overdraft, minimum balance
 * and arrest values. IsActualIncompleteTurns switches Debit and Credit between turns taken at the
 * operational date and turns taken with a null date, and CurentRest combines the rest, those
 * turns, the arrest, the minimum balance and the overdraft. DebCreds reads day, month, quarter and
 * year turnovers with one SQL query into nested _RDebCred rows.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using QUARATOR.ABS.Interfaces;
using QUARATOR.Business.Agree;
using QUARATOR.Business.Client;
using QUARATOR.Business.Core;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Financial.Account.Internal.Service;
using QUARATOR.Business.Financial.Card;
using QUARATOR.Business.Legal;
using QUARATOR.Business.Money;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Financial.DALDAVEL.Applications.ViewModels
{
  public class _RAccountWrapper : RBaseObject
  {
    #region Constructor
		/// <summary>
		/// Setting IsActualIncompleteTurns through its setter, not the field, also sets Debit and
		/// Credit to null and raises change notifications, so turns are read with the operational
		/// date until the flag is changed.
		/// </summary>
		public _RAccountWrapper(RAccount account, RAccountCardViewModel viewModel)
    {
      u_viewModel = viewModel;
      N67Account = account;

      _openEmployID = N67Account.OpenEmployeeID;
      // A missing close employee is stored as -1, which CloseEmpl treats as "nothing to load".
      _closeEmployID = N67Account.CloseEmployeeID.HasValue ? N67Account.CloseEmployeeID.Value : -1;

      //получим и рассчитаем  IncompleteTurns
      IsActualIncompleteTurns = false;
    }
    #endregion

    #region Private Members

    private RAccountCardViewModel u_viewModel;

    private decimal dCredit;
    private decimal dDebit;

    private string _pairAccountNumber;

    private IStandardCollectionItem iscAccountPlanType;

    private string _strBalanceInfo;
    private string _strGlavaInfo;

    private string _nazn;

    private string strObjectType;

    private IObject ioOpenEmpl;

    /// <summary>
    /// Negative employee ids mean no employee, so OpenEmpl and CloseEmpl skip the lookup for them.
    /// </summary>
    private decimal _openEmployID = -1;
    private decimal _closeEmployID;
    private IObject _ioCloseEmpl;

    private ISum isCover;

    private bool _isActualIncompleteTurns;

    private RIncompleteTurns _incompleteTurns;
    private RIncompleteTurns _aincompleteTurns;

    private ISum isDebit;
    private ISum aisDebit;

    private ISum isCredit;
    private ISum aisCredit;

    private ObservableCollection<_RDebCred> col_debCred;

    private string sAcgnCategory;

    private IBaseAgree u_agree;
    private IClient u_client;

    private string strCB;
    private string s_schemaName;

    private RSum u_arest;

    private DateTime? _closeDate;

    private string _accountGroupName;

    private bool? _isMainAgreeAccount;

    /// <summary>
    /// over and MinBalance use -1 to mean "not computed yet". Y starts at 0 and only CurentRest
    /// changes it, for main agreement accounts.
    /// </summary>
    private decimal? Y = 0, over = -1;

    private decimal? MinBalance = -1;

    /// <summary>
    /// Rest and X are scratch values that CurentRest overwrites on each read.
    /// </summary>
    private decimal? Rest;

    private decimal? X;

    private DateTime? _lastMoveDate;

    private RStandardCollectionItem _accountCategoryItem;

    private string ff = "-1";
    #endregion
    public string PairAccountNumber
    {
      get { return _pairAccountNumber; }
    }

    public RAccount N67Account
    {
      get;
      private set;
    }

    /// <summary>
    /// Takes the first item of the AccountPlan standard collection, or null if that collection is
    /// empty. BalanceInfo and Glava build nothing while this is null.
    /// </summary>
    public IStandardCollectionItem AccountPlanType
    {
      get
      {
        if (iscAccountPlanType == null)
        {
          RStandardCollection tscNodeFlags = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.AccountPlan);//v2.0.0.0
          iscAccountPlanType = tscNodeFlags.Count > 0 ? tscNodeFlags[0] : null;
        }

        return iscAccountPlanType;
      }
    }

    ///Инфо по Б/с 
    public string BalanceInfo
    {
      get
      {
        // The text is rebuilt only while the cached value is null or empty. If the built text is
        // empty, the balance account number is used instead.
        if (String.IsNullOrEmpty(_strBalanceInfo) && AccountPlanType != null)
        {
          _strBalanceInfo = pr_GetBalanceInfo();
          if (String.IsNullOrEmpty(_strBalanceInfo))
          {
            _strBalanceInfo = String.Format("{0}", N67Account.BalanceAccountNumber);
          }
        }
        return _strBalanceInfo;

      }

    }

    ///Инфо по Главе
    public string Glava
    {
      get
      {
        // Same scheme as BalanceInfo: if the top plan node gives no text, BalanceLevel1 is shown
        // instead.
        if (String.IsNullOrEmpty(_strGlavaInfo) && AccountPlanType != null)
        {
          _strGlavaInfo = pr_GetGlavaInfo();
          if (String.IsNullOrEmpty(_strGlavaInfo))
          {
            _strGlavaInfo = String.Format("{0}", N67Account.BalanceLevel1);
          }
        }
        return _strGlavaInfo;

      }

    }

    ///Назначение счёта
    public string Nazn
    {
      get
      {
        // An empty comment is read again from the account on each get, because the cache counts as
        // unset while it is empty.
        if (String.IsNullOrEmpty(_nazn))
        {
          if (N67Account != null)  //v2.0.0.0
          {
            _nazn = N67Account.Comment;
          }
        }
        return _nazn;
      }
      set
      {
        _nazn = value;
        // The setter writes through to the account's Comment, so the edited text goes to the
        // business object and not only to this wrapper.
        N67Account.Comment = _nazn;
        RaisePropertyChanged(() => Nazn);
      }
    }

    public String AccountState
    {
      get
      {
        string strState = "";
        // Maps the account's ApplicationState to a display label. A state that is not listed here
        // gives an empty string.
        switch (N67Account.ApplicationState)
        {
          case QUARATOR.Business.Financial.AccountState.Blocked:
            strState = "Блокированный";
            break;
          case QUARATOR.Business.Financial.AccountState.Closed:
            strState = "Закрытый";
            break;
          case QUARATOR.Business.Financial.AccountState.New:
            strState = "Заведенный";
            break;
          case QUARATOR.Business.Financial.AccountState.Opened:
            strState = "Открытый";
            break;
          case QUARATOR.Business.Financial.AccountState.ToDelete:
            strState = "Подлежащий удалению";
            break;
        }
        return strState;
      }
    }

    public String KeepAfter
    {
      get
      {
        // With an agreement, the owner department is shown. Without one, the owner object is
        // shown.
        if (Agree != null)
        {
          return N67Account.OwnerDepartment.ID + " - " + N67Account.OwnerDepartment.Name;
        }
        try
        {
          if (N67Account.Owner != null)
          {
            return N67Account.Owner.ID + " - " + N67Account.Owner.Name;
          }
          return null;
        }
        catch (Exception) { return ((Int32)N67Account.OwnerId.Value).ToString() + "-"; }
      }
    }

    public String TakeIntoBalance
    {
      get
      {
        return N67Account.SettlementBank.ID + " - " + N67Account.SettlementBank.Name;
      }
    }


    public String ObjectType
    {
      get
      {
        // With an agreement, the text is the owner type id and its metadata name, cached after the
        // first build. Without one, it is rebuilt on each read from OwnerTypeID and ownerTp.
        if (Agree != null)
        {
          if (String.IsNullOrEmpty(strObjectType))
          {
            if (N67Account.Owner != null)
            {
              strObjectType = N67Account.Owner.TypeID.ToString() + " - " +
                N67Account.Owner.MetadataObject.Name;
            }
          }
          return strObjectType;
        }
        return ((Int32)N67Account.OwnerTypeID.Value).ToString() + " - " + ownerTp;
      }
    }
    public string ownerTp
    {
      get
      {
        RStandardCollection tscObjType = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.InvisibleObjectTypes);
        // Finds the item of the InvisibleObjectTypes collection whose ID equals the account's
        // OwnerTypeID and returns its name.
        IStandardCollectionItem iscObj = tscObjType.Where(r => r.ID == (int)N67Account.OwnerTypeID.Value).FirstOrDefault();
        return iscObj.Name;
      }
    }

    public IObject OpenEmpl
    {
      get
      {
        // The employee is loaded through the business object factory with a fixed type argument of
        // 110, and only when the id is not negative.
        if (ioOpenEmpl == null && _openEmployID >= 0)
          ioOpenEmpl = REnvironment.Current.BusinessObjectFactory.GetObject(_openEmployID, 110L);
        return ioOpenEmpl;
      }
    }

    public IObject CloseEmpl
    {
      get
      {
        // The close employee is loaded only when the id is set and ApplicationState ranks above
        // Opened in the enum's numeric order.
        if (_ioCloseEmpl == null && _closeEmployID >= 0 && N67Account.ApplicationState > QUARATOR.Business.Financial.AccountState.Opened)
          _ioCloseEmpl = REnvironment.Current.BusinessObjectFactory.GetObject(_closeEmployID, 110L); ;
        return _ioCloseEmpl;
      }
    }

    public ISum CoverInNacCur
    {
      get
      {
        if (isCover == null && N67Account != null)
        {
          // The summary rest on the operational date is read once and kept for the life of the
          // wrapper.
          isCover = N67Account.AccountRest(AccountRestTypes.Summary, u_viewModel.ScriptState.ODDT, 1);
        }
        return isCover;
      }
    }

    /// <summary>
    /// Выводить неполные обороты по актуальным оборотам
    /// </summary>
    public bool IsActualIncompleteTurns
    {
      get { return _isActualIncompleteTurns; }
      set
      {
        _isActualIncompleteTurns = value;

        // Clearing both through their setters drops the cached isDebit and isCredit and raises
        // their notifications, so bound views read the turns again for the new mode.
        Debit = null;
        Credit = null;

        NotifyPropertyChanged(() => IsActualIncompleteTurns);
      }
    }

    /// <summary>
    /// Видимость флажка "Фактические обороты"
    /// </summary>
    public bool IsVisibleActualIncompleteTurns
    {
      get
      {
        // The checkbox is shown only when the turns read with a null date are dated after the
        // operational date.
        return AIncompleteTurns.OccurrenceDate > u_viewModel.ScriptState.ODDT;
      }
    }


    public RIncompleteTurns IncompleteTurns
    {
      get
      {
        if (_incompleteTurns == null)
        {
          // Turns at the operational date. AIncompleteTurns asks for the same turns with a null
          // date.
          _incompleteTurns = N67Account.GetIncompleteTurns(u_viewModel.ScriptState.ODDT);
        }

        return _incompleteTurns;
      }
    }

    public RIncompleteTurns AIncompleteTurns
    {
      get
      {
        if (_aincompleteTurns == null)
        {
          _aincompleteTurns = N67Account.GetIncompleteTurns(null);
        }

        return _aincompleteTurns;
      }
    }



    private ISum ISDebit
    {
      get
      {
        if (isDebit == null)
        {
          // ISDebit fills isDebit itself, which is also the field behind the public Debit
          // property.
          isDebit = new RSum(N67Account.Currency, IncompleteTurns.IncompleteDebitTurn);
        }

        return isDebit;
      }
    }

    private ISum AISDebit
    {
      get
      {
        if (aisDebit == null)
        {
          aisDebit = new RSum(N67Account.Currency, AIncompleteTurns.IncompleteDebitTurn);
        }

        return aisDebit;
      }
    }

    /// <summary>
    /// Дебетовый оборот
    /// </summary>
    public ISum Debit
    {
      get
      {
        // With the flag off, the first read fills isDebit through ISDebit, and later reads return
        // that field directly. With the flag on, isDebit stays null and each read returns the
        // cached AISDebit.
        if (isDebit == null)
        {
          if (IsActualIncompleteTurns == false)
            return ISDebit;

          return AISDebit;
        }

        return isDebit;
      }
      set
      {
        isDebit = value;

        NotifyPropertyChanged(() => Debit);
      }
    }


    private ISum ISCredit
    {
      get
      {
        if (isCredit == null)
        {
          isCredit = new RSum(N67Account.Currency, IncompleteTurns.IncompleteCreditTurn);
        }

        return isCredit;
      }
    }

    private ISum AISCredit
    {
      get
      {
        if (aisCredit == null)
        {
          aisCredit = new RSum(N67Account.Currency, AIncompleteTurns.IncompleteCreditTurn);
        }

        return aisCredit;
      }
    }

    /// <summary>
    /// Кредитовый оборот
    /// </summary>
    public ISum Credit
    {
      get
      {
        // Unlike Debit, this checks the flag on every read. ISCredit caches in isCredit, so the
        // Credit setter clearing that field makes the next read rebuild the sum.
        if (IsActualIncompleteTurns == false)
          return ISCredit;

        return AISCredit;
      }
      set
      {
        isCredit = value;

        NotifyPropertyChanged(() => Credit);
      }
    }

    public ObservableCollection<_RDebCred> DebCreds
    {
      get
      {
        if (col_debCred == null)
        {
          // The query runs on the first read only. If it fails, the collection stays empty for the
          // life of the wrapper.
          col_debCred = new ObservableCollection<_RDebCred>(pr_getDebGred());
        }
        return col_debCred;
      }
    }

    public string AcgnCategory
    {
      get
      {
        if (string.IsNullOrEmpty(sAcgnCategory))
        {
          // The flags value is turned into a string, and characters 0 to 4 are read as on when
          // they equal "1". For example "10100" sets IsTehnoAccount and IsCahsAccount and clears
          // the other three. At least five characters are needed.
          if (N67Account.AccountType.Flags != null)
          {
            string flgs = Convert.ToString(N67Account.AccountType.Flags);

            IsTehnoAccount = flgs[0].ToString() == "1";
            IsCheckRemainsCorectness = flgs[1].ToString() == "1";
            IsCahsAccount = flgs[2].ToString() == "1";
            IsBindToSvodAcc = flgs[3].ToString() == "1";
            IsMakeRecords = flgs[4].ToString() == "1";

            // The flag properties are auto-properties with no notification of their own, so the
            // change is raised here.
            RaisePropertyChanged(() => IsTehnoAccount);
            RaisePropertyChanged(() => IsCheckRemainsCorectness);
            RaisePropertyChanged(() => IsCahsAccount);
            RaisePropertyChanged(() => IsBindToSvodAcc);
            RaisePropertyChanged(() => IsMakeRecords);
          }

          // The cache is filled from the account category's full name. The flag properties get
          // their values only when this getter is read.
          sAcgnCategory = AccountCategoryItem.FullName;                              
        }

        return sAcgnCategory;
      }
    }


    /// <summary>
    /// This and the next four flags stay false until AcgnCategory is read, which fills them from
    /// the account type flags.
    /// </summary>
    public bool IsTehnoAccount
    {
      get;
      set;
    }

    public bool IsCheckRemainsCorectness
    {
      get;
      set;
    }

    public bool IsCahsAccount
    {
      get;
      set;
    }

    public bool IsBindToSvodAcc
    {
      get;
      set;
    }

    public bool IsMakeRecords
    {
      get;
      set;
    }

    /// <summary>
    /// Станд. договор
    /// </summary>
    public IBaseAgree Agree
    {
      get
      {
        // If no agreement is found, u_agree stays null and the lookup runs again on each read.
        if (u_agree == null)
        {
          pr_getAgree();
        }

        return u_agree;
      }
    }

    public string AgreeStr
    {
      get
      {
        if (Agree != null)
        {
          return "[" + Agree.ID + "]-" + Agree.Name;
        }

        return null;
      }
    }

    public IClient Client
    {
      get
      {
        if (u_client == null && Agree != null)
        {
          // The owner is cast to INatural or ILegal according to the view model's client kind. If
          // the cast fails, the client stays null and is looked up again on the next read.
          if (u_viewModel.IsPhysClient)
          {
            u_client = Agree.Owner as INatural;
          }
          else
          {
            u_client = Agree.Owner as ILegal;
          }
        }

        return u_client;
      }
    }

    public string ClientFIO
    {
      get
      {
        if (Client == null)
          return null;

        if (u_viewModel.IsPhysClient)
        {
          // For a physical client the three name parts are joined with single spaces. For a legal
          // client its Name is used.
          var native = Client as INatural;
          return String.Format("{0} {1} {2}", native.NAMF, native.NAMI, native.NAMO);
        }

        return Client.Name;
      }
    }

    public string TxtClientText
    {
      get
      {
        if (Agree != null)
        {
          if (u_viewModel.IsPhysClient)
          {
            return "Клиент:";
          }
          return "Юр. лицо:";
        }

        return "";
      }
    }


    public string CB
    {
      get
      {
        if (String.IsNullOrEmpty(strCB))
        {
          if (N67Account.BalanceAccount != null)  //v2.0.0.0
          {
            strCB = N67Account.BalanceAccount.Description;
          }
        }
        return strCB;
      }
    }

    public string SchemaName
    {
      get
      {
        if (String.IsNullOrEmpty(s_schemaName))
        {
          // A schema is looked up only when the owner is a client or juridical agreement. For
          // other owners the value stays null.
          if (N67Account.Owner != null && (N67Account.Owner.TypeID == (long)RObjectStandardTypes.ClientAgreement || N67Account.Owner.TypeID == (long)RObjectStandardTypes.JuridicalAgreement))
          {
            // Reads the tariff scheme for the operational date with a first argument of 1. The
            // text names that date in dd.MM.yyyy form and either the scheme name or a "not bound"
            // note.
            var sch = N67Account.GetTariffScheme(1, u_viewModel.ScriptState.ODDT);

            if (sch != null)
            {
              s_schemaName = "на дату " + u_viewModel.ScriptState.ODDT.ToString("dd.MM.yyyy") + " - " + sch.Name;
            }
            else
            {
              s_schemaName = "на дату " + u_viewModel.ScriptState.ODDT.ToString("dd.MM.yyyy") + " не привязана";
            }
          }
        }
        return s_schemaName;
      }
    }

    public RSum Arest
    {
      get
      {
        if (u_arest == null)
        {
          try
          {
            // Only main agreement accounts get an arrest sum. Other accounts get a zero sum in the
            // account currency.
            if (IsMainAgreeAccount == true)
              u_arest = N67Account.GetArestSumm(u_viewModel.ScriptState.ODDT, N67Account.Currency);
            else
              u_arest = new RSum(N67Account.Currency, 0);
          }
          catch (QUARATOR.Common.RGeneralException)
          {
            // If the arrest cannot be read, the view model shows an error and a zero sum is
            // cached, so the error is not shown again on later reads.
            RError rer = new RError("TEXT", "Не удалось получить сумму ареста");

            IErrorCollection ierr = new RErrorCollection();
            ierr.Add(rer);

            u_viewModel.ShowErrors(ierr);

            u_arest = new RSum(N67Account.Currency, 0);
          }
        }
        return u_arest;
      }
    }

    public DateTime? CloseDate
    {
      get
      {
        if (_closeDate == null && N67Account != null) //v2.0.0.0
        {
          _closeDate = N67Account.CloseDate;
        }
        return _closeDate;
      }
    }

    public string AccountGroupName
    {
      get
      {
        if (String.IsNullOrEmpty(_accountGroupName))
        {
          _accountGroupName = N67Account.AccountType.ID + " - " + N67Account.AccountType.Name + " - " + N67Account.AccountType.Comment;
        }
        return _accountGroupName;
      }
    }

    public bool IsMainAgreeAccount
    {
      get
      {
        if (!_isMainAgreeAccount.HasValue)
        {
          // An account is main when its type id, or its parent type's id, is 1 or 21. The result
          // is cached in the nullable field.
          _isMainAgreeAccount = N67Account.AccountType.ID == 1 || N67Account.AccountType.ID == 21
                                || N67Account.AccountType.ParentAccountType.ID == 1 ||
                                N67Account.AccountType.ParentAccountType.ID == 21;
        }
        return _isMainAgreeAccount.Value;
      }
    }

    public string BankProductStr
    {
      get
      {
        if (Agree != null)
        {
          // The product and its group are read through the RBaseAgree cast, so Agree must be an
          // RBaseAgree whenever it is not null.
          return ((RBaseAgree)Agree).BankProduct.ID + "-" + ((RBaseAgree)Agree).BankProduct.Name;
        }

        return null;
      }
    }

    public string BankProductGroupStr
    {
      get
      {
        if (Agree != null)
        {
          return ((RBaseAgree)Agree).BankProduct.Group.ID + "-" + ((RBaseAgree)Agree).BankProduct.Group.Name;
        }

        return null;
      }
    }

    public decimal? CurentRest
    {
      get
      {
        // The result is 0 unless the account rest is positive and the adjusted rest ends up above
        // the floor Y.
        Rest = 0;

        if (N67Account.Rest.Amount > 0 && N67Account.Rest.Amount != null)
        {
          if (IsMainAgreeAccount == true)
          {
            // Y becomes the larger of the minimum deposit balance and the arrest when both are
            // set; otherwise it is the minimum deposit balance. For accounts that are not main, Y
            // keeps its earlier value, which starts at 0.
            Y = MinDepositBalance < Arest.Amount && MinDepositBalance != null && Arest.Amount != null ? Arest.Amount : MinDepositBalance;
          }
          // A passive account has its debit turns taken off the rest, and any other account has
          // its credit turns taken off. These come from Debit and Credit, so they follow
          // IsActualIncompleteTurns.
          if (N67Account.IsPassiv == true)
          {
            X = N67Account.Rest.Amount - Debit.Amount;
          }
          else
          {
            X = N67Account.Rest.Amount - Credit.Amount;
          }
          if (IsMainAgreeAccount == true)
            X = X + Overdraft;
          // Example: passive main account, rest 1000, debit turn 200, overdraft 50, minimum
          // balance 100, arrest 300. Then Y = 300, X = 1000 - 200 + 50 = 850, and the result is
          // 850 - 300 = 550.
          if (X > Y && X != null && Y != null)
            Rest = X - Y;
        }


        return Rest;
      }
    }

    public DateTime? LastMoveDate
    {
      get
      {
        if (_lastMoveDate == null && N67Account != null) //v2.0.0.0
        {
          _lastMoveDate = N67Account.ValueDate;
        }
        return _lastMoveDate;
      }
    }

    public string CurrencyStr
    {
      get { return "(" + N67Account.Currency.ShortName + ") " + N67Account.Currency.Name; }
    }

    public decimal? Overdraft
    {
      get
      {
        // Computed once. It stays 0 unless there is an agreement and the account is main, and is
        // then taken on the operational date.
        if (over == -1 && over != null)
        {
          over = 0;
          if (Agree != null && IsMainAgreeAccount == true)
          {
            // The agreement's additional sum on the operational date is cached here and added to X
            // in CurentRest.
            over = ((RBaseAgree)Agree).GetAddSum(u_viewModel.ScriptState.ODDT).Amount;
          }

        }
        return over;
      }
    }

    public decimal? MinDepositBalance
    {
      get
      {
        // Same caching scheme as Overdraft: -1 means not computed yet, and the value is taken in
        // the same units as the account rest.
        if (MinBalance == -1 && MinBalance != null)
        {
          MinBalance = 0;
          if (Agree != null && IsMainAgreeAccount == true)
          {
            // The agreement's minimum deposit balance becomes part of the floor Y in CurentRest.
            MinBalance = ((RBaseAgree)Agree).GetMinDepositBalance().Amount;
          }

        }
        return MinBalance;
      }
    }

    public string KFm
    {
      get
      {
        // The first flag that is set decides the letter, so NotKeepRecords wins over both resident
        // flags.
        if (N67Account.NotKeepRecords) return "K";
        if (N67Account.OnlyForResident) return "Н";
        if (N67Account.OnlyForNotResident) return "Ф";
        return "";
      }
    }

    public string FFm2
    {
      get
      {
        if (N67Account.AccountCbType != null)
          return N67Account.AccountCbType.Name;
        return null;
      }
    }

    public DateTime? ODDT
    {
      get { return u_viewModel.ScriptState.ODDT; }
    }

    private string pr_GetBalanceInfo()
    {
      // Builds "name - [side] description", where the side comes from pr_getAP reading the node
      // flags.
      return N67Account.BalanceAccount.Name + " - [" + pr_getAP(N67Account.BalanceAccount.NodeFlags) + "] " + N67Account.BalanceAccount.Description;

    }

    private string pr_GetGlavaInfo()
    {
      IAccountingPlanAccount _tap;

      _tap = N67Account.BalanceAccount;

      // Walks up the parent chain until a node's ParentAccountId is -1 or its parent cannot be
      // loaded. The text of the node it stops on is returned.
      while (_tap.ParentAccountId != -1)
      {
        if (_tap.ParentAccount == null) break;
        _tap = _tap.ParentAccount;
      }

      return _tap.Name + " - " + _tap.Description;


    }

    private string pr_getAP(string pNodeFlags)
    {
      var result = "АП";
      // Substring(6) is the whole tail from index 6. For example "0000002" gives "П" and "0000001"
      // gives "А", while a longer tail such as "00000021", or a six-character string whose tail is
      // empty, keeps "АП".
      if (pNodeFlags.Length > 5)
      {
        if (pNodeFlags.Substring(6) == "2")
        {
          result = "П";
        }
        else if (pNodeFlags.Substring(6) == "1")
        {
          result = "А";
        }

      }
      return result;
    }


    private List<_RDebCred> pr_getDebGred()
    {
      var t_list = new List<_RDebCred>();

      // The inline subquery sets dd, mm, qq and yy to the start of the day, month, quarter and
      // year of the given date, and cd to the date itself. Each sum then adds the n51 rows whose
      // n51vald falls between that start and cd, with nvl giving 0 when no rows match.
      string strQuery =
                  @"select nvl(sum(case when n51vald>=dd and n51vald<=cd then n51dtrv else 0 end),0) ddDsum, 
                                   nvl(sum(case when n51vald>=mm and n51vald<=cd then n51dtrv else 0 end),0) mmDsum,
                                   nvl(sum(case when n51vald>=qq and n51vald<=cd then n51dtrv else 0 end),0) qqDsum, 
                                   nvl(sum(case when n51vald>=yy and n51vald<=cd then n51dtrv else 0 end),0) yyDsum,
                                   nvl(sum(case when n51vald>=dd and n51vald<=cd then N51CRTR else 0 end),0) ddCsum, 
                                   nvl(sum(case when n51vald>=mm and n51vald<=cd then N51CRTR else 0 end),0) mmCsum,
                                   nvl(sum(case when n51vald>=qq and n51vald<=cd then N51CRTR else 0 end),0) qqCsum, 
                                   nvl(sum(case when n51vald>=yy and n51vald<=cd then N51CRTR else 0 end),0) yyCsum,
                                   nvl(sum(case when n51vald>=dd and n51vald<=cd then N51DTEQ else 0 end),0) ddDsumNac, 
                                   nvl(sum(case when n51vald>=mm and n51vald<=cd then N51DTEQ else 0 end),0) mmDsumNac,
                                   nvl(sum(case when n51vald>=qq and n51vald<=cd then N51DTEQ else 0 end),0) qqDsumNac, 
                                   nvl(sum(case when n51vald>=yy and n51vald<=cd then N51DTEQ else 0 end),0) yyDsumNac,
                                   nvl(sum(case when n51vald>=dd and n51vald<=cd then N51CREQ else 0 end),0) ddCsumNac, 
                                   nvl(sum(case when n51vald>=mm and n51vald<=cd then N51CREQ else 0 end),0) mmCsumNac,
                                   nvl(sum(case when n51vald>=qq and n51vald<=cd then N51CREQ else 0 end),0) qqCsumNac, 
                                   nvl(sum(case when n51vald>=yy and n51vald<=cd then N51CREQ else 0 end),0) yyCsumNac                                   
                    from
                    n51, (select trunc(TO_DATE(:date_, 'dd.mm.yyyy'),'MM') as mm, 
                            trunc(TO_DATE(:date_, 'dd.mm.yyyy'),'YYYY') as yy, 
                            trunc(TO_DATE(:date_, 'dd.mm.yyyy'),'Q') as qq, 
                            trunc(TO_DATE(:date_, 'dd.mm.yyyy')) as dd,
                            TO_DATE(:date_, 'dd.mm.yyyy') as cd from dual)
                    where n51acnc=:acnc";

      try
      {
        RBaseCommand oBaseCommand = new RBaseCommand(strQuery);
        oBaseCommand.Parameters.Add("acnc", N67Account.ID);
        // The date is passed as a dd.MM.yyyy string so that it matches the 'dd.mm.yyyy' mask in
        // TO_DATE. Example: 15.05.yyyy gives month start 01.05, quarter start 01.04 and year start
        // 01.01.
        oBaseCommand.Parameters.Add("date_", u_viewModel.ScriptState.ODDT.ToString("dd.MM.yyyy"));
        using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
        {
          using (IRDataReader oReader = provider.ExecuteReader(strQuery, oBaseCommand.Parameters))
          {
            // The aggregate query returns one row, so four rows are added in the order day, month,
            // quarter and year.
            while (oReader.Read())
            {
              var valdSDeb = oReader["ddDsum"];
              var mmSDeb = oReader["mmDsum"];
              var qqSDeb = oReader["qqDsum"];
              var yySDeb = oReader["yyDsum"];

              var valdSCred = oReader["ddCsum"];
              var mmSCred = oReader["mmCsum"];
              var qqSCred = oReader["qqCsum"];
              var yySCred = oReader["yyCsum"];

              var valdDebNac = oReader["ddDsumNac"];
              var mmDebNac = oReader["mmDsumNac"];
              var qqDebNac = oReader["qqDsumNac"];
              var yyDebNac = oReader["yyDsumNac"];

              var valdCredNac = oReader["ddCsumNac"];
              var mmCredNac = oReader["mmCsumNac"];
              var qqCredNac = oReader["qqCsumNac"];
              var yyCredNac = oReader["yyCsumNac"];

              t_list.Add(new _RDebCred("дня", Convert.ToDecimal(valdSDeb), Convert.ToDecimal(valdSCred),
                                                Convert.ToDecimal(valdDebNac), Convert.ToDecimal(valdCredNac), N67Account.Currency));
              t_list.Add(new _RDebCred("месяца", Convert.ToDecimal(mmSDeb), Convert.ToDecimal(mmSCred),
                                                 Convert.ToDecimal(mmDebNac), Convert.ToDecimal(mmCredNac), N67Account.Currency));
              t_list.Add(new _RDebCred("квартала", Convert.ToDecimal(qqSDeb), Convert.ToDecimal(qqSCred),
                                                   Convert.ToDecimal(qqDebNac), Convert.ToDecimal(qqCredNac), N67Account.Currency));
              t_list.Add(new _RDebCred("года", Convert.ToDecimal(yySDeb), Convert.ToDecimal(yySCred),
                                               Convert.ToDecimal(yyDebNac), Convert.ToDecimal(yyCredNac), N67Account.Currency));


            }
          }
        }


      }
      catch (RGeneralException)
      { }
      catch (Exception) { }
      // Any exception during the query is swallowed, so a failure shows as an empty or partial
      // list.
      return t_list;
    }


    public RStandardCollectionItem AccountCategoryItem //v2.0.0.1
    {
      get
      {
        // The account type's CategoryCode is cast to int and looked up by ID in the
        // AccountCategories collection. If no item is found, the value stays null and the lookup
        // runs again on the next read.
        if (N67Account.AccountType != null && _accountCategoryItem == null)
        {
          int valueAccountCategoryCode = (int)((N67Account.AccountType as IAccountType).CategoryCode);
          _accountCategoryItem = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.AccountCategories)
                                                  .FindByID(valueAccountCategoryCode);
        }

        return _accountCategoryItem;
      }
    }
		
    #region _pr_getAgree
    private void pr_getAgree()
    {
      try
      {
        // An agreement is looked up only when the owner is a client or juridical agreement with a
        // positive id. Any exception is swallowed, which leaves u_agree null.
        if (N67Account.Owner.TypeID == (long)RObjectStandardTypes.ClientAgreement || N67Account.Owner.TypeID == (long)RObjectStandardTypes.JuridicalAgreement)
        {
          if (N67Account.Owner.ID > 0)
          {
            u_agree = REnvironment.Current.BusinessObjectFactory.GetObject<IBaseAgree>(N67Account.Owner.ID);
          }
        }
      }
      catch (QUARATOR.Common.RGeneralException)
      { }
      catch (Exception) { }
    }
    #endregion



    #region Nested: _RDebCred
    /// <summary>
    /// Holds one period row of DebCreds: debit and credit turnovers, plus their Nac variants read
    /// from the N51DTEQ and N51CREQ columns, all wrapped in sums of one currency.
    /// </summary>
    public class _RDebCred : RBaseObject
    {

      private ISum CredSum;
      private ISum CredNacSum;
      private ISum DebNacSum;

      private ISum DebSum;

      public _RDebCred(string periodType, decimal deb, decimal cred, decimal debNac, decimal credNac, ICurrency cur)
      {
        PeriodType = periodType;

        Currency = cur;
        CredSum = new RSum(cur, cred);
        DebSum = new RSum(cur, deb);
        CredNacSum = new RSum(cur, credNac);
        DebNacSum = new RSum(cur, debNac);


      }



      public string PeriodType { get; private set; }

      public decimal Debit
      {
        // The getters cast the sum amounts to decimal. The constructor and the setters always fill
        // the sums from decimal values.
        get { return (decimal)DebSum.Amount; }
      }

      public decimal Credit
      {
        get { return (decimal)CredSum.Amount; }
      }

      public decimal DebitNac
      {
        get { return (decimal)DebNacSum.Amount; }
      }

      public decimal CreditNac
      {
        get { return (decimal)CredNacSum.Amount; }
      }

      public ICurrency Currency { get; private set; }


      /// <summary>
      /// Replaces the whole sum object in the row's own currency instead of changing the amount
      /// inside it.
      /// </summary>
      public void SetCredNac(decimal credNac)
      {
        CredNacSum = new RSum(Currency, credNac);
      }

      public void SetDebNac(decimal debNac)
      {
        DebNacSum = new RSum(Currency, debNac);
      }



    }
    #endregion




  }
}
