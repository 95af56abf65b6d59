/*
 * Holds the script bodies of a typical phase as a plain list and finds one by script language and
 * rollback flag; two small key-and-name pairs for parameter types and script languages sit
 * alongside.
 */
using System.Collections.Generic;
using QUARATOR.Core;
using QUARATOR.Common;

namespace QUARATOR.Business.TypeManager
{        
    internal class RTypicalPhaseBodyList : List<ITypicalPhaseBody>, ITypicalPhaseBodyCollection
    {
        /// <summary>
        /// Scans in list order and returns the first body that is not marked deleted and matches
        /// both language and rollback flag; returns null when nothing matches or the list is empty.
        /// </summary>
        public ITypicalPhaseBody FindBody(LanguagesOfScript language, bool rollback)
        {
            ITypicalPhaseBody body = null;
            foreach (ITypicalPhaseBody item in this)
            {
                if ((!item.Deleted) && (item.Language == language) && (item.IsRollback == rollback))
                {
                    body = item;
                    break;
                }
            }

            return body;
        }

        /// <summary>
        /// Same scan without the Deleted check, so a deleted body earlier in the list is returned
        /// ahead of a live one that follows it.
        /// </summary>
        internal ITypicalPhaseBody FindBodyWithDeleted(LanguagesOfScript language, bool rollback)
        {
            ITypicalPhaseBody body = null;
            foreach (ITypicalPhaseBody item in this)
            {
                if ((item.Language == language) && (item.IsRollback == rollback))
                {
                    body = item;
                    break;
                }
            }

            return body;
        }
    }
    
    public class TypeParameterPresenter
    {
        public TypeOfParameter Key { get; set; }
        public string Name { get; set; }

        public TypeParameterPresenter(TypeOfParameter key, string name)
        {
            this.Key = key;
            this.Name = name;
        }
    }
    

    public class LanguagesOfScriptPresenter
    {
        public LanguagesOfScript Key { get; set; }
        public string Name { get; set; }

        public LanguagesOfScriptPresenter(LanguagesOfScript key, string name)
        {
            this.Key = key;
            this.Name = name;
        }
    }
}
