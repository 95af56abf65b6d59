/*
 * The phase form of the get-or-create client activity; it redeclares ReadOnly with a setter, so
 * callers can change it, and it takes a script state.
 */
using QUARATOR.Activity.OperationEngine;
using QUARATOR.Business.Client;
using QUARATOR.Core.OperationEngine;

namespace QUARATOR.Client.DALDAVEL.Applications.Activities
{
    public interface IClientGetCreateServiceChildActivity : IClientGetCreateServiceActivity, IPhaseActivity
    {
        new bool ReadOnly { get; set; }
        INatural GetClient();
        void SetScriptState(IScriptState scriptState);
    }
}
