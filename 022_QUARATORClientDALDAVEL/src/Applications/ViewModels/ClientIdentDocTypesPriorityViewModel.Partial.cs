/*
 * Wraps each client identification document type with an editable copy of its priority for the
 * priority screen. WorkPriority starts from the stored Priority and can change without touching
 * the type until it is saved. SortOrder turns a wrapper into a string key for ordering, and the
 * collection class is an observable list of these wrappers.
 */
using System.Collections.Generic;

using QUARATOR.Activity.Core;
using QUARATOR.Business.Client;
using QUARATOR.Common;

namespace QUARATOR.Client.DALDAVEL.Applications.ViewModels
{
    public class RClientIdentDocTypeWorking : RBaseObject
    {
        private decimal? workPriority;
        private RClientIdentDocType identDocType; 

        public RClientIdentDocTypeWorking(RClientIdentDocType identDocType)
        {
            this.IdentDocType = identDocType;
            WorkPriority = identDocType.Priority;
        }

        #region ==================  P r o p e r t i e s  ==================
        
        public decimal? WorkPriority
        {
            get
            {
                return this.workPriority;
            }
            set
            {
                this.workPriority = value;
                this.RaisePropertyChanged("WorkPriority");
            }
        }
        public RClientIdentDocType IdentDocType
        {
            get
            {
                return this.identDocType;
            }
            set
            {
                this.identDocType = value;
                this.RaisePropertyChanged("IdentDocType");
            }
        }
        /// <summary>
        /// Two wrappers are equal when their types share an ID, so IndexOf on the collection finds
        /// an entry by type ID rather than by reference.
        /// </summary>
        public override bool Equals(object obj)
        {
		    bool result = false;
            if (obj != null && GetType() == obj.GetType())
            {
			    RClientIdentDocTypeWorking TempIdentDocType = obj as RClientIdentDocTypeWorking;    

		        if (this.IdentDocType.ID ==  TempIdentDocType.IdentDocType.ID)
                {
                    result = true;
                }
		    }
            return result;
        }

        /// <summary>
        /// Key: slave flag, padded priority, padded ID. A non-slave type with priority 3 and ID 12
        /// gives "0_00003_00012". Slave types sort after all others, and a null priority becomes
        /// "AAAAA", which sorts after the digit forms.
        /// </summary>
        public string SortOrder
        {
            get
            {
                return ((IdentDocType.IsSlave == true)?"1":"0") + "_" +
                        ((workPriority == null)?"AAAAA":workPriority.ToString()).PadLeft(5, '0') + "_" +
                         IdentDocType.ID.ToString().PadLeft(5, '0');
            }
        }        
        #endregion
    }

    public class RClientIdentDocTypeWorkingCollection: System.Collections.ObjectModel.ObservableCollection<RClientIdentDocTypeWorking>
    {
        public RClientIdentDocTypeWorkingCollection()
            : base()
        {
        }
        public RClientIdentDocTypeWorkingCollection(IEnumerable<RClientIdentDocTypeWorking> coll)
            : base(coll)
        {
	    }
    }

}
