/*
 * Collection of operation-fee links for one owner object, read through "RFEE.Fee_C42_GetCRS" with
 * the owner's ID and TypeID as p_nAGID and p_nMBST. Delete and CloneAllToOtherObject do not work
 * on loaded items. Each builds a service around the owner and executes it on the given provider.
 */
namespace QUARATOR.Financial.OperationFee
{
    using System;
    using QUARATOR.Common;
    using QUARATOR.Financial.OperationFee.Services;
    
    /// <summary>
    /// Тариф основания операции
    /// </summary>
    [QUARATOR.Common.RReadCollectionAttribute("RFEE.Fee_C42_GetCRS", Method=QUARATOR.Common.RReadMethod.Default, AutoAddErrorParam=false)]
    public class RObjectOperationFees : QUARATOR.Common.RBaseObjectCollection<QUARATOR.Financial.OperationFee.RObjectOperationFee>
    {
        
        /// <summary>
        /// Конструктор объекта коллекции
        /// </summary>
        public RObjectOperationFees(QUARATOR.Common.RObject owner)
        {
            this.Owner = owner;
        }
        
        /// <summary>
        /// Основание получения комиссии
        /// </summary>
        [QUARATOR.Common.RNonServicePropertyAttribute()]
        public QUARATOR.Common.RObject Owner
        {
            get;
            set;
        }
        
        /// <summary>
        /// p_nAGID
        /// </summary>
        [QUARATOR.Common.RServicePropertyAttribute("p_nAGID")]
        private decimal AGID
        {
            get
            {
                // Read each time the parameter is taken, so Owner must be non-null whenever the
                // collection is read.
                return this.Owner.ID;
            }
        }
        
        /// <summary>
        /// p_nMBST
        /// </summary>
        [QUARATOR.Common.RServicePropertyAttribute("p_nMBST")]
        private System.Nullable<decimal> MBST
        {
            get
            {
                // Declared nullable but always returns a value, since TypeID is cast to decimal.
                return ((decimal)(this.Owner.TypeID));
            }
        }
        
        /// <summary>
        /// Removes all links of the owner in one service call instead of deleting loaded items one
        /// by one. base.Delete is not called, and the items in memory are left as they are.
        /// </summary>
        public override void Delete(QUARATOR.Common.IRSaveProvider provider)
        {
            RDeleteObjectFeesService delService = new RDeleteObjectFeesService(this.Owner);
            delService.Execute(provider);
        }
        
        /// <summary>
        /// Copies every link of this owner to destination through RCloneAllObjectFeesService. The
        /// items of this collection are not touched.
        /// </summary>
        public void CloneAllToOtherObject(QUARATOR.Common.RObject destination, QUARATOR.Common.IRSaveProvider provider)
        {
            RCloneAllObjectFeesService cloneService = new RCloneAllObjectFeesService(this.Owner, destination);
            cloneService.Execute(provider);
        }
    }
}
