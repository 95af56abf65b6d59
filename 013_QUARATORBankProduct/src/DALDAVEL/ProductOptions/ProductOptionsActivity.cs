/*
 * Opens the product options view for one options set. Its ID comes from the activity parameter or,
 * when that is empty and there is exactly one operation document, from that document's primary
 * object ID.
 */
using QUARATOR.Activity.Core;
using QUARATOR.BankProduct.ProductOptions;
using QUARATOR.Core.OperationEngine;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.BankProduct.DALDAVEL.ProductOptions
{
    public class ProductOptionsActivity : RBasePhaseActivity
    {

        #region Параметры активности

        [ActivityParameter(AlternativeName = "ИдентификаторОпции")]
        protected virtual QUARATOR.Core.NumberWrapper OptionId
        {
            get { return _optionId; }
            set { _optionId = value; }
        }
        private QUARATOR.Core.NumberWrapper _optionId = new QUARATOR.Core.NumberWrapper();

        #endregion

        public ProductOptionsActivity(IScriptState ss) : base(ss)
        {
        }

        protected override IView OnGetView()
        {
            return new RProductOptionsView();
        }
        
        protected override IViewModel OnGetViewModel()
        {
            decimal? id = this.OptionId.Value;
            if (!id.HasValue && this.ScriptState.OperDocCount == 1)
            {
                id = this.ScriptState.OperationDocuments[0].PrimaryObjectID;
            }

            // When neither source gives a value, a null id is passed to the model unchanged.
            return new RProductOptionsModel(this, id);
        }

    }
}
