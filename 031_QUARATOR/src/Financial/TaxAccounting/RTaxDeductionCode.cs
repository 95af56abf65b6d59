/*
 * Represents a tax deduction code entry in the TaxDeductionCode reference. Its typed properties
 * are stored as strings in the entry's extended attributes, at the paths held in the protected
 * fields. Each getter parses those strings and each setter writes them back as a list. IsStandard
 * is one bit of Flags. New entries have this bit set just before the base save runs.
 */
using System.Collections.Generic;
using System.Linq;
using QUARATOR.Common;
using QUARATOR.TypeManager.Business;
using QUARATOR.Core;

namespace QUARATOR.Financial.TaxAccounting
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;

    public class RTaxDeductionCode : RTuneObject
    {
        public RTaxDeductionCode() : base((int)RTaxReferences.TaxDeductionCode) { }
        public RTaxDeductionCode(bool bNew) : base((int)RTaxReferences.TaxDeductionCode) { this.New = bNew; }

        /// <summary>
        /// These paths point into the extended attributes. The ProfitCodes path matches one element
        /// per stored code.
        /// </summary>
        protected string DeductionTypePath = "ExtendedAttributes/DeductionType";
        protected string IsTransferablePath = "ExtendedAttributes/IsTransferable";
        protected string ProfitCodesXpath = "ExtendedAttributes/ProfitCodes/ProfitCode";

        public RTaxDeductionType DeductionType
        {
            get
            {
                return (RTaxDeductionType)DeductionTypeInner;
            }
            set
            {
                DeductionTypeInner = (int)value;
            }
        }

        protected int DeductionTypeInner
        {
            get
            {
                string strValue = GetParamValue(DeductionTypePath);
                // An empty stored value reads as 0. Any other text must be an integer, or
                // Convert.ToInt32 throws.
                int ret = strValue == string.Empty ? 0 : Convert.ToInt32(strValue);

                return ret;
            }
            set
            {
                // The value is written as a single-item list under the path.
                SetParamValues(DeductionTypePath, new List<string> { value.ToString() });
            }
        }

        public bool IsTransferable
        {
            get
            {
                string strValue = GetParamValue(IsTransferablePath);
                // An empty value reads as false. bool.ToString writes "True" or "False", and
                // Convert.ToBoolean parses both back.
                bool ret = strValue == string.Empty ? false : Convert.ToBoolean(strValue);

                return ret;
            }
            set
            {
                SetParamValues(IsTransferablePath, new List<string> { value.ToString() });
            }
        }

        public List<int> ProfitCodes
        {
            get
            {
                // Each stored string is parsed into a new list. Adding to the returned list saves
                // nothing; assign a whole list to store codes.
                return GetParamValues(ProfitCodesXpath).Select(value => Convert.ToInt32(value)).ToList();
            }
            set
            {
                // Replaces every stored code with the given list, one string per value.
                SetParamValues(ProfitCodesXpath, value.Select(val => val.ToString()).ToList());
            }
        }

        public bool IsStandard
        {
            get
            {
                // Only the Standard bit is tested; the other bits in Flags do not affect the
                // result.
                return BitUtility.BitGet((RTaxRefCodeFlags)Flags, RTaxRefCodeFlags.Standard);
            }
            private set
            {
                // Setting or clearing the Standard bit leaves the other bits in Flags unchanged.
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
                // Only ApplicationStateID 1 reads as true, and any other id reads as false.
                // Writing maps true to 1 and false to 0.
                return ApplicationStateID == 1;
            }
            set
            {
                ApplicationStateID = value ? 1 : 0;
            }
        }

        protected override void VirtSave(IRSaveProvider pConnection)
        {
            // New entries are marked standard before the base save writes them, so the flag is
            // saved with the first insert.
            if (New)
            {
                IsStandard = true;
            }
            base.VirtSave(pConnection);
        }
    }
}
