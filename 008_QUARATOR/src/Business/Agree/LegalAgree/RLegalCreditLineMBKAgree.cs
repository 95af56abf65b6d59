/*
 * Adds to the legal credit line a lazily loaded collection of payment templates and two derived
 * amounts, and saves that collection along with the agreement. GaranteeSum calls a service on
 * every read. GivenSumm is computed once from the first matching agreement account and then
 * cached. NeedToSave also reports pending template changes, and VirtSave drops templates that were
 * both new and deleted, saves the remaining ones, and only then runs the base save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUARATOR.BankProduct.Product;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Collection;
using System.ComponentModel.DataAnnotations;
using QUARATOR.BankProduct;
using QUARATOR.Legal;
using QUARATOR.Business.PaymentTemplate;
using QUARATOR.Business.Money;
using QUARATOR.Business.Financial;
using QUARATOR.Agree.Services;

namespace QUARATOR.Business.Agree.LegalAgree
{
    /// <summary>
    /// Кредитная линия МБК для ЮЛ
    /// </summary>
    public class RLegalCreditLineMBKAgree : RLegalCreditLineAgree
    {
        private RPaymentTemplateInvestmentMBKCollection _paymentTemplateCollection;

        #region Конструкторы

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="iD">ID</param>
        public RLegalCreditLineMBKAgree(decimal iD) : base(iD)
        {

        }

        /// <summary>
        /// Конструктор по умолчанию
        /// </summary>
        public RLegalCreditLineMBKAgree(bool isNew = true) : base(isNew)
        { }
        #endregion

        #region Реализация виртуальных полей

        /// <summary>
        /// Шаблоны информационных сообщений
        /// </summary>
        public RPaymentTemplateInvestmentMBKCollection PaymentTemplateCollection
        {
            get
            {
                // Loads only when both ID and OwnerID are non-zero. Otherwise it returns null and
                // tries again on later reads.
                if (_paymentTemplateCollection == null && ID != 0 && OwnerID != 0)
                {
                    _paymentTemplateCollection = new RPaymentTemplateInvestmentMBKCollection(ID, OwnerID);
                    _paymentTemplateCollection.Load();
                }
                return _paymentTemplateCollection;
            }
            set
            {
                _paymentTemplateCollection = value;
                NotifyPropertyChanged(() => PaymentTemplateCollection);
            }
        }

        /// <summary>
        /// Сумма гарантийных средств
        /// </summary>
        public decimal GaranteeSum
        {
            get
            {
                // Runs the service on each read at the current operation date and multiplies its
                // result by the agreement currency's CRCF. For example, a result of 12.5 with CRCF
                // 100 gives 1250. Nothing is cached.
                var adapter = new RGetGaranteeCreditSum(ID, REnvironment.Current.OperDate);
                adapter.Execute();
                var agreeCurrency = AgreeCurrency.CRCF;
                return adapter.Result * agreeCurrency;
            }
        }

        /// <summary>
        /// Null means the amount is not computed yet. Once it is set, nothing here resets it.
        /// </summary>
        private decimal? givenSumm = null;
        /// <summary>
        /// Сумма выданных средств
        /// </summary>
        public override decimal GivenSumm
        {
            get
            {
                if (!givenSumm.HasValue && ID != 0 && АgreeAccountCollection != null)
                {

                    // Keeps accounts whose Acgn, as text, equals one entry of the comma-separated
                    // AcgnList. With the default "21", only accounts with Acgn 21 match. Entries
                    // are compared as they are, without trimming spaces.
                    var agreeLinks = АgreeAccountCollection.Where(i => AcgnList.Split(',').Any(x => i.Acgn.ToString() == x));

                    foreach (var item in agreeLinks)
                    {
                        // The break limits this to the first matching account: the amount is the
                        // credit line amount minus that account's rest, with null parts taken as
                        // 0. For example, a line of 1000000 and a rest of 250000 give 750000. If
                        // no account matches, the value stays null, 0 is returned, and the
                        // computation runs again on the next read.
                        givenSumm = (givenSumm ?? 0) + ((CreditLineSUM.Amount ?? 0) - (item.AccountRest.Amount ?? 0));
                        break;
                    }
                }
                return givenSumm ?? 0;
            }
        }

        /// <summary>
        /// Changing this list after GivenSumm has been cached does not change the cached amount.
        /// </summary>
        private string _acgnList = "21";

        /// <summary>
        /// Список типов лицевого счета обеспечения
        /// </summary>
        public string AcgnList
        {
            get { return _acgnList; }
            set
            {
                _acgnList = value;
            }
        }
        #endregion

        #region Реализация виртуальных свойств и методов

        public override bool NeedToSave
        {
            get
            {
                // Templates are checked only when the base has nothing to save, and the loop stops
                // at the first template that needs saving. Reading the collection here may trigger
                // its load.
                bool needSave = base.NeedToSave;
                if (!needSave && PaymentTemplateCollection != null && PaymentTemplateCollection.Count > 0)
                {
                    foreach (IRetailPaymentTemplate item in PaymentTemplateCollection)
                    {
                        needSave = item.NeedToSave;
                        if (needSave)
                        {
                            break;
                        }
                    }
                }
                return needSave;
            }
        }

        protected override void VirtSave(QUARATOR.Common.IRSaveProvider pConnection)
        {
            if (PaymentTemplateCollection != null && PaymentTemplateCollection.Count > 0)
            {
                // Templates created and deleted before any save are taken out first, so they are
                // not sent. The query is materialised with ToList so the collection is not
                // modified while it is still being enumerated.
                List<IRetailPaymentTemplate> unnecessaryPayments = PaymentTemplateCollection.
                    Where(itm => itm.New && itm.Deleted).ToList();

                foreach (IRetailPaymentTemplate unnecessaryPayment in unnecessaryPayments)
                {
                    PaymentTemplateCollection.Remove(unnecessaryPayment);
                }

                // Templates are saved before the base agreement.
                PaymentTemplateCollection.Save(pConnection);
            }

            base.VirtSave(pConnection);
        }

        #endregion
    }
}
