using System;
using System.Data;
using QUARATOR.Business.Client;
using QUARATOR.Business.Legal;
using QUARATOR.BusinessFactory;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;

namespace QUARATOR.FinancialMonitoring.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Клиент, найденный в стоп-листах: первая строка результата поиска по клиенту
    /// </summary>
    public abstract class ClientInStopListViewModel : ObservableObject
    {
        private bool m_bChecked;
        private IClient m_Client;

        protected ClientInStopListViewModel(IScriptState scriptState, DataRow row, bool isChecked)
        {
            ScriptState = scriptState;
            MemberID = Convert.ToDecimal(row["MemberID"]);
            ClientName = Convert.ToString(row["ClientName"]);
            m_bChecked = isChecked;
        }

        public IScriptState ScriptState { get; private set; }

        /// <summary>
        /// Ид клиента
        /// </summary>
        public decimal MemberID { get; private set; }

        /// <summary>
        /// Наименование клиента
        /// </summary>
        public string ClientName { get; private set; }

        /// <summary>
        /// Отметка клиента; переносится на все его совпадения
        /// </summary>
        public bool Checked
        {
            get { return m_bChecked; }
            set
            {
                m_bChecked = value;
                RaisePropertyChanged(() => Checked);
            }
        }

        /// <summary>
        /// Клиент, загружаемый при первом обращении
        /// </summary>
        public IClient GetClient()
        {
            if (m_Client == null)
                m_Client = LoadClient();
            return m_Client;
        }

        protected abstract IClient LoadClient();
    }

    /// <summary>
    /// Юридическое лицо, найденное в стоп-листах
    /// </summary>
    public class JurClientInStopListViewModel : ClientInStopListViewModel
    {
        public JurClientInStopListViewModel(IScriptState scriptState, DataRow row, bool isChecked)
            : base(scriptState, row, isChecked)
        { }

        protected override IClient LoadClient()
        {
            return RBusinessObjectFactory.Current.GetObject<ILegal>(MemberID);
        }
    }

    /// <summary>
    /// Физическое лицо, найденное в стоп-листах
    /// </summary>
    public class FisClientInStopListViewModel : ClientInStopListViewModel
    {
        public FisClientInStopListViewModel(IScriptState scriptState, DataRow row, bool isChecked)
            : base(scriptState, row, isChecked)
        { }

        protected override IClient LoadClient()
        {
            return RBusinessObjectFactory.Current.GetObject<INatural>(MemberID);
        }
    }
}
