using QUARATOR.Business.TypeManager;
using QUARATOR.Common;

namespace QUARATOR.TypeManager.Applications.ViewModels
{
    /// <summary>
    /// The typical menus made for one owner object (a state or a report) alone; the procedure and
    /// its column are named after the code's conventions
    /// </summary>
    [RReadCollection("MENU_MANAGER.GetIndividualMenues", ColID = "N14MNID", ThisOnly = true)]
    public class RIndividualMenuCollection : RObjectCollection<RTypicalMenu>
    {
        public RIndividualMenuCollection(decimal objectID, decimal objectTypeID)
        {
            ObjectID = objectID;
            ObjectTypeID = objectTypeID;
        }

        [RServiceProperty("p_ObjectID")]
        public decimal ObjectID { get; set; }

        [RServiceProperty("p_ObjectTypeID")]
        public decimal ObjectTypeID { get; set; }
    }

    /// <summary>
    /// The typical menus of one menu type; the procedure and its column are named after the code's
    /// conventions
    /// </summary>
    [RReadCollection("MENU_MANAGER.GetMenuesByType", ColID = "N14MNID", ThisOnly = true)]
    public class RTypicalMenuCollectionByTypeID : RObjectCollection<RTypicalMenu>
    {
        public RTypicalMenuCollectionByTypeID(decimal menuTypeID)
        {
            MenuTypeID = menuTypeID;
        }

        [RServiceProperty("p_MenuTypeID")]
        public decimal MenuTypeID { get; set; }
    }
}
