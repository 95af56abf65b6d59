using QUARATOR.Common;

namespace QUARATOR.Business.PaymentTemplate.Service
{
    /// <summary>
    /// РЎРµСЂРІРёСЃ РІРёСЂС‚СѓР°Р»СЊРЅРѕР№ С‚Р°Р±Р»РёС†С‹ РґР»СЏ РѕС‡РёСЃС‚РєРё
    /// </summary>
    [RServiceName("VIRTUAL_TABLES.CLEAR_VIRTUAL_N54_BY_HPID", AutoAddErrorParam = false)]
    class N54ClearByHPIDVirtualService : Common.RExecServiceAdapter
    {
        /// <summary>
        /// РљРѕРЅСЃС‚СЂСѓРєС‚РѕСЂ СЃРµСЂРІРёСЃР° РЅР° РѕС‡РёСЃС‚РєСѓ
        /// </summary>
        /// <param name="hpid">РЈРЅРёРєР°Р»СЊРЅС‹Р№ РёРґРµРЅС‚РёС„РёРєР°С‚РѕСЂ С€Р°Р±Р»РѕРЅР°</param>
        public N54ClearByHPIDVirtualService(decimal hpid) {
            // The only parameter; the clear procedure is driven entirely by this template ID.
            this.HPID = hpid;
        }

        /// <summary>
        /// РЈРЅРёРєР°Р»СЊРЅС‹Р№ РёРґРµРЅС‚РёС„РёРєР°С‚РѕСЂ С€Р°Р±Р»РѕРЅР°
        /// </summary>
        [RServiceProperty("HPID")]
        private decimal HPID { get; set; }
    }
}
