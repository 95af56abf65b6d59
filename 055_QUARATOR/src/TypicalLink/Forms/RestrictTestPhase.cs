/*
 * A typical phase realization that opens a restriction test form for a given restriction
 * identifier, sets it as the phase window and reports it as not resizable.
 */
using System;
using QUARATOR.OperationEngine;
using QUARATOR.TypeManager;

using QUARATOR.Core;
using QUARATOR.Core.Attributes;
using QUARATOR.Core.OperationEngine;


namespace QUARATOR.TypicalLink.Forms
{
    public class RestrictTestPhase: TypicalPhaseRealization
    {
        public void OpenWindow( IScriptState SS, NumberWrapper TypicalRestrictID )
        {
            // A null wrapper becomes 0, so a form is still built; for example, a null
            // TypicalRestrictID gives a form constructed with 0.
            decimal _TypicalRestrictID = Convert.ToDecimal( TypicalRestrictID.IsNull ? (decimal)0 : TypicalRestrictID.Value.Value );
            RRestrictTestForm form = new RRestrictTestForm( _TypicalRestrictID );
            SetPhaseWindow( form );
        }

        public override bool IsResizeable
        {
            get
            {
                return false;
            }
        }
     }
}
