/*
 * Public face of the typical errand: re-exposes the base class's protected parameter collections
 * as public properties and presents the IDTP code as an RTypicalErrandCategories value. Loading,
 * saving and deletion use the same T50 procedures as the base, with ThisOnly set on the load
 * procedure here instead of on the save procedure.
 */
using System.Data;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Business.Core;
using QUARATOR.Business.BankCard;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Payment;

namespace QUARATOR.Business.Errand
{
    [RSavedClassProperty("", "p_nNew", "New")]
    [RSavedClassProperty("T50NAME", "p_sNAME", "Name")]
    [RSavedClassProperty("T50SCDE", "p_nSCDE", "ApplicationStateID")]
    [RLoadProcedure("IQ_BASE.T50_GetCRS", AutoAddErrorParam = false, ThisOnly=true)]
    [RSavedProcedure("IQ_BASE.T50_Save", CallLoad = false)]
    [RDeleteProcedure("IQ_BASE.T50_Delete", AutoAddErrorParam = true)]
    [RSavedClassProperty("p_nRDID", "p_nRDID", "ID", LoadOraType = DbParameterType.UNumber, LoadDirection = ParameterDirection.Input, SavedOraType = DbParameterType.UNumber, SavedDirection = ParameterDirection.InputOutput)]
    [RSavedClassProperty("T50OBTP", "p_nOBTP", "TypeID")]
    public class RTypicalErrand : RBaseTypicalErrand
    {
        public RTypicalErrand()
        { }
        public RTypicalErrand(decimal ID) : base(ID) { }

        public RTypicalErrand(long TypeID, bool isNew) : base(TypeID, isNew) { }

        public RTypicalErrand(bool isNew) : base(isNew) { }

        protected override void Initialize()
        {
            base.Initialize();
            if (TypeID == 0)
                TypeID = (int)QUARATOR.Core.RObjectStandardTypes.TypicalErrand;
        }

        #region Overrides

        /// <summary>
        /// Hides the protected base property with a public one; CheckLoad runs before the base
        /// getter returns the cached or newly loaded collection.
        /// </summary>
        public new RTypicalErrandParameterCollection TypicalParameters
        {
            get
            {
                CheckLoad();
                return base.TypicalParameters;
            }
        }

        public new RErrandParameterCollection Parameters
        {
            get
            {
                CheckLoad();
                return base.Parameters;
            }
        }
        #endregion

        /// <summary>
        /// Категория типового поручения
        /// </summary>
        public RTypicalErrandCategories Category
        {
            get { CheckLoad(); return (RTypicalErrandCategories)IDTP; }
            // UnKnown is stored as a null IDTP and any other category as its numeric value;
            // because the base IDTP setter clears both parameter caches, changing the category
            // makes them reload for the new type.
            set
            {
                IDTP = value != RTypicalErrandCategories.UnKnown ? (decimal)value : null as decimal?;
                RaisePropertyChanged(() => Category);
            }
        }
    }
}
