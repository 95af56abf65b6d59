/*
 * One row of a tariff's department list, holding only the department id OWID, filled from column
 * C39OWID. The static EmptyDepartment supplies a placeholder department with id 0.
 * ROperationFee.UsedDeparment uses it for rows whose OWID is 0.
 */
namespace QUARATOR.Financial.OperationFee.Services
{
    using QUARATOR.Business.BankTopology;
    using QUARATOR.Common;
    
    /// <summary>
    /// Используемое подразделение для расчета тарифа
    /// </summary>
    [QUARATOR.Common.RLoadProcedureAttribute("Empty", AutoAddErrorParam=false)]
    internal class ROperationFeeUsedDeparment : QUARATOR.Common.RBaseObject
    {
        
        /// <summary>
        /// Lazily created placeholder returned by EmptyDepartment.
        /// </summary>
        private static QUARATOR.Business.BankTopology.RDepartment emptyDepartment;
        
        /// <summary>
        /// Конструктор объекта 
        /// </summary>
        public ROperationFeeUsedDeparment()
        {
        }
        
        /// <summary>
        /// Подразделение
        /// </summary>
        [QUARATOR.Common.RSavedPropertyAttribute("C39OWID", "")]
        public decimal OWID
        {
            get;
            private set;
        }
        
        /// <summary>
        /// EmptyDepartment
        /// </summary>
        public static QUARATOR.Business.BankTopology.RDepartment EmptyDepartment
        {
            get
            {
                // Built on first access, and the same instance is returned afterwards. A change to
                // its Name or New flag is therefore seen by every caller.
                if ((emptyDepartment == null))
                {
                    emptyDepartment = new QUARATOR.Business.BankTopology.RDepartment(0);
                    emptyDepartment.New = true;
                    emptyDepartment.Name = "<Все подразделения>";
                }
                return emptyDepartment;
            }
        }
    }
}
