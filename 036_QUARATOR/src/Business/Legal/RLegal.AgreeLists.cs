using QUARATOR.Common;
using QUARATOR.Business.Client;
using QUARATOR.Business.Core;
using QUARATOR.Core;
using QUARATOR.Collection;
using QUARATOR.Interfaces.EBIBS;

namespace QUARATOR.Business.Legal
{
    /// <summary>
    /// Коллекция организаций по категории соглашения
    /// </summary>
    [RReadCollection("LEGAL.GetLegalsByAgreeCatCRS")]
    public class RLegalListByAgreeCat : RNamedValueCollection
    {
        #region Конструктор

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="catagree">Категория соглашения</param>
        public RLegalListByAgreeCat(QUARATOR.BankProduct.Product.RLegalProductCategories catagree)
            : base("T84JPID"
            , "T84JPNM")
        {
            // The category enum is cast to its numeric value, because that number is what goes out
            // as PCATAGREE.
            _categoryAgree = (decimal)catagree;
            // Loading runs inside the constructor, so the category must already be set here or the
            // query would run with zero.
            Load();
        }

        #endregion

        /// <summary>
        /// Категория соглашения
        /// </summary>
        [RServicePropertyAttribute("PCATAGREE")]
        public decimal CategoryAgree
        {
            get { return _categoryAgree; }
        }

        /// <summary>
        /// Readonly and set once in the constructor, so a list always reflects the category it was
        /// built with.
        /// </summary>
        private readonly decimal _categoryAgree;

        /// <summary>
        /// Загрузить данные в коллекцию
        /// </summary>
        public sealed override void Load()
        {
            base.Load();
        }


    }

    /// <summary>
    /// Список юридических лиц, для которых оформлено соглашение
    /// </summary>
    [RReadCollection("LEGAL.GetLegalsForAgreeCRS")]
    public class RLegalsForAgree : RNamedValueCollection 
    {
        private readonly decimal agreeId;
        #region Конструктор

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="nAgreeId">Идентификатор соглашения</param>
        public RLegalsForAgree(decimal nAgreeId)
            : base("T84JPID", "T84JPNM")
        {
            // The field has to be set before Load, which reads it through AgreeId as the nAgreeId
            // parameter.
            agreeId = nAgreeId;
            // Built and filled in one step; the list for another agreement needs a new instance.
            Load();
        }

        #endregion

        /// <summary>
        /// Идентификатор соглашения
        /// </summary>
        [RServiceProperty("nAgreeId")]
        public decimal AgreeId
        {
            get { return agreeId; }
        }

        /// <summary>
        /// Загрузить данные в коллекцию
        /// </summary>
        public sealed override void Load()
        {
            base.Load();
        }

    }
}
