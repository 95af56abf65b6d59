/*
 * Keeps the compatibility rows for one typical authority, identified by an owner id, and reads and
 * writes them through service calls. Load clears the list, runs the nested load adapter with the
 * owner id, and turns each reader row into an item through the IDataReader overload. Each item
 * added to the list gets its PropertyChanged handler wired, so a change on any item raises
 * NeedToSave on the list. Save sends only rows whose flag is not "0000", as two index-aligned
 * arrays of secondary ids and flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;

using QUARATOR.Collection;
using QUARATOR.Common;

namespace QUARATOR.Business.TrustAgree
{
    [RReadCollection("TrustrAgree.TypicAuth_FullCompLst_Get", AutoAddErrorParam = false, Method = RReadMethod.PSRecordSet)]
    public class RTypicalAuthorityCompatibilityList : ObservableCollectionAdv<RTypicalAuthorityCompatibility>, INotifyPropertyChanged
    {
        decimal _objId;

        public RTypicalAuthorityCompatibilityList(decimal objId)
            : base()
        {
            _objId = objId;
        }

        [RServiceProperty("p_nOBID")]
        public decimal OwnerTypicalAuthID
        {
            get { return _objId; }
            set { _objId = value; }
        }

        public bool NeedToSave
        {
            get { return IsChanged; }
        }

        protected override bool IsChanged
        {
            // True as soon as one item reports NeedToSave; an empty list gives false.
            get { return this.Any(itm => itm.NeedToSave); }
        }

        protected override void OnCollectionChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Only Add actions subscribe to item changes; every action is still passed on to the
            // base.
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (RTypicalAuthorityCompatibility itm in e.NewItems)
                {
                    itm.PropertyChanged += new PropertyChangedEventHandler(itm_PropertyChanged);
                }
            }
            base.OnCollectionChanged(e);
        }

        void itm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any property change on any item raises NeedToSave, so bound views re-read the
            // list-level state.
            NotifyPropertyChanged("NeedToSave");
        }

        public override void Load()
        {
            Load(REnvironment.Current.SaveProviderPool.GetProvider());
        }

        public override void Load(IRSaveProvider provider)
        {
            // The list is cleared first so that a reload replaces the rows instead of appending to
            // them.
            Clear();
            _LoadCompatibilityList initCmd = new _LoadCompatibilityList();
            initCmd.PrimaryObjId = this.OwnerTypicalAuthID;
            // The using block disposes the reader whether the loop ends normally or throws.
            using (IRDataReader dbReader = initCmd.GetDataReader(provider))
             {
                    while (dbReader.Read())
                    {
                        Load(dbReader);
                    }
                }
            
        }

        public override void Load(IDataReader reader)
        {
            // The columns POID, SOID, SNAM and COFL map to the constructor arguments in that
            // order. Convert accepts values that come back as other numeric or string types.
            RTypicalAuthorityCompatibility item =
                new RTypicalAuthorityCompatibility(Convert.ToDecimal(reader["POID"]), 
                                                    Convert.ToDecimal(reader["SOID"]), 
                                                    Convert.ToString(reader["SNAM"]), 
                                                    Convert.ToString(reader["COFL"]));
            Add(item);
        }

        public override void Save(IRSaveProvider provider)
        {
            // When no item reports a change, no service call is made.
            if (NeedToSave)
            {
                List<decimal> secondaryObjectIds = new List<decimal>();
                List<string> compatibilityFlags = new List<string>();

                // Rows flagged "0000" are left out. For example, items with flags "0000" and
                // "1000" send only the second item's SOID and flag.
                var ln = this.Where(itm => !itm.CompFlag.Equals("0000"));
                foreach (var l in ln)
                {
                    secondaryObjectIds.Add(l.SOID);
                    compatibilityFlags.Add(l.CompFlag);
                }

                // If every row was filtered out, a single placeholder pair is sent: id -1 with an
                // empty flag. This keeps the arrays non-empty for the call.
                if (secondaryObjectIds.Count < 1)
                {
                    secondaryObjectIds.Add(-1);
                    compatibilityFlags.Add("");
                }

                _SaveCompatibilityList saveCmd = new _SaveCompatibilityList();
                saveCmd.PrimaryObjId = OwnerTypicalAuthID;
                saveCmd.ArrSecondaryObjId = secondaryObjectIds.ToArray();
                saveCmd.ArrCompatibilityFlag = compatibilityFlags.ToArray();
                saveCmd.Execute(provider);
            }
        }

        #region Properties changed notification.
        public event PropertyChangedEventHandler PropertyChanged;
        protected void NotifyPropertyChanged(string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        /// <summary>
        /// Its p_nOBID parameter carries the same name as the one on OwnerTypicalAuthID.
        /// </summary>
        [RReadCollection("TrustAgree.TypicAuth_FullCompLst_Get", AutoAddErrorParam = false)]
        private class _LoadCompatibilityList : RCollectionServiceAdapter
        {
            [RServiceProperty("p_nOBID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Int)]
            public decimal PrimaryObjId { get; set; }
        }

        [RServiceName("TrustAgree.TypicAuth_CompLst_Save", AutoAddErrorParam = false)]
        private class _SaveCompatibilityList : RExecServiceAdapter
        {
            [RServiceProperty("p_nPOID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Int)]
            public decimal PrimaryObjId { get; set; }

            /// <summary>
            /// Element i of this array pairs with element i of ArrCompatibilityFlag.
            /// </summary>
            [RServiceProperty("p_arrnSOID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Int)]
            public decimal[] ArrSecondaryObjId { get; set; }

            [RServiceProperty("p_arrsCOFL", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Char)]
            public string[] ArrCompatibilityFlag { get; set; }
        }
    }
}
