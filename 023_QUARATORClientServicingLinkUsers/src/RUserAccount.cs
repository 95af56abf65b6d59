#region

using System;
using System.Data;
using System.Linq;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Common;
using QUARATOR.Core;

#endregion

namespace QUARATOR.ClientServicing.LinkUsersOfAccounts {
    /// <summary>
    /// A legal person's account, a row of the report "ListOfLegalAccounts", with the employees
    /// linked to it.
    /// </summary>
    public class RUserAccount : RObject {
        private int? _Count;
        private bool _IsNotPrint;

        public RUserAccount()
            : base(false) {
        }

        /// <summary>
        /// The account's id (the object is the account itself).
        /// </summary>
        public decimal AccountID {
            get { return ID; }
        }

        /// <summary>
        /// Number of employees linked to the account; null makes the next read count them again.
        /// </summary>
        public int? Count {
            get {
                if (_Count == null) {
                    _Count = ObjectLinkCollection.Count(o => o.TypicalLink != null && o.TypicalLink.ID == RUser2.ServingLinkTypeID);
                }
                return _Count;
            }
            set {
                _Count = value;
                NotifyPropertyChanged(() => Count);
            }
        }

        /// <summary>
        /// The account's act of assignment is still to be printed.
        /// </summary>
        public bool IsNotPrint {
            get { return _IsNotPrint; }
            set {
                _IsNotPrint = value;
                NotifyPropertyChanged(() => IsNotPrint);
            }
        }

        /// <summary>
        /// The report row's other columns, as the list shows them.
        /// </summary>
        public string Description { get; private set; }

        protected override void VirtLoad(IDataRecord rec) {
            ID = Convert.ToDecimal(rec["N67ACNC"]);
            Description = string.Join(" ", Enumerable.Range(0, rec.FieldCount)
                .Where(i => rec.GetName(i) != "N67ACNC" && !rec.IsDBNull(i))
                .Select(i => Convert.ToString(rec.GetValue(i))));
            SetTypeID(RObjectStandardTypes.AnalyticalAccount);
            New = false;
        }
    }

    /// <summary>
    /// Accounts of the report "ListOfLegalAccounts", filtered by its parameters.
    /// </summary>
    public class RUserAccountCollection : RBaseObjectCollection<RUserAccount> {
        public RUserAccountCollection() {
        }

        public RUserAccountCollection(IReport report)
            : base(report) {
        }
    }
}
