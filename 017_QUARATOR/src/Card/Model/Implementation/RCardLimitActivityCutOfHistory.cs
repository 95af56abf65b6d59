/*
 * Limit-activity subtype that adds one saved value, CutOfHistory, mapped to column b21htid; its
 * load, save and delete procedures are all set to DUMMY for this class only.
 */
using QUARATOR.Common;
using QUARATOR.Business.Card;
using System.Linq.Expressions;


namespace QUARATOR.Card.Model.Implementation
{
    [RLoadProcedureAttribute("DUMMY", ThisOnly = true)]
    [RSavedProcedureAttribute("DUMMY", ThisOnly = true)]
    [RDeleteProcedureAttribute("DUMMY", ThisOnly = true)]
    public class RCardLimitActivityCutOfHistory : RCardLimitActivity
    {
        private decimal nHTID;

        [RSavedPropertyAttribute("b21htid")]
        internal decimal CutOfHistory
        {
            get { return nHTID; }
            set { nHTID = value; }
        }
    }
}
