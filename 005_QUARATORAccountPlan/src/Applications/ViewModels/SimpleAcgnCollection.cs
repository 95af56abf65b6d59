using QUARATOR.ServiceAdapters.EnterpriseInstrumentarium;
using QUARATOR.Collection;
using QUARATOR.Common;

namespace QUARATOR.AccountPlan.Applications.ViewModels
{
    #region SimpleAcgnCollection

    /// <summary>
    /// Cached, process-wide list of every group name (account type), loaded in full from the
    /// database each time an instance is built.
    /// </summary>
    public class SimpleAcgnCollection : ObservableCollectionAdv<RSimpleAcgn>
    {
        private static SimpleAcgnCollection _simpleAcgnCollection;

        public SimpleAcgnCollection()
        {
            _load();
        }

        private void _load()
        {
            this.Clear();

            RSimpleAcgnLoadService service = new RSimpleAcgnLoadService();
            using (QUARATOR.Common.IRDataReader reader = service.GetDataReader(QUARATOR.Common.REnvironment.Current.SaveProviderPool.GetProvider()))
            {
                while (reader.Read())
                {
                    this.Add(new RSimpleAcgn(reader));
                }
            }
        }

        /// <summary>
        /// Returns the shared list, building it on first use or when refresh is true.
        /// </summary>
        public static SimpleAcgnCollection GetSimpleAcgnCollection(bool refresh = false)
        {
            if (_simpleAcgnCollection == null || refresh)
            {
                RefreshAcgnCollection();
            }
            return _simpleAcgnCollection;
        }

        public static void RefreshAcgnCollection()
        {
            _simpleAcgnCollection = new SimpleAcgnCollection();
        }
    }

    #endregion SimpleAcgnCollection
    #region RSimpleAcgnLoadService

    [RReadCollection("ACCOUNT_PLAN_CORE.GetSimpleAcgn", Method = RReadMethod.Procedure)]
    internal class RSimpleAcgnLoadService : RCollectionServiceAdapter
    {}

    #endregion RSimpleAcgnLoadService
}
