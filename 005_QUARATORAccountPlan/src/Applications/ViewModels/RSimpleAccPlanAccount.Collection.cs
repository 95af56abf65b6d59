/*
 * Keeps one shared, lazily built collection of simple account plan accounts. It is filled by
 * running a stored procedure through a collection service adapter and wrapping each row returned
 * by the reader. Callers reach it through GetSimpleAccPlanCollection. A refresh swaps in a freshly
 * loaded instance, so code that still holds the previous instance keeps its old data.
 */
using QUARATOR.ServiceAdapters.EnterpriseInstrumentarium;
using QUARATOR.Collection;
using QUARATOR.Common;

namespace QUARATOR.AccountPlan.Applications.ViewModels
{
    #region RSimpleAccPlanAccountCollection

    public class RSimpleAccPlanAccountCollection : ObservableCollectionAdv<RSimpleAccPlanAccount>
	{
		private static RSimpleAccPlanAccountCollection _simpleAccPlanCollection;
				
        public RSimpleAccPlanAccountCollection()
        {
			// Each construction queries the database; the static accessor reuses the cached
			// instance instead.
			_load();
        }

		private void _load()
		{
			this.Clear();
			
			RSimpleAccPlanAccounLoadService service = new RSimpleAccPlanAccounLoadService();
			// The reader is disposed when the block ends, while the provider taken from the pool
			// is only passed in.
			using( QUARATOR.Common.IRDataReader reader = service.GetDataReader(QUARATOR.Common.REnvironment.Current.SaveProviderPool.GetProvider()) )
			{
				while( reader.Read() )
				{
					RSimpleAccPlanAccount obj = new RSimpleAccPlanAccount( reader );
					this.Add( obj );
				}
			}
		}
        
		public static RSimpleAccPlanAccountCollection GetSimpleAccPlanCollection(bool refresh = false)
		{
			if( _simpleAccPlanCollection == null || refresh )
			{
				RefreshAccPlanCollection();
			}
			return _simpleAccPlanCollection;
		}
		
		public static void RefreshAccPlanCollection()
		{
			_simpleAccPlanCollection = new RSimpleAccPlanAccountCollection();
		}
	}

    #endregion RSimpleAccPlanAccountCollection
	#region RSimpleAccPlanAccounLoadService

    [RReadCollection("ACCOUNT_PLAN_CORE.GetSimpleAccPlanAccount", Method = RReadMethod.Procedure)]
    internal class RSimpleAccPlanAccounLoadService : RCollectionServiceAdapter
    {}

	#endregion RSimpleAccPlanAccounLoadService
}
