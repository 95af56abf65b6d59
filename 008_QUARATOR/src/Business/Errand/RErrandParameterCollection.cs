using System.Collections.Generic;
using System.Linq;
using QUARATOR.Common;

namespace QUARATOR.Business.Errand
{
    /// <summary>
    /// The parameter values of an errand: one for each typical parameter of its kind, a stored one
    /// where the errand has it and an empty new one otherwise, each joined to its typical parameter.
    /// </summary>
    [RReadCollection("IQ_BASE.T51_GetListCRS", AutoAddErrorParam = false, ThisOnly = true)]
    public class RErrandParameterCollection : RBaseObjectCollection<RErrandParameter>
    {
        private readonly RBaseTypicalErrand m_Errand;
        private RTypicalErrandParameterCollection m_TypicalParameters;

        public RErrandParameterCollection(RBaseTypicalErrand errand)
        {
            m_Errand = errand;
            AddMissing();
        }

        /// <summary>
        /// A copy of the list, holding the same parameters
        /// </summary>
        public RErrandParameterCollection(IEnumerable<RErrandParameter> parameters)
            : base(parameters)
        {
        }

        [RServiceProperty("p_nRDID")]
        public decimal ErrandID
        {
            get { return m_Errand.ID; }
        }

        /// <summary>
        /// The parameter with the code, or null
        /// </summary>
        public RErrandParameter this[string code]
        {
            get { return this.FirstOrDefault(p => p.Code == code); }
        }

        public override void Load(IRSaveProvider provider)
        {
            base.Load(provider);
            foreach (RErrandParameter parameter in this)
                parameter.TypicalParameter = TypicalParameters.GetByCode(parameter.Code);
            AddMissing();
        }

        private RTypicalErrandParameterCollection TypicalParameters
        {
            get
            {
                if (m_TypicalParameters == null)
                {
                    m_TypicalParameters = new RTypicalErrandParameterCollection(m_Errand);
                    m_TypicalParameters.Load();
                }
                return m_TypicalParameters;
            }
        }

        private void AddMissing()
        {
            foreach (RTypicalErrandParameter typicalParameter in TypicalParameters)
            {
                if (this[typicalParameter.Code] == null)
                {
                    RErrandParameter parameter = new RErrandParameter(typicalParameter);
                    parameter.New = true;
                    Add(parameter);
                }
            }
        }
    }
}
