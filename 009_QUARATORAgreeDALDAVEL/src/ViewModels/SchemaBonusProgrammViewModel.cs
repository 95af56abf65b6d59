/*
 * Edits the interest schemas of a bonus programme or promo action, which is the primary object of
 * the first operation document. The constructor takes that object's type and id and sets the tab
 * and mode flags for bonus editing. ListBonusSchema is loaded lazily for that object. The user
 * picks a tariff type, a currency and an account type, and the add command then creates a schema
 * for that combination with a temporary negative id, refusing any combination that already exists.
 * The delete command removes a stored schema from the database in its own transaction, or drops an
 * unsaved one from the list. On save, OnValidate checks every schema, and VirtOnSave writes only
 * the changed ones. After each add or delete the list is replaced with a copy so that bound
 * controls refresh.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using QUARATOR.Activity.Core;
using QUARATOR.Agree.Agree;
using QUARATOR.BankTopology;
using QUARATOR.Client.DALDAVEL;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Money;
using QUARATOR.Security.BL;
using QUARATOR.ViewModel.Core;
using QUARATOR.XamlControls;
using QUARATOR.Agree.DALDAVEL.Activities;
using QUARATOR.Business;
using QUARATOR.Business.Agree;
using QUARATOR.Business.Client;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Money;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Security;
using QUARATOR.Business.Core;

namespace QUARATOR.Agree.DALDAVEL.ViewModels
{
    internal class SchemaBonusProgrammViewModel : SchemaAccrualsPercentViewModel
    {
        #region props
        /// <summary>
        /// Set in the constructor; new schemas receive it as MemberStatusCode, and IDPromoAction as
        /// AgreementID.
        /// </summary>
        private decimal TypeIDPromoAction
        { get; set; }
        private decimal IDPromoAction
        { get; set; }
        /// <summary>
        /// Reads and writes base.Schema, so selecting a row changes the schema that the inherited
        /// tabs edit. The setter also raises IsEnabledTabs and IsCanDeletePromoAction, because both
        /// depend on the selection.
        /// </summary>
        public new RExtendedSchema SelectedSchema
        {
            get { return base.Schema; }
            set
            {
                base.Schema = value;
                NotifyPropertyChanged(() => SelectedSchema); //иначе в свойстве Visibility в ContentLoader не реагирует
                NotifyPropertyChanged(() => IsEnabledTabs);
                NotifyPropertyChanged(() => IsCanDeletePromoAction);
            }
        }

        private IStandardCollectionItem _selectedTypeTariff;
        /// <summary>
        /// This selector, together with SelectedCurrency and SelectedAccountType, defines the
        /// combination for a new schema. Each setter raises IsCanAddPromoAction, because adding
        /// needs all three values.
        /// </summary>
        public IStandardCollectionItem SelectedTypeTariff
        {
            get
            {
                return _selectedTypeTariff;
            }
            set
            {
                _selectedTypeTariff = value;
                NotifyPropertyChanged(() => SelectedTypeTariff);
                NotifyPropertyChanged(() => IsCanAddPromoAction);
            }
        }

        private ICurrency _selectedCurrency;
        public ICurrency SelectedCurrency
        {
            get
            {
                return _selectedCurrency;
            }
            set
            {
                _selectedCurrency = value;
                NotifyPropertyChanged(() => SelectedCurrency);
                NotifyPropertyChanged(() => IsCanAddPromoAction);
            }
        }

        private RAccountType _selectedAccountType;
        public RAccountType SelectedAccountType
        {
            get
            {
                return _selectedAccountType;
            }
            set
            {
                _selectedAccountType = value;
                NotifyPropertyChanged(() => SelectedAccountType);
                NotifyPropertyChanged(() => IsCanAddPromoAction);
            }
        }
        /// <summary>
        /// список схем бонусной программы
        /// </summary>
        private List<RExtendedSchema> _listBonusSchema;
        /// <summary>
        /// Loaded once, with type code 907 and the primary object id, and copied into a plain List
        /// so that schemas can be added and removed locally. The setter is used to swap in a copy
        /// so that a change notification is raised.
        /// </summary>
        public List<RExtendedSchema> ListBonusSchema
        {
            get
            {
				if (_listBonusSchema == null)
				{
                    _listBonusSchema = new List<RExtendedSchema>();

					//коллекция схем начисления процентов бонусной программы/промоакции
					ListSchemesByTypeCode listRatePromo = new ListSchemesByTypeCode(907M, ScriptState.OperationDocuments[0].PrimaryObjectID);
					listRatePromo.Load();

					foreach (RExtendedSchema schemaIn in listRatePromo)
					{
                        _listBonusSchema.Add(schemaIn);
					}
                }

				return _listBonusSchema;
            }
            set
            {
                _listBonusSchema = value;
                NotifyPropertyChanged(() => ListBonusSchema);
            }
        }

        private List<RAccountType> _accountTypeCollection;
		public List<RAccountType> AccountTypeCollection
		{
			get
			{
				if (_accountTypeCollection == null)
				{
					_accountTypeCollection = new List<RAccountType>();
					// Keeps only the account types whose MemberType is 101 or 109; the result is
					// cached after the first read.
					_accountTypeCollection.AddRange(RAccountGroupNamesCollection.GroupAccountCollection.Where((RAccountType a) => a.MemberType == 101M || a.MemberType == 109M));
				}

				return _accountTypeCollection;
			}
		}

        #region типы тарифов
        private RStandardCollection _listTypeTariffs;
        public RStandardCollection ListTypeTariffs
        {
            get
            {
				if (_listTypeTariffs == null)
				{
                    // Uses the same tariff kinds as the schema tariff checklists: the standard
                    // collection followed by the user collection.
                    _listTypeTariffs = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.KindMTarifShema);
                    _listTypeTariffs.AddRange(RUserCollectionPull.GetUserCollection(RUserCollectionTypes.TypeTarifMovingMoney));
                }

				return _listTypeTariffs;
            }
        }
        #endregion

        #region значения для страницы сообщений
        public override string MessageAccountTabs
        {
            get
            {
                return "Для создания или редактирования специализированной схемы расчета процентов/тарифов перейдите на другие закладки и задайте необходимые значения параметров схемы. Для создания новой схемы необходимо задать хотя бы одну ставку."; 
            }
        }
        #endregion
        #region свойства для XAML
        public override bool IsEnabledTabs //активна ли закладка кроме "Основных параметров" и "Параметров бонусной программы" (вывод сообщения для страницы сообщений)
        {
            get
            {
                // True for a selected schema with a non-zero id; new schemas have negative ids, so
                // they enable the tabs too.
                return (IsBonusSchema && SelectedSchema != null && SelectedSchema.ID != 0) ? true : false;
            }
        }

        public override bool IsCanEditName //можно редактировать Имя схемы
        {
            get
            {
                return false; //т.к. во вкладке "Параметры бонусной программы" для выбранных параметров Имя схемы переписывается, то оно не редактируется
            }
        }

        public override bool IsCanEditCurrency //можно редактировать валюту
        {
            get
            {
                return false;
            }
        }

        public override bool IsTypeTariffEnabled
        {
            get
            {
                return false;
            }
        }

        public bool IsCanAddPromoAction
        {
            get
            {
                // Uses the same condition as OnAddPromoActionCanExecute.
                return SelectedTypeTariff != null && SelectedCurrency != null && SelectedAccountType != null ? true : false;
            }
        }

		public bool IsCanDeletePromoAction
		{
			get
			{
				return SelectedSchema != null && SelectedSchema.ID != 0 ? true : false;
			}
		}

		public override bool NameSchemaVisibility //видимость имени схемы (т.к. на вкладке "Параметры бонусной программы" для выбранных параметров Имя схемы переписывается)
		{
			get
			{
				// The name field shows only while the bonus tab is not selected.
				return IsSelectedBonusTab == false ? true : false;
			}
		}
        #endregion
        #endregion
        #region ctor
        public SchemaBonusProgrammViewModel(IActivity activity) : base(activity)
       {
			// The bonus tab opens first and the schema is treated as a bonus schema rather than an
			// individual one; the constructor needs at least one operation document.
			this.IsSelectedAccountsTab = false;
			this.IsSelectedMainTab = false;
			this.IsSelectedBonusTab = true;
			this.IsIndividualSchema = false;
			this.IsBonusSchema = true;
			this.BACTOriginal = RCategoryBankProduct.BonusProgramm;

			TypeIDPromoAction = ScriptState.OperationDocuments[0].PrimaryObjectTypeID;
			IDPromoAction = ScriptState.OperationDocuments[0].PrimaryObjectID;

			Title = "Специализированные схемы начисления процентов бонусной программы/промоакции";
        }
        #endregion
        #region methods
        #region команды и методы работы с ними
        #region создать промоакцию/бонусную программу
        /// <summary>
        /// создать промоакцию/бонусную программу
        /// </summary>
        protected void OnAddPromoActionCommand()
        {
            // A schema counts as a duplicate when its first checked tariff has the selected type
            // id and its currency and account group match the selection. First throws if an
            // existing schema has no checked tariff.
            if (ListBonusSchema.FirstOrDefault((RExtendedSchema s) => s.ListTariffs.First((HelperClassSchema t) => t.IsChecked).ID == (decimal)SelectedTypeTariff.ID && s.Currency.ID == SelectedCurrency.ID && s.AccountGroupName.ID == SelectedAccountType.ID) == null)
            {
              decimal newID;
              if (ListBonusSchema.Count > 0)
              {
                  // The temporary id is one below the smallest current id and is forced to be
                  // negative. For ids 15 and 20: 15 - 1 = 14, which is not negative, so the id
                  // becomes -1. For ids 15 and -1 it becomes -2. For an empty list, 0 becomes -1.
                  // New ids therefore never clash with stored positive ids or with each other.
                  newID = ListBonusSchema.Min((RExtendedSchema s) => s.ID) - 1;
              }
              else
              {
                  newID = 0;
              }
              if (newID >= 0)
              {
                  newID = -1;
              }

              ListBonusSchema.Add(new RExtendedSchema(newID, true));
              // Last() is the schema just added, and it is stamped with the promo action's type,
              // id and the selected values.
              ListBonusSchema.Last().MemberStatusCode = TypeIDPromoAction;
              ListBonusSchema.Last().AgreementID = IDPromoAction;
              ListBonusSchema.Last().Currency = SelectedCurrency;
              ListBonusSchema.Last().AccountGroupName = SelectedAccountType;
              // First throws if the new schema's tariff list does not contain the selected kind.
              ListBonusSchema.Last().ListTariffs.First(t => t.ID == (decimal)SelectedTypeTariff.ID).IsChecked = true;

              // The name is generated from the primary object and the selected values, which is
              // why IsCanEditName is false.
              ListBonusSchema.Last().Name = "Специализированная схема бонусной программы/промоакции " + ScriptState.OperationDocuments[0].PrimaryObject.ID + " - " + ScriptState.OperationDocuments[0].PrimaryObject.Name + " (тип тарифа: " + SelectedTypeTariff.ID + "; валюта: " + SelectedCurrency.ShortName + "; групповое имя: " + SelectedAccountType.ID + ")";
              // Validation covers every schema in the list, the new one included, so errors can
              // appear at once.
              Validate();

              // Replacing the list with a copy raises the notification; the new schema is then the
              // last entry and becomes the selection.
              ListBonusSchema = new List<RExtendedSchema>(ListBonusSchema);
              SelectedSchema = ListBonusSchema.Last();
            }
            else
            {
                System.Windows.MessageBox.Show("Схема с выбранной конфигурацией параметров уже существует в данной бонусной программе!", "Внимание!", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }
        protected bool OnAddPromoActionCanExecute()
        {
            return (SelectedTypeTariff != null && SelectedCurrency != null && SelectedAccountType != null) ? true : false;
        }
        #endregion
        #region удалить промоакцию/бонусную программу
        /// <summary>
        /// удалить промоакцию/бонусную программу
        /// </summary>
        protected void OnDeletePromoActionCommand()
        {
            if (MessageBox.Show("Данная схема начисления процентов входит в состав промоакции/бонусной программы.\n\nВы уверены что хотите удалить схему начисления процентов?", 
                "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                // Only stored schemas need a database delete; new ones exist only in the list.
                bool isNew = SelectedSchema.New;

                if (!isNew)
                {
                    RExtendedSchema obj = SelectedSchema;
                    using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
                    {
                    try
                    {
                        // The schema is removed from the list and deselected only after Commit, so
                        // a failure leaves the list as it was.
                        provider.BeginTransaction(ScriptState);

                        obj.Delete(provider);

                        provider.Commit();

                        ListBonusSchema.Remove(SelectedSchema);

                        SelectedSchema = null;
                    }
                    catch (RGeneralException ex)
                    {
                        // The transaction is rolled back and the exception text is shown to the
                        // user as errors.
                        provider.Rollback();
                        ShowErrors(new RGeneralException("Ошибка удаления схемы начисленя: " + ex.ToString()).ErrorCollection);
                    }
                    catch (Exception ex)
                    {
                        provider.Rollback();
                        ShowErrors(new RGeneralException(ex.ToString()).ErrorCollection);
                    }
                    }
                }
                else
                {
                    ListBonusSchema.Remove(SelectedSchema);

                    SelectedSchema = null;
                }

                // Runs after a failed delete as well, so bound controls refresh in every case.
                ListBonusSchema = new List<RExtendedSchema>(ListBonusSchema);
            }
        }
        protected bool OnDeletePromoActionCanExecute()
        {
            return (SelectedSchema != null && SelectedSchema.ID != 0) ? true : false;
        }
        #endregion
        #endregion
        #region общие методы
        protected override void VirtOnSave(IRSaveProvider provider, object okCommandParam)
        {
            // The transaction is started on the provider passed in. Each schema that needs saving
            // is then saved through that same provider.
            provider.BeginTransaction(ScriptState);

			if (IsBonusSchema == true)
			{
				foreach (RExtendedSchema schemaIn in ListBonusSchema)
				{
					// A schema is skipped when the schema itself, all of its rates and its tariff
					// checklist are all unchanged.
					if (schemaIn.IsObjectNeedToSave == false && schemaIn.ListRates.Any((IRatePercent r) => r.IsObjectNeedToSave) == false && !schemaIn.ListTariffs.Any((HelperClassSchema t) => t.GetChanged() != 0))
					{
						continue;
					}

					// Only stored schemas (positive id) or new ones are saved, so a schema with id
					// 0 that is not new is never written.
					if (schemaIn.ID > 0 || schemaIn.New)
					{
						schemaIn.Save(provider);
					}
				}
			}
        }
        /// <summary>
        /// выполняется перед сохранением объектов
        /// </summary>
        protected virtual void BeforeSave()
        {
            // Copies the edited rates back into the matching schema. It then drops new schemas
            // that have no rates, since a schema needs at least one rate. The matches are copied
            // with ToList before removal, so the list is not changed while it is being enumerated.
            ConcatIRSS(IRSS);
            ReturnRatesInSchema(ListRates); //вернуть ставки из списка ставок в схему
            if (ListBonusSchema.Any((RExtendedSchema s) => s.New && s.ListRates.Count == 0))
            {
                foreach (RExtendedSchema line in ListBonusSchema.Where((RExtendedSchema i) => i.New && i.ListRates.Count == 0).ToList())
                {
                    ListBonusSchema.Remove(line);
                }
            }

            // If the user-function mode is on but no threshold function is set, both threshold
            // flags are cleared along with the function.
            if (IsUserFunction && string.IsNullOrEmpty(Schema.ThresholdFunction))
			{
				IsUserFunctionEqualThreshold = false;
				IsUserFunctionSumThreshold = false;
				ClearUserFunction();
			}
            
            return;
        }
        /// <summary>
        /// вызывается методом Validate вначале, после сброса ошибок
        /// </summary>
        protected override void OnValidate()
        {
			if (IsBonusSchema == true)
			{
				// Errors from all schemas are collected together, so one pass reports every
				// problem.
				List<string> schemaIn = new List<string>();
				foreach (RExtendedSchema schema in ListBonusSchema)
				{
					// A method code below 1 means no accrual method is set, and the error blocks
					// saving.
					if (schema.InterestMetodCode < 1) //ecли не задан метод начисления процентов (<1), то ошибка (для схем бонусной программы/промоакции), не позволяем сохранить
					{
						QUARATOR.Core.IError error = new RError("TEXT", "У схемы " + (schema.ID > 0 ? schema.ID.ToString() : string.Empty) + " промоакции/бонусной программы с параметрами:\n тип тарифа - " + schema.ListRates.ToString() + ";\nвалюта - " + schema.Currency.Name + "(" + schema.Currency.ShortName + ");\nгрупповое имя счета - " + schema.AccountGroupName.FullName + ";\nне задан метод начисления процентов!");
						ErrorCollection.Add(error);
					}

					// A method that tracks the period minimum balance also needs a time unit for
					// how long the balance must stay on the account.
					if (schema.Method != null && schema.Method.PeriodBalanceAccount && schema.BalanceTermUnitOfTimeMeasure == null) //если указан метод начисления процентов (!= null) и в нем указано фиксирование минимального баланса (PeriodBalanceAccount) и не указана единица измерения времени нахождения остатка на счете
					{
						QUARATOR.Core.IError error = new RError("TEXT", "У схемы " + (schema.ID > 0 ? schema.ID.ToString() : string.Empty) + " промоакции/бонусной программы с параметрами:\n тип тарифа - " + schema.ListRates.ToString() + ";\nвалюта - " + schema.Currency.Name + "(" + schema.Currency.ShortName + ");\nгрупповое имя счета - " + schema.AccountGroupName.FullName + ";\n не указана календарная единица измерения минимального срока нахождения остатка на счёте!");
						ErrorCollection.Add(error);
					}

					if (!string.IsNullOrEmpty(schema.InterestRateSelectionSum)) //если схема содержит диапазон агрегируемых сумм не null - значит она должна быть 3-значной набор диапазона агрегируемых сумм ввиде [тип агрегируемой суммы]^[единица измерения агрегируемой суммы]^[количество единиц измерения агрегируемой суммы] и не содержать пустых компонент значений
					{
						// Splitting into at most three parts keeps any further '^' in the third
						// part. For example, "A^B^C^D" gives A, B and C^D. "A^" gives two parts,
						// the second empty, which raises both the unit error and the quantity
						// error.
						schemaIn = schema.InterestRateSelectionSum.Split("^".ToCharArray(), 3).ToList(); // на случай, если 3-ий параметр будет содержать символ "^" (ограничитель параметров), исключим его перенос в параметры
						if (string.IsNullOrEmpty(schemaIn[0]))
						{
							QUARATOR.Core.IError error = new RError("TEXT", "У схемы " + (schema.ID > 0 ? schema.ID.ToString() : string.Empty) + " промоакции/бонусной программы с параметрами:\n тип тарифа - " + schema.ListRates.ToString() + ";\nвалюта - " + schema.Currency.Name + "(" + schema.Currency.ShortName + ");\nгрупповое имя счета - " + schema.AccountGroupName.FullName + ";\n не задан тип агрегируемой суммы!");
							ErrorCollection.Add(error);
						}
						if (schemaIn.Count < 2 || string.IsNullOrEmpty(schemaIn[1]))
						{
							QUARATOR.Core.IError error = new RError("TEXT", "У схемы " + (schema.ID > 0 ? schema.ID.ToString() : string.Empty) + " промоакции/бонусной программы с параметрами:\n тип тарифа - " + schema.ListRates.ToString() + ";\nвалюта - " + schema.Currency.Name + "(" + schema.Currency.ShortName + ");\nгрупповое имя счета - " + schema.AccountGroupName.FullName + ";\n не задана единица измерения периода агрегируемой суммы!");
							ErrorCollection.Add(error);
						}
						if (schemaIn.Count < 3 || string.IsNullOrEmpty(schemaIn[2]))
						{
							QUARATOR.Core.IError error = new RError("TEXT", "У схемы " + (schema.ID > 0 ? schema.ID.ToString() : string.Empty) + " промоакции/бонусной программы с параметрами:\n тип тарифа - " + schema.ListRates.ToString() + ";\nвалюта - " + schema.Currency.Name + "(" + schema.Currency.ShortName + ");\nгрупповое имя счета - " + schema.AccountGroupName.FullName + ";\n не задано количество единиц измерения в периоде агрегирования!");
							ErrorCollection.Add(error);
						}
					}
					// The parts are cleared so that the next schema starts with an empty list.
					schemaIn.Clear();
				}
			}
		}

        #region вернуть ставки из списка ставок в схему
        /// <summary>
        /// вернуть ставки из списка ставок в схему
        /// </summary>
        /// <param name="listRate"></param>
        protected override void ReturnRatesInSchema(ListRatePercentExt listRate)
        {
            // Runs only when at least one rate needs saving. It copies every rate into a new list
            // for the same schema code and assigns that list to the schema whose id matches. First
            // throws if no schema has that id.
            if (listRate.Any((RRatePercentExt r) => r.IsObjectNeedToSave))
            {
                ListRatePercent newListRates = new ListRatePercent(listRate.SchemaCode);
                foreach (RRatePercentExt r in listRate)
                {
                    newListRates.Add(r);
                }

                ListBonusSchema.First((RExtendedSchema s) => s.ID == listRate.SchemaCode).ListRates = newListRates;
            }
        }
        #endregion
        #endregion
        #region команды
        public ICommand AddPromoActionCommand
        {
            // Each read returns a new command that wraps the matching execute and can-execute
            // methods.
            get { return new RDelegateCommand(() => this.OnAddPromoActionCommand(), () => this.OnAddPromoActionCanExecute()); }
        }
        public ICommand DeletePromoActionCommand
        {
            get { return new RDelegateCommand(() => this.OnDeletePromoActionCommand(), () => this.OnDeletePromoActionCanExecute()); }
        }
        #endregion
        #endregion
    }
}
