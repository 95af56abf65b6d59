/*
 * Exposes a rating indicator's values as properties over m_ backing fields: every getter calls
 * CheckLoad before returning its field, while every setter writes the field directly without
 * calling CheckLoad. Only Status raises NotifyPropertyChanged when set, so assigning any other
 * property sends no change notice through that mechanism.
 */
using QUARATOR.Common;

namespace QUARATOR.PayRatingKorAccounts
{
    public partial class RatingIndicator : RObject
    {
        public RatingIndicator(decimal id)
        {
            this.ID = id;
        }
        public RatingIndicator()
        { }
        public string Discription
        {
            get
            {
                // CheckLoad runs on every read, so whatever it does to the object happens before
                // the field value is returned.
                CheckLoad();
                return m_Discription;
            }
            set
            {
                // Like the other setters except Status, this stores the value as given, calling
                // neither CheckLoad nor NotifyPropertyChanged.
                m_Discription = value;
            }
        }
        public decimal Status
        {
            get
            {
                CheckLoad();
                return m_Status;
            }
            set
            {
                m_Status = value;
                // Raised with the literal name "Status", which must keep matching the property
                // name for listeners that react to changes by name.
                NotifyPropertyChanged("Status");
            }
        }
        public decimal Mass
        {
            get
            {
                CheckLoad();
                return m_Mass;
            }
            set
            {
                m_Mass = value;
            }
        }

        public string Prop
        {
            get
            {
                CheckLoad();
                return m_Prop;
            }
            set
            {
                m_Prop = value;
            }
        }

        public string Unit
        {
            get
            {
                CheckLoad();
                return m_Unit;
            }
            set
            {
                m_Unit = value;
            }
        }

        public decimal UnitID
        {
            get
            {
                CheckLoad();
                return m_UnitID;
            }
            set
            {
                m_UnitID = value;
            }
        }
        public string MaxMinGradMask
        {
            get
            {
                CheckLoad();
                return m_MaxMinGradMask;
            }
            set
            {
                m_MaxMinGradMask = value;
            }
        }
    }
}
