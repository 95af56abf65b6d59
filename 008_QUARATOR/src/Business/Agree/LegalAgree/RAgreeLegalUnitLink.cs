using QUARATOR.Common;
using QUARATOR.Core.Collection;

namespace QUARATOR.Business.Agree.LegalAgree
{
    /// <summary>
    /// Связь договора с юнитом
    /// </summary>
    public class RAgreeLegalUnitLink : RAgreeLegalLinkBase
    {
        /// <summary>
        /// Конструктор по умолчанию
        /// </summary>
        public RAgreeLegalUnitLink(){}

        /// <summary>
        /// Констуктор
        /// </summary>
        /// <param name="AgreeId"> Id Агрии </param>
        /// <param name="MbidId"> Id моб юнита </param>
        public RAgreeLegalUnitLink(decimal AgreeId, decimal MbidId)
            : base(AgreeId, MbidId, 150)
        {
        }
    }
}
