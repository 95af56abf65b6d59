/*
 * Loads, during construction, the named values that AGREEND.GetAgreesForUnitCRS returns for a unit
 * and an optional category, with N30AGID and N30AGCD passed to the base collection.
 */
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Legal
{
    [RReadCollection("AGREEND.GetAgreesForUnitCRS")]
    public class RLegalUnitAgreeList : RNamedValueCollection
    {
        private readonly decimal _unitId;
        private readonly decimal? _categoryAgree;

        [RServiceProperty("PCMPC")]
        public decimal Unit { get { return _unitId; } }

        [RServiceProperty("PCATAGREE")]
        public decimal? CategoryAgree { get { return _categoryAgree; } }

        public RLegalUnitAgreeList(decimal UnitId, decimal? catagree)
            : base("N30AGID", "N30AGCD")
        {
            _unitId = UnitId;
            _categoryAgree = catagree;
            Load();
        }

        public RLegalUnitAgreeList(decimal UnitId)
            : this(UnitId, null) { }

        /// <summary>
        /// Sealed because the constructor calls Load, so no subclass override can run during
        /// construction.
        /// </summary>
        public sealed override void Load()
        {
            base.Load();
        }
    }
}
