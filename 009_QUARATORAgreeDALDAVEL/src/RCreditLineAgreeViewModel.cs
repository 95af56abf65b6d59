using QUARATOR.Activity.Core;
using QUARATOR.BankOperation;
using QUARATOR.Business.Accounting;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Deal;
using QUARATOR.Business.Agree;
using QUARATOR.Business.Money;
using QUARATOR.Business.SecBook;
using QUARATOR.BusinessFactory;
using QUARATOR.client;
using QUARATOR.Common;
using QUARATOR.Controls;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.TypeManager;
using QUARATOR.XamlControls;

using QUARATOR.Client.DALDAVEL.BusinessView;
using QUARATOR.Agree.DALDAVEL;

namespace QUARATOR.Agree.DALDAVEL
{
    /// <summary>
    /// ViewModel Кредитной линии
    /// </summary>
    public class RCreditLineAgreeViewModel : RCreditAgreeViewModel
    {
        #region Конструкторы класса
        /// <summary>
        /// Конструктор модели представления кредитной линии.
        /// </summary>
        public RCreditLineAgreeViewModel(IActivity activity, RCreditLineAgree agree)
            : base(activity, agree)
        {
        }
        #endregion
    }
}
