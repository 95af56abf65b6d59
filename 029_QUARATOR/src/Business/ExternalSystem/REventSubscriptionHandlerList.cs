using QUARATOR.Common;
using QUARATOR.Collection;

namespace QUARATOR.Business.ExternalSystem
{
    /// <summary>
    /// Loads the handler rows of one external system, with optional placeholder rows for events
    /// that have no handler.
    /// </summary>
    [RReadCollectionAttribute("EXTERNAL_SYSTEM.EventSubscribeHandlers_GetCRS", AutoAddErrorParam=false)]
    public class REventSubscriptionHandlerList: RBaseObjectCollection<REventSubscriptionHandler>
    {
        /// <summary>
        /// Интерфейсный конструктор
        /// </summary>
        public REventSubscriptionHandlerList(RExternalSystem p_objExternalSystem, bool p_bAddEmptyRows) : base()
        {
            AddEmptyRows = p_bAddEmptyRows;
            ExternalSystem = p_objExternalSystem;
        }

        #region Params

        private RExternalSystem objExternalSystem;
        /// <summary>
        /// Внешняя система, чьи подписки мы будем загружать
        /// </summary>
        public RExternalSystem ExternalSystem
        {
            get 
            {
                return objExternalSystem; 
            }
            set 
            { 
                this.objExternalSystem = value; 
            }
        }

        [RServicePropertyAttribute("p_nSYID")]
        public decimal ExternalSystemId
        {
            // Reading this while ExternalSystem is null throws, so the system must be set before
            // the collection is read.
            get { return ExternalSystem.ID; }
        }

        private bool bAddEmptyRows;
        /// <summary>
        /// Если в базе не существует записи на вызов метода для осуществления определённого события,
        /// то с помощью данного флага можно заставить библиотеку подставить пустую структуру
        /// </summary>
        [RServicePropertyAttribute("p_bNeedEmptyRows")]
        public bool AddEmptyRows
        {
            get
            {
                return this.bAddEmptyRows;
            }
            private set
            {
                this.bAddEmptyRows = value;
            }
        }

        #endregion
    }
}
