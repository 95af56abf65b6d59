/*
 * Wraps one tariff as a row of a supplementary agreement's tariff table, exposing the tariff's own
 * schemas and the schemas that may be chosen for it. Schemas is built lazily from the tariff's
 * schemas, and AvailableSchemas is built lazily on first read by pr_getAvailableSchemas, which is
 * also the only place DefaultSchema is set, so DefaultSchema stays null until AvailableSchemas has
 * been read. Setting SelectedSchema moves the available selection to the entry with the same
 * schema ID. Setting SelectedAvailableSchema replaces the selected row's schema. Instances are
 * numbered from a static counter and compared by that number.
 */
namespace QUARATOR.Agree.DALDAVEL {
  using System;
  using System.Linq;
  using System.Linq.Expressions;

  using QUARATOR.Business.Agree;
  using QUARATOR.BankProduct.Product;

  /// <summary>
  /// Обертка для <see cref="RTarif"/> в таблице тарифов дополнительного соглашения. 
  /// Описывает строку таблицы в части тарифа. 
  /// </summary>
  public class _RAgreeAccountTarifWrapper : Common.RBaseObject {
    #region Static Fields

    /// <summary>
    /// Counter shared by all instances of this class; each constructor call advances it to give the
    /// new wrapper its own _id.
    /// </summary>
    private static decimal s_id;

    protected decimal _id;
    private decimal operationID;

    private bool b_existInN38;

    private _RAgreeAcountSchemaWrapperCollection col_availableSchemas;

    private _RAgreeAcountSchemaWrapper u_selectedAvailableSchema;

    private _RAgreeAcountSchemaWrapperCollection col_Schemas;

    private _RAgreeAcountSchemaWrapper u_selectedSchema;
    #endregion

    /// <summary>
    /// Конструктор.
    /// </summary>
    /// <param name="tarif">Тариф.</param>
    /// <param name="existN38">Признак заведенного счета.</param>
    public _RAgreeAccountTarifWrapper(RTarif tarif, Boolean existN38, Decimal OPID) {
      this.Tarif = tarif;
      this.ExistInN38 = existN38;
      // Incrementing before the copy means the first wrapper gets _id 1, and two wrappers built
      // from the same tariff still get different numbers.
      s_id++;
      this._id = s_id;
      this.operationID = OPID;
    }

    /// <summary>
    /// Тариф.
    /// </summary>
    public RTarif Tarif { get; private set; }

    /// <summary>
    /// Признак того, что тариф заведен в рамках текущего дополнительного соглашения.
    /// </summary>
    public Boolean ExistInN38 {
      get { return this.b_existInN38; }
      set {
        this.b_existInN38 = value;
        this.RaisePropertyChanged(() => ExistInN38);
      }
    }

    /// <summary>
    /// Счет из параметров продукта.
    /// </summary>
    protected RProductAccount ProductAccount {
      // Reads through Tarif.BaseAccount, so every member that builds schema wrappers needs the
      // tariff to have a base account.
      get { return this.Tarif.BaseAccount.ProductAccount; }
    }

    /// <summary>
    /// Доступные схемы.
    /// </summary>
    public _RAgreeAcountSchemaWrapperCollection AvailableSchemas {
      get {
        // Built once: later changes to the tariff's schemas or to the product account are not
        // reflected in the cached list.
        if (this.col_availableSchemas == null) this.pr_getAvailableSchemas();
        return this.col_availableSchemas;
      }
    }

    /// <summary>
    /// выбранная доступная схема.
    /// </summary>
    public _RAgreeAcountSchemaWrapper SelectedAvailableSchema {
      get { return this.u_selectedAvailableSchema; }
      set {
        if (value != null) {
          if (this.SelectedSchema != null) {
            // The row keeps its start and end dates while its schema is swapped for a new one with
            // the chosen ID.
            RAccountShema schema = new RAccountShema(this.Tarif, value.Schema.ID, true) {
              StartDate = this.SelectedSchema.StartDate,
              EndDate = this.SelectedSchema.EndDate,
            };
            this.SelectedSchema.Schema = schema;
          }
          // The choice is stored even when no row is selected, in which case only the available
          // selection changes.
          this.u_selectedAvailableSchema = value;
        } else {
          // A null selection falls back to the entry with ID 0, which is added only for tariff IDs
          // 1 and -1; for other tariffs FirstOrDefault returns null and the selected row's schema
          // is left as it is, as it also is when SelectedSchema is null.
          this.u_selectedAvailableSchema = this.AvailableSchemas.FirstOrDefault(i => i.Schema.ID == 0);
          if (this.SelectedSchema != null && this.u_selectedAvailableSchema != null)
            this.SelectedSchema.Schema = this.u_selectedAvailableSchema.Schema;
        }
        this.RaisePropertyChanged(() => SelectedAvailableSchema);
      }
    }

