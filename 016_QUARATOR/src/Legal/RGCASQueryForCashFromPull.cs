/*
 * Defines a card cash-withdrawal request document on top of RBaseGCASQuery, where every
 * constructor sets the document type to 969 and the schema id 967 is supplied through an override.
 * It reads the source card number from the document's XML data and adds Amount and Currency rules
 * to the base property check, appending its errors to the collection the base check returns.
 */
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
    /// Документ Запрос выдачи средств по карте
    /// </summary>
    public class RGCASQueryForCashFromPull : RBaseGCASQuery
    {

        protected override long d_shemaIdFromMetadata { get { return (967); } }

        public RGCASQueryForCashFromPull(Decimal id)
            : base(id)
        {
            this.TypeID = 969;
        }

        public RGCASQueryForCashFromPull(Boolean isNew)
            : base()
        {
            // Uses the parameterless base constructor and only records whether the document is new
            // before fixing its type.
            this.New = isNew;
            this.TypeID = 969;
        }

        public RGCASQueryForCashFromPull()
            : base()
        {
            this.TypeID = 969;
        }

        /// <summary>
        ///Возвращает номер карты-источника выдачи суммы
        /// </summary>
        public string GetPullCardNumber()
        {
            // Stays an empty string, not null, when pr_GetXMLValue reports no value at
            // RequestInfo.PullCardNumber.
            string result = "";

            object valObj = null;
            if (this.pr_GetXMLValue("RequestInfo.PullCardNumber", "",out valObj))
                result = valObj.ToString();

            return result;

        }

        /// <summary>
        /// Виртуальная процедура проверки
        /// </summary>
        /// <param name="propName"></param>
        /// <param name="propValue"></param>
        protected override IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            // Base errors are kept and the rules below append to the same collection, so callers
            // get both sets.
            IErrorCollection result = base.VirtCheckValue(propName, propValue);

            // Property names other than Amount and Currency get only the base checks.
            switch (propName)
            {
                case "Amount": //Сумма
                    // A null Sum, an Amount with no value, or an Amount of zero or less (for
                    // example 0 or -5) all add the same error. The null test comes first, so
                    // Sum.Amount is never read on a null Sum.
                    if (this.Sum == null)
                    {
                        IError e = new RError("TEXT", "Не указана требуемая сумма, для выдачи наличных");
                        result.Add(e);
                    }
                    else if ((!Sum.Amount.HasValue || Sum.Amount <= 0) == true)
                    {
                        IError e = new RError("TEXT", "Не указана требуемая сумма, для выдачи наличных");
                        result.Add(e);
                    };
                    break;
                case "Currency":  //Валюта
                    // A Currency with ID 0 counts as unset, the same as a null Currency.
                    if (this.Currency == null || Currency.ID == 0)
                    {
                        IError e = new RError("TEXT", "Не указана валюта требуемой суммы, для выдачи наличных");
                        result.Add(e);
                    };
                    break;
            }
            return result;
        }

    }
}
