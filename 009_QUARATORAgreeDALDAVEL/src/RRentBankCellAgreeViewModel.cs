/*
 * View model for a safe deposit cell rental agreement. It keeps a list of wrapped sums for display
 * and validation, the accounting sums and factors loaded after the accounting service runs, and
 * the rent sum picked from them. CreateAgree works inside one transaction. It creates and loads
 * the agreement, loads accounts and tariffs, creates an operation document and links the agreement
 * to the cell given by the SafeCellID parameter. It then calculates the accounting, refreshes the
 * sums and rolls everything back. CalcRent repeats the calculation in a transaction that is also
 * rolled back. Both go through MakeAccountingTransactions, which runs the nested FF.MakeUchDoc
 * service and reloads the sums by document id.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

using QUARATOR.Activity.Core;
using QUARATOR.BankOperation;
using QUARATOR.Business.Accounting;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Core;
using QUARATOR.Business.Deal;
using QUARATOR.Business.Agree;
using QUARATOR.Business.Money;
using QUARATOR.Business.SecBook;
using QUARATOR.Business.TypeManager;
using QUARATOR.BusinessFactory;
using QUARATOR.client;
using QUARATOR.Common;
using QUARATOR.Controls;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.SpecialControls;
using QUARATOR.TypeManager;
using QUARATOR.XamlControls;

using QUARATOR.Agree.DALDAVEL;

namespace QUARATOR.Agree.DALDAVEL
{
    /// <summary>
    /// Модель представления аренды сейфовой ячейки
    /// </summary>
    public class RRentBankCellAgreeViewModel : RBaseAgreeViewModel
    {
        /// <summary>
        /// Суммы договора
        /// </summary>
        public ObservableCollection<AgreeSumsWrapper> agreeSums;
        /// <summary>
        /// Бухгалтерские суммы и множители
        /// </summary>
        RAccountingSumOrFactorCollection accountingSumOrFactorCollection;
        /// <summary>
        /// Сумма арендной платы
        /// </summary>
        ISum rentSum;
        #region Конструкторы класса
        /// <summary>
        /// Создает экземпляр модели представления.
        /// </summary>
        /// <param name="activity">Активность</param>
        /// <param name="agree">Договор банковского обслуживания</param>
        public RRentBankCellAgreeViewModel(IActivity activity, RBaseAgree agree)
            : base(activity, agree)
        {
        }
        #endregion
        #region Свойства класса
        #region AgreeSums
        /// <summary>
        /// Суммы договора
        /// </summary>
        public ObservableCollection<AgreeSumsWrapper> AgreeSums
        {
            get
            {
                if (agreeSums == null)
                {
                    agreeSums = new ObservableCollection<AgreeSumsWrapper>();
                    // The first list holds only the agreement's own sum. That row is marked for
                    // calculation when the agreement is not new, and it is editable unless the
                    // view is read-only.
                    agreeSums.Add(new AgreeSumsWrapper("Сумма договора", this.AgreeVM.Summ, !AgreeVM.New, !IsViewMode));
                }
                return agreeSums;
            }
            set
            {
                agreeSums = value;
                RaisePropertyChanged<ObservableCollection<AgreeSumsWrapper>>(() => AgreeSums);
            }
        }
        #endregion
        #region AccountingSumOrFactors
        /// <summary>
        /// Бухгалтерские суммы и множители
        /// </summary>
        public RAccountingSumOrFactorCollection AccountingSumOrFactors
        {
            get
            {
                if (accountingSumOrFactorCollection == null)
                {
                    // Starts as an empty collection, so RentSum finds nothing until
                    // MakeAccountingTransactions replaces it.
                    accountingSumOrFactorCollection = new RAccountingSumOrFactorCollection();
                }
                return accountingSumOrFactorCollection;
            }
            set
            {
                accountingSumOrFactorCollection = value;
                RaisePropertyChanged<RAccountingSumOrFactorCollection>(() => AccountingSumOrFactors);
            }
        }
        #endregion
        #region RentSum
        /// <summary>
        /// Сумма арендной платы
        /// </summary>
        public ISum RentSum
        {
            get
            {
                // A null result is not cached, so the search repeats on each read until a rent sum
                // appears. Once found, the sum stays cached until a caller sets rentSum back to
                // null.
                if (rentSum == null)
                {
                    if (AccountingSumOrFactors != null)
                    {
                        // Takes the first entry that is a sum, has a non-null Sum and has the
                        // standard type спАрендуСумма. All other entries are ignored.
                        RAccountingSumOrFactor accountingSumOrFactor = AccountingSumOrFactors
                            .Where(o => o.IsSum && o.Sum != null && o.StandardSumType == RAccountingSumOrFactorStandardTypes.спАрендуСумма)
                            .FirstOrDefault();

                        if (accountingSumOrFactor != null)
                        {
                            rentSum = accountingSumOrFactor.Sum;
                        }
                    }
                }
                return rentSum;
            }
        }
        #endregion
        #region CalcRentCommand
        ICommand calcRentCommand;

        /// <summary>
        /// Команда расчета арендной платы
        /// </summary>
        public ICommand CalcRentCommand
        {
            get
            {
                // The command parameter is ignored; each execution runs a full rent calculation.
                if (calcRentCommand == null)
                    calcRentCommand = new RDelegateCommand(delegate(object p) { CalcRent(); });
                return calcRentCommand;
            }
        }
        #endregion
        #endregion
        #region Методы класса
        #region getAccountsTarifs
        /// <summary>
        /// Загружает тарифные схемы
        /// </summary>
        protected void getAccountsTarifs()
        {
            // Calls getT44Tarifs on every account currently in the agreement's account collection.
            // CreateAgree loads that collection before calling this.
            foreach (RAgreeAccount account in AgreeVM.АgreeAccountCollection)
            {
                account.getT44Tarifs();
            }
        }
        #endregion
        public override void ControlBeforeSaving(IRSaveProvider connection)
        {
            base.ControlBeforeSaving(connection);
        
        }

        /// <summary>
        /// Валидация клиентская.
        /// </summary>
        protected override void OnValidate()
        {
            // Валидация сумм
            foreach (var item in AgreeSums.Where(i => i.IsEditable))
            {
                // Only editable rows are checked, so read-only calculated sums never add errors.
                // Their errors go in before the base validation runs.
                ErrorCollection.AddRange(item.Validate());
            }

            base.OnValidate();
        }

        public override IErrorCollection Validate(IRSaveProvider provider)
        {
            // In this overload the base validation runs first, and the row errors are appended to
            // its result.
            IErrorCollection res = base.Validate(provider);
            //Валидация сумм
            foreach (var item in AgreeSums.Where(i => i.IsEditable))
            {
                res.AddRange(item.Validate(provider));
            }

            return res;
        }

        /// <summary>
        /// Рассчитать арендную плату
        /// </summary>
        private void CalcRent()
        {
            // The calculation runs in a database transaction that is rolled back at the end of the
            // try and in every catch. What changes afterwards is the in-memory state: the loaded
            // sums, the sum rows and the agreement amount.
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                RErrorCollection ect;

                try
                {
                    provider.BeginTransaction(this.ScriptState);

                    // With no operation document in the script state nothing is calculated;
                    // otherwise the first document is used.
                    if (provider.ScriptState.OperationDocuments.Count > 0)
                    {
                        // Clearing the cached rent sum makes RentSum search the freshly loaded
                        // collection instead of returning the previous result.
                        rentSum = null;

                        MakeAccountingTransactions(provider, true, provider.ScriptState.OperationDocuments[0]);

                        // если результат расчета - сумма
                        if (RentSum != null)
                        {
                            // обновим сумму в договоре
                            AgreeVM.Summ.Amount = RentSum.Amount;
                        }

                        // обновляем суммы расчитанные
                        AgreeSums.Clear();
                        // Rebuilds the rows: the agreement sum comes first, then each other
                        // calculated sum as a read-only row. The rent-type entry gets no row of
                        // its own, because its amount was copied into the agreement sum above.
                        AgreeSums.Add(new AgreeSumsWrapper("Сумма договора", this.AgreeVM.Summ, !AgreeVM.New, !IsViewMode));
                        foreach (RAccountingSumOrFactor sum in AccountingSumOrFactors.Where(i => i.IsSum))
                        {
                            if (sum.StandardSumType != RAccountingSumOrFactorStandardTypes.спАрендуСумма)
                            {
                                agreeSums.Add(new AgreeSumsWrapper(sum.Name,  sum.Sum, false, false));
                            }
                        }

                        // обновляем вывод сумм арендной платы
                        RaisePropertyChanged<ISum>(() => RentSum);
                    }
                    
                    provider.Rollback();
                }
                catch (RDBSavedException dbse)
                {
                    // MakeAccountingTransactions wraps its failures into RGeneralException, so
                    // errors from the service reach the second catch with their collection.
                    provider.Rollback();
                    ShowErrors(dbse.ErrorCollection);
                }
                catch (RGeneralException rge)
                {
                    provider.Rollback();
                    ShowErrors(rge.ErrorCollection);
                }
                catch (Exception ex)
                {
                    provider.Rollback();
                    // Any other exception becomes a single text error holding its message.
                    ect = new RErrorCollection();
                    ect.Add(new RError(ERR_TYPE.TEXT, ex.Message));
                    ShowErrors(ect);
                }
            }
        }

        private IObjectLink CreateObjectLink(RSafeCell SafeCell)
        {
            RObjectLink res = null;
            // The typical link is looked up by the SafeCells link type id, and the link cannot be
            // built without it.
            RTypicalLink tlEXP = RBusinessObjectFactory.Current.GetObject<RTypicalLink>((decimal)RTypicalLinkType.SafeCells);
            if (tlEXP == null) throw new RGeneralException(string.Format(@"Не найдена типовая связь 'Сейфовая ячека' (ИД={0})", ((int)RTypicalLinkType.SafeCells)));
            RTypicalLinkMember tlmPrim = null;

            // Picks the first member pair whose primary type is the agreement's type and whose
            // secondary type is the cell's type.
            foreach (RTypicalLinkMember item in tlEXP.MemberCollection)
            {
                if (item.SecondaryMemberTypeID == SafeCell.TypeID && item.PrimaryMemberTypeID == AgreeVM.TypeID)
                {
                    tlmPrim = item;
                    break;
                }
            }
            if (tlmPrim == null) throw new RGeneralException(string.Format(@"Для типовой связи (ИД={0}), не найдена подходящая пара участников",
                tlEXP.ID));

            // The link runs from the agreement in the primary role to the cell in the secondary
            // role. It starts on the current operation date, has no end date, is created by the
            // current user and is active. It is also added to the agreement's link collection, so
            // the caller only has to save it.
            res = new RObjectLink();
            // новая связь
            res.New = true;
            // создадим связь
            res.Create(tlmPrim,
                AgreeVM, tlmPrim.PrimaryMemberRole,
                SafeCell, tlmPrim.SecondaryMemberRole,
                REnvironment.Current.OperDate, default(DateTime?), REnvironment.Current.User, "",
                RTypicalLinkMemberState.Active);
            // добавим созданную связь в коллекцию связей
            AgreeVM.ObjectLinkCollection.Add(res);

            return res;
        }

        /// <summary>
        /// Создать договор
        /// </summary>
        /// <param name="p">Параметр команды</param>
        protected override void CreateAgree(object p)
        {
            // All steps share one transaction that is rolled back at the end or on error. The
            // results that remain are those held in memory by the agreement object and this view
            // model.
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                lock (provider)
                {
                    try
                    {
                        provider.BeginTransaction(this.ScriptState);

                        // The agreement is created and then loaded from the same provider, so its
                        // ID and TypeID are set before the operation document below uses them.
                        AgreeVM.Create(provider, true);
                        AgreeVM.Load(provider);
                        AgreeVM.SaveVirtualTables(this.ScriptState);
                        // обязательно зачитаем счета из БД, т. к. AgreeVM.Create не загружает счета
                        AgreeVM.АgreeAccountCollection.Load();
                        // тарифные сетки загрузим
                        foreach (RAgreeAccount item in AgreeVM.АgreeAccountCollection)
                        {
                            RAccountTariffCollection tarifs = item.Tariffs;
                            foreach (RTarif tarif in tarifs)
                            {
                                RAccountShemaCollection tss = tarif.Shemas;
                            }
                        }
                        // Загрузим тар. схемы счетов
                        getAccountsTarifs();
                        // создадим временный провод. документ
                        IDraftOperationDocument draftOperDoc = new RDraftOperationDocument();
                        // The draft is bound to the agreement by its ID, type and creating
                        // department. The script state turns it into an operation document, which
                        // is saved in the same transaction.
                        draftOperDoc.PrimaryObjectID = AgreeVM.ID;
                        draftOperDoc.PrimaryObjectBaseTypeID = AgreeVM.TypeID;
                        draftOperDoc.PrimaryObjectDivisionID = AgreeVM.CreateDepartmentID;
                        ROperationDocument operDoc = (ROperationDocument)ScriptState.CreateOperationDocument(draftOperDoc);
                        operDoc.Save(provider);

                        // ячейка
                        decimal осНомерЯчейки = ScriptState.GetParamN("SafeCellID") ?? 0;
                        // A missing SafeCellID is read as 0, and in that case creation stops
                        // with a general exception.
                        if (осНомерЯчейки == 0)
                            throw new RGeneralException(@"Не задана сейфовая ячейка");
                        else
                        {
                            // An object holding only the ID and object type, marked not new,
                            // stands for the existing cell. CreateObjectLink reads its TypeID to
                            // choose the member pair.
                            RSafeCell safeCell = new RSafeCell();
                            safeCell.ID = осНомерЯчейки;
                            safeCell.TypeID = (long)RDBObjectType.OT_SafeCell;
                            safeCell.New = false;
                            IObjectLink objLink = CreateObjectLink(safeCell);
                            objLink.Save(provider);
                        }

                        // Same calculation block as CalcRent, except that here the agreement sum
                        // row is never marked for calculation.
                        if (provider.ScriptState.OperationDocuments.Count > 0)
                        {
                            rentSum = null;

                            MakeAccountingTransactions(provider, true, provider.ScriptState.OperationDocuments[0]);

                            // если результат расчета - сумма
                            if (RentSum != null)
                            {
                                // обновим сумму в договоре
                                AgreeVM.Summ.Amount = RentSum.Amount;
                            }

                            // обновляем суммы расчитанные
                            AgreeSums.Clear();
                            AgreeSums.Add(new AgreeSumsWrapper("Сумма договора", this.AgreeVM.Summ, false, !IsViewMode));
                            foreach (RAccountingSumOrFactor sum in AccountingSumOrFactors.Where(i => i.IsSum))
                            {
                                if (sum.StandardSumType != RAccountingSumOrFactorStandardTypes.спАрендуСумма)
                                {
                                    agreeSums.Add(new AgreeSumsWrapper(sum.Name, sum.Sum, false, false));
                                }
                            }

                            // обновляем вывод сумм арендной платы
                            RaisePropertyChanged<ISum>(() => RentSum);
                        }

                        // The whole agreement is reported as changed before the rollback. After
                        // the rollback the virtual tables are written again and the long-action
                        // flag is cleared.
                        RaisePropertyChanged<RBaseAgree>(() => AgreeVM);
                        provider.Rollback();
                        AgreeVM.SaveVirtualTables(this.ScriptState);
                        IsLongAction = false;
                    }
                    catch (Exception ex)
                    {
                        // On failure the error is shown, the transaction is rolled back and the
                        // long-action flag is cleared before the exception is rethrown.
                        ShowErrors(ex);
                        provider.Rollback();
                        IsLongAction = false;
                        throw ex;
                    }
                }
            }
        }
        #region MakeAccountingTransactions
        /// <summary>
        /// Проводит бухгалтерские операции
        /// </summary>
        /// <param name="pConnection">Соединение с БД</param>
        /// <param name="ignoreWarnings">Игнорировать предупреждения</param>
        /// <param name="operationDocument">Операционный документ</param>
        private void MakeAccountingTransactions(IRSaveProvider pConnection, bool ignoreWarnings, IOperationDocument operationDocument)
        {
            // Uses the script state's phase id. Any exception from the call is wrapped into one
            // RGeneralException carrying an error collection, which is the form CalcRent's
            // handlers read.
            RErrorCollection errors = new RErrorCollection();
            try
            {
                MakeAccountingTransactions(pConnection, operationDocument, ScriptState.PHID, ignoreWarnings);
            }
            catch (Exception ex)
            {
                errors.Add(ex);
                throw new RGeneralException(errors);
            }
        }
        /// <summary>
        /// Проводит бухгалтерские операции
        /// </summary>
        /// <param name="pConnection">Соединение с БД</param>
        /// <param name="operDoc">Операционный документ</param>
        /// <param name="phaseID">Фаза бизнес процесса</param>
        /// <param name="ignoreWarnings">Игнорировать предупреждения</param>
        private void MakeAccountingTransactions(IRSaveProvider pConnection, IOperationDocument operDoc, int phaseID, bool ignoreWarnings)
        {
            // The service gets the id of the document's bank operation, the typical document id,
            // the phase and the document's own id.
            RMakeAccountingTransactionService r = new RMakeAccountingTransactionService(operDoc.BankOperation.ID,
                operDoc.TypicalOperationDocumentID, phaseID, operDoc.ID);

            try
            {
                r.Execute(pConnection);
            }
            catch (RGeneralException gex)
            {
                // A general exception is swallowed only when warnings are ignored and its
                // collection holds nothing but warnings. In every other case it propagates, and
                // the sums below are not reloaded.
                if (!ignoreWarnings || !gex.ErrorCollection.ContainsOnlyWarnings)
                {
                    throw;
                }
            }

            // Sums and factors are loaded by the operation document id and assigned through the
            // property, which raises a change notification for bound views.
            RAccountingSumOrFactorCollection sf = new RAccountingSumOrFactorCollection();
            sf.OperationDocumentID = operDoc.ID;
            // Загружаем бух. суммы и множители..
            sf.Load();

            AccountingSumOrFactors = sf;
        }

        #region RMakeAccountingTransactionService
        /// <summary>
        /// Транзакция для создания бухпроводок по операции
        /// </summary>
        [RServiceName("FF.MakeUchDoc")]
        internal class RMakeAccountingTransactionService : RExecServiceAdapter
        {
            /// <summary>
            /// Идентификатор операции
            /// </summary>
            private decimal nOperationID = 0;
            /// <summary>
            /// Идентификатор типового операционного документа
            /// </summary>
            private decimal nTypicalOperDocID = 0;
            /// <summary>
            /// Фаза бизнес-процесса
            /// </summary>
            private decimal nPhaseID = 0;
            /// <summary>
            /// ИД операционного документа
            /// </summary>
            private decimal nOperDocID = 0;
            /// <summary>
            /// Протокол построения бух. проводок
            /// </summary>
            private string sProtocol;

            /// <summary>
            /// Конструктор класса
            /// </summary>
            /// <param name="p_nOperationID">Идентификатор Операции</param>
            /// <param name="p_nTypicalOperDocID">Идентификатор типового операционного документа</param>
            /// <param name="p_nPhaseID">Фаза бизнес-процесса</param>
            /// <param name="p_nOperDocID">ИД операционного документа</param>
            public RMakeAccountingTransactionService(decimal p_nOperationID, decimal p_nTypicalOperDocID, decimal p_nPhaseID, decimal p_nOperDocID)
            {
                // The four ids are stored as given and exposed read-only through the mapped
                // properties below.
                this.nOperationID = p_nOperationID;
                this.nTypicalOperDocID = p_nTypicalOperDocID;
                this.nPhaseID = p_nPhaseID;
                this.nOperDocID = p_nOperDocID;
            }
            /// <summary>
            /// Идентификатор Операции
            /// </summary>
            [RServiceProperty("POPID")]
            public decimal OperationID
            {
                get { return nOperationID; }
            }
            /// <summary>
            /// Идентификатор типового операционного документа
            /// </summary>
            [RServiceProperty("PIDTP")]
            public decimal TypicalOperDocID
            {
                get { return nTypicalOperDocID; }
            }
            /// <summary>
            /// Фаза бизнес-процесса
            /// </summary>
            [RServiceProperty("PPHID")]
            public decimal PhaseID
            {
                get { return nPhaseID; }
            }
            /// <summary>
            /// Идентификатор операционного документа
            /// </summary>
            [RServiceProperty("PSEID")]
            public decimal OperDocID
            {
                get
                {
                    return nOperDocID;
                }
            }
            /// <summary>
            /// Протокол проводок
            /// </summary>
            [RServiceProperty("PROT", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.Varchar, Size=32000)]
            public string Protocol
            {
                // Mapped as an output parameter of up to 32000 characters; unlike the input
                // properties, it has a setter.
                set { sProtocol = value;}
                get { return sProtocol; }
            }
        }
        #endregion
        #endregion
        #endregion
        #region Внутренние классы
        /// <summary>
        /// Wraps one sum for display and validation. Amount reads and writes Summa.Amount directly,
        /// and the two flags come from the constructor.
        /// </summary>
        public class AgreeSumsWrapper: RValidateableObject
        {
            public AgreeSumsWrapper(string name, ISum summa, bool isForCalculation, bool isEditable) 
            {
                this.Name = name;
                this.Summa = summa;
                this.IsForCalculation = isForCalculation;
                this.IsEditable = isEditable;
            }
            /// <summary>
            /// Наименование
            /// </summary>
            public string Name
            {
                get;
                set;
            }
            /// <summary>
            /// Сумма
            /// </summary>
            public ISum Summa
            {
                get;
                set;
            }
            /// <summary>
            /// Сумма
            /// </summary>
            [RValidateProperty]
            public decimal? Amount
            {
                // Summa must be non-null before Amount is read or set.
                get { return Summa.Amount; }
                set
                {
                    Summa.Amount = value;
                    RaisePropertyChanged<decimal?>(() => Amount); 
                }
            }
            /// <summary>
            /// Для расчета
            /// </summary>
            public bool IsForCalculation
            {
                get;
                set;
            }
            /// <summary>
            /// Редактируемая
            /// </summary>
            public bool IsEditable
            {
                get;
                set;
            }
            protected override IErrorCollection VirtCheckValue(string propName, object propValue)
            {
                IErrorCollection res = base.VirtCheckValue(propName, propValue);

                switch (propName)
                {
                    case "Amount":
                        {
                            // A value that is not a decimal becomes null here. On an editable row,
                            // null, 0 or a negative amount adds the error: -5 and 0 fail, 100
                            // passes. Non-editable rows are never flagged.
                            decimal? sum = propValue as decimal?;
                            if (IsEditable)
                            {
                                if (!sum.HasValue || sum <= 0 && sum.HasValue)
                                {
                                    res.Add(new RError(ERR_TYPE.TEXT, "Не задана сумма договора!"));
                                }
                            }
                            break;
                        }
                }

                return res;
            }
            /// <summary>
            /// Действия перед сохранением
            /// </summary>
            /// <param name="provider"> Провайдер</param>
            public void BeforeSaving(IRSaveProvider provider)
            {
                IErrorCollection ect = null;

                // Pre-save validation errors are added to the provider's error collection rather
                // than thrown.
                ect = VirtValidateBeforeSaving(provider);

                if (ect != null && ect.Count > 0)
                    provider.ErrorCollection.AddRange(ect);
            }
        }
        #endregion
    }
}
