using QUARATOR.Business.Client;
using QUARATOR.Activity.Core;
using QUARATOR.Activity.OperationEngine;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Common;
using QUARATOR.BankOperation.DO;

namespace QUARATOR.Client.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Интерфейс активности отображения данных о физическом лице
    /// </summary>
    public interface IClientDetailsActivity : IPhaseActivity
    {
        /// <summary>
        /// Физическое лицо,
        /// содержащее основные данные о клиенте, отображаемые на панели и в заголовке документа.
        /// </summary>
        INatural Client { get; set;}
    }

    /// <summary>
    /// Действие отображения данных о физическом лице
    /// </summary>
    public class ClientDetailsActivity :  RBasePhaseActivity, IClientDetailsActivity
    {
        public ClientDetailsActivity(IScriptState scriptstate)
            : base(scriptstate)
        {
        }

        #region Свойства Activity являются источником значений для ViewModel

        /// <summary>
        /// Физическое лицо
        /// Содержит основную информацию о клиенте
        /// </summary>
        [ActivityParameter(AlternativeName = "ClientDetails")]
        public INatural Client
        {
            get;
            set;
        }

  
        #endregion

        #region Пользовательские методы

            #region Переопределенные методы
        protected override View.Core.IView OnGetView()
        {
            // Details use the partial client view, not the full card view.
            return new Presentation.ClientPartialView();
        }
            protected override IViewModel OnGetViewModel()
            {
                return new ViewModels.ClientDetailsViewModel(this);
            }

            #endregion 
        #endregion
      
    }
}
