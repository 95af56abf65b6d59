/*
 * Loads the external payment templates that belong to one owner object through the
 * Template_GetByObject read procedure, using N54HPID as the item ID column. The owner's type ID
 * and ID are exposed as private properties tagged p_n54cltp and p_n54clid, which the
 * service-property attributes pick up.
 */
using System;
using QUARATOR.Business.Core;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Common.Expressions.RFilter;
using QUARATOR.BusinessFactory;

namespace QUARATOR.Business.PaymentTemplate
{
    /// <summary>
    /// Шаблоны внешнего клиента
    /// </summary>
    [RReadCollectionAttribute("PAY_TEMPLATE.Template_GetByObject", AutoAddErrorParam = false, Method = RReadMethod.WithoutPaging, ColID = "N54HPID")]
    public class RExternalPaymentTemplateCollection : RObjectCollection<IExternalPaymentTemplate>, IExternalPaymentTemplateCollection
    {

        #region - Constructors -

        /// <summary>
        /// Конструктор коллекции
        /// </summary>
        public RExternalPaymentTemplateCollection()
            : base()
        { }

        /// <summary>
        /// Конструктор коллекции
        /// </summary>
        public RExternalPaymentTemplateCollection(Int64 OwnerTypeId, Decimal OwnerId)
        {
            // Builds a bare owner from the given ID and type ID; no owner object is loaded here.
            Owner = new RObject(OwnerId, OwnerTypeId);
        }

        /// <summary>
        /// Конструктор коллекции
        /// </summary>
        /// <param name="p_objOwner">Объект-владелец</param>
        public RExternalPaymentTemplateCollection(IObject p_objOwner)
        { Owner = p_objOwner; }
        #endregion


        private IObject objOwner = null;

       /// <summary>
        /// Объект-владелец
        /// </summary>
        [RNonServiceProperty]
        public IObject Owner
        {
            get
            {
                // Creates a default RObject when no owner was given, so that ObjectTypeID and
                // ObjectID always have an owner to read. Setting Owner to null brings back a fresh
                // default on the next read.
                if (this.objOwner == null)
                    this.objOwner = new RObject();
                return this.objOwner;
            }
            set
            {
                this.objOwner = value;
            }
        }


        /// <summary>
        /// Тип объекта-владельца
        /// </summary>
        [RServiceProperty("p_n54cltp")]
        private Decimal ObjectTypeID
        {
            // Converts the owner's integer TypeID to Decimal for the parameter.
            get { return this.Owner.TypeID; }
        }


        /// <summary>
        /// Объект-владелец
        /// </summary>
        [RServiceProperty("p_n54clid")]
        private Decimal ObjectID
        {
            get { return this.Owner.ID; }
        }


    }
}
