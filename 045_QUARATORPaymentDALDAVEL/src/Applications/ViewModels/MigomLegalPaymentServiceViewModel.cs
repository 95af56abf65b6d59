/*
 * Backs a screen for an interbank or virtual transfer that is being executed within an operation.
 * The constructor needs exactly one operation document whose primary object has type 641, 642, 756
 * or 757. It loads that object through the business object factory and then reads the recipient
 * point to make sure it can be loaded. Any RGeneralException raised during these steps has its
 * errors copied into ScriptState, and the activity is terminated. All other members read from the
 * loaded payment. AgentLegal and Parameters are built on first read and then cached.
 */
using System;
using QUARATOR.Activity.Core;
using QUARATOR.Business.Address;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Legal;
using QUARATOR.Business.Money;
using QUARATOR.Business.Payment;
using QUARATOR.Business.ProviderServices;
using QUARATOR.Business.TypeManager;
using QUARATOR.BusinessFactory;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.External_System;
using QUARATOR.Payment.DALDAVEL.Applications.Activities;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Вюшка для сервиса исполнения перевода межбанковского/виртуального
    /// </summary>
    internal class MigomLegalPaymentServiceViewModel : RBaseEditablePhaseViewModel
    {
        /// <summary>Операция приема перевода</summary>
        private const int LEGAL_PAYMENT_IN = 641;
        /// <summary>Операция выдачи перевода</summary>
        private const int LEGAL_PAYMENT_OUT = 642;
        /// <summary>Операция приема перевода</summary>
        private const int FREE_PAYMENT_IN = 756;
        /// <summary>Операция выдачи перевода</summary>
        private const int FREE_PAYMENT_OUT = 757;

        /// <summary>Признак, указывающий в режиме только для чтения</summary>
        private bool isReadOnly;
        /// <summary>Объект Перевода межбанковского/виртуального</summary>
        private RServiceMigomLegalPayment payment;
        /// <summary>Юридическое лицо, для которого выполняется сервис</summary>
        private RLegal legal;
        /// <summary>Таблица дополнительных параметров перевода</summary>
        private RCollectionView parameters;

        /// <summary>Конструктор</summary>
        /// <param name="activity">Активити, для которой создается вюшка</param>
        public MigomLegalPaymentServiceViewModel(IActivity activity)
            : base(activity)
        {
            // This read happens before the try block, so if it fails the catch below does not turn
            // the failure into a terminated activity.
            isReadOnly = ((MigomLegalPaymentServiceActivity)Activity).IsReadOnly.Value.Value;
            try
            {
                // Zero or several documents both go to the else branch, which throws and so
                // terminates the activity.
                if (ScriptState.OperationDocuments.Count == 1)
                {
                    decimal paymentID = ScriptState.OperationDocuments[0].PrimaryObjectID;
                    long paymentTypeID = ScriptState.OperationDocuments[0].PrimaryObjectTypeID;

                    // Only the two legal types (641 in, 642 out) and the two free types (756 in,
                    // 757 out) are accepted. For example, type 700 throws and the message includes
                    // the type number.
                    if (paymentTypeID != LEGAL_PAYMENT_IN && paymentTypeID != LEGAL_PAYMENT_OUT
                        && paymentTypeID != FREE_PAYMENT_IN && paymentTypeID != FREE_PAYMENT_OUT)
                        throw new RGeneralException("Неверный тип объекта в основном элементе (" + paymentTypeID + ")");
                    // The factory resolves the object from the ID and the type ID taken from the
                    // same document.
                    payment = RBusinessObjectFactory.Current.GetObject(paymentID, paymentTypeID) as RServiceMigomLegalPayment;

                    // The object is loaded before any of the getters below read from it.
                    payment.Load();
                    try
                    {
                        // Reading Code forces the recipient point to be fetched. If that fetch
                        // fails, the failure surfaces here as an exception. Only the access
                        // matters; the value itself is discarded.
                        if (this.ReceiverPoint != null)
                        {
                            var code = this.ReceiverPoint.Code;
                        }
                    }
                    catch (Exception)
                    {
                        // The ID is captured first because the next line clears the reference it
                        // comes from.
                        decimal pointID = payment.LegalPayment.RecipientPoint.ID;
                        payment.LegalPayment.RecipientPoint = null;
                        throw new RGeneralException("Ошибка загрузки точки получения платежа ИД=" + pointID);
                    }
                }
                else
                {
                    throw new RGeneralException("Количество операционных документов по операции не равно одному");
                }
            }
            catch (RGeneralException ex)
            {
                // If the count check or the type check fails, payment stays null. In that case the
                // property getters below would throw if they were read after termination.
                ScriptState.ErrorCollection.AddRange(ex.ErrorCollection);
                Activity.Terminate();
            }
        }

        /// <summary>Объект Перевода межбанковского/виртуального</summary>
        public RServiceMigomLegalPayment Payment
        {
            get { return payment; }
        }

        /// <summary>Состояние объекта</summary>
        public IState PaymentState
        {
            // This reads from payment, so it relies on the constructor having loaded the payment.
            get { return payment.State; }
        }

        /// <summary>Редактируемость контролов на вюшке</summary>
        public bool IsEnabled
        {
            // Controls are editable exactly when the activity was not opened read-only. The flag
            // is captured once, in the constructor.
            get { return !isReadOnly; }
        }

        /// <summary>Коллекция валют обслуживания</summary>
        public RCurrencyCollection ServicingCurrency
        {
            get { return RCurrencyCollection.CurrencyServicingCollection; }
        }

        /// <summary>Список стран</summary>
        public ICountryCollection Countries
        {
            get { return RCountryCollection.CountryCollection; }
        }

        /// <summary>Коллекция, содержащая значения из перечисления ВидыПеревода системного домена</summary>
        public RStandardCollection PaymentTypes
        {
            get { return RLegalPaymentCollectionPull.GetTypicalKindOfPaymentList(); }
        }

        /// <summary>ID платежной системы (связанного сервиса) для проверки кол-ва повторений номера перевода в рамках платежной системы</summary>
        public decimal? LinkedServiceID
        {
            get
            {
                // An ID of 0 is treated as "no linked service" and returned as null instead of
                // zero.
                if (payment.LinkedProviderService.ID == 0) return null;
                return payment.LinkedProviderService.ID;
            }
        }

        /// <summary>Юридическое лицо, для которого создается сервис</summary>
        public RLegal AgentLegal
        {
            get
            {
                // The RLegal is created on first read from the agent's owner and reused after
                // that. A later change to payment.Agent is not reflected.
                if (legal == null)
                    legal = new RLegal(payment.Agent.Owner);
                return legal;
            }
        }

        /// <summary>Точка обслуживания получателя денег (для копирования реквизита из договора)</summary>
        public RPointOfService ReceiverPoint
        {
            get { return payment.LegalPayment.RecipientPoint; }
        }

        /// <summary>Точка обслуживания агента получателя денег</summary>
        public RPointOfService ReceiverAgent
        {
            get { return payment.LegalPayment.RecipientAgent; }
        }

        /// <summary>Точка обслуживания агента отправителя денег</summary>
        public RPointOfService PayerAgent
        {
            get
            {
                RPointOfService point = null;
                // Incoming types take the payment's own point of service. For example, type 641 or
                // 756 yields payment.PointOfService. Types 642 and 757 take the linked service's
                // point, or null when there is no linked service object.
                if (payment.TypeID == LEGAL_PAYMENT_IN || payment.TypeID == FREE_PAYMENT_IN) point = payment.PointOfService;
                else point = payment.LinkedProviderService == null ? null : payment.LinkedProviderService.PointOfService;
                return point;
            }
        }

        /// <summary>Таблица дополнительных параметров ЮЛ-ЮЛ перевода</summary>
        public RCollectionView Parameters
        {
            get
            {
                // The view is created once and the same instance is returned afterwards, so its
                // state survives repeated reads.
                if (parameters == null)
                    parameters = new RCollectionView(payment.LegalPayment.Parameters);

                return parameters;
            }
        }

        /// <summary>
        /// Returns the payment's typical service through the Payment property.
        /// </summary>
        public RAnyService Service
        {
            get { return Payment.TypicalService; }
        }
    }
}