    /// <summary>
    /// Схемы.
    /// </summary>
    public _RAgreeAcountSchemaWrapperCollection Schemas {
      get {
        if (this.col_Schemas == null) {
          this.col_Schemas = new _RAgreeAcountSchemaWrapperCollection();
          // Every schema of the tariff is listed here and marked as existing in the agreement,
          // unlike available entries, which are built with false.
          foreach (RAccountShema schema in this.Tarif.Shemas) {
            var schMWrapper = new _RAgreeAcountSchemaWrapper(schema, true, this.ProductAccount);
            this.col_Schemas.Add(schMWrapper);
          }
        }
        return this.col_Schemas;
      }
    }

    /// <summary>
    /// Выбранная схема.
    /// </summary>
    public _RAgreeAcountSchemaWrapper SelectedSchema {
      get { return u_selectedSchema; }
      set {
        u_selectedSchema = value;
        if (value != null) {
          // Reading AvailableSchemas here may build the list on first use; if no entry has the
          // same ID, the previous available selection stays.
          foreach (var schM in this.AvailableSchemas) {
            if (schM.Schema.ID == u_selectedSchema.Schema.ID) {
              // Assigns the field directly rather than through the SelectedAvailableSchema setter,
              // so the selected row's schema is not replaced by a fresh copy.
              u_selectedAvailableSchema = schM;
              this.RaisePropertyChanged(() => SelectedAvailableSchema);
              break;
            }
          }
        }
        this.RaisePropertyChanged(() => SelectedSchema);
        // Tariff ID 1 enables selection from the selected row's start date, so this must be
        // re-read whenever the row changes.
        this.RaisePropertyChanged(() => IsEnableSelectedAvailableSchema);
      }
    }

    /// <summary>
    /// Активна ли кнопка задать схему по умолчанию.
    /// </summary>
    public Boolean IsEnableDefaultSchema {
      get {
        // ID 0 is the "<не задано>" entry, so a default that only points to it does not enable the
        // button.
        return this.IsEnableSelectedAvailableSchema
            && this.DefaultSchema != null
            && this.DefaultSchema.Schema.ID != 0
            ;
      }
    }

    /// <summary>
    /// Активна ли кнопка редактирования схемы.
    /// </summary>
    public Boolean IsEnableEditSchema {
      get {
        return !this.Tarif.BaseAccount.IsClosedAccount;
      }
    }

    /// <summary>
    /// Выбор схемы доступен.
    /// </summary>
    public Boolean IsEnableSelectedAvailableSchema {
      get {
        if (this.Tarif.BaseAccount.IsClosedAccount) return false;
        // Only tariff ID 1 is restricted: its schema may be chosen only when the selected row
        // starts on the current operating date, and never when no row is selected.
        if (this.Tarif.ID != 1) return true;
        if (this.SelectedSchema != null) {
          return this.SelectedSchema.Schema.StartDate == Common.REnvironment.Current.OperDate;
        }
        return false;
      }
    }

    /// <summary>
    /// Схема, которая по умолчанию будет заведена в договоре.
    /// </summary>
    public _RAgreeAcountSchemaWrapper DefaultSchema { get; private set; }

    /// <summary>
    /// Название схемы по умолчанию.
    /// </summary>
    public String DefaultSchemaName {
      get { return "Схема по умолчанию: " + (this.DefaultSchema == null ? String.Empty : this.DefaultSchema.Name); }
    }
    #region Private Methods

