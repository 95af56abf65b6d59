using System.Collections.Generic;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Business.Agree.LegalAgree
{
    /// <summary>
    /// Коллекция объектов RRouteUtilityPayment
    /// </summary>
    [RReadCollection("AGREEND.GetRoutingPaymentsCRS", AutoAddErrorParam = false, ColID = "n62obid", Method = QUARATOR.Common.RReadMethod.Static)]
    public class RRoutingUtilityPayments : RObjectCollection<RRouteUtilityPayment>
    {
        /// <summary>
        /// Хозяин коллекции(тот, кому принадлежит), если Owner != null, создаем новые объекты в коллекции
        /// с указанием Owner.ID в качестве AgreeId
        /// </summary>
        RObject objOwner;

        /// <summary>
        /// Хозяин коллекции(тот, кому принадлежит), если Owner != null, создаем новые объекты в коллекции
        /// с указанием Owner.ID в качестве AgreeId
        /// </summary>
        [QUARATOR.Common.RNonServiceProperty]
        public RObject Owner
        {
            get
            {
                return objOwner;
            }
            set
            {
                objOwner = value;
            }
        }

        /// <summary>
        /// Идентификатор для маршрута пополнение
        /// </summary>
        [QUARATOR.Common.RServiceProperty("p_nMBID")]
        decimal OwnerID
        {
            get
            {
                // Needs a non-null Owner. A collection built from an IEnumerable has no Owner, so
                // reading this throws NullReferenceException.
                return Owner.ID;
            }
        }

        /// <summary>
        /// Тип для маршрута пополнение
        /// </summary>
        [QUARATOR.Common.RServiceProperty("p_nMBST")]
        decimal OwnerType
        {
            get
            {
                // Owner must be an RObjectReference, otherwise the cast throws
                // InvalidCastException.
                return (decimal)((RObjectReference)Owner).TypeID;
            }
        }  


        /// <summary>
        /// Конструктор
        /// </summary>
        public RRoutingUtilityPayments(RObject p_objOwner)
        {
            // This is the only constructor that sets an owner.
            this.objOwner = p_objOwner;
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        public RRoutingUtilityPayments(IEnumerable<RRouteUtilityPayment> coll):base(coll)
        {
        }

        /// <summary>
        /// Создает новую коллекцию на основе текущей
        /// </summary>
        /// <param name="cols"></param>
        /// <returns></returns>
        public RRoutingUtilityPayments CreateNewCollection(IEnumerable<RRouteUtilityPayment> cols)
        {
            // The new collection has no Owner, so CreateNewElement and the owner-based properties
            // cannot be used on it.
            return new RRoutingUtilityPayments(cols);

        }

        /// <summary>
        /// Создает новый объект RRouteUtilityPayment. проставляет AGREEID
        /// </summary>
        /// <returns></returns>
        public RRouteUtilityPayment CreateNewElement()
        {
            // Passing true makes the base constructor generate a new GUID.
            RRouteUtilityPayment ru = new RRouteUtilityPayment(true);
            // Links the new payment to the owner's agreement.
            ru.AgreeId = OwnerID;
            this.Items.Add(ru);
            return ru;
        }

        /// <summary>
        /// Контроль перед сохранением
        /// </summary>
        /// <param name="pConnection"></param>
        /// <returns></returns>
        protected override IErrorCollection VirtValidateBeforeSaving(QUARATOR.Common.IRSaveProvider pConnection)
        {
            IErrorCollection errColl = base.VirtValidateBeforeSaving(pConnection);
            
            // Pairwise check, skipping deleted items on both sides. Items without an identifier
            // are skipped, so several may lack one here.
            for (int i = 0; i < this.Count; i++)
            {
                if (!this.Items[i].Deleted)
                {
                    decimal? identifierI = this.Items[i].ExternalAgreeID;
                    if (identifierI.HasValue)
                    {
                        for(int n = i + 1;n < this.Count; n++)
                        if (!this.Items[n].Deleted)
                        {
                            decimal? identifierN = this.Items[n].ExternalAgreeID;
                            // One error is added per duplicate pair. Three live items with the
                            // same identifier give pairs (0,1), (0,2) and (1,2), which is three
                            // errors.
                            if (identifierN == identifierI)
                                errColl.Add(new RError("TEXT", "Задан неуникальный идентификатор в системе " + "{ONLINE:Codes}" + ": " + this.Items[n].ExternalAgreeID));                        
                        }
                    }
                }

            }
            return errColl;
        }

    }
}
