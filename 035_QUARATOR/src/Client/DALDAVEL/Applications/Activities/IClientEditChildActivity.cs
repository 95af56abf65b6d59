/*
 * A client activity that runs as a phase, exposes the natural-person client and takes its script
 * state from outside.
 */
using QUARATOR.Activity.OperationEngine;
using QUARATOR.Business.Client;
using QUARATOR.Core.OperationEngine;

namespace QUARATOR.Client.DALDAVEL.Applications.Activities
{
    public interface IClientEditChildActivity : IClientActivity, IPhaseActivity
    {
        INatural GetClient();
        void SetScriptState(IScriptState scriptState);
    }
}
