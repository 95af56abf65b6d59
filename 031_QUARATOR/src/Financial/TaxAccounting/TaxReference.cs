/*
 * Keeps one shared, lazily loaded copy of the profit code and deduction code collections. Each
 * collection is loaded when first read. It is dropped when the event manager reports an event for
 * its reference type, and the next read loads it again. ForceRefresh drops both collections at
 * once.
 */
using QUARATOR.Collection;
using QUARATOR.Core.Event;
using QUARATOR.Unity.Core;

namespace QUARATOR.Financial.TaxAccounting
{
    public static class TaxReference
    {
        /// <summary>
        /// The static constructor runs once, before the first member is used, so the handler is
        /// subscribed a single time.
        /// </summary>
        static TaxReference()
        {
            IEventManager eventManager = ServiceLocator.Instance.Resolve<IEventManager>();
            eventManager.OnEvent += OnEventHandler;
        }

        public static RTaxProfitCodeCollection TaxProfitCodes
        {
            get
            {
                // A null field means nothing is loaded yet or the collection was dropped. Either
                // way the collection is rebuilt and Load runs before it is returned.
                if (m_TaxPofitCodes == null)
                {
                    m_TaxPofitCodes = new RTaxProfitCodeCollection();
                    m_TaxPofitCodes.Load();
                }

                return m_TaxPofitCodes;
            }
        }

        public static RTaxDeductionCodeCollection TaxDeductionCodes
        {
            get
            {
                if (m_TaxDeductionCodes == null)
                {
                    m_TaxDeductionCodes = new RTaxDeductionCodeCollection();
                    m_TaxDeductionCodes.Load();
                }

                return m_TaxDeductionCodes;
            }
        }

        private static void OnEventHandler(IEvent e)
        {
            // The two checks are separate. Each event drops only the collection whose reference
            // type it names.
            if ((int)e.ObjectType == (int)RTaxReferences.TaxProfitCode)
            {
                ForceRefreshProfitCodes();
            }
            if ((int)e.ObjectType == (int)RTaxReferences.TaxDeductionCode)
            {
                ForceRefreshDeductionCodes();
            }
        }

        private static void ForceRefreshProfitCodes()
        {
            m_TaxPofitCodes = null;
        }

        private static void ForceRefreshDeductionCodes()
        {
            m_TaxDeductionCodes = null;
        }

        internal static void ForceRefresh()
        {
            ForceRefreshProfitCodes();
            ForceRefreshDeductionCodes();
        }

        public static RTaxProfitCodeCollection m_TaxPofitCodes;
        public static RTaxDeductionCodeCollection m_TaxDeductionCodes;
    }
}
