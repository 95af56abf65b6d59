/*
 * Models an account type record that is saved, loaded and deleted through stored procedures, and
 * exposes it as an editable business object that raises change notifications. Stored properties
 * map to N66 columns through attributes, and their getters call CheckLoad before returning the
 * backing field. Derived properties such as FullName, Sost, ParentAccountType, BalanceAccount,
 * Metric and the open-mode booleans are computed from those stored values and are re-notified
 * whenever a source value changes. Several boolean options are packed as '0'/'1' characters in the
 * Flags string and read or written by 1-based position. Two nested service adapters handle
 * deletion and the name-uniqueness query that VirtCheckValue runs.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Text;
using QUARATOR.ABS.Interfaces;
using QUARATOR.Business.Core;
using QUARATOR.BusinessFactory;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Core.Security;
using QUARATOR.Interfaces;
using QUARATOR.TypeManager.Common;
using QUARATOR.Unity.Core;

namespace QUARATOR.Business.Financial
{
  /// <summary>
  /// Persistence mapping for the type: ID is bound to p_nACGN as an input short for loading, Name
  /// is bound to column n66acnm and parameter p_sACNM, and the New flag is passed as p_bNew on
  /// save.
  /// </summary>
  [RSavedProcedure("AC.AccountType_Save", ThisOnly = true)]
  [RSavedClassProperty("", "p_bNew", "New")]
  [RLoadProcedure("AC.AccountType_GetCRS", AutoAddErrorParam = false)]
  [RDeleteProcedure("AC.AccountType_Delete", ThisOnly = true)]
  [RSavedClassProperty("p_nACGN", "p_nACGN", "ID", LoadOraType = DbParameterType.OraShort, LoadDirection = System.Data.ParameterDirection.Input)]
  [RSavedClassProperty("n66acnm", "p_sACNM", "Name")]
  [RBusinessFactoryCacheable()]
  public class RAccountType : RObject, IAccountType
  {
    #region Вспомогательный класс для сервиса AC.AccountType.Delete

    /// <summary>
    /// Delete service whose only parameter is p_nACGN, taken from the ACGN property;
    /// DeleteAccountType builds it with this object's ID.
    /// </summary>
    [RServiceName("AC.AccountType_Delete", AutoAddErrorParam = true)]
    private class DeletedAccountTypeService : RExecServiceAdapter
    {
      #region Внутренние поля

      /// <summary>
      /// Identifier of the account type to delete; the constructor sets it and ACGN reads and
      /// writes it.
      /// </summary>
      private decimal _id;

      #endregion

      #region Конструкторы

      public DeletedAccountTypeService(decimal id)
      {
        _id = id;
      }

      #endregion

      #region Свойства

      [RServicePropertyAttribute("p_nACGN")]
      public decimal ACGN
      {
        get {return _id;}
        set {_id = value;}
      }

      #endregion
    }

    #endregion
    #region Вспомогательный класс для сервиса AC.AccountType.CheckName

    /// <summary>
    /// Queries whether a name is free for the given ID; the result is left in IsValid after
    /// Execute.
    /// </summary>
    private class CheckNameAccountTypeService : RExecServiceAdapter
    {
      #region Внутренние поля

      private decimal _id;
      private string _name;
      /// <summary>
      /// Defaults to false, so if the query throws or returns no row, IsValid reports the name as
      /// taken.
      /// </summary>
      private bool _isValid;

      #endregion

      #region Конструкторы

      public CheckNameAccountTypeService(decimal id, string name)
      {
        _id = id;
        _name = name;
      }

      #endregion

      #region Методы

      /// <summary>
      /// Ignores the passed provider and takes its own from the pool, which the using block
      /// disposes. The query returns 0 when another row with status N66ACST=1 and a different
      /// N66ACGN already has the same name, otherwise 1. Single quotes in the name are doubled
      /// before it is formatted into the SQL text. For example, id 5 and name "Cash" gives 0 if row
      /// 7 with status 1 is named "Cash".
      /// </summary>
      protected override void VirtExecute(IRSaveProvider provider, SQLSecurityOptions securityOptions)
      {
        using (IRSaveProvider localProvider = REnvironment.Current.SaveProviderPool.GetProvider())
        {
          string safeName = _name == null ? null : _name.Replace("'", "''");
          string sql = string.Format("SELECT CASE WHEN EXISTS(SELECT N66ACNM FROM N66 WHERE N66ACST=1 AND N66ACGN<>{0} AND N66ACNM='{1}') THEN 0 ELSE 1 END isValid FROM DUAL", _id, safeName);
          RBaseCommand command = new RBaseCommand(sql);
          using (System.Data.IDataReader reader = localProvider.ExecuteReader(command.SQL, command.Parameters))
          {
            try
            {
              while (reader.Read())
              {
                int isValid = Convert.ToInt32(reader["isValid"]);
                _isValid = isValid == 1 ? true : false;
              }
            }
            catch (Exception wex)
            {
              // The exception is shown to the user and not rethrown, so Execute returns normally
              // and IsValid keeps its last value.
              REnvironment.Current.ShowExceptionMessage(wex);
            }
            finally
            {
              reader.Close();
            }
          }
        }
      }

      public bool IsValid
      {
        get { return _isValid; }
        set { _isValid = value; }
      }

      #endregion
    }

    #endregion

    #region Свойства

    /// <summary>
    /// Raw state code; Sost is also re-notified because it is derived from this value.
    /// </summary>
    [RSavedProperty("N66ACST", "p_nACST")]
    public decimal SostId
    {
      get { CheckLoad(); return _sostId; }
      set
      {
        if (_sostId != value)
        {
          _sostId = value;
          NotifyPropertyChanged(() => SostId);
          NotifyPropertyChanged(() => Sost);
        }
      }
    }

    /// <summary>
    /// Maps SostId to the enum. Codes that are not defined members become None. The setter writes
    /// through SostId only when the mapped value actually changes.
    /// </summary>
    public RAccountTypeState Sost
    {
      get
      {
        RAccountTypeState sost = RAccountTypeState.None;
        if (Enum.IsDefined(typeof(RAccountTypeState), Convert.ToInt32(SostId)))
        {
          sost = (RAccountTypeState)SostId;
        }
        return sost;
      }
      set
      {
        if (Sost != value)
        {
          SostId = (int)value;
        }
      }
    }

    [RSavedProperty("n66dsag", "p_sDSAG")]
    public string Comment
    {
      get { CheckLoad(); return _comment; }
      set
      {
        _comment = value;
        // FullName combines Name and Comment, so it is refreshed together with Comment.
        RaisePropertyChanged(() => Comment);
        RaisePropertyChanged(() => FullName);
      }
    }

    /// <summary>
    /// Uses whichever of Name and Comment is non-empty, or both joined by " - ". For example, Name
    /// "A" and Comment "B" give "A - B", Name "A" with an empty Comment gives "A", and both empty
    /// give an empty string.
    /// </summary>
    public string FullName
    {
      get
      {
        string fullName = string.Empty;
        if (!string.IsNullOrEmpty(Name) || !string.IsNullOrEmpty(Comment))
        {
          if (string.IsNullOrEmpty(Comment))
          {
            fullName = Name;
          }
          else if (string.IsNullOrEmpty(Name))
          {
            fullName = Comment;
          }
          else
          {
            fullName = string.Format("{0} - {1}", Name, Comment);
          }
        }
        return fullName;
      }
    }

    /// <summary>
    /// Object-type code. VirtCheckValue rejects values of 0 or less, and TypeDescription looks this
    /// code up in the standard collection.
    /// </summary>
    [RSavedProperty("n66mbst", "p_nMBST")]
    [RValidateProperty()]
    public decimal MemberType
    {
      get { CheckLoad(); return membertype; }
      set
      {
        membertype = value;
        NotifyPropertyChanged(() => TypeDescription);
      }
    }

    [RSavedProperty("N66ACTG", "p_nACTG")]
    public decimal IdCathegory
    {
      get { CheckLoad(); return _idCathegory; }
      set
      {
        _idCathegory = value;
        NotifyPropertyChanged(() => NameCategory);
      }
    }

    /// <summary>
    /// Looks up the short name of the category in the AccountCategory collection. Any lookup
    /// failure is swallowed, and an empty result is replaced by a placeholder text.
    /// </summary>
    public string NameCategory
    {
      get
      {
        string result = String.Empty;
        try
        {
          result = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.AccountCategory).FindByID(Convert.ToInt32(IdCathegory)).ShortName;
        }
        catch (Exception)
        { }
        if (string.IsNullOrEmpty(result))
        {
          result = "<Не задана>";
        }
        return result;
      }
    }

    /// <summary>
    /// Parent type ID. A value equal to this object's own ID stands for "no parent", which the
    /// ParentAccountType setter writes when it is given null or Empty.
    /// </summary>
    [RSavedProperty("n66pagn", "p_nPAGN")]
    internal decimal PAGN
    {
      get { CheckLoad(); return pagn; }
      set { pagn = value; NotifyPropertyChanged(() => ParentAccountType); }
    }

    /// <summary>
    /// Resolves the parent from PAGN and caches it. The cache is reloaded only when PAGN changes,
    /// and a failed load yields Empty. A parent whose MemberType differs from this object's
    /// MemberType is replaced by Empty, so a parent is always of the same member type.
    /// </summary>
    public IBaseAccountType ParentAccountType
    {
      get
      {
        if (PAGN == ID)
        {
          _parentAccountType = Empty;
        }
        else if (_parentAccountType == null || _parentAccountType.ID != PAGN)
        {
          try
          {
            IObject parentAccountType = RBusinessObjectFactory.Current.GetObject(PAGN, typeof(RAccountType));
            _parentAccountType = parentAccountType as IAccountType;
            if (_parentAccountType != null)
            {
              (_parentAccountType as RAccountType).CheckLoad();
            }
          }
          catch (Exception)
          {
            _parentAccountType = Empty;
          }
        }

        if (_parentAccountType != null && _parentAccountType != Empty && _parentAccountType.MemberType != this.MemberType)
        {
          _parentAccountType = Empty;
        }

        return _parentAccountType;
      }
      set
      {
        if (_parentAccountType != value)
        {
          _parentAccountType = value as IAccountType;
          // Null and Empty both clear the parent by pointing PAGN back at this object's own ID.
          if (_parentAccountType != null && _parentAccountType != Empty)
          {
            PAGN = _parentAccountType.ID;
          }
          else
          {
            PAGN = ID;
          }
        }
      }
    }

    /// <summary>
    /// The placeholder appears only when ParentAccountType is null; Empty returns its own name
    /// instead.
    /// </summary>
    public string NameParentAccountType
    {
      get
      {
        string result = "<Не задано>";
        if (this.ParentAccountType != null)
        {
          result = this.ParentAccountType.Name;
        }
        return result;
      }
    }

    [RSavedProperty("n66grn2", "p_sGRN2")]
    public string BalanceAccountNumber
    {
      // Normalizes a null backing value to an empty string, so callers never receive null.
      get
      {
        CheckLoad();
        if (string.IsNullOrEmpty(balanceaccount))
        {
          balanceaccount = string.Empty;
        }
        return balanceaccount;
      }
      set
      {
        if (balanceaccount != value)
        {
          balanceaccount = value;
          NotifyPropertyChanged(() => BalanceAccountNumber);
          // Only when a balance account object has already been resolved: it is re-notified and,
          // unless the user supplied a template, the cached template is cleared so
          // AccountNumberTemplate is derived again from the new account.
          if (_balanceAccount != null)
          {
            RaisePropertyChanged(() => BalanceAccount);
            if (!_isUserTemplate)
            {
              _accountNumberTemplate = string.Empty;
              NotifyPropertyChanged(() => AccountNumberTemplate);
            }
          }
        }
      }
    }

    /// <summary>
    /// Resolves the helper on each access. The cached account is re-fetched by number when it is
    /// missing, when it is Empty, or when its Name no longer matches BalanceAccountNumber. An
    /// unknown number yields the helper's Empty instead of null.
    /// </summary>
    public IAccountingPlanAccount BalanceAccount
    {
      get
      {
        IAccountingPlanAccountHelper accountHelper = ServiceLocator.Instance.Resolve<IAccountingPlanAccountHelper>();
        if (string.IsNullOrEmpty(BalanceAccountNumber))
        {
          _balanceAccount = accountHelper.Empty;
        }
        else if (_balanceAccount == null || _balanceAccount == accountHelper.Empty || _balanceAccount.Name != BalanceAccountNumber)
        {
          _balanceAccount = accountHelper.GetIIAccountFromNumber(BalanceAccountNumber);
          if (_balanceAccount == null) { _balanceAccount = accountHelper.Empty; }
        }
        return _balanceAccount;
      }
      set
      {
        // Keeps BalanceAccountNumber in step with the assigned account: null or Empty writes an
        // empty number, otherwise the account's Name is written.
        if (_balanceAccount != value)
        {
          _balanceAccount = value;
          IAccountingPlanAccountHelper accountHelper = ServiceLocator.Instance.Resolve<IAccountingPlanAccountHelper>();
          if (_balanceAccount == null || _balanceAccount == accountHelper.Empty)
          {
            BalanceAccountNumber = string.Empty;
          }
          else
          {
            BalanceAccountNumber = _balanceAccount.Name;
          }
        }
      }
    }
    
    /// <summary>
    /// Returns "A" for an active account, "P" for a passive one, "AP" when it is neither, and an
    /// empty string when no balance account is set.
    /// </summary>
    public string ActivPassiv
    {
      get
      {
        IAccountingPlanAccountHelper accountHelper = ServiceLocator.Instance.Resolve<IAccountingPlanAccountHelper>();
        if (BalanceAccount != null && BalanceAccount != accountHelper.Empty)
        {
          if (BalanceAccount.IsActiveState)
          {
            activ = "A";
          }
          else if (BalanceAccount.IsPassiveState)
          {
            activ = "P";
          }
          else
          {
            activ = "AP";
          }
        }
        else
        {
          activ = string.Empty;
        }
        return activ;
      }
    }

    /// <summary>
    /// Takes the node mask from the balance account, or returns an empty string when none is set;
    /// the value is recomputed on every read.
    /// </summary>
    public string Mask
    {
      get
      {
        IAccountingPlanAccountHelper accountHelper = ServiceLocator.Instance.Resolve<IAccountingPlanAccountHelper>();
        if (BalanceAccount != null && BalanceAccount != accountHelper.Empty)
        {
          t66Mask = BalanceAccount.AccountNodeMask;
        }
        else
        {
          t66Mask = string.Empty;
        }
        return t66Mask;
      }
    }

    /// <summary>
    /// Filled lazily from the balance account's number pattern only while the cached value is
    /// empty. A value the user sets explicitly stays until BalanceAccountNumber changes it.
    /// </summary>
    public string AccountNumberTemplate
    {
      get
      {
        if (string.IsNullOrEmpty(_accountNumberTemplate))
        {
          IAccountingPlanAccountHelper accountHelper = ServiceLocator.Instance.Resolve<IAccountingPlanAccountHelper>();
          if (BalanceAccount != null && BalanceAccount != accountHelper.Empty)
          {
            _accountNumberTemplate = BalanceAccount.AccountNodeNumberPattern;
          }
        }
        return _accountNumberTemplate;
      }
      set
      {
        if (_accountNumberTemplate != value)
        {
          _accountNumberTemplate = value;
          // A non-empty assignment marks the template as user-supplied, which keeps a later
          // BalanceAccountNumber change from clearing it.
          _isUserTemplate = !string.IsNullOrEmpty(_accountNumberTemplate);
          NotifyPropertyChanged(() => AccountNumberTemplate);
        }
      }
    }

    /// <summary>
    /// Stored integer form of OpenMode; every derived mode property is re-notified because they all
    /// read this value.
    /// </summary>
    [RSavedProperty("N66AUTO", "p_nAUTO")]
    public int OpenMode1
    {
      get { CheckLoad(); return _openMode; }
      set
      {
        _openMode = value;
        NotifyPropertyChanged(() => OpenMode1);
        NotifyPropertyChanged(() => OpenMode);
        NotifyPropertyChanged(() => OpenAlways);
        NotifyPropertyChanged(() => OpenAuto);
        NotifyPropertyChanged(() => OpenAlter);
      }
    }

    public bool OpenAlways
    {
      get { return OpenMode == ROpenAccountMode.Always; }
      set { if (value) { OpenMode = ROpenAccountMode.Always; } }
    }

    /// <summary>
    /// Clearing Auto while Alter is also unset switches to Always, so clearing a mode never leaves
    /// no mode selected. For example, with the mode at Auto, setting OpenAuto = false results in
    /// Always.
    /// </summary>
    public bool OpenAuto
    {
      get { return OpenMode == ROpenAccountMode.Auto; }
      set
      {
        if (value)
        {
          OpenMode = ROpenAccountMode.Auto;
        }
        else
        {
          if (!OpenAlter)
          {
            OpenAlways = true;
          }
        }
      }
    }

    /// <summary>
    /// Mirrors OpenAuto: clearing Alter while Auto is unset falls back to Always.
    /// </summary>
    public bool OpenAlter
    {
      get { return OpenMode == ROpenAccountMode.Alter; }
      set
      {
        if (value)
        {
          OpenMode = ROpenAccountMode.Alter;
        }
        else
        {
          if (!OpenAuto)
          {
            OpenAlways = true;
          }
        }
      }
    }

    /// <summary>
    /// Casts the stored integer directly, so a stored value with no matching member is returned as
    /// an undefined enum value.
    /// </summary>
    public ROpenAccountMode OpenMode
    {
      get { CheckLoad(); return (ROpenAccountMode)OpenMode1; }
      set { OpenMode1 = (int)value; }
    }

    [RSavedProperty("N66ASFL", "p_nASFL")]
    public int IntSaldo
    {
      get { CheckLoad(); return _intSaldo; }
      set
      {
        _intSaldo = value;
        NotifyPropertyChanged(() => IsSaldo);
      }
    }

    /// <summary>
    /// True only when IntSaldo is exactly 1. Turning it off also forces IsValidateResidues to true,
    /// which writes '0' at flag position 2.
    /// </summary>
    public bool IsSaldo
    {
      get { return IntSaldo == 1; }
      set
      {
        if (IsSaldo != value)
        {
          IntSaldo = value ? 1 : 0;
          if (!value)
          {
            IsValidateResidues = true;
          }
        }
      }
    }

    /// <summary>
    /// Inverted flag at position 2: any character other than "1", including a missing one, reads as
    /// true. Setting true writes "0".
    /// </summary>
    public bool IsValidateResidues
    {
      get
      {
        return _getValueFlag(Flags, 2) != "1";
      }
      set
      {
        if (IsValidateResidues != value)
        {
          Flags = _setValueFlag(Flags, 2, value ? "0" : "1");
        }
      }
    }

    /// <summary>
    /// Flag at position 4, which IsLinkToSvodAccount also reads and writes.
    /// </summary>
    public bool IsSnapConsolidate
    {
      get
      {
        var value = _getValueFlag(Flags, 4);
        return value == "1";
      }
      set
      {
        if (IsSnapConsolidate != value)
        {
          Flags = _setValueFlag(Flags, 4, value ? "1": "0");
        }
      }
    }

    /// <summary>
    /// Returns the len characters starting at the 1-based index, or an empty string when flags is
    /// empty or shorter than index. For example, flags "1010" with index 2 gives "0". A len below 1
    /// is treated as 1.
    /// </summary>
    private string _getValueFlag(string flags, int index, int len = 1)
    {
      string result = string.Empty;
      if (string.IsNullOrEmpty(flags) || flags.Length < index)
      {
        result = string.Empty;
      }
      else
      {
        var l = flags.Length;
        len = len < 1 ? 1 : len;
        if (l < index + (len - 1))
        {
          len = l - index;
        }
        result = flags.Substring(index - 1, len);
      }
      return result;
    }

    /// <summary>
    /// Writes value over flags starting at the 1-based index, padding with '0' when the string is
    /// too short. For example, flags "1", index 4 and value "1" pad to "1000" and give "1001". Null
    /// flags count as empty, and an empty value returns flags unchanged.
    /// </summary>
    private string _setValueFlag(string flags, int index, string value)
    {
      if (string.IsNullOrEmpty(value))
      {
        return flags;
      }
      else
      {
        flags = flags == null ? string.Empty : flags;
        var l = flags.Length;
        var lV = value.Length;
        if (l < index + (lV - 1))
        {
          flags = flags.PadRight(index + (lV - 1), '0');
        }
        l = flags.Length;
        var e = index - 1;
        flags = string.Format("{0}{1}{2}", flags.Substring(0, index - 1), value, flags.Substring(e + lV, l - (e + lV)));
      }
      return flags;
    }

    /// <summary>
    /// Character-packed options read by position: 1 technological, 2 residue check, 3 cash account,
    /// 4 consolidation link, 5 billing, 6 number use. The getter turns null into an empty string.
    /// The private setter re-notifies every property derived from these positions.
    /// </summary>
    [RSavedProperty("N66FLAG", "p_sFLAG")]
    public string Flags
    {
      get { CheckLoad(); sFlags = !string.IsNullOrEmpty(sFlags) ? sFlags : string.Empty; return sFlags; }
      private set {
        sFlags = value;
        NotifyPropertyChanged(() => IsTechnological);
        NotifyPropertyChanged(() => IsCheckRemainsCorrectnes);
        NotifyPropertyChanged(() => IsLinkToSvodAccount);
        NotifyPropertyChanged(() => IsCashAccount);
        NotifyPropertyChanged(() => IsValidateResidues);
        NotifyPropertyChanged(() => IsSnapConsolidate);
        NotifyPropertyChanged(() => IsTech);
        NotifyPropertyChanged(() => IsKeepBilling);
        NotifyPropertyChanged(() => IsCanUseNumber);
      }
    }

    /// <summary>
    /// Alias of IsTech, reading and writing flag position 1.
    /// </summary>
    public bool IsTechnological
    {
      get { return IsTech; }
      set { IsTech = value; }
    }

    public bool IsTech
    {
      get
      {
        var value = _getValueFlag(Flags, 1);
        return value == "1";
      }
      set
      {
        if (IsTech != value)
        {
          Flags = _setValueFlag(Flags, 1, value ? "1" : "0");
        }
      }
    }

    /// <summary>
    /// Reads position 2, the same character as IsValidateResidues but with the opposite meaning.
    /// Writing goes through pr_SetSymbol, which never extends the string, so it has no effect when
    /// Flags is shorter than 2 characters.
    /// </summary>
    public bool IsCheckRemainsCorrectnes
    {
      get { CheckLoad(); return pr_FlagIsSetAtPosition(2); }
      set { pr_SetSymbol(2, value); }
    }

    public bool IsCashAccount
    {
      get
      {
        return _getValueFlag(Flags, 3) == "1";
      }
      set
      {
        if (IsCashAccount != value)
        {
          Flags = _setValueFlag(Flags, 3, value ? "1" : "0");
        }
      }
    }
    
    public bool IsLinkToSvodAccount
    {
      get { CheckLoad(); return pr_FlagIsSetAtPosition(4); }
      set { pr_SetSymbol(4, value); }
    }

    /// <summary>
    /// Inverted flag at position 5: "1" means false. Reading and writing go through the ByteGet and
    /// ByteSet helpers, with "0" passed as a default to ByteGet.
    /// </summary>
    public bool IsKeepBilling
    {
      get
      {
        bool val = Flags.ByteGet(5, "0").Equals("1");
        return !val;
      }
      set
      {
        Flags = Flags.ByteSet(5, value ? "0" : "1");
      }
    }

    public bool IsCanUseNumber
    {
      get
      {
        return Flags.ByteGet(6, "0").Equals("1");
      }
      set
      {
        Flags = Flags.ByteSet(6, value ? "1" : "0");
      }
    }

    /// <summary>
    /// Returns the character at the 1-based position, or an empty string when Flags is empty or too
    /// short.
    /// </summary>
    private string pr_GetSymbol(int symbolPosition)
    {
      if (string.IsNullOrEmpty(Flags))
        return string.Empty;

      StringBuilder builder = new StringBuilder(Flags);
      if (builder.Length < symbolPosition)
        return string.Empty;

      return builder[symbolPosition - 1].ToString();
    }

    private bool pr_FlagIsSetAtPosition(int symbolPosition)
    {
      return pr_GetSymbol(symbolPosition) == "1";
    }

    /// <summary>
    /// Replaces one existing character in place. It returns without change when Flags is empty or
    /// shorter than position, unlike _setValueFlag, which pads.
    /// </summary>
    private void pr_SetSymbol(int position, bool val)
    {
      if (string.IsNullOrEmpty(Flags))
        return;

      StringBuilder builder = new StringBuilder(Flags);
      if (builder.Length < position)
        return;

      builder[position - 1] = val ? '1' : '0';
      Flags = builder.ToString();
    }

    /// <summary>
    /// Looks up the name of MemberType in the object-types collection on every read, with no
    /// exception handling.
    /// </summary>
    public string TypeDescription
    {
      get
      {
        return RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.StandardObjectTypesHaveAccount).FindByID(Convert.ToInt32(this.MemberType)).Name;
      }
    }

    /// <summary>
    /// Same lookup as TypeDescription, but cached after the first non-empty result. Later changes
    /// to MemberType are therefore not reflected.
    /// </summary>
    public string FullTypeDescription
    {
      get
      {
        if (string.IsNullOrEmpty(_fullTypeDesc))
        {
          _fullTypeDesc = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.StandardObjectTypesHaveAccount).FindByID(Convert.ToInt32(this.MemberType)).Name;
        }
        return _fullTypeDesc;
      }
    }
    
    /// <summary>
    /// Maps the same column N66ACTG as IdCathegory, but with an empty save parameter name.
    /// </summary>
    [RSavedProperty("N66ACTG", "")]
    public decimal CategoryCode
    {
      get { CheckLoad(); return dCategoryCode; }
      set
      {
        dCategoryCode = value;
        RaisePropertyChanged(() => dCategoryCode);
      }
    }

    /// <summary>
    /// Static lazy cache of the object-types collection, shared by all instances.
    /// </summary>
    private static RStandardCollection StandartObjectCollection
    {
      get
      {
        if (_standartObjectCollection == null)
        {
          _standartObjectCollection = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.StandardObjectTypesHaveAccount);
        }
        return _standartObjectCollection;
      }
    }

    [RSavedProperty("N66METR", "p_nMETR")]
    public decimal? MetricId
    {
      get { CheckLoad(); return _metricId; }
      set
      {
        if (_metricId != value)
        {
          _metricId = value;
          RaisePropertyChanged(() => MetricId);
          RaisePropertyChanged(() => Metric);
        }
      }
    }

    /// <summary>
    /// Re-fetches the metric from the business object factory when the cached object's ID differs
    /// from _metricId, and drops it when no ID is set.
    /// </summary>
    public RMetric Metric
    {
      get
      {
        if (_metricId.HasValue)
        {
          if (_metric == null || _metric.ID != _metricId)
          {
            _metric = REnvironment.Current.BusinessObjectFactory.GetObject<RMetric>(
              _metricId.Value);
          }
        }
        else
        {
          _metric = null;
        }
        return _metric;
      }
      // Only writes MetricId when the ID actually changes. Null clears it.
      set
      {
        if (value == null)
        {
          MetricId = null;
        }
        else
        {
          if (MetricId.HasValue)
          {
            if (MetricId.Value != value.ID)
            {
              MetricId = value.ID;
            }
          }
          else
          {
            MetricId = value.ID;
          }
        }
      }
    }

    IMetric IAccountType.Metric
    {
      get { return this.Metric; }
      // An IMetric that is not an RMetric casts to null and so clears MetricId.
      set { this.Metric = value as RMetric; }
    }

    /// <summary>
    /// Lazily created shared placeholder with ID 0, marked as loaded, that stands for "no account
    /// type". Other code compares against this exact instance.
    /// </summary>
    public static IAccountType Empty
    {
      get
      {
        IAccountType result = m_Empty;
        if (result == null)
        {
          result = new RAccountType(0, "<Нет>", true);

          result.Comment = "<Отсутствует>";
          m_Empty = result;
        }
        return result;
      }
    }

    /// <summary>
    /// Maps the same column N66ASFL as IntSaldo, but with an empty save parameter name.
    /// </summary>
    [RSavedProperty("N66ASFL", "")]
    public decimal AccSaldoFlag
    {
      get { CheckLoad(); return dAccSaldoFlag; }
      set
      {
        dAccSaldoFlag = value;
        RaisePropertyChanged(() => AccSaldoFlag);
      }
    }

    /// <summary>
    /// Шаблон маски номера счета учета.
    /// </summary>
    [RSavedProperty("N66ACNP", "p_sACNP")]
    public string AccountNumberPattern
    {
      get { CheckLoad(); return _ACNP; }
      set
      {
        if (_ACNP != value)
        {
          _ACNP = value;
          // The pattern is pushed into AccountNumberTemplate, so a non-empty pattern also marks
          // the template as user-supplied.
          AccountNumberTemplate = _ACNP;
          NotifyPropertyChanged(() => AccountNumberPattern);
          NotifyPropertyChanged(() => AccountNumberTemplate);
        }
      }
    }

    #endregion

    #region Переменные

    private decimal _sostId;

    private string _comment;

    private decimal membertype;

    private decimal _idCathegory;

    private decimal pagn;

    private IAccountType _parentAccountType;

    private string balanceaccount;

    private IAccountingPlanAccount _balanceAccount;

    private string activ;

    private string t66Mask;

    private bool _isUserTemplate;

    private int _openMode;

    private int _intSaldo;

    private string _fullTypeDesc;

    private decimal dCategoryCode;

    private string _accountNumberTemplate = string.Empty;

    private string sFlags = string.Empty;

    private static RStandardCollection _standartObjectCollection;

    private string _ACNP = string.Empty;

    private decimal? _metricId;
    private RMetric _metric;

    private static IAccountType m_Empty;
    private decimal dAccSaldoFlag;

    #endregion

    #region Конструкторы

    /// <summary>
    /// Only this constructor subscribes to PropertyChanged, so FullName follows Name changes only
    /// for instances built this way.
    /// </summary>
    public RAccountType() : base(false)
    {
      TypeID = (long)RObjectStandardTypes.RAccountType;
      this.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(RAccountType_PropertyChanged);
    }

    void RAccountType_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      if (e.PropertyName == "Name") { NotifyPropertyChanged(() => FullName); }
    }

    /// <summary>
    /// Creates an instance with the given ID and name and sets the loaded flag from IsLoaded; Empty
    /// uses this constructor with loaded set to true.
    /// </summary>
    public RAccountType(decimal id, string name, bool IsLoaded): base(id, name)
    {
      TypeID = (long)RObjectStandardTypes.RAccountType;
      _IsLoad = IsLoaded;
    }

    public RAccountType(bool IsLoaded)
    {
      TypeID = (long)RObjectStandardTypes.RAccountType;
      _IsLoad = IsLoaded;
    }

    public RAccountType(decimal id) : base(id)
    {
      TypeID = (long)RObjectStandardTypes.RAccountType;
    }

    #endregion

    #region Методы
    /// <summary>
    /// Extends the base reference list with the linked metric, when one is set, as a lightweight
    /// reference of its ID and type.
    /// </summary>
    public override IList<IBDObjectReference> GetReferencesOnUsedObjects()
    {
      IList<IBDObjectReference> result = base.GetReferencesOnUsedObjects();
      if (this.Metric != null)
      { IBDObjectReference usedMetric = new RLightWeightObjectRefernce(this.Metric.ID, this.Metric.TypeID);
        result.Add(usedMetric); 
      }
      return result;
    }

    /// <summary>
    /// Fetches through the business object factory and returns null when the object is not an
    /// IAccountType.
    /// </summary>
    public static IAccountType GetAccountType(decimal nACGN)
    {
      IAccountType result = RBusinessObjectFactory.Current.GetObject(
        nACGN,
        typeof(RAccountType)) as
        IAccountType;
    
      return result;
    }

    /// <summary>
    /// Runs the delete service for this object's ID using the caller's provider.
    /// </summary>
    public void DeleteAccountType(IRSaveProvider provider)
    {
      DeletedAccountTypeService ExecService = new DeletedAccountTypeService(ID);
      ExecService.Execute(provider);
    }

    #endregion

    #region Overloaded
    protected override IErrorCollection VirtCheckValue(string propName, object propValue)
    {
      IErrorCollection errors = base.VirtCheckValue(propName, propValue);
      switch (propName)
      {
        case "Name":
          // Checks the name against other records with status 1; an ID that matches this object's
          // own ID is excluded, so re-saving an unchanged name passes.
          CheckNameAccountTypeService CheckNameAService = new CheckNameAccountTypeService(ID, base.Name);
          CheckNameAService.Execute();
          if (!CheckNameAService.IsValid)
          {
            errors.Add(new RError("TEXT", string.Format("В системе уже существует групповое имя '{0}'.", base.Name)));
          }
          break;
        case "MemberType":
          // Zero or a negative value means no object type was chosen.
          if (this.MemberType <= 0)
          {
            errors.Add(new RError("TEXT", "Необходимо задать 'Тип объекта учёта'."));
          }
          break;
      }
      return errors;
    }

    public override string ToString()
    {
      // Produces "Name-(balance number),(type description)Comment". This calls TypeDescription,
      // which has no exception handling.
      return string.Format("{0}-({1}),({2}){3}", base.Name, this.BalanceAccountNumber, TypeDescription, this.Comment);
    }

    /// <summary>
    /// Produces "Name - Comment", omitting the dash when Comment is empty. In debug mode it is
    /// prefixed with "[ID] ", for example "[12] Cash - main".
    /// </summary>
    public string ToString(bool IsDebug)
    {
      System.Text.StringBuilder sb = new StringBuilder();
      if (IsDebug)
      {
        sb.Append(string.Format("[{0}] ", ID));
      }
      sb.Append(Name);
      if (!String.IsNullOrEmpty(this.Comment))
      {
        sb.Append(string.Format(" - {0}", this.Comment));
      }
      return sb.ToString();
    }

    #endregion
  }
}
