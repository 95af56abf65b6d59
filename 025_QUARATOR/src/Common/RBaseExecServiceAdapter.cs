/*
 * Runs a named service through a save provider, first wrapping XML-flagged parameter values in
 * save or delete envelopes, and optionally checking error parameters afterwards. Every public
 * entry point funnels into the virtual VirtExecute: the parameterless Execute borrows a provider
 * from the environment pool, and BaseExecute also collects output parameter values by name.
 */
using QUARATOR.Data;
using QUARATOR.Unity.Core;
using QUARATOR.Serialization;
using QUARATOR.Core.Security;

namespace QUARATOR.Common
{
    public class RBaseExecServiceAdapter : RServiceAdapter
    {
        public RBaseExecServiceAdapter()
        { }

        public RBaseExecServiceAdapter(string servicename, bool autoadderr)
            : base(servicename, autoadderr)
        { }

        public void Execute()
        {
            // The pooled provider is disposed when Execute returns or throws, so it must not be
            // kept beyond this call.
            using (IRSaveProvider _provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                Execute(_provider);
            }
        }

        public void Execute(IRSaveProvider provider, SQLSecurityOptions securityOptions)
        {
            VirtExecute(provider, securityOptions);
        }

        public void Execute(IRSaveProvider provider)
        {
            Execute(provider, SQLSecurityOptions.None);
        }

        protected virtual void VirtExecute(IRSaveProvider provider, SQLSecurityOptions securityOptions)
        {
            try
            {
                // Envelopes overwrite each parameter's value in place, so flagged values must hold
                // business objects or object references when execution starts.
                if (Parameters.IsXml)
                {
                    IObjectSerializer serialiser = ServiceLocator.Instance.Resolve<IObjectSerializer>();
                    IXmlSaveMediator envelope = ServiceLocator.Instance.Resolve<IXmlSaveMediator>();
                    envelope.SetSerializer(serialiser);

                    foreach (RLinkPropertyParam item in Parameters)
                    {
                        if (item.IsXmlSave)
                        {
							item._Param.Value = envelope.getSaveEnvelope(provider.ScriptState, (Business.Core.IBusinessObject)item._Param.Value);
                        }
                        if (item.IsXmlDelete)
                        {
							item._Param.Value = envelope.getDeleteEnvelope(provider.ScriptState, (Business.Core.IObjectReference)item._Param.Value);
                        }
                    }
                }

                // Runs only after all envelopes are built, so the service receives the wrapped
                // values.
                provider.Service(ServiceName, Parameters, securityOptions);
                if (IsAutoError)
                {
                    Parameters.CheckErrParamAfterExecute(provider);
                }
            }
            catch (RDBSavedException e)
            {
                // Tags the exception with the service name and rethrows it with its original stack
                // trace.
                e.ProcName = ServiceName;
                throw;
            }
        }

        public RDynamicPropertyCollection BaseExecute(IRSaveProvider provider)
        {
            VirtExecute(provider, SQLSecurityOptions.None);

            RDynamicPropertyCollection _ret = new RDynamicPropertyCollection();
            foreach (RLinkPropertyParam item in Parameters)
            {
                // Reads values only after VirtExecute has run, so they reflect what the service
                // returned.
                if (item._Param.IsOutput)
                {
                    _ret.Add(item._Param.Name, item._Param.Value);
                }
            }
            return _ret;
        }
    }
}
