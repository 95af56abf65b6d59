/*
 * Represents a tax profit code entry in the TaxProfitCode reference. IsStandard is one bit of
 * Flags. New entries have this bit set just before the base save runs. BoolStat reads and writes
 * ApplicationStateID as a flag.
 */
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.TypeManager.Business;

namespace QUARATOR.Financial.TaxAccounting
{
    using global::System.ComponentModel;
    using global::System.Xml.Serialization;
    using global::System;

    public class RTaxProfitCode : RTuneObject
    {
        public RTaxProfitCode() : base((int)RTaxReferences.TaxProfitCode) { }
        public RTaxProfitCode(bool bNew) : base((int)RTaxReferences.TaxProfitCode) { this.New = bNew; }

        protected override void VirtSave(IRSaveProvider pConnection)
        {
            // Marking new entries standard before the base save means the bit goes out with the
            // first insert.
            if (New)
            {
                IsStandard = true;
            }
            base.VirtSave(pConnection);
        }

        public bool IsStandard
        {
            get
            {
                // Only the Standard bit is tested; the private setter keeps the other bits in
                // Flags.
                return BitUtility.BitGet((RTaxRefCodeFlags)Flags, RTaxRefCodeFlags.Standard);
            }
            private set
            {
                if (value)
                    Flags = (int)BitUtility.BitSet((RTaxRefCodeFlags)Flags, RTaxRefCodeFlags.Standard);
                else
                    Flags = (int)BitUtility.BitClear((RTaxRefCodeFlags)Flags, RTaxRefCodeFlags.Standard);

                NotifyPropertyChanged<bool>(() => IsStandard);
            }
        }

        public bool BoolStat
        {
            get
            {
                // Only state 1 reads as true. Writing stores 1 or 0.
                return ApplicationStateID == 1;
            }
            set
            {
                ApplicationStateID = value ? 1 : 0;
            }
        }
    }
}
