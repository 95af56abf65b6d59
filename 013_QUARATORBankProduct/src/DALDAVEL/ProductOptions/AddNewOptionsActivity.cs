/*
 * Lets the user pick options from a product options set to add. The activity keeps the product
 * options model it was given and passes it to a new view model, which exposes that model's options
 * set to the view. The view supplies the view model's SelectedOptions list. On OK that list is
 * copied onto the activity, the base OK handling runs, and mainWindow is closed if one was
 * assigned.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using QUARATOR.Activity.Core;
using QUARATOR.BankProduct.ProductOptions;
using QUARATOR.Common;
using QUARATOR.Controls.Xaml;
using QUARATOR.Core.OperationEngine;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.BankProduct.DALDAVEL.ProductOptions
{
    public class AddNewOptionsActivity : RBaseVisualActivity
    {
        private RProductOptionsModel _baseModel;

        public IList SelectedOptions { get; set; }

        public AddNewOptionsActivity(IScriptState ss, RProductOptionsModel baseModel)
        {
            _baseModel = baseModel;
        }

        protected override IView OnGetView()
        {
            return new AddNewOptionsView();
        }

        protected override IViewModel OnGetViewModel()
        {
            return new AddNewOptionsViewModel(this, _baseModel);
        }

    }

    public class AddNewOptionsViewModel : RBaseEditablePhaseViewModel
    {
        internal Window mainWindow;

        public IList SelectedOptions { get; set; }
        
        private RProductOptionsSet _optionsSet;

        public RProductOptionsSet OptionsSet
        {
            get
            {
                return _optionsSet;
            }
        }

        public AddNewOptionsViewModel(IActivity activity, RProductOptionsModel productOptionsModel) : base(activity)
        {
            _optionsSet = productOptionsModel.OptionsSet;
        }

        protected override bool OnCanOkCommand()
        {
            // Returns false for a null or empty list, so OK counts as available only once at least
            // one option is selected.
            return SelectedOptions != null && SelectedOptions.Count > 0;
        }

        internal void OnOk()
        {
            // Runs the OK handling directly, without consulting OnCanOkCommand.
            OnOkCommand();
        }

        protected override void OnOkCommand()
        {
            (this.Activity as AddNewOptionsActivity).SelectedOptions = this.SelectedOptions;
            base.OnOkCommand();
            if (mainWindow != null)
            {
                mainWindow.Close();
            }
        }
    }


}
