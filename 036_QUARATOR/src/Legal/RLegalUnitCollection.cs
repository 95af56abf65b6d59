using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Legal
{
    /// <summary>
    /// Коллекция структурных подразделений юридического лица
    /// </summary>
    [RReadCollection("Legal.GetLegalUnitsCRS")]
    public class RLegalUnitCollection : RNamedValueCollection
    {

        /// <summary>
        /// Идентификатор юридического лица
        /// </summary>
        [RServiceProperty("PJPID")]
        public decimal Legal
        {
            // Sent as PJPID; it is set only through the constructor.
            get { return _legal; }
        }

        /// <summary>
        /// Идентификатор категории
        /// </summary>
        [RServiceProperty("PCATAGREE")]
        public decimal CategoryAgree
        {
            // Sent as PCATAGREE; 0 when built with the one-argument constructor.
            get { return _categoryAgree; }            
        }

        #region Конструктор
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="legal">Юридическое лицо</param>
        /// <param name="catagree">Категория</param>
        public RLegalUnitCollection(decimal legal, decimal catagree)
            : base("B61CMPC"
            , "B61CMPN")
        {
            _legal = legal;
            _categoryAgree = catagree;
            // Loads straight away, so both parameters have to be set before this call.
            Load();
        }
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="legal">Юридическое лицо</param>
        public RLegalUnitCollection(decimal legal)
            :this(legal, 0)
        {
        }

        #endregion

        private readonly decimal _legal;
        private readonly decimal _categoryAgree;

        /// <summary>
        /// Загрузить данные в коллекцию
        /// </summary>
        public sealed override void Load()
        {
            base.Load();
        }

    }

}
