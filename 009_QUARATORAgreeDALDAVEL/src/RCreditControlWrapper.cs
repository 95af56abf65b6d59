using System.Linq;
using QUARATOR.BankProduct.Product;
using QUARATOR.Business.Agree;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;

namespace QUARATOR.Agree.DALDAVEL
{
    /// <summary>
    /// Checks a credit agreement's sums against the limits of its bank product's credit part
    /// before the agreement is saved.
    /// </summary>
    public class RCreditControlWrapper
    {
        public RCreditControlWrapper(RBaseAgree agree, decimal modeOfWork, IScriptState scriptState)
        {
            Agree = agree;
            ModeOfWork = modeOfWork;
            ScriptState = scriptState;
        }

        public RBaseAgree Agree { get; private set; }

        /// <summary>
        /// Режим работы карты договора; 0 - просмотр
        /// </summary>
        public decimal ModeOfWork { get; private set; }

        public IScriptState ScriptState { get; private set; }

        private RCreditProductPart CreditPart
        {
            get { return Agree.BankProduct != null ? Agree.BankProduct.CreditProductPart : null; }
        }

        /// <summary>
        /// The credit sum must lie within the product's minimum and maximum, and the overdraft may
        /// not exceed the product's maximum overdraft. A limit the product leaves empty is not
        /// checked; nothing is checked in view mode.
        /// </summary>
        public IErrorCollection Validate()
        {
            IErrorCollection errors = new RErrorCollection();
            RCreditProductPart part = CreditPart;
            if (ModeOfWork == 0 || part == null)
                return errors;

            decimal? sum = Agree.Summ != null ? Agree.Summ.Amount : null;
            if (sum.HasValue)
            {
                if (part.CreditMinSum.HasValue && sum.Value < part.CreditMinSum.Value)
                    errors.Add(new RError("TEXT", "Сумма договора " + sum.Value + " меньше минимальной суммы кредита по продукту " + part.CreditMinSum.Value));
                if (part.CreditMaxSum.HasValue && sum.Value > part.CreditMaxSum.Value)
                    errors.Add(new RError("TEXT", "Сумма договора " + sum.Value + " больше максимальной суммы кредита по продукту " + part.CreditMaxSum.Value));
            }

            decimal? overdraft = Agree.Ovverdraft != null ? Agree.Ovverdraft.Amount : null;
            if (overdraft.HasValue && part.MaxOverdraftSum.HasValue && overdraft.Value > part.MaxOverdraftSum.Value)
                errors.Add(new RError("TEXT", "Лимит перерасхода " + overdraft.Value + " больше максимального по продукту " + part.MaxOverdraftSum.Value));

            return errors;
        }

        public IErrorCollection Validate(IRSaveProvider provider)
        {
            return Validate();
        }

        /// <summary>
        /// Stops the save when the agreement breaks the product's limits.
        /// </summary>
        public void BeforeSaving(IRSaveProvider connection)
        {
            IErrorCollection errors = Validate(connection);
            if (errors.Count > 0)
                throw new RGeneralException(errors);
        }
    }
}
