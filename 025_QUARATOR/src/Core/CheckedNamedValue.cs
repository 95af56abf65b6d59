
/*
 * Extends NamedValue with a check flag that raises a property-changed notification through
 * NotifyPropertyChanged on each set.
 */
using QUARATOR.Business.Core;



using System.Xml.Serialization;

using QUARATOR.Business.TypeManager;


namespace QUARATOR.Core
{
    public class CheckedNamedValue : NamedValue
    {
        private bool m_Checked;

        public CheckedNamedValue(object value, string name, bool isChecked)
            : base(value, name)
        {
            IsChecked = isChecked;
        }

        public CheckedNamedValue()
            : base()
        {

        }

        public bool IsChecked
        {
            get { return m_Checked; }
            set
            {
                m_Checked = value;
                // The notification fires on every assignment, even when the new value equals the
                // old one.
                this.NotifyPropertyChanged(() => this.IsChecked);
            }
        }
    }
}
