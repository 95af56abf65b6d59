/*
 * Holds all special limits of one firm across its pay systems. Load replaces the contents with the
 * firm's B56 rows joined to C70 and sorted by pay system, building each item in CreateObject. Save
 * handles items marked Deleted first, takes them out of the collection, and then saves whatever
 * remains.
 */
using System.Collections.Generic;
using QUARATOR.Common;
using System.Data;
using QUARATOR.Core;
using System.Linq;

namespace QUARATOR.Business.BankTopology
{
    public class RSpecLimitCollection : RObjectCollection<RSpecLimit>
    {
        public RSpecLimitCollection(decimal firmCode)
        {
            FirmCode = firmCode;
        }

        private decimal _firmCode; //nMRBR	Код фирмы

        public decimal FirmCode
        {
            get { return _firmCode; }
            set
            {
                if (_firmCode != value)
                {
                    _firmCode = value;
                }
            }
        }

        public override void Load(IRSaveProvider provider)
        {
            // Clearing first makes Load a full refresh rather than a merge.
            this.Clear();

            decimal nMRBR = FirmCode;
            const string SQL = "select B56.*, C70.* from B56 left join c70 on B56PSFL=c70psfl and B56P026=c70P026 " +
                                "WHERE B56MRBR = :nMRBR ORDER BY B56PSFL";

            RBaseCommand cmd = new RBaseCommand(SQL);
            cmd.Parameters.Add("nMRBR", nMRBR);

            using (IRDataReader reader = provider.ExecuteReader(cmd.SQL, cmd.Parameters))
            {
                Load(reader);
            }
        }

        protected override RSpecLimit CreateObject(IDataRecord reader)
        {
            // Only the firm code is known before the row is read; the record loaded next carries
            // the row's own B56PSFL.
            RSpecLimit obj = new RSpecLimit(FirmCode, "");
            obj.Load(reader);
            return obj;
        }

        public override void Save(IRSaveProvider provider)
        {
            List<RSpecLimit> deleted = new List<RSpecLimit>();
            foreach (RSpecLimit itm in this)
            {
                // Items marked Deleted are saved first, so their removal reaches storage before
                // the other items are written.
                if (itm.Deleted)
                {
                    deleted.Add(itm);
                    itm.Save(provider);
                }
            }

            // They are removed after the loop rather than inside it, so the collection is not
            // changed while it is being enumerated.
            foreach (RSpecLimit itm in deleted)
            {
                this.Remove(itm);
            }


            // After the removal, Save is called on every remaining item.
            foreach (RSpecLimit itm in this)
            {
                itm.Save(provider);
            }
        }

        public bool NeedToSave
        {
            get
            {
                bool needToSave = this.Any(itm => itm.NeedToSave);

                return needToSave;
            }
        }
    }
}
