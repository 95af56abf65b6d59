/*
 * A dialog for choosing a duration as separate day, month and year counts. The constructor makes
 * the control its own data context, so the XAML can bind to the three number lists and the three
 * selected counts, and it marks the result as not confirmed. Only the Set button's handler turns
 * DialogResult to true before closing.
 */
using System.Collections.Generic;
using QUARATOR.View.Core;
using QUARATOR.Legal;
using QUARATOR.Common;
using QUARATOR.Client;
using System.Windows;
using System.Windows.Controls;

namespace QUARATOR.Agree.DALDAVEL.Agree.AgreeEditView
{
    /// <summary>
    /// Логика взаимодействия для SetDateRange.xaml
    /// </summary>
    public partial class SetDateRange : RContentControl
    {
        /// <summary>
        /// -1 means no value has been chosen yet; the matching getter then replaces it with the
        /// first entry of its list, which is 0.
        /// </summary>
        private int m_daysCount=-1;
        private int m_monthesCount = -1;
        private int m_yearsCount = -1;
        private List<int> m_days;
        private List<int> m_monthes;
        private List<int> m_years;

        public SetDateRange()
		{
			this.InitializeComponent();

            DataContext = this;
            DialogResult = false;
		}

        public List<int> Days
        {
            get
            {
                // Built once on first read and then reused: 32 entries, 0 through 31.
                if (m_days == null)
                {
                    m_days = new List<int>();
                    for (int i = 0; i < 32; i++)
                    {
                        m_days.Add(i);
                    }
                }

                return m_days;
            }
        }

        public int DaysCount
        {
            get
            {
                // A setter given -1 counts as unset, so the next read returns Days[0], that is 0.
                if (m_daysCount == -1)
                {
                    m_daysCount = Days[0];
                }
                return m_daysCount;
            }
            set
            {
                m_daysCount = value;
            }
        }

        public List<int> Monthes
        {
            get
            {
                if (m_monthes == null)
                {
                    m_monthes = new List<int>();
                    // 13 entries, 0 through 12.
                    for (int i = 0; i < 13; i++)
                    {
                        m_monthes.Add(i);
                    }
                }

                return m_monthes;
            }
        }

        public int MonthesCount
        {
            get
            {
                if (m_monthesCount == -1)
                {
                    m_monthesCount = Monthes[0];
                }
                return m_monthesCount;
            }
            set
            {
                m_monthesCount = value;
            }
        }

        public List<int> Years
        {
            get
            {
                if (m_years == null)
                {
                    m_years = new List<int>();
                    // 51 entries, 0 through 50, so at most fifty years can be chosen.
                    for (int i = 0; i < 51; i++)
                    {
                        m_years.Add(i);
                    }
                }

                return m_years;
            }
        }

        public int YearsCount
        {
            get
            {
                if (m_yearsCount == -1)
                {
                    m_yearsCount = Years[0];
                }
                return m_yearsCount;
            }
            set
            {
                m_yearsCount = value;
            }
        }


        private void Set_OnClick(object sender, RoutedEventArgs e)
        {
            // Set before Close so that whoever shows the dialog sees a confirmed result.
            this.DialogResult = true;
            Close();
        }
	}
}
