/*
 * Holds the categories of one pay system. Load replaces the contents with all C70 rows whose
 * C70PSFL equals PaySystem, sorted by the P026 code, and CreateObject turns each row into an
 * RFirmCategory. Save and NeedToSave simply go over every item.
 */
using System;
using System.Data;

using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.RpcOperation;
using QUARATOR.Core.CommonDictionary;
using System.Linq;

namespace QUARATOR.Business.BankTopology
{
    public class RFirmCategoryCollection : RObjectCollection<RFirmCategory>
    {
        private string _paySystem = String.Empty;

        public RFirmCategoryCollection(string paySystem)
        {
            PaySystem = paySystem;
        }

        public string PaySystem
        {
            get { return _paySystem; }
            set
            {
                if (_paySystem != value)
                {
                    _paySystem = value;
                }
            }
        }

        public bool NeedToSave
        {
            get
            {
                bool needToSave = this.Any(itm =>
                    itm.NeedToSave
                    );

                return needToSave;
            }
        }

        public override void Load(IRSaveProvider provider)
        {
            // Clearing first makes Load a full refresh rather than a merge.
            this.Clear();

            string sPsfl = PaySystem;
                     
            string sql = "select * from C70 where C70PSFL = :sPSFL ORDER BY C70P026";

            RBaseCommand cmd = new RBaseCommand(sql);
            cmd.Parameters.Add("sPSFL", sPsfl);
            
            using (IRDataReader reader = provider.ExecuteReader(cmd.SQL, cmd.Parameters))
            {
                Load(reader); 
            }
        }

        protected override RFirmCategory CreateObject(IDataRecord reader)
        {
            // The object ID comes from C70OBID; the remaining fields are filled from the same
            // record.
            RFirmCategory obj = new RFirmCategory(Convert.ToDecimal(reader["C70OBID"]));
            obj.Load(reader);
            return obj;
        }


        public override void Save(IRSaveProvider provider)
        {
            // Save is called on every item, changed or not.
            foreach(RFirmCategory cat in this)
            {
                cat.Save(provider);
            }
        }
    }
}
