/*
 * Changes the state of the ReglamentTask objects attached to the current script as operation
 * documents. The action is chosen by the state ID passed as a parameter. OnStarting checks that
 * the ID is a defined ReglamentTaskState and terminates with an error otherwise. Process then
 * either runs Execute on each task directly, or pauses or resumes each task and completes its
 * document inside one save-provider transaction.
 */
using System;
using QUARATOR.Common;
using QUARATOR.Activity.Core;

namespace QUARATOR.Activity.Reglament
{
    using QUARATOR.Business;
    using QUARATOR.Business.BankOperation;
    using QUARATOR.Business.Core;
    using QUARATOR.Business.TypeManager.Reglament;
    using QUARATOR.Core.OperationEngine;

    public class RSetReglamentStateActivity : RNonInterfacePhaseActivity
    {
        public RSetReglamentStateActivity(IScriptState scriptState)
            : base(scriptState)
        {
            // The activity runs without a visible interface.
            this.Visible = false;
        }

        [ActivityParameter(AlternativeName="ИдентификаторСостояния")]
        public QUARATOR.Core.NumberWrapper StateID { get; set; }

        protected override void OnStarting(IActivityParameters parameters)
        {
            // A missing or null StateID becomes 0, which passes the check below only if 0 is a
            // defined ReglamentTaskState.
            int istid = 0;
            if (StateID != null && !StateID.IsNull)
                istid = Convert.ToInt32(StateID.Value.Value);

            if (!Enum.IsDefined(typeof(ReglamentTaskState), istid))
            {
                // Records a parameter error naming the state parameter and terminates;
                // base.OnStarting still runs afterwards.
                this.ScriptState.ErrorCollection.Add(new RError("ERROR_PARAMS", "ИдентификаторСостояния"));
                Terminate();
            }

            base.OnStarting(parameters);
        }

        protected override void Process(IActivityParameters parameters)
        {
            // Expects StateID to hold a value that OnStarting accepted, since it is read here
            // without a null check.
            ReglamentTaskState rstid = (ReglamentTaskState)Convert.ToInt32(StateID.Value.Value);

            if (rstid == ReglamentTaskState.Execute)
            {
                foreach (IOperationDocument opDocTemp in base.ScriptState.OperationDocuments)
                {
                    // Only documents whose primary object type ID is 119 are handled, and each
                    // task is identified by the document's primary object ID.
                    if (opDocTemp.PrimaryObjectTypeID == 119)
                    {
                        ReglamentTask rgtTemp = new ReglamentTask();
                        rgtTemp.ID = opDocTemp.PrimaryObjectID;

                        switch (rstid)
                        {
                            case ReglamentTaskState.Execute:
                                // Execute runs without a save provider or transaction, and the
                                // operation documents are not completed on this path.
                                rgtTemp.Execute();
                                break;
                        }
                    }
                }
            }
            else
            {
                using (IRSaveProvider sp = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    // The pooled provider is locked for the whole transaction, so other code
                    // locking the same provider waits until commit or rollback.
                    lock (sp)
                    {
                        sp.BeginTransaction(this.ScriptState);
                        try
                        {
                            foreach (IOperationDocument op in base.ScriptState.OperationDocuments)
                            {
                                if (op.PrimaryObjectTypeID == 119)
                                {
                                    ReglamentTask r = new ReglamentTask();
                                    r.ID = op.PrimaryObjectID;
                                    switch (rstid)
                                    {
                                        // NewTask resumes the task and Pause pauses it; either way
                                        // the document is completed with the same provider, so
                                        // both steps share the transaction. Other states change
                                        // nothing.
                                        case ReglamentTaskState.NewTask:
                                            r.UnPause(sp);
                                            op.CompleteElement(sp);
                                            break;

                                        case ReglamentTaskState.Pause:
                                            r.Pause(sp);
                                            op.CompleteElement(sp);
                                            break;
                                    }
                                }
                            }

                            // One commit covers every task; an exception rolls back all of them
                            // and is only logged to the protocol, not rethrown.
                            sp.Commit();
                        }
                        catch (Exception e)
                        {
                            sp.Rollback();
                            REnvironment.Current.Protocol.PutExceptionMessage(e);
                        }
                    }
                }
            }
        }
    }
}
