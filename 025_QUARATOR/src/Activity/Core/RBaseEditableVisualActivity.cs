/*
 * Abstract layer between RBaseVisualActivity and the phase activities; it adds no members and its
 * constructor only calls the base.
 */
using System.Windows;
using QUARATOR.Activity.OperationEngine;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;

namespace QUARATOR.Activity.Core
{
    public abstract class RBaseEditableVisualActivity : RBaseVisualActivity
    {
        public RBaseEditableVisualActivity()
            : base()
        {

        }
    }
}
