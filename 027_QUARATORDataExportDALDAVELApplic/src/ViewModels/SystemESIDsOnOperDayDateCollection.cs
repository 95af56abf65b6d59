/*
 * Holds the system ESIDs for one operating day, read by UFEBM_DATA_EXCHANGE.C_GetSystemESIDsOnDate
 * with the date as the p_OperDayDate input. Load adds every AllESIDs child of each loaded item
 * whose ID is not already present. A child reached through two parents is added once.
 */
using System;
using System.Linq;
using QUARATOR.Business.Core;
using QUARATOR.Common;
using System.Data;

namespace QUARATOR.DataExport.DALDAVEL.Applications.ViewModels
{
    [RReadCollection("UFEBM_DATA_EXCHANGE.C_GetSystemESIDsOnDate", ColID = "p_ID", ColTypeID = "p_TypeID", ThisOnly = true)]
    public class SystemESIDsOnOperDayDateCollection : RObjectCollection<IUFEBMED>
    {
        #region OPERDAY DATE
        /// <summary>
        /// Overwritten by both constructors, so it ends up DateTime.MinValue or the given date.
        /// </summary>
        private DateTime m_OperDayDate = new DateTime();
        [RServiceProperty("p_OperDayDate", Direction = ParameterDirection.Input, OutDbType = DbParameterType.DateTime)]
        public DateTime OperDayDate
        {
            get
            {
                return m_OperDayDate;
            }
            set
            {
                m_OperDayDate = value;
            }
        }
        #endregion

        #region CTORs
        public SystemESIDsOnOperDayDateCollection() : base()
        {
            this.m_OperDayDate = DateTime.MinValue;
        }
        /// <summary>
        /// Chains to the parameterless constructor, which sets MinValue, and then stores opDate.
        /// </summary>
        public SystemESIDsOnOperDayDateCollection(DateTime opDate) : this()
        {
            this.m_OperDayDate = opDate;
        }
        #endregion

        public override void Load()
        {
            // Fills the collection from the procedure first, since the loop below walks what it
            // loaded.
            base.Load();
            //Удалить из коллекции дубликаты эпд, случившиеся из - за корзин
            var noDups = new SystemESIDsOnOperDayDateCollection();
            // Each item is cast to RBaseED, and the children added are not themselves expanded.
            foreach (RBaseED ed in this)
            {
                foreach (RBaseED childEd in ed.AllESIDs)
                {
                    // Checks against this collection and against noDups, so a child reached
                    // through two parents is added once.
                    if (this.FirstOrDefault(el => ((IBDObjectReference) el).ID == childEd.ID) == null
                        && noDups.FirstOrDefault(el => ((IBDObjectReference) el).ID == childEd.ID) == null)
                    {
                        // noDups is only a buffer; it is built with the parameterless constructor
                        // and never loaded.
                        noDups.Add(childEd);
                    }
                }
            }
            // Children are appended after the walk, because adding to this during the foreach over
            // it could invalidate that enumeration. Example: loaded IDs 1 and 3 both have child 2
            // and child 1; 1 is already present and is skipped, 2 is buffered once, and the result
            // is 1, 3, 2.
            foreach (RBaseED ed in noDups)
            {
                this.Add(ed);
            }
        }
    }
}
