using QUARATOR.Business.CommonObject;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Financial;
using QUARATOR.Legal;
using QUARATOR.Money;
using QUARATOR.BankTopology;

namespace QUARATOR.Business.Agree.LegalAgree
{
    /// <summary>
    /// Договор депозитного вклада для ЮЛ
    /// </summary>
    public class RLegalDepositAgree : RDepositAgreeBase
    {
        #region Конструкторы
        /// <summary>
        /// Конструктор по умолчанию
        /// </summary>
        public RLegalDepositAgree(bool isNew = true) : base (isNew)
        {
            // Both constructors set the LegalAgree type so new and loaded deposits are typed
            // alike.
            SetTypeID(RObjectStandardTypes.LegalAgree);
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="ID">ID договора</param>
        public RLegalDepositAgree(decimal ID)
            : base(ID)
        {
            SetTypeID(RObjectStandardTypes.LegalAgree);
        }
        #endregion
    }
}
