/*
 * View model behind the address template test window. It holds the TestTemplateAddress collection,
 * which its own constructor has already loaded, and sets a fixed window title. The caller passes
 * the results in, so this window has no loading step of its own.
 */
using QUARATOR.Core.OperationEngine;
using QUARATOR.ViewModel.Core;
using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.Business.Address.DALDAVEL.Applications.Activities;

namespace QUARATOR.Business.Address.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Класс модели активности для Теста шаблонов адресов
    /// </summary>
    internal class AddressTemplateTestViewModel : RBaseEditableViewModel
    {
        #region Constructors

        public AddressTemplateTestViewModel(Activity.Core.IActivity activity, TestTemplateAddress test)
            : base(activity)
        {
            this.test = test;
            this.Title = "Тест шаблона адресов";
        }



        #endregion Constructors


        #region Protected Methods

        public TestTemplateAddress test { get; set; }
        #endregion Protected Methods
    }
}
