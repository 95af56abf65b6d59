/*
 * Loads a set of external systems through the procedure named in RReadCollection, passing Flag as
 * a service property, and offers linear lookups over the loaded items. The constructors that take
 * a flag set Flag and load at once; the parameterless one leaves loading to the caller.
 * GetLoadingFlag turns an ExternalSystemObjectFlags combination into the positional string sent as
 * Flag.
 */
using System;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Interfaces;

namespace QUARATOR.Business.ExternalSystem
{
    /// <summary>
    /// Коллекция внешних систем.
    /// </summary>
    [RReadCollection("EXTERNAL_SYSTEM.ExternalSystemCollection", AutoAddErrorParam = false, Method = RReadMethod.Procedure, ColID = "t85mbid")]
    public class RExternalSystemCollection : RObjectCollection<IExternalSystem>, IExternalSystemCollection
    {
        private string flag;

        [RServiceProperty("Flag")]
        public string Flag { get { return flag; } set { flag = value; } }

        public RExternalSystemCollection() : base() { }

        public RExternalSystemCollection(string Flag) : base()
        {
            this.Flag = Flag;
            Load();
        }

        public RExternalSystemCollection(ExternalSystemObjectFlags flags) : base()
        {
            this.Flag = GetLoadingFlag(flags);
            Load();
        }

        /// <summary>
        /// Получение значений.
        /// </summary>
        public static string GetLoadingFlag(ExternalSystemObjectFlags flag)
        {
            // Starts from fifteen '2' characters and writes '1' at the index for each requested
            // flag. Indexes 1, 2, 3, 4, 6, 8 and 11 can change, and all others stay '2'. Each test
            // requires every bit of that enum member to be present. Example: AUTHORIZATION_AGENTS
            // combined with TELLER_SYSTEM gives "212222222221222".
            char[] objFlag = "222222222222222".ToCharArray();
            if ((flag & ExternalSystemObjectFlags.AUTHORIZATION_AGENTS) == ExternalSystemObjectFlags.AUTHORIZATION_AGENTS)
                objFlag[1] = '1';
            if ((flag & ExternalSystemObjectFlags.CLEARING_AGENTS) == ExternalSystemObjectFlags.CLEARING_AGENTS)
                objFlag[2] = '1';
            if ((flag & ExternalSystemObjectFlags.SETTLEMENT_AGENTS) == ExternalSystemObjectFlags.SETTLEMENT_AGENTS)
                objFlag[3] = '1';
            if ((flag & ExternalSystemObjectFlags.ISSUER_AUTH_AGENTS) == ExternalSystemObjectFlags.ISSUER_AUTH_AGENTS)
                objFlag[4] = '1';
            if ((flag & ExternalSystemObjectFlags.REG_AUTH_AGENTS) == ExternalSystemObjectFlags.REG_AUTH_AGENTS)
                objFlag[6] = '1';
            if ((flag & ExternalSystemObjectFlags.EXTERNAL_SYSTEM) == ExternalSystemObjectFlags.EXTERNAL_SYSTEM)
                objFlag[8] = '1';
            if ((flag & ExternalSystemObjectFlags.TELLER_SYSTEM) == ExternalSystemObjectFlags.TELLER_SYSTEM)
                objFlag[11] = '1';
            return new String(objFlag);
        }

        public RExternalSystem Find(decimal systemID)
        {
            // Linear scan that returns the first item with a matching ID, or null. The foreach
            // cast throws InvalidCastException if the collection holds a different IExternalSystem
            // implementation.
            RExternalSystem resultValue = null;
            foreach (RExternalSystem item in this)
            {
                if (item.ID == systemID)
                {
                    resultValue = item;
                    break;
                }
            }
            return resultValue;
        }

        /// <summary>
        /// Получает ВС по имени.
        /// </summary>
        /// <param name="systemName"></param>
        /// <returns></returns>
        public RExternalSystem Find(string systemName)
        {
            RExternalSystem resultValue = null;
            foreach (RExternalSystem item in this)
            {
                // Compares ConstantName.StringID and skips items with no resolved name. Each
                // ConstantName read goes through CheckLoad for that item.
                if (item.ConstantName != null && item.ConstantName.StringID == systemName)
                {
                    resultValue = item;
                    break;
                }
            }
            return resultValue;
        }

    }
}
