/*
 * Holds one grid row: the classifier item's ID, its code in Name, its Description, and its basic
 * status as the text "1" or "0". FlagBasic and IsBasic are two views of the same field, and each
 * setter raises change notifications for both, so a binding to either stays current. ID, Name and
 * Description raise no notifications, so changes to them do not reach the view until it reads them
 * again.
 */
using System.Linq.Expressions;
using QUARATOR.Core;

namespace QUARATOR.Legal.Applications.ViewModels
{
    /// <summary>
    /// Вспомагательный класс для хранения элементов в Основном гриде в диалоговом окне
    /// </summary>
    public class SWMenuItem : ObservableObject
    {
        private decimal m_id;
        private string m_name;
        private string m_description;
        private string m_flagBasic;

        /// <summary>
        /// New rows start as non-basic ("0").
        /// </summary>
        public SWMenuItem(decimal id, string name, string description)
        {
            m_id = id;
            m_name = name;
            m_description = description;
            m_flagBasic = "0";
        }

        /// <summary>
        /// The parameter shares the field's name, so the field is reached through this. The value
        /// is stored as given, without checking it.
        /// </summary>
        public SWMenuItem(decimal id, string name, string description, string m_flagBasic)
        {
            m_id = id;
            m_name = name;
            m_description = description;
            this.m_flagBasic = m_flagBasic;
        }

        public decimal ID
        {
            get { return m_id; }
            set
            {
                m_id = value;
            }
        }

        public string Name
        {
            get { return m_name; }
            set
            {
                m_name = value;
            }
        }

        public string Description
        {
            get { return m_description; }
            set
            {
                m_description = value;
            }
        }

        public string FlagBasic
        {
            get { return m_flagBasic; }
            set
            {
                m_flagBasic = value;
                NotifyPropertyChanged(() => FlagBasic);
                NotifyPropertyChanged(()=>IsBasic);
            }
        }


        public bool IsBasic
        {
            get
            {
                // Any value other than "1", including null, reads as not basic.
                if (m_flagBasic == "1")
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            set
            {
                // Writes only "1" or "0". Changing the field through IsBasic still notifies
                // FlagBasic listeners, such as the view model's handler.
                if (value == true)
                {
                    m_flagBasic = "1";
                }
                else
                {
                    m_flagBasic = "0";
                }
                NotifyPropertyChanged(() => IsBasic);
                NotifyPropertyChanged(() => FlagBasic);

            }
        }
    }
}