    /// <summary>
    /// Fills the list in order: the individual entry (ID -1), the tariff's schemas tied to an
    /// agreement (AgreementID not 0), then candidate schemas sorted by name, with the source and
    /// default rule chosen by tariff ID.
    /// </summary>
    private void pr_getAvailableSchemas() {
      this.col_availableSchemas = new _RAgreeAcountSchemaWrapperCollection();
      RAccountShema schemanInd = new RAccountShema(this.Tarif, 0);
      RAccountShema schemanIndiv = new RAccountShema(this.Tarif, -1);
      this.col_availableSchemas.Insert(0, new _RAgreeAcountSchemaWrapper(schemanIndiv, false, this.ProductAccount));

      foreach (var schemaN38 in this.Tarif.Shemas.Where(i => i.AgreementID != 0)) {
        this.col_availableSchemas.Add(new _RAgreeAcountSchemaWrapper(schemaN38, false, this.ProductAccount));
      }

      if (this.Tarif.ID == 1) {
        // For tariff 1 the ID 0 entry is appended after the agreement schemas; for tariff -1 it is
        // inserted at the front, giving 0, -1, agreement schemas, candidates.
        this.col_availableSchemas.Add(new _RAgreeAcountSchemaWrapper(schemanInd, false, this.ProductAccount));

        foreach (var schema in this.ProductAccount.AvailableInterestSchemaCollection.OrderBy(o => o.InterestSchema.Name)) {
          var schM = new RAccountShema(this.Tarif, schema.InterestSchema.ID, true);
          var insWrapper = new _RAgreeAcountSchemaWrapper(schM, false, this.ProductAccount);

          this.col_availableSchemas.Add(insWrapper);
          // A zero AccountInterestSchemaID means no configured default; otherwise the candidate
          // with that ID becomes the default.
          if (this.ProductAccount.AccountInterestSchemaID != 0 &&
            schema.InterestSchema.ID == this.ProductAccount.AccountInterestSchemaID) {
            this.DefaultSchema = insWrapper;
          }
        }
        // When a selection tree exists its result overrides the configured default: the result's
        // Code goes through Convert.ToDecimal and is matched against the whole list, so Code 5
        // selects the entry with schema ID 5, and no result or no match leaves DefaultSchema null.
        if (this.ProductAccount.InterestSchemaSelectTree != null) {
          // The tree is queried with the base account ID and an "OPID=" string built from the
          // operation ID given to the constructor.
          var treeDefaultSchema = this.ProductAccount.InterestSchemaSelectTree.GetResultByTree(this.Tarif.BaseAccount.ID, "OPID=" + this.operationID);
          if (treeDefaultSchema != null) {
            this.DefaultSchema = this.col_availableSchemas.Where(i => i.Schema.ID == Convert.ToDecimal(treeDefaultSchema.Code)).FirstOrDefault();
          }
          else {
            this.DefaultSchema = null;
          }
        }
      }

      else if (this.Tarif.ID == -1) {
        this.col_availableSchemas.Insert(0, new _RAgreeAcountSchemaWrapper(schemanInd, false, this.ProductAccount));

        // Candidates for tariff -1 come from the product account's prolongation schemas rather
        // than its available interest schema collection.
        foreach (var schema in this.ProductAccount.GetAvailableSchemas(RAvailableInterestSchemaTypes.ProlongAccount, true).OrderBy(o => o.InterestSchema.Name)) {
          var schM = new RAccountShema(this.Tarif, schema.InterestSchema.ID, true);
          var insWrapper = new _RAgreeAcountSchemaWrapper(schM, false, this.ProductAccount);

          this.col_availableSchemas.Add(insWrapper);
          if (this.ProductAccount.ReducedAccountInterestSchemaID != 0 &&
            schema.InterestSchema.ID == this.ProductAccount.ReducedAccountInterestSchemaID) {
            this.DefaultSchema = insWrapper;
          }
        }
        if (this.ProductAccount.ReducedInterestSchemaSelectTree != null) {
          var treeDefaultSchema = this.ProductAccount.ReducedInterestSchemaSelectTree.GetResultByTree(this.Tarif.BaseAccount.ID, "OPID=" + this.operationID);
          if (treeDefaultSchema != null) {
            this.DefaultSchema = this.col_availableSchemas.Where(i => i.Schema.ID == Convert.ToDecimal(treeDefaultSchema.Code)).FirstOrDefault();
          }
          else {
            this.DefaultSchema = null;
          }
        }
      }

      else {
        // Other tariffs take candidates from every product tariff entry whose type ID equals the
        // tariff ID, and a candidate equal to that entry's interest schema becomes the default.
        foreach (var tShem in this.ProductAccount.TariffCollection) {
          var key = tShem.TariffType.ID;
          if ((decimal)key == this.Tarif.ID) {
            foreach (var schema in tShem.GetAvailableSchemas().OrderBy(o => o.InterestSchema.Name)) {
              var schM = new RAccountShema(this.Tarif, schema.InterestSchema.ID, true);
              var insWrapper = new _RAgreeAcountSchemaWrapper(schM, false, this.ProductAccount);
              this.col_availableSchemas.Add(insWrapper);
              if (tShem.InterestSchema != null && tShem.InterestSchema.ID == schema.InterestSchema.ID) {
                this.DefaultSchema = insWrapper;
              }
            }
            // Unlike tariffs 1 and -1, the tree is consulted only when no default was found, so a
            // default found for an earlier matching entry also skips the tree for later ones.
            if (this.DefaultSchema == null && tShem.TreeForAvailableSchemas != null) {
              var treeDefaultSchema = tShem.TreeForAvailableSchemas.GetResultByTree(this.Tarif.BaseAccount.ID, "OPID=" + this.operationID);
              if (treeDefaultSchema != null) {
                this.DefaultSchema = this.col_availableSchemas.Where(i => i.Schema.ID == Convert.ToDecimal(treeDefaultSchema.Code)).FirstOrDefault();
              }
              else {
                this.DefaultSchema = null;
              }
            }
          }
        }
      }
    }

    #endregion

    /// <summary>
    /// Equality uses only the instance number, so two wrappers around the same tariff are never
    /// equal.
    /// </summary>
    public override bool Equals(object obj) {
      var wrapper = obj as _RAgreeAccountTarifWrapper;
      if (wrapper == null) return false;
      return wrapper._id == this._id;
    }
  }
}
