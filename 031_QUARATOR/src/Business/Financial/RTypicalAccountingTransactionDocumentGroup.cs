/*
 * A persisted record holding a decimal document identifier and a group code, saved, loaded and
 * deleted through the stored procedures named in its class attributes. The group is exposed as a
 * standard collection item that is looked up by code on first read and cached. Setting that item
 * writes its ID back into the code. Each getter calls CheckLoad before reading its field.
 */
using System;

using QUARATOR.Collection;
using QUARATOR.Core;
using QUARATOR.Common;

namespace QUARATOR.Business.Financial
{
    [RSavedProcedure("TYPICAL_ACCOUNTINGDOC._Save")]
    [RLoadProcedure("TYPICAL_ACCOUNTINGDOC._Get", AutoAddErrorParam = false)]
    [RDeleteProcedure("TYPICAL_ACCOUNTINGDOC._Delete")]
    public class RTypicalAccountingTransactionDocumentGroup : RObject
    {
        decimal typicalAccountingTransactionDocumentID;
        decimal code;
        IStandardCollectionItem name;

        public RTypicalAccountingTransactionDocumentGroup()
            : base()
        {
            Initialize();
        }

        public RTypicalAccountingTransactionDocumentGroup(decimal iD)
            : base(iD)
        {
            Initialize();
        }

        public RTypicalAccountingTransactionDocumentGroup(bool isNew)
            : base(isNew)
        {
            Initialize();
        }

        protected override void Initialize()
        {
        }

        internal void SetID(decimal ID)
        {
            base.SetID(ID);
        }

        [RSavedProperty("T62FHTP", "p_nFHTP")]
        public decimal TypicalAccountingTransactionDocumentID {
            get {
                CheckLoad();
                return typicalAccountingTransactionDocumentID;
            }
            set {
                typicalAccountingTransactionDocumentID = value;
                RaisePropertyChanged(() => TypicalAccountingTransactionDocumentID);
            }
        }

        /// <summary>
        /// Private, so it changes only through the Name setter, yet it is still mapped to a save
        /// parameter.
        /// </summary>
        [RSavedProperty("T62FHTG", "p_nFHTG")]
        private decimal Code {
            get {
                CheckLoad();
                return code;
            }
            set {
                code = value;
                RaisePropertyChanged(() => Code);
            }
        }

        public IStandardCollectionItem Name {
            get {
                CheckLoad();
                // The lookup runs only while the cache is empty, so a later change to Code alone
                // does not refresh Name.
                if (name == null) {
                    name = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.TypicalAccountingTransactionDocumentGroups)
                        .FindByID(Convert.ToInt32(this.Code));
                }
                return name;
            }
            set {
                name = value;
                RaisePropertyChanged(() => Name);
                // Setting Name to null stores code 0, and the Code setter then raises its own
                // change notification.
                Code = name != null ? name.ID : 0;
            }
        
        }
    }
}
