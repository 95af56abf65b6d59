using System;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Interfaces;
using QUARATOR.TypeManager;
using QUARATOR.Business.Query;
using QUARATOR.Data.Dictionary;
using QUARATOR.Financial;
using QUARATOR.Money;
using QUARATOR.Data;
using QUARATOR.Agree;

namespace QUARATOR.Legal
{
    /// <summary>
    /// Документ Запрос обработки по карте с карты - источника выдачи наличных
    /// </summary>	
    public class RGCASReplacmentCardFromPullQuery : RBaseGCASQuery
    {

        /// <summary>
        /// Schema ID, Parent Scheema ID
        /// </summary>
        protected override long d_shemaIdFromMetadata { get { return (966); } }

        /// <summary>
        /// Конструктор класса
        /// </summary>
        /// <param name="id">Идентификатор документа</param>
        public RGCASReplacmentCardFromPullQuery(Decimal id)
            : base(id)
        {
            // All three constructors set TypeID, which is a different value from this class's
            // schema ID.
            this.TypeID = 968;
        }

        /// <summary>
        /// Конструктор класса
        /// </summary>
        /// <param name="isNew">True - Создание нового документа</param>
        public RGCASReplacmentCardFromPullQuery(Boolean isNew)
            : base()
        {

            // Only this constructor sets New from the caller; the others keep the base default.
            this.New = isNew;
            this.TypeID = 968;
        }

        /// <summary>
        /// Конструктор класса
        /// </summary>
        public RGCASReplacmentCardFromPullQuery()
            : base()
        {
            this.TypeID = 968;
        }
        /// <summary>
        ///Возвращает номер карты-источника выдачи суммы
        /// </summary>
        public string GetPullCardNumber()
        {
            // Returns an empty string rather than null when the pull card number is not in the
            // XML.
            string result = "";

            object valObj = null;
            if (this.pr_GetXMLValue("RequestInfo.PullCardNumber", "", out valObj))
                result = valObj.ToString();

            return result;

        }
    }
}
