/*
 * Query subtype for a cash request. Every constructor sets TypeID to 964, the value GetQuery maps
 * to this class, and the class keeps the base schema ID. It adds amount and currency checks on the
 * XML-backed Sum and Currency properties of RBaseGCASQuery, which also supplies XML access, saving
 * and creation by type.
 */
using System.Linq.Expressions;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Common;
using QUARATOR.Business.Document;
using QUARATOR.Business.Card;
using QUARATOR.Business.Money;

namespace QUARATOR.Legal
{
   /// <summary>
   /// Запрос на выдачу наличных
   /// </summary>
   public class RGCASQueryForCash : RBaseGCASQuery
   {
     protected override long d_shemaIdFromMetadata
     {
       // Returns the same schema ID as the base, so the structure object is built the same way.
       get { return 961; }
     }

      #region Конструкторы
      /// <summary>
      /// Конструктор запроса
      /// </summary>
      public RGCASQueryForCash(decimal id) : base(id)
      {
          TypeID = 964;
      }

      /// <summary>
      /// Конструктор запроса
      /// </summary>
      public RGCASQueryForCash(bool isNew)
      {
         // The implicit base() call has already stamped StartDate, OIDS and the Created state even
         // when isNew is false. Only New and TypeID are set here.
         New = isNew;
         TypeID = 964;
      }

      /// <summary>
      /// Конструктор запроса
      /// </summary>
      public RGCASQueryForCash()
      {
          TypeID = 964;
      }

      #endregion /Конструкторы

      #region Метод проверки значения

      /// <summary>
      /// Проверка
      /// </summary>
      /// <param name="propName">Наименование свойства</param>
      /// <param name="propValue">Значение свойства</param>
      /// <returns>Коллекция ошибок</returns>
      protected override IErrorCollection VirtCheckValue(string propName, object propValue)
      {
         IErrorCollection errors = base.VirtCheckValue(propName, propValue);
         switch (propName)
         {
             case "Amount":
                 // Amount fails when Sum is null, as it is with no assigned sum and no known
                 // currency. It also fails when the amount is missing, zero or negative. Both
                 // paths add the same message.
                 if (Sum == null)
                 {
                     IError amountError = new RError("TEXT", "Не указана требуемая сумма, для выдачи наличных");
                     errors.Add(amountError);
                     break;
                 }
                 if (Sum.Amount == null ||
                     Sum.Amount <= 0)
                 {
                     IError amountError = new RError("TEXT", "Не указана требуемая сумма, для выдачи наличных");
                     errors.Add(amountError);
                 }
                 break;

             case "Currency":
                 // A currency with ID 0 counts as missing, like null. The base getter may load it
                 // from the stored currency code first.
                 if (Currency == null ||
                     Currency.ID == 0)
                 {
                     IError currencyError = new RError("TEXT", "Не указана валюта требуемой суммы, для выдачи наличных");
                     errors.Add(currencyError);
                 }
                 break;
         }
         return errors;
      }
      #endregion
   }
   
}
