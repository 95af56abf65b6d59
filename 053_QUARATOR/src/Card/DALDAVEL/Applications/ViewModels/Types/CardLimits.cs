/*
 * Holds six nullable decimal amounts for a card; each setter stores its value and then raises
 * PropertyChanged with that property's name so bound views can refresh, and null is stored like
 * any other value.
 */
using System.ComponentModel;

namespace QUARATOR.Card.DALDAVEL.Applications.ViewModels.Types
{
    class CardLimits : INotifyPropertyChanged
    {
        decimal? _available;
        public decimal? Available
        {
            get { return _available; }
            // The event is raised on each assignment, even when the new value equals the old one.
            set { _available = value; RaisePropertyChanged("Available");}
        }

        decimal? _ownFunds;
        public decimal? OwnFunds
        {
            get
            {
                return _ownFunds;
            }
            set
            {
                _ownFunds = value;
                // The string has to match the property name exactly, or listeners that filter by
                // name will miss the change.
                RaisePropertyChanged("OwnFunds");
            }
        }

        decimal? _credit;
        public decimal? Credit
        {
            get { return _credit; }
            set { _credit = value; RaisePropertyChanged("Credit"); }
        }

        decimal? _usedCredit;
        public decimal? UsedCredit
        {
            get
            {
                return _usedCredit;
            }
            set
            {
                _usedCredit = value;
                RaisePropertyChanged("UsedCredit");
            }
        }

        decimal? _hold;
        public decimal? Hold
        {
            get
            {
                return _hold;
            }
            set
            {
                _hold = value;
                RaisePropertyChanged("Hold");
            }
        }

        decimal? _reserved;
        public decimal? Reserved
        {
            get
            {
                return _reserved;
            }
            set
            {
                _reserved = value;
                RaisePropertyChanged("Reserved");
            }
        }

        /// <summary>
        /// Stays null until a handler subscribes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private void RaisePropertyChanged(string name)
        {
            // With no subscribers, a setter only stores the value.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
}
