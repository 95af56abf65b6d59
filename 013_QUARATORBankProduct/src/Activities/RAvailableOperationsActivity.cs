/*
 * Edits the list of operations allowed for a single bank product. OnStarting requires exactly one
 * operation document: none gives VBS04 and more than one gives OPERDOC004. Product is created
 * through the business object factory from that document's primary object ID and handed to the
 * view model.
 */
using QUARATOR.CoreActivities;
using QUARATOR.Activity.Core;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.BankProduct.ViewModels;
using QUARATOR.BankProduct.Views;
using QUARATOR.Financial.Account;
using QUARATOR.Business.BankOperation;
using QUARATOR.BankProduct.Product;

namespace QUARATOR.BankProduct.Activities
{
	/// <summary>
	/// Редактирование доступных операций продукта
	/// </summary>
	internal class RAvailableOperationsActivity : RBasePhaseActivity
	{

		#region - Variables -

		RProductBase objProduct;
		

		#endregion

		#region - Constructor -

		public RAvailableOperationsActivity(IScriptState scriptState) : base(scriptState)
		{
		}    

		#endregion

		#region - Virtual -

		protected override IView OnGetView()
		{
			return new RAvailableOperationsView();
		}

		protected override IViewModel OnGetViewModel()
		{        
			return new RAvailableOperationsViewModel(this, this.Product);
		}

		protected override void OnStarting(IActivityParameters activityParameters)
		{            
            // The error argument is the operation ID. base.OnStarting runs after either check as
            // well.
            if (this.ScriptState.OperationDocuments.Count == 0)
            {
                this.ScriptState.AddError("VBS04", this.ScriptState.OPID.ToString());
                this.Terminate();
            }
            else if (this.ScriptState.OperationDocuments.Count > 1)
            {
                this.ScriptState.AddError("OPERDOC004", this.ScriptState.OPID.ToString());
                this.Terminate();
            }
            base.OnStarting(activityParameters);
        }
		#endregion    

        #region - Public Property - 

        public RProductBase Product
		{
			get
			{
				if (objProduct == null)
				{
                    // Reads OperationDocuments[0], so it depends on the document count check in
                    // OnStarting. Once created, the product is cached for later reads.
                    objProduct = QUARATOR.BusinessFactory.RBusinessObjectFactory.Current.CreateObject<RProductBase>(((IDraftOperationDocument)ScriptState.OperationDocuments[0]).PrimaryObjectID);                    
				}
				return objProduct;
			}
		}

        #endregion
    }

}
