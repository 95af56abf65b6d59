/*
 * Sends an agreement ID and an optional MBID to VIRTUAL_TABLES.ADD_VIRTUAL_N44 as the parameters
 * AGID and MBID.
 */
using QUARATOR.Common;

namespace QUARATOR.Agree.Services
{
    /// <summary>
    /// Добавление ЭС ВЗ Правила ЭПС
    /// </summary>
    [RServiceName("VIRTUAL_TABLES.ADD_VIRTUAL_N44", AutoAddErrorParam = false)]
    internal class N44SaveVirtualService : RExecServiceAdapter
    {
        public N44SaveVirtualService(decimal agrreId, decimal? MBID)
        {
            AGID = agrreId;
            // this. is required here because the constructor parameter has the same name as the
            // property.
            this.MBID = MBID;
        }

        [RServiceProperty("AGID")]
        private decimal AGID
        {
            get;
            set;
        }

        [RServiceProperty("MBID")]
        private decimal? MBID
        {
            get;
            set;
        }

    }
}
