using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Money;
using QUARATOR.Core;

namespace QUARATOR.Money.Applications.ViewModels
{
    /// <summary>
    /// Валидный Департамент, учавствующий в текущем курсе
    /// </summary>
    public class RVisualValidDepartment : ObservableObject
    {
        RExchangeRate m_CurrentExchangeRate;

        IDepartment m_Department;
        bool m_IsChecked;
        RExchangeRateForDepartment m_ExchangeRateForDepartment;

        /// <summary>
        /// Инициализирует экземпляр
        /// </summary>
        /// <param name="currentExchangeRate">Текущий курс</param>
        /// <param name="dep">Департамент</param>
        /// <param name="isChecked">Флаг состояния, выбран или нет.</param>
        /// <param name="exchForDep">Курс для департамента</param>
        public RVisualValidDepartment(RExchangeRate currentExchangeRate, IDepartment dep, bool isChecked, RExchangeRateForDepartment exchForDep)
        {
            m_Department = dep;
            m_IsChecked = isChecked;
            m_ExchangeRateForDepartment = exchForDep;
            m_CurrentExchangeRate = currentExchangeRate;
        }

        /// <summary>
        /// Возвращает или уставнавливает Департамент
        /// </summary>
        public IDepartment Department
        {
            get { return m_Department; }
            set
            {
                m_Department = value;
                RaisePropertyChanged(() => Department);
            }
        }

        /// <summary>
        /// Возвращает или уставнавливает признак того, выбрана эта сущность или нет.
        /// </summary>
        public bool IsChecked
        {
            get { return m_IsChecked; }
            set
            {
                // The flag is stored before the department row is loaded or created, so it stays
                // set even when that step fails.
                m_IsChecked = value;

                if(value)
                {
                    // Были раньше или нет таблица курса для отдела?
                    try
                    {
                        // Loading an existing row for this department and rate; any exception from
                        // construction or Load is taken to mean no row exists yet.
                        m_ExchangeRateForDepartment = new RExchangeRateForDepartment(m_Department.ID, m_CurrentExchangeRate.ID);
                        m_ExchangeRateForDepartment.Load();

                    }
                    catch (System.Exception)
                    {
                        // Ставим новый отдел
                        m_ExchangeRateForDepartment = new RExchangeRateForDepartment();
                        // Marked New so that saving inserts a row rather than updating one that
                        // was never stored.
                        m_ExchangeRateForDepartment.New = true;
                        m_ExchangeRateForDepartment.Department = m_Department;
                        m_ExchangeRateForDepartment.ExchangeRate = m_CurrentExchangeRate;
                    }
                } 
                else
                {
                    // Unchecking only marks the row as Deleted; nothing is removed until it is
                    // saved. If the department was unchecked from the start, this field is null
                    // here and the assignment throws.
                    m_ExchangeRateForDepartment.Deleted = true;
                }

                RaisePropertyChanged(() => IsChecked);
            }
        }

        /// <summary>
        /// Возвращает или устанавливает курс для департамента
        /// </summary>
        public RExchangeRateForDepartment ExchangeRateForDepartment
        {
            get { return m_ExchangeRateForDepartment; }
            set 
            { 
                m_ExchangeRateForDepartment = value;
                RaisePropertyChanged(() => ExchangeRateForDepartment);
            }
        }
    }
}
