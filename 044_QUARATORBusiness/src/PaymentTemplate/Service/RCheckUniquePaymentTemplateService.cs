using QUARATOR.Common;
using System.Data;

namespace QUARATOR.Business.PaymentTemplate.Service
{
    /// <summary>
    /// РЎРµСЂРІРёСЃРЅР°СЏ РѕР±РµСЂС‚РєР°, РѕРїСЂРµРґРµР»СЏСЋС‰Р°СЏ РїСЂРµРґСЃС‚Р°РІР»СЏРµС‚ Р»Рё РґР°РЅРЅС‹Р№ РѕР±СЉРµРєС‚ СѓРЅРёРєР°Р»СЊРЅС‹Р№ С€Р°Р±Р»РѕРЅ
    /// </summary>
    [RServiceName("PAY_TEMPLATE.Template_CheckUnique", AutoAddErrorParam = false)]
    class RCheckUniquePaymentTemplateService : Common.RExecServiceAdapter
    {
        /// <summary>
        /// РљРѕРЅСЃС‚СЂСѓРєС‚РѕСЂ СЃРµСЂРІРёСЃРЅРѕР№ РѕР±РµСЂС‚РєРё
        /// </summary>
        /// <param name="template">Р¤Р»Р°Рі СѓРЅРёРєР°Р»СЊРЅРѕСЃС‚Рё С€Р°Р±Р»РѕРЅР°</param>
        public RCheckUniquePaymentTemplateService(RRetailPaymentTemplate template)
        {
            // Template must be set before execution, since HPID reads Template.ID and a null
            // template throws.
            Template = template;
        }

        /// <summary>
        /// РћР±СЉРµРєС‚ С€Р°Р±Р»РѕРЅР°
        /// </summary>
        [RNonServiceProperty]
        public RRetailPaymentTemplate Template { get; set; }

        /// <summary>
        /// Р¤Р»Р°Рі СѓРЅРёРєР°Р»СЊРЅРѕСЃС‚Рё С€Р°Р±Р»РѕРЅР°
        /// </summary>
        [RServiceProperty("p_nHPID")]
        private decimal HPID
        {
            // Only the template ID goes to the check procedure; the other fields are not sent.
            get 
            { 
                return this.Template.ID; 
            }
        }

        /// <summary>
        /// Р РµР·СѓР»СЊС‚Р°С‚ СЂР°Р±РѕС‚С‹ СЃРµСЂРІРёСЃР° (0 - СЃРµСЂРІРёСЃ РІРµСЂРЅСѓР» РѕС€РёР±РєСѓ, 1 - СЃРµСЂРІРёСЃ РІС‹РїРѕР»РЅРёР»СЃСЏ СѓСЃРїРµС€РЅРѕ)
        /// </summary>
        [RServiceProperty(Direction = ParameterDirection.ReturnValue, OutDbType = DbParameterType.Number)]
        private decimal? result { get; set; }

        /// <summary>
        /// РџСЂРµРґСЃС‚Р°РІР»СЏРµС‚ РѕР±СЉРµРєС‚ С€Р°Р±Р»РѕРЅРѕРј СѓРЅРёРєР°Р»СЊРЅРѕРіРѕ С€Р°Р±Р»РѕРЅР°
        /// </summary>
        [RNonServiceProperty]
        public bool Result
        {
            // Only a return value of exactly 1 counts as unique; 0, any other number, or null
            // gives false.
            get
            {
                return this.result == 1;
            }
        }
    }
}
