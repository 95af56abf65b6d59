using QUARATOR.Common;

namespace QUARATOR.Business.Address.ReferenceBooks.Services
{
    /// <summary>
    /// Сервис Функция возвращает не связанные адреса для переданного типа справочника
    /// </summary>
    [RReadCollection("PROVIDER_ADDRESS.ReferenceBook_GetNotAssignCRS", Method = RReadMethod.External)]
    public class RGetNotAssignedPointsService : RCollectionServiceAdapter
    {
        private decimal nReferenceBookTypeID;

        private decimal nViewingAddressType;

        private decimal nAssigningAddressType;

        /// <summary>
        /// Конструткор
        /// </summary>
        /// <param name="p_nReferenceBookTypeId">ID типа справочника</param>
        /// <param name="p_nViewingAddressType">ID просматриваемого адресного пространства</param>
        /// <param name="p_nAssigningAddressType">ID назначаемого адресного пространства</param>
        public RGetNotAssignedPointsService(decimal p_nReferenceBookTypeId, decimal p_nViewingAddressType, decimal p_nAssigningAddressType)
        {
            this.ReferenceTypeID = p_nReferenceBookTypeId;
            this.ViewingAddressType = p_nViewingAddressType;
            this.AssigningAddressType = p_nAssigningAddressType;
        }

        /// <summary>
        /// ID типа справочника
        /// </summary>
        [RServiceProperty("p_nMBST")]
        public decimal ReferenceTypeID
        {
            get
            {
                return nReferenceBookTypeID;
            }
            private set
            {
                nReferenceBookTypeID = value;
            }
        }

        /// <summary>
        /// ID просматриваемого адресного пространства
        /// </summary>
        [RServiceProperty("p_nADRT")]
        public decimal ViewingAddressType
        {
            get
            {
                return nViewingAddressType;
            }
            private set
            {
                nViewingAddressType = value;
            }
        }

        /// <summary>
        /// ID назначаемого адреса
        /// </summary>
        [RServiceProperty("p_nAssigningADRT")]
        public decimal AssigningAddressType
        {
            get
            {
                return nAssigningAddressType;
            }
            private set
            {
                nAssigningAddressType = value;
            }
        }
    }
}
