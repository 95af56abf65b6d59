namespace QUARATOR.Agree.DALDAVEL {
  using System;
  using System.Linq;
  using System.Linq.Expressions;

  using QUARATOR.Core;
  using QUARATOR.Common;
  using QUARATOR.Business.Agree;

  /// <summary>
  /// Обертка для <see cref="RAccountShema"/> в таблице тарифов дополнительного соглашения. 
  /// Описывает схемы тарифа допсоглашения.
  /// </summary>
  public class _RAgreeAcountSchemaWrapper : RBaseObject {
    #region Static Fields

    /// <summary>
    /// Per-class counter giving each schema wrapper its own _id, used by Equals.
    /// </summary>
    private static decimal s_id;
    protected decimal _id;
    #endregion

    /// <summary>
    /// Конструктор.
    /// </summary>
    /// <param name="schema">Схема процентной ставки.</param>
    /// <param name="existN38">Признак того, что схема заведена в рамках текущего ДС.</param>
    public _RAgreeAcountSchemaWrapper(RAccountShema schema, Boolean existN38) {
      this.Schema = schema;
      this.ExistInN38 = existN38;
      this.DeleteFromN38 = false;
      s_id++;
      this._id = s_id;
    }

    /// <summary>
    /// Конструктор.
    /// </summary>
    /// <param name="schema">Схема процентной ставки.</param>
    /// <param name="existN38">Признак того, что схема заведена в рамках текущего ДС.</param>
    /// <param name="productAccount">Параметры вклада.</param>
    public _RAgreeAcountSchemaWrapper(RAccountShema schema, Boolean existN38, QUARATOR.BankProduct.Product.RProductAccount productAccount) {
      this.ProductAccount = productAccount;
      this.Schema = schema;
      this.ExistInN38 = existN38;
      this.DeleteFromN38 = false;
      s_id++;
      this._id = s_id;
    }

    public QUARATOR.BankProduct.Product.RProductAccount ProductAccount { get; private set; }

    #region Dependency Properties

    private RAccountShema u_schema;
    
    private Boolean b_existInN38;

    private Boolean b_deleteFromN38;

    #endregion

    #region Properties

    /// <summary>
    /// Название схемы.
    /// </summary>
    public String Name {
      get {
        if (this.Schema.ID == 0) return "<не задано>";
        if (this.Schema.ID == -1) return "<индивидуальная>";
        return this.Schema.Name;
      }
    }

    /// <summary>
    /// Схема процентной ставки.
    /// </summary>
    public RAccountShema Schema {
      get { return this.u_schema; }
      set {
        this.u_schema = value;
        this.RaisePropertyChanged(() => Schema);
        this.RaisePropertyChanged(() => Name);
      }
    }

    /// <summary>
    /// Признак того, что схема заведена в рамках текущего ДС.
    /// </summary>
    public Boolean ExistInN38 {
      get { return this.b_existInN38; }
      set {
        this.b_existInN38 = value;
        this.RaisePropertyChanged(() => ExistInN38);
      }
    }

    /// <summary>
    /// Признак удаления схемы из текущего ДС.
    /// </summary>
    public Boolean DeleteFromN38 {
      get { return this.b_deleteFromN38; }
      set {
        this.b_deleteFromN38 = value;
        this.RaisePropertyChanged(() => DeleteFromN38);
      }
    }

    /// <summary>
    /// Дата начала действия схемы.
    /// </summary>
    public DateTime? StartDate {
      get { return this.Schema.StartDate; }
      set { this.Schema.StartDate = value; }
    }

    /// <summary>
    /// Дата окончания действия схемы.
    /// </summary>
    public DateTime? EndDate {
      get { return this.Schema.EndDate; }
      set { this.Schema.EndDate = value; }
    }

    /// <summary>
    /// Бесконечное начало.
    /// </summary>
    public Boolean StartInfinte {
      get { return !this.StartDate.HasValue; }
    }

    /// <summary>
    /// Бесконечный конец.
    /// </summary>
    public Boolean EndInfinite {
      get { return !this.EndDate.HasValue; }
    }

    /// <summary>
    /// Flags worked out from product settings are cached once; they are never cleared, so a later
    /// change to Schema or to the product does not recompute them.
    /// </summary>
    private Decimal? flags;

    /// <summary>
    /// Признаки для тарифа.
    /// </summary>
    public RTarrigFlag DFlags {
      get {
        if (this.Schema != null) {
          // Flags stored on the schema take priority over product defaults.
          if (this.Schema._Flags != null) return this.Schema.Flags;
          if (this.ProductAccount == null) flags = 0;
          if (!flags.HasValue) {
            RTarrigFlag calcFlags = 0;
            // Tariff 1 takes the fixed-rate and start-from-last-payment settings of the main
            // scheme, and tariff -1 takes those of the reduced scheme.
            if (Schema.TarifID == 1) {
              calcFlags = BitUtility.SetFlag(calcFlags, RTarrigFlag.Fix, this.ProductAccount.IsAccountInterestSchemaFixed);
              calcFlags = BitUtility.SetFlag(calcFlags, RTarrigFlag.ProcentMode, this.ProductAccount.IsAccountInterestSchemaStartFromLastPayment);
            }
            else if (Schema.TarifID == -1) {
              calcFlags = BitUtility.SetFlag(calcFlags, RTarrigFlag.Fix, this.ProductAccount.IsAccountReducedInterestSchemaFixed);
              calcFlags = BitUtility.SetFlag(calcFlags, RTarrigFlag.ProcentMode, this.ProductAccount.IsReducedAccountInterestSchemaStartFromLastPayment);
            }
            else {
              calcFlags = BitUtility.SetFlag(calcFlags, RTarrigFlag.Fix, 
                this.ProductAccount.TariffCollection.First(i => (decimal)i.TariffType.ID == Schema.TarifID).IsTariffRateFixed);
            }
            flags = (int)calcFlags;
          }
          return (RTarrigFlag)(int)flags.Value;
        }
        return 0;
      }
      set {
        if (this.Schema != null) {
          // Writing stores the flags on the schema, so later reads skip the cached default.
          this.Schema.Flags = value;
          this.NotifyPropertyChanged(() => DFlags);
        }
      }
    }

    /// <summary>
    /// Расчетный признак.
    /// </summary>
    public Boolean? CalcMode {
      get {
        if (this.Schema != null) {
          // Reading gives a value only while Schema is set; writing null leaves the flags
          // unchanged.
          return BitUtility.BitGet(this.DFlags, RTarrigFlag.Fix);
        }
        return null;
      }
      set {
        if (value.HasValue) this.DFlags = BitUtility.SetFlag(this.DFlags, RTarrigFlag.Fix, value.Value);
      }
    }

    /// <summary>
    /// Процентный признак.
    /// </summary>
    public Boolean? ProcentMode {
      get {
        if (this.Schema != null) {
          return BitUtility.BitGet(this.DFlags, RTarrigFlag.ProcentMode);
        }
        return null;
      }
      set {
        if (value.HasValue) this.DFlags = BitUtility.SetFlag(this.DFlags, RTarrigFlag.ProcentMode, value.Value);
      }
    }
    #endregion

    public override bool Equals(object obj) {
      var wrapper = obj as _RAgreeAcountSchemaWrapper;
      if (wrapper == null) return false;
      return wrapper._id == this._id;
    }
  }
}
