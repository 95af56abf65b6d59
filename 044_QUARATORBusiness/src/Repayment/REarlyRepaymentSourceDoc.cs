/*
 * Models an early loan repayment application that links a client to a credit agreement and an
 * accrual account. It keeps the repayment type and the schedule recalculation order as single
 * digits inside the FLAGS string, and tracks an amount that can be switched to all available
 * money. Related objects are loaded lazily from stored ids (DCID/DTYP, SDID/STYP) through the
 * business object factory, and changing those ids raises change notifications for the objects.
 * Before saving, field checks and a pre-save routine run unless the application is in the
 * Аннулирована state, where only a cancellation reason is required; after saving, a post-save
 * routine runs for applications not in that state.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq.Expressions;
using QUARATOR.Business.Agree;
using QUARATOR.Business.Client;
using QUARATOR.Business.Core;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Payment;
using QUARATOR.Business.TypeManager;
using QUARATOR.BusinessFactory;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Unity.Core;

namespace QUARATOR.Business.Repayment
{
    /// <summary>
    /// Класс источника расхода, досрочного погашения
    /// </summary>
    public class REarlyRepaymentSourceDoc : RClientSourceDoc
    {
        /// <summary>
        /// Application states of the early repayment application that its rules test. The state's
        /// id is not given in the code; this value matches no stored state.
        /// </summary>
        public enum States
        {
            Аннулирована = -26203
        }

        #region Поля члены класса
        /// <summary>
        /// Holds the last state looked up by StateDoc; it is refreshed on every read rather than
        /// used as a cache.
        /// </summary>
        private IState _state;
        /// <summary>
        /// Both reason lists are static, so once loaded they are shared by all instances.
        /// </summary>
        private static IUserCollection _cancellationReasonListFull;
        private static IUserCollection _CancellationReasonListInterface;
        /// <summary>
        /// Cached related objects; their getters reload them when the stored ids no longer match.
        /// </summary>
        private RClientCreditAgree _objCreditAgree;
        private RAccount _objCreditAccount;
        /// <summary>
        /// Set when the whole available amount is to be repaid; _tmpAmount keeps the amount entered
        /// before this was switched on, so that it can be restored.
        /// </summary>
        private bool _allAvailableMoney;
        private decimal? _tmpAmount;
        #endregion


        #region Методы

        /// <summary>
        /// Статус заявления
        /// </summary>
        public IState StateDoc
        {
            get
            {
                // Looks the state up in the metadata by the numeric State on every read, so the
                // result follows changes to State.
                _state = this.MetadataObject.States.FindByApplicationStateID((int)this.State);
                return _state;
            }
        }
        #endregion

        /// <summary>
        /// Причина аннулирования
        /// </summary>
        [RValidateProperty]
        public IUserCollectionItem CancellationReason
        {
            set
            {
                // Only the reason's ID is stored, in RejectCode; the getter maps it back to an
                // item.
                this.RejectCode = (decimal?)value.ID;
                NotifyPropertyChanged<IUserCollectionItem>(() => CancellationReason);
            }
            get
            {
                IUserCollectionItem result = null;

                // Scans the full reason list for the item whose ID equals RejectCode; with no
                // RejectCode or no match, the result is null.
                if (this.RejectCode != null)
                {
                    foreach (IUserCollectionItem item in CancellationReasonListFull)
                    {
                        if (item.ID == this.RejectCode)
                        {
                            result = item;
                            break;
                        }
                    }
                }
                return result;
            }
        }
        
        /// <summary>
        /// Полный список причин аннулирования
        /// </summary>
        public static IUserCollection CancellationReasonListFull
        {
            get
            {
                // Fetched from the user collection pool on first access and reused afterwards.
                if (_cancellationReasonListFull == null)
                    _cancellationReasonListFull = RUserCollectionPull.GetUserCollection(RUserCollectionTypes.DosrPogCancellationReasonList);
                return _cancellationReasonListFull;
            }
        }

        /// <summary>
        /// Выборка списка причин аннулирования для отображения в интерфейсе
        /// </summary>
        public IUserCollection CancellationReasonListInterface
        {
            get
            {
                if (_CancellationReasonListInterface == null)
                {
                    // Built once from the full list on first access, keeping the items whose
                    // trimmed ShortName is "1"; because the field is static, the filtered list is
                    // shared by all instances.
                    _CancellationReasonListInterface = new RUserCollection(false);

                    foreach (IUserCollectionItem item in CancellationReasonListFull)
                    {
                        if (item.ShortName.Trim() == "1")// критерий отбора элементов
                        {
                            _CancellationReasonListInterface.Add(item);
                        }
                    }
                }
                return _CancellationReasonListInterface;
            }
        }

        /// <summary>
        /// Значение ФЛАГДОК
        /// </summary>
        public override string FLAGS
        {
            get
            {
                return base.FLAGS;
            }
            set
            {
                // Both flag-based properties read FLAGS, so any FLAGS change raises a change
                // notification for RepaymentType.
                base.FLAGS = value;
                this.NotifyPropertyChanged<RepaymentTypes>(() => this.RepaymentType);
            }
        }

        /// <summary>
        /// Код типа досрочного погашения
        /// </summary>
        public RepaymentTypes RepaymentType
        {
            
            get
            {
                // The repayment type is the digit at 1-based position 3 of FLAGS, and any value
                // that is not a defined member is reported as RepaymentTypes.Error. For example, a
                // space at that position makes GetIntFlag return -1, which becomes Error unless -1
                // is a defined member.
                int posValue = this.GetIntFlag(3);

                if (!Enum.IsDefined(typeof(RepaymentTypes), posValue))
                    posValue = (int)RepaymentTypes.Error;

                return (RepaymentTypes)posValue;
            }
            set
            {
                // Writes the digit; choosing a full repayment also resets the recalculation order
                // at position 2 to None.
                this.SetIntFlag(3, (int)value);
                if (value == RepaymentTypes.Full)
                    RecalScheduleType = RecalcScheduleTypes.None;
            }
        }

        /// <summary>
        /// Порядок перерасчёта графика платежей
        /// </summary>
        public RecalcScheduleTypes RecalScheduleType
        {
            get
            {
                // The recalculation order is the digit at position 2 of FLAGS, with the same
                // fallback to Error as RepaymentType.
                int posValue = this.GetIntFlag(2);

                if (!Enum.IsDefined(typeof(RecalcScheduleTypes), posValue))
                    posValue = (int)RecalcScheduleTypes.Error;

                return (RecalcScheduleTypes)posValue;
            }
            set
            {
                this.SetIntFlag(2, (int)value);
            }
        }

        /// <summary>
        /// Описание
        /// </summary>
        public new string Desc
        {
            get
            {
                return base.Desc;
            }
            set
            {
                base.Desc = value;
            }
        }
        protected override decimal? DCID
        {
            get
            {
                return base.DCID;
            }
            set
            {
                // A DCID change raises a notification for CreditAgree, so that listeners reread
                // the agreement through its getter.
                base.DCID = value;
                NotifyPropertyChanged(() => CreditAgree);
            }
        }

        /// <summary>
        /// Кредитный договор
        /// </summary>
        [RValidateProperty]
        public RClientCreditAgree CreditAgree
        {
            set
            {
                // Assigning the same object does nothing and raises no notification.
                if (_objCreditAgree == value)
                    return;

                _objCreditAgree = value;

                if (_objCreditAgree != null)
                {
                    // Stores the agreement id and its business type; the DCID setter already
                    // notifies CreditAgree, and the notification below fires once more.
                    this.DCID = _objCreditAgree.ID;
                    this.DTYP = (long)(BusinessFactoryTypes.RClientCreditAgree);
                }
                else
                {
                    // Clearing the agreement clears both ids, which the getter treats as no
                    // agreement.
                    this.DCID = null;
                    this.DTYP = null;
                }

                NotifyPropertyChanged(() => CreditAgree);
            }
            get
            {
                // Both the id and the type must be set; otherwise the cached object is dropped and
                // null is returned.
                if (DCID != null && DTYP != null)
                {
                    // Reloads only when nothing is cached or when the cached object's ID no longer
                    // equals DCID, for example after DCID was changed directly.
                    if ((_objCreditAgree == null) || (_objCreditAgree.ID != DCID))
                    {
                        try
                        {
                            _objCreditAgree = RBusinessObjectFactory.Current.GetObject(DCID.Value,
                                typeof(RClientCreditAgree)) as RClientCreditAgree;
                        }
                        catch (Exception)
                        {
                            // Any failure of the factory lookup yields a null agreement instead of
                            // an exception.
                            _objCreditAgree = null;
                        }
                    }
                }
                else
                {
                    _objCreditAgree = null;
                }

                return _objCreditAgree;
            }
        }

        protected override decimal? SDID
        {
            get
            {
                return base.SDID;
            }
            set
            {
                // Same notification rule as DCID, here for CreditAccount.
                base.SDID = value;
                NotifyPropertyChanged(() => CreditAccount);
            }
        }

        /// <summary>
        /// Счет начисления
        /// </summary>
        public RAccount CreditAccount
        {
            set
            {
                // Same pattern as CreditAgree: stores SDID with the customer-account type, or
                // clears both.
                if (_objCreditAccount == value)
                    return;
                _objCreditAccount = value;
                if (_objCreditAccount != null)
                {
                    this.SDID = _objCreditAccount.ID;
                    this.STYP = (long)BusinessFactoryTypes.CustAccount;
                }
                else
                {
                    this.SDID = null;
                    this.STYP = null;
                }

                NotifyPropertyChanged(() => CreditAccount);
            }
            get
            {
                // Loaded lazily like CreditAgree: it needs both SDID and STYP, reloads when the
                // IDs differ, and turns lookup errors into null.
                if (SDID != null && STYP != null)
                {
                    if ((_objCreditAccount == null) || (_objCreditAccount.ID != SDID))
                    {
                        try
                        {
                            _objCreditAccount = RBusinessObjectFactory.Current.GetObject(SDID.Value,
                                typeof(RAccount)) as RAccount;
                        }
                        catch (Exception)
                        {
                            _objCreditAccount = null; 
                        }
                    }
                }
                else
                {
                    _objCreditAccount = null;
                }

                return _objCreditAccount;
            }
        }

        /// <summary>
        /// Проверка перед сохранением на не заполненные поля
        /// </summary>
        /// <param name="provider">Провайдер</param>
        /// <returns>Список ошибок</returns>
        protected override IErrorCollection VirtValidateBeforeSaving(IRSaveProvider provider)
        {
            IErrorCollection errorCol = base.VirtValidateBeforeSaving(provider);

            // An application in the Аннулирована state skips the checks below and only needs a
            // cancellation reason.
            if (this.State != (Decimal)States.Аннулирована)
            {
                // The pre-save routine runs only when an identity document with a type is chosen;
                // without a type, only the error is added.
                if ((SelectedClientIdentDoc == null) || (SelectedClientIdentDoc.Type == null))
                {
                    errorCol.Add(new RError("Необходимо задать тип документа удостоверяющего личность.", ""));
                }
                else
                {
                    // Sends the application id, the related-object ids and types, the transaction
                    // date, FLAGS and Name to the pre-save routine; the type codes are converted
                    // to decimal, with null kept as null.
                    RepaymentBeforSaveService srv = new RepaymentBeforSaveService(
                        this.ID,
                        DCID,
                        DTYP == null ? (decimal?)null : (decimal)DTYP,
                        SDID,
                        STYP == null ? (decimal?)null : (decimal)STYP,
                        this.AccountingTransactionDate,
                        FLAGS,
                        this.Name);
                    try
                    {
                      // Errors from the routine are collected with the other validation errors
                      // instead of being thrown.
                      srv.Execute(provider);
                    }
                    catch (Exception ex)
                    {
                      errorCol.Add(ex);
                    }
                }

                // Partial repayment needs a recalculation order other than None; Error or an
                // undefined value also fails.
                if ((this.RepaymentType == RepaymentTypes.Partial) && ((this.RecalScheduleType == RecalcScheduleTypes.None) || (this.RecalScheduleType == RecalcScheduleTypes.Error) || (!Enum.IsDefined(typeof(RecalcScheduleTypes), this.RecalScheduleType))))
                {
                    errorCol.Add(new RError("Необходимо задать порядок пересчёта графика платежей.", ""));
                }

                // With no identity document at all, this error is added on top of the type error
                // above, so two messages appear.
                if (SelectedClientIdentDoc == null) // document metadata don't describle the class of selected property
                {
                    errorCol.Add(new RError("Необходимо задать документ удостоверяющий личность клиента.", ""));
                }

            }
            else // аннулирование
            {
                // Read through the getter, so a RejectCode that matches no item in the full list
                // also counts as missing.
                if (CancellationReason == null)
                {
                    errorCol.Add(new RError("Необходимо задать причину аннулирования заявления.", ""));
                }
            }

            return errorCol;
        }

        /// <summary>
        /// Метод вызывается непосредственно перед сохранением заявления
        /// </summary>
        /// <returns></returns>
        protected override IErrorCollection VirtValidateAfterSaving(IRSaveProvider provider)
        {
            // The base after-save checks are run first.
            IErrorCollection errorCol = base.VirtValidateAfterSaving(provider);
            // The post-save routine runs only for applications not in the Аннулирована state and
            // receives only the application id; its exceptions are added to the returned errors.
            if (this.State != (Decimal)States.Аннулирована)
            {
                RepaymentAfterSaveService srv = new RepaymentAfterSaveService(
                        this.ID);
                try
                {
                  srv.Execute(provider);
                }
                catch (Exception ex)
                {
                  errorCol.Add(ex);
                }
            }
      
            return errorCol;
        }

        /// <summary>
        /// Получить номер заявления
        /// </summary>
        /// <param name="operdate">Операционная дата</param>
        /// <returns>Номер заявления</returns>
        public string GetNumber(DateTime operdate)
        {
            string strNumb = "";

            // The number comes from the default-value expression of the DocumentNumber metadata
            // attribute, interpreted by a template engine from the service locator against the
            // operation date, with no extra variables.
            ITemplate template = ServiceLocator.Instance.Resolve<ITemplate>();
            IAttribute attrib = this.MetadataObject.Attributes.FindByShortName("DocumentNumber");

            // Without that attribute, the number is an empty string.
            if (attrib != null)
            {
                template.Template = attrib.DefaultValueExpression;
                strNumb = template.Interpret(operdate, new Dictionary<string, string>()).Value;
            }

            return strNumb;
        }

        /// <summary>
        /// Установка значения флага
        /// </summary>
        /// <param name="pos">Позиция</param>
        /// <param name="value">Код причины досрочного погашения</param>
        private void SetIntFlag(int pos, int value)
        {
            // Positions are 1-based; zero or negative positions are ignored.
            if (pos < 1)
                return;

            // Only single digits fit in one character, so any other value becomes -1, which is
            // written as a space.
            if (value < 0 || value > 9)
                value = -1;

            // Pads FLAGS with spaces until it is longer than pos, so that the substring calls
            // below stay in range; each assignment goes through the FLAGS setter.
            while (FLAGS.Length <= pos)
                FLAGS += " ";

            int intOldValue = this.GetIntFlag(pos);
            // Rewrites FLAGS only when the digit changes, so an unchanged digit causes no FLAGS
            // assignment and no notification.
            if (value != intOldValue)
            {
                string str = (value == -1) ? " " : Convert.ToString(value);
                // Replaces the character at index pos-1. For example, with FLAGS empty,
                // SetIntFlag(3, 2) pads it to four spaces and then builds "  " + "2" + " ", giving
                // "  2 ".
                string update = FLAGS.Substring(0, pos - 1) + str;
                if (pos < FLAGS.Length)
                    update += FLAGS.Substring(pos);
                FLAGS = update;
            }
        }
        /// <summary>
        /// Получить целочисленное значение флага договор займа
        /// </summary>
        /// <param name="pos">Позиция флага</param>
        /// <returns>Значение флага</returns>
        private int GetIntFlag(int pos)
        {
            // Reads the character at the 1-based position; a position past the end, or a non-digit
            // such as a padding space, gives -1.
            if (pos > 0 && FLAGS.Length >= pos)
            {
                string str = FLAGS.Substring(pos - 1, 1).ToUpper();
                int intRes = 0;
                if (int.TryParse(str, out intRes))
                    return intRes;
                else
                    return -1;
            }
            else
                return -1;
        }

        protected override void VirtLoad(IDataRecord rec)
        {
            base.VirtLoad(rec);
            // For stored applications, a missing or zero amount after loading is shown as
            // AllAvailableMoney being true; the field is set directly, so the setter does not
            // touch Amount.
            if (!New)
            {
                if (Sum == null || !Sum.Amount.HasValue || Sum.Amount.Value == 0)
                {
                    _allAvailableMoney = true;
                    RaisePropertyChanged(() => AllAvailableMoney);
                }
            }
        }

        /// <summary>
        /// Валидация на уровне свойства
        /// </summary>
        protected override IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            // The base checks run first, and the cases below add to the same collection.
            var err = base.VirtCheckValue(propName, propValue);

            switch (propName)
            {
                case "CreditAgree":
                    {
                        // The agreement is read through the getter, so a DCID that fails to load
                        // is reported as missing.
                        if (this.CreditAgree == null)
                        {
                            IError error = new RError("Необходимо указать кредитный договор.");
                            err.Add(error);

                            break;
                        }
                        break;
                    }
                case "AccountingTransactionDate":
                    {
                        if (this.State != (Decimal)States.Аннулирована)
                        {
                            var creditAgree = this.CreditAgree;
                            if (creditAgree != null && propValue != null && propValue is DateTime)
                            {
                                DateTime tranDate = (DateTime)propValue;
                                // The date must be after the activation date and no later than the
                                // deactivation date: a date equal to the activation date fails,
                                // while one equal to the deactivation date passes.
                                if (tranDate > creditAgree.AgreeDeActivateDate)
                                {
                                    IError error = new RError("Дата досрочного погашения не может быть больше даты окончания действия кредитного договора.");
                                    err.Add(error);
                                }
                                if (tranDate <= creditAgree.AgreeActivateDate)
                                {
                                    IError error = new RError("Дата досрочного погашения не может быть меньше даты начала действия кредитного договора.");
                                    err.Add(error);
                                }
                            }
                            else if (propValue == null)
                            {
                                IError error = new RError("Необходимо задать Дату досрочного погашения.");
                                err.Add(error);
                            }
                        }
                        break;
                    }
                case "CancellationReason":
                    {
                        // A cancellation reason is required only in the Аннулирована state, and
                        // the value checked is the incoming propValue, not the stored reason.
                        if (this.State == (Decimal)States.Аннулирована)
                        {
                            IUserCollectionItem reasonItem = propValue as IUserCollectionItem;
                            if (reasonItem == null)
                            {
                                IError error = new RError("Необходимо задать причину аннулирования заявления.");
                                err.Add(error);
                            }
                        }
                        break;
                    }
                case "Amount":
                    {
                        // An amount is required only for a partial repayment that is not in the
                        // Аннулирована state and is not set to repay all available money.
                        if (this.State != (Decimal)States.Аннулирована && 
                            this.RepaymentType == RepaymentTypes.Partial && 
                            !this.AllAvailableMoney)
                        {
                            // Amount returns 0 when no sum is stored, so an empty amount fails
                            // through the <= 0 test.
                            if (this.Amount == null || this.Amount <= 0)
                                err.Add(new RError("Необходимо задать сумму погашения."));
                        }
                    }
                    break;

            }

            return err;
        }


        /// <summary>
        /// Используется для получения значения суммы погашения
        /// </summary>
        [RValidateProperty]
        public decimal? Amount
        {
            get
            {
                // An absent Sum, or a Sum without an amount, is reported as 0, not null.
                if (Sum != null && Sum.Amount.HasValue)
                    return Sum.Amount;
                else
                    return 0;
            }
            set
            {
                // Without a Sum object, the assignment is dropped and no notification is raised.
                if (Sum != null)
                {
                    Sum.Amount = value;
                    NotifyPropertyChanged(() => Amount);
                }
            }
        }

        /// <summary>
        /// Ли что доступно
        /// </summary>
        public bool AllAvailableMoney
        {
            get
            {
                return _allAvailableMoney;
            }
            set
            {
                _allAvailableMoney = value;

                // Switching on saves the current amount and clears it, while switching off
                // restores the saved amount if there is one. For example, with Amount at 500,
                // setting true keeps 500 in _tmpAmount and empties the sum, so Amount reads 0;
                // setting false writes 500 back.
                if (_allAvailableMoney)
                {
                    _tmpAmount = Amount;
                    Amount = null;
                }
                else
                {
                    if (_tmpAmount != null)
                    {
                        Amount = _tmpAmount;
                    }
                }

                base.RaisePropertyChanged(() => AllAvailableMoney);
            }
        }
    }
}
