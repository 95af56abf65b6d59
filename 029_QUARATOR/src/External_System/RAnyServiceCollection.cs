/*
 * Collection of provider services read from a table-returning list procedure, with items keyed by
 * the J09OBID column. Each constructor stores the provider system name, optionally a department
 * and a direction, and then loads at once, so the filter values are in place before Load sends
 * them. The department supplies both its ID and its status as parameters, and 0 for each when
 * there is none. Direction defaults to None when not given.
 */
namespace QUARATOR.External_System
{
    using System.Linq;
    using QUARATOR.Business.BankTopology;
    using QUARATOR.Business.Core;
    using QUARATOR.Business.ExternalSystem;
    using QUARATOR.Business.Payment;
    using QUARATOR.Business.SignedBy;
    using QUARATOR.Collection;
    using QUARATOR.Common;
    using QUARATOR.External_System.Service;

    /// <summary>
    /// Коллекция услуг
    /// </summary>
    [RReadCollection("PROVIDER_SERVICES.ServiceList_GetServices", AutoAddErrorParam = false,
        Method = RReadMethod.Table, ColID = "J09OBID")]
    public class RAnyServiceCollection : RObjectCollection<RAnyService>
    {
        #region fields
        private string providerSysName;
        private decimal owid;
        private int owst;

        /// <summary>
        /// Департамент
        /// </summary>
        private IDepartment department;

        private EnumDirection enumDirection;
        #endregion

        #region Properties
        [RServiceProperty("p_sSYSN")]
        public string ProviderSysName
        {
            get { return providerSysName; }
            set { this.providerSysName = value; }
        }

        /// <summary>
        /// Sends the department ID, or 0 when no department was given.
        /// </summary>
        [RServiceProperty("p_nOWID")]
        public decimal p_nOWID
        {
            get
            {
                if (department == null)
                    return 0;

                return department.ID;
            }
        }

        /// <summary>
        /// Despite the property name, this sends the department's Status cast to int under p_nOWST,
        /// or 0 without a department.
        /// </summary>
        [RServiceProperty("p_nOWST")]
        public int OWID
        {
            get
            {
                if (department == null)
                    return 0;

                return (int)department.Status;
            }
        }

        /// <summary>
        /// Департамент
        /// </summary>
        public IDepartment Department
        {
            get { return this.department; }
            set { this.department = value; }
        } 
         
        #endregion

        /// <summary>
        /// Конструктор для загрузки коллекции услуг для SignEventLog
        /// </summary>
        /// <param name="providerSysName">Имя системы внешняя система</param>
        /// <param name="department">Департамент</param>
        /// <param name="p_enumDIRT">Направление сервиса</param>
        public RAnyServiceCollection(string providerSysName, IDepartment department, EnumDirection p_enumDIRT)
        {
            // All filters are assigned before Load so they are already set when it runs.
            this.department = department;
            this.providerSysName = providerSysName;
            this.Direction = p_enumDIRT;
            this.Load();
        }

        public RAnyServiceCollection(string providerSysName, IDepartment department)
        {
            this.department = department;
            this.providerSysName = providerSysName;
            this.Direction = EnumDirection.None;
            this.Load();
        }

        /// <summary>
        /// With no department, both department parameters go out as 0.
        /// </summary>
        public RAnyServiceCollection(string providerSysName)
        {
            this.providerSysName = providerSysName;
            this.Direction = EnumDirection.None;
            this.Load();
        }

        #region ToString
        /// <summary>
        /// Формат вывода для коллекция услуг
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return "Всего -" + this.Count.ToString();
        }
        #endregion

        #region Validate
        public bool Validate()
        {
            // Returns false at the first invalid item.
            foreach (RAnyService item in this)
                if (!item.Validate())
                    return false;

            // An empty collection also counts as invalid, so true means at least one service and
            // every one valid.
            if (this.Count == 0)
                return false;

            return true;
        }
        #endregion

        #region FindByServiceName
        public RAnyService FindByServiceName(string p_sServiceName)
        {
            // Returns the first service whose ServiceId equals the argument, compared
            // case-sensitively; null when none matches. Reading ServiceId runs CheckLoad on each
            // item visited.
            return this.FirstOrDefault(p => p.ServiceId == p_sServiceName);
        }
        #endregion

        #region Направление сервиса

        public EnumDirection Direction
        {
            get
            {
                return enumDirection;
            }
            set
            {
                enumDirection = value;
            }
        }

        /// <summary>
        /// Sends Direction as its integer enum value under p_nDirection.
        /// </summary>
        [RServiceProperty("p_nDirection")]
        public int Dir
            {
            get
            {
                return (int)Direction;
            }
        }
        #endregion
    }
}
