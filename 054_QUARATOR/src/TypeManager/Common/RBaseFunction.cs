/*
 * Keeps an in-memory cache of function descriptions read from the database and answers lookups
 * against it. The static constructor loads the cache once. After IsChanded is set, the next use of
 * AllFunctionList, Groups, GetByType or ExistName reloads first, while GetFunction reads the
 * cached list without checking the flag. Reload clears and refills the same list object, so a
 * reference taken from AllFunctionList sees the new contents.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.Utility;
using QUARATOR.TypeManager.Common;

namespace QUARATOR.TypeManager.Common
{
    public static class RBaseFunction
    {
        static List<IFunctionDescription> funList;
        private readonly static List<IFunctionDescription> _allFunctionList;

        public static RFunctionDescription GetFunction(string name, bool ignoreCase = true)
        {
            // Both sides are upper-cased and trimmed, so ' sum ' matches SUM, and the first match
            // in load order wins.
            name = name.ToUpper().Trim();
            foreach (RFunctionDescription fDes in _allFunctionList)
            {
                if (fDes.Name.ToUpper().Trim() == name)
                    return fDes;
            }
            return null;
        }

        public static bool IsChanded { get; set; }
        public static bool NeedToSave()
        {
             
            // Reading AllFunctionList runs any pending reload first, so the flags are checked on
            // the freshly loaded descriptions.
            foreach (IFunctionDescription item in AllFunctionList)
            {
                if ((item as RFunctionDescription).NeedToSave)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// A negative id counts any description with this exact, case-sensitive name. Otherwise the
        /// description carrying this id is skipped, so giving item 5 its own current name reports
        /// no clash.
        /// </summary>
        public static bool ExistName(string name, decimal id)
        {
            if (IsChanded)
                Reload();
            foreach (RFunctionDescription fDes in _allFunctionList)
            {
                if (id<0)
                {
                    if (fDes.Name == name)
                        return true;
                }
                else
                {
                    if (fDes.ID != id && fDes.Name == name)
                        return true;
                }
               
            }
            return false;
        }
        public static List<string> Groups
        {
            get
            {
                if (IsChanded)
                    Reload();
                List<string> _gList = new List<string>();
                IEnumerable<string> gList = from p in AllFunctionList select p.GroupName;
                // Null group names sort as empty strings and are returned as empty strings.
                foreach (string key in gList.Distinct().OrderBy(c => c == null ? string.Empty : c.ToString()))
                {
                    _gList.Add(key == null ? string.Empty : key.ToString());
                }
                return _gList;
            }
        }
        public static List<IFunctionDescription> GetByType(FunctionPresentationType typeName)
        {
            if (IsChanded)
                Reload();
            List<IFunctionDescription> funcList = new List<IFunctionDescription>();
            foreach (IFunctionDescription func in _allFunctionList)
            {
                if (func.FunctionType == typeName)
                    funcList.Add(func);
            }
            return funcList;
        }

        /// <summary>
        /// Returns a separate list holding the same description objects, cached in funList until a
        /// reload clears it. Adding to or removing from this list leaves the cache unchanged.
        /// </summary>
        public static List<IFunctionDescription> FunctionList
        {
            get
            {
                if (IsChanded)
                    funList = null;
                if (funList == null)
                {
                    funList = new List<IFunctionDescription>();
                    foreach (IFunctionDescription item in AllFunctionList)
                    {
                        funList.Add(item);
                    }
                }
                return funList;
            }
        }

        public static List<IFunctionDescription> AllFunctionList
        {
            get
            {
                if (IsChanded)
                    Reload();
                return _allFunctionList;
            }
        }
        static RBaseFunction()
        {
            // The list must exist before Reload runs, because Reload clears and fills it rather
            // than assigning a new one.
            _allFunctionList = new List<IFunctionDescription>();

            Reload();
        }
        public static void Reload()
        {
            // The provider comes from the environment's pool and is disposed when loading ends.
            // Each row becomes a description marked as not new.
            using (IRSaveProvider pr = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                string cmbText = @"select * From P15 Where p15obtp=744";
                RBaseCommand comm = new RBaseCommand(cmbText);
                using (IDataReader DR = pr.ExecuteReader(comm.SQL, comm.Parameters))
                {
                    _allFunctionList.Clear();
                    while (DR.Read())
                    {
                        RFunctionDescription fdescrp = new RFunctionDescription();
                        fdescrp.Load(DR);
                        fdescrp.New = false;
                        _allFunctionList.Add(fdescrp);
                    }
                }
            }
            // Clearing funList makes FunctionList rebuild from the new contents, and resetting the
            // flag stops further reloads until IsChanded is set again.
            funList = null;
            IsChanded = false;
        }
    }
}
