/*
 * Loads a list of code and text pairs from a rules-list procedure, filtered by a rule type sent as
 * p_nRuleType, with items keyed by CODE. One constructor uses a fixed rule type and lets load
 * errors propagate, and the other takes the rule type and swallows them.
 */
namespace QUARATOR.External_System
{
    using QUARATOR.Business.BankTopology;
    using QUARATOR.Common;

    /// <summary>
    /// Вспомогательный класс для получения и хранения кода назначения (VAC00209.cs)
    /// </summary>
    [RReadCollection("PROVIDER_SERVICES.ServiceList_GetRulesList_ForCS", AutoAddErrorParam = false,
        Method = RReadMethod.Table,
        ColID = "CODE"
        )]
    public class RTreeList_Collection : RObjectCollection<RSimpleObject>
    {
        [RServiceProperty("p_nRuleType")]
        public int RuleType
        {
            get;
            set;
        }

        public RTreeList_Collection()
        {
            // The parameterless form sends rule type 17, and an exception from Load reaches the
            // caller.
            RuleType = 17;
            Load();
        }

        public RTreeList_Collection(int RuleType)
        {
            this.RuleType = RuleType;
            // Any load exception is swallowed here, so construction never fails on a load error.
            try
            {
                Load();
            }
            catch
            { }
        }
    }
}
