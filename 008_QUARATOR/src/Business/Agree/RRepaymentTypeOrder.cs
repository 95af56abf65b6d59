/*
 * Pairs a repayment type with its position in an ordering. The type is held both as an ID and as
 * an item: setting either updates the other, and when only the ID is known the item is looked up
 * on first read, first in the user TypesOfPayment collection and then in the standard sctBCDL
 * collection. RepaymentAllTypeList builds a merged list of both collections ordered by ID once and
 * keeps it in a static field.
 */
using System.Collections.Generic;
using System.Linq;
using QUARATOR.Collection;
using QUARATOR.Core;

namespace QUARATOR.Business.Agree
{
    public class RRepaymentTypeOrder : RValidateableObject
    {
        public RRepaymentTypeOrder()
            : base()
        { }

        public RRepaymentTypeOrder(decimal orderNumber, IStandardCollectionItem repaymentType)
            : base()
        {
            OrderNumber = orderNumber;
            RepaymentType = repaymentType;
        }

        /// <summary>
        /// Only the ID is stored here; the item is resolved later by the RepaymentType getter.
        /// </summary>
        public RRepaymentTypeOrder(decimal orderNumber, decimal repaymentTypeID)
            : base()
        {
            OrderNumber = orderNumber;
            RepaymentTypeID = repaymentTypeID;
        }

        private decimal? nOrderNumber;
        /// <summary>
        /// Номер по порядку
        /// NT11NPP
        /// !не null!
        /// </summary>
        public decimal? OrderNumber
        {
            get
            {
                return (nOrderNumber);
            }
            set
            {
                nOrderNumber = value;
                NotifyPropertyChanged(() => OrderNumber);
            }
        }

        private decimal nRepaymentTypeID;
        /// <summary>
        /// Тип возврата ID
        /// NT11BSID
        /// !не null!
        /// </summary>
        public decimal RepaymentTypeID
        {
            get
            {
                return (nRepaymentTypeID);
            }
            set
            {
                // Setting a different ID clears a cached RepaymentType so that it is looked up
                // again for the new ID.
                if (nRepaymentTypeID != value)
                    objRepaymentType = null;
                nRepaymentTypeID = value;
                NotifyPropertyChanged(() => RepaymentTypeID);
                NotifyPropertyChanged(() => RepaymentType);
            }
        }

        private IStandardCollectionItem objRepaymentType;
        /// <summary>
        /// Тип возврата
        /// </summary>
        public IStandardCollectionItem RepaymentType
        {
            get
            {
                // Lookup runs only for a positive ID with no cached item; when neither collection
                // has the ID the cache stays null and the lookup repeats on the next read. The ID
                // is cast to int for FindByID.
                if (objRepaymentType == null && RepaymentTypeID > 0)
                {

                    objRepaymentType = RUserCollectionPull.GetUserCollection(RUserCollectionTypes.TypesOfPayment).FindByID((int)RepaymentTypeID);
                    if (objRepaymentType == null)
                        objRepaymentType = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.sctBCDL).FindByID((int)RepaymentTypeID);
                }
                return objRepaymentType;
            }
            set
            {
                // Assigning the same instance does nothing. The fields are written directly rather
                // than through RepaymentTypeID, so its cache-clearing check is not involved; a
                // null item sets the ID to 0, which the getter treats as no type.
                if (objRepaymentType != value)
                {
                    if (value != null)
                    {
                        objRepaymentType = value;
                        nRepaymentTypeID = objRepaymentType.ID;
                    }
                    else
                    {
                        objRepaymentType = (value);
                        nRepaymentTypeID = 0;
                    }
                    NotifyPropertyChanged(() => RepaymentTypeID);
                    NotifyPropertyChanged(() => RepaymentType);
                }
            }
        }
        private static RStandardCollection repaymentAllTypeList;
        public static RStandardCollection RepaymentAllTypeList
        {
            get
            {
                // Built on the first read and reused afterwards. User entries come first and
                // standard entries are added only when their ID is not already present, so a user
                // entry wins on a shared ID; e.g. user IDs 3 and 5 with standard IDs 1, 3 and 4
                // give 1, 3, 4, 5, with 3 taken from the user list. Later changes to either
                // collection are not reflected.
                if (repaymentAllTypeList == null)
                {
                    var userTypesOfPayment = (RUserCollectionPull.GetUserCollection(RUserCollectionTypes.TypesOfPayment));
                    repaymentAllTypeList = new RStandardCollection(userTypesOfPayment);
                    repaymentAllTypeList.AddRange(RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.sctBCDL).Where(i => !userTypesOfPayment.Any(u => u.ID == i.ID)));
                    repaymentAllTypeList = new RStandardCollection(repaymentAllTypeList.OrderBy(i => i.ID));
                }
                return repaymentAllTypeList;
            }
        }
    }
}
