/*
 * Holds an ID and Name pair and raises a property-change notification whenever either is set,
 * including the two assignments in the constructor.
 */
using System.Linq.Expressions;

using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.BankTopology.DALDAVEL.Applications.ViewModels
{
    public class RSimpleTypicalMenuViewModel : ObservableObject
    {
        public RSimpleTypicalMenuViewModel(decimal nID, string sName)
        {
            ID = nID;
            Name = sName;
        }


        private decimal m_nID;
        public decimal ID
        {
            get { return m_nID; }
            set
            {
                m_nID = value;
                // The field is written before the notification so handlers read the new value; it
                // is raised even when the value is unchanged.
                RaisePropertyChanged<decimal>(() => ID);
            }
        }

        private string m_sName;
        public string Name
        {
            get { return m_sName; }
            set
            {
                m_sName = value;
                RaisePropertyChanged<string>(() => Name);
            }
        }
    }
}
