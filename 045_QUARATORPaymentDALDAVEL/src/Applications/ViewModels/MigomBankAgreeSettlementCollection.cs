/*
 * Holds MigomBankAgreeSettlement items that are read from the database procedure named in the
 * RReadCollection attribute, with the automatic error parameter turned off. AccountGroupNameID is
 * passed to that read under the service parameter name p_ACGN, so it must be set before the
 * collection is loaded if the read is to be filtered by group.
 */
using System.Collections.Generic;
using QUARATOR.Common;

namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    /// <summary>Список расчетных сетей/банков МИГом</summary>
    [RReadCollection("PROVIDER_SERVICES.SettlementBank_GetAgreeList", Method = RReadMethod.Database, AutoAddErrorParam = false)]
    internal class MigomBankAgreeSettlementCollection : RBaseObjectCollection<MigomBankAgreeSettlement>
    {
        //ID контрагентской группы
        private decimal? accountGroupNameID;

        /// <summary>Конструктор</summary>
        /// <param name="coll">Используемая коллекция</param>
        public MigomBankAgreeSettlementCollection(IEnumerable<MigomBankAgreeSettlement> coll)
            : base(coll)
        {
        }

        /// <summary>Конструктор по умолчанию</summary>
        public MigomBankAgreeSettlementCollection()
        {
        }

        /// <summary>ID контрагентской группы</summary>
        [RServiceProperty("p_ACGN")]
        public decimal? AccountGroupNameID
        {
            // Null is allowed and is stored as given; nothing here checks the value.
            get { return accountGroupNameID; }
            set { accountGroupNameID = value; }
        }
    }
}
