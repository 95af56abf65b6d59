using QUARATOR.Common;

namespace QUARATOR.Business.Financial.Internal.Service
{
    /// <summary>
    /// Checks a stored accounting scheme on the server once all its parts are written, keyed by
    /// the scheme's signed ID as p_nIDTP; the procedure's error ends the save.
    /// </summary>
    [RServiceName("FINANCIALSHEMA.ValidateSxema", AutoAddErrorParam = true)]
    internal class RSxemaValidationService : RExecServiceAdapter
    {
        private long m_IDTP;

        public RSxemaValidationService(long nIDTP)
        {
            m_IDTP = nIDTP;
        }

        [RServiceProperty("p_nIDTP")]
        public long IDTP
        {
            get { return m_IDTP; }
        }
    }
}
