/*
 * Executes a block of SQL text through the provider as a DML call with the given parameters. When
 * auto-error is on, the error outputs are checked afterwards and any provider errors raise
 * RDBSavedException. Every RDBSavedException that leaves Execute carries this adapter's
 * ServiceName as ProcName.
 */
using System.Collections.Generic;
using QUARATOR.Core;
using QUARATOR.Core.Security;

namespace QUARATOR.Common
{
    public class RPLSQLAnonumousBlockAdapter : RServiceAdapter
    {
        public RPLSQLAnonumousBlockAdapter(string textBlock, bool autoError, List<ISavedParam> paramList)
            : base(textBlock, autoError)
        {
            if (paramList != null)
            {
                // Each item is cast to RSavedParam, so other ISavedParam implementations throw
                // here.
                foreach (RSavedParam param in paramList)
                    Parameters.Add(new RLinkPropertyParam(param));
            }
        }

        public void Execute(IRSaveProvider provider)
        {
            Execute(provider, SQLSecurityOptions.None);
        }

        public void Execute(IRSaveProvider provider, QUARATOR.Core.Security.SQLSecurityOptions securityOptions)
        {
            try
            {
                provider.ExecuteDml(this.ServiceName, RServiceAdapter.ConvertToSP(Parameters), securityOptions);    
                if (IsAutoError)
                {                    
                    this.Parameters.CheckErrParamAfterExecute(provider);                    
                    // This also throws for warnings that CheckErrParamAfterExecute has just added,
                    // and for errors that were already in the provider collection before this
                    // call.
                    if (provider.ErrorCollection.Count > 0)
                        throw new RDBSavedException("Ошибки выполнения процедуры", this.ServiceName, provider.ErrorCollection);
                }
            }
            catch (RDBSavedException ex)
            {
                // The exception is stamped with the service name and rethrown with "throw;" so its
                // original stack trace is kept.
                ex.ProcName = this.ServiceName;
                throw;
            }                      
        }      
    }
}
