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
    /// Документ Запрос обработки по карте
    /// </summary>	
    public class RGCASReplacmentCardQuery : RBaseGCASQuery
    {

        /// <summary>
        /// Schema ID, Parent Scheema ID
        /// </summary>
        protected override long d_shemaIdFromMetadata { get { return (962); } }

        /// <summary>
        /// Конструктор класса
        /// </summary>
        /// <param name="id">Идентификатор документа</param>
        public RGCASReplacmentCardQuery(Decimal id)
            : base(id)
        {
            // Every constructor sets TypeID itself, so each way of creating this document gets the
            // same type; TypeID and the schema ID are separate values.
            this.TypeID = 965;
        }

        /// <summary>
        /// Конструктор класса
        /// </summary>
        /// <param name="isNew">True - Создание нового документа</param>
        public RGCASReplacmentCardQuery(Boolean isNew)
            : base()
        {

            // New is set from the argument; the other constructors leave it as the base sets it.
            this.New = isNew;
            this.TypeID = 965;
        }

        /// <summary>
        /// Конструктор класса
        /// </summary>
        public RGCASReplacmentCardQuery()
            : base()
        {
            // TypeID is set here too, since the parameterless base constructor runs before it.
            this.TypeID = 965;
        }
    }
}
