/*
 * Represents a historical snapshot of a registered client. All three constructors forward to
 * RHistoricalClient, and the ID constructor also passes the RegisteredClient standard type.
 * Initialization stamps that same type before the base runs. It supplies no metadata object, and
 * the class is marked Obsolete.
 */
using System;

using QUARATOR.Core.DataResolver;
using QUARATOR.Core.Data;

using QUARATOR.Data;

using QUARATOR.Business.Address;
using QUARATOR.Business.Schedule;
using QUARATOR.Business.TypeManager;

namespace QUARATOR.Business.Client
{
	#region MARKED FOR DELETE
 
    [Obsolete("ВАЖНО: Это временное решение, пока не будет выработана стандартная технология работы с историческими срезами объекта, т.к. без этого идет смешение типов реальных и виртуальных")]
    public class RHistoricalRegisteredClient : RHistoricalClient, IHistoricalRegisteredClient
    {
        public RHistoricalRegisteredClient()
            : base()
        {
        }

        public RHistoricalRegisteredClient(bool bNew)
            : base(bNew)
        {
        }

        public RHistoricalRegisteredClient(decimal p_nID)
            : base(p_nID, (long)QUARATOR.Core.RObjectStandardTypes.RegisteredClient)
        {
        }

        protected override void Initialization()
        {
            // This is set first so that the base initialization already sees the registered-client
            // type.
            base.TypeID = (long)QUARATOR.Core.RObjectStandardTypes.RegisteredClient;
            base.Initialization();
        }

        protected override IType VirtGetMetadataObject()
        {
            return null;
        }
    }

	#endregion
}
