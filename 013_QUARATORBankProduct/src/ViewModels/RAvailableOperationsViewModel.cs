/*
 * Lists a product's allowed operations for editing. It loads the proxies lazily, sorts them, and
 * replaces the product's AllowedOperationsCollection with one built from the sorted list. Saving
 * delegates to that collection. OK is enabled only when the collection reports changes, and the
 * user is asked "Сохранить изменения?" before saving.
 */
using System.Collections.Generic;
using QUARATOR.Activity.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.ViewModel.Core;
using QUARATOR.View.Core;
using QUARATOR.BankProduct.Product;
using QUARATOR.Controls.UI.Toolbar;
using QUARATOR.Common;
using System.Linq;
using QUARATOR.Collection;

namespace QUARATOR.BankProduct.ViewModels
{
	/// <summary>
	/// ВьюМодель доступных операций продукта
	/// </summary>
	public class RAvailableOperationsViewModel : RBaseEditablePhaseViewModel
	{

		#region - Variables -

        RProductBase objProduct;        

        List<RAllowedOperationProxy> objAvailableOperationList;
		#endregion

		#region - Constructor -

		/// <summary>
		/// Конструктор
		/// </summary>        
		public RAvailableOperationsViewModel(IActivity activity, RProductBase p_objProduct)
			: base(activity)
		{            
           Product = p_objProduct;

		   // Turns on the standard confirmation, so pressing OK shows the save question before
		   // saving.
		   UseStandardUserConfirmFramework = true;
           ConfirmQuestionOnOk = true;
           QuestionTitleOnOk = "Сохранить изменения?";
        }

        #endregion        

		#region - Public Property -

        public RProductBase Product
        {
            get
            {
                return objProduct;
            }
			private set
			{
				objProduct = value;
                RaisePropertyChanged(() => Product);
			}
        }

        public List<RAllowedOperationProxy> AvailableOperationList
        {
            get
            {
                if (objAvailableOperationList == null)
                {
                    RAllowedOperationProxyCollection objList = new RAllowedOperationProxyCollection(Product);
                    objList.Load();
                    // Allowed operations come first, because sorting true before false is
                    // descending order. Within each group the entries are ordered by name. For
                    // example, allowed B, denied A and allowed A come out as allowed A, allowed B,
                    // denied A.
                    objAvailableOperationList = objList.OrderByDescending(entry => entry.IsAllowed).ThenBy(entry => entry.TypicalOperationName).ToList();
                    // Replaces the product's allowed-operations collection with one built from the
                    // sorted proxies. Save and OnCanOkCommand then work on the list shown in the
                    // view. Until this getter runs, they see the product's previous collection.
                    Product.AllowedOperationsCollection = new RAllowedOperationsCollection(
                        objAvailableOperationList.Select(entry => (RAllowedOperation)entry));
                }

                return objAvailableOperationList;
            }
        }

        /// <summary>
        /// Сохранение данных
        /// </summary>        
        protected override void VirtOnSave(QUARATOR.Common.IRSaveProvider provider, object okCommandParam)
        {
            // Writes the collection through the provider passed in by the base save step.
            Product.AllowedOperationsCollection.Save(provider);
        }

        protected override bool OnCanOkCommand()
        {
            // Returns false while nothing in the collection has changed, which keeps OK disabled.
            return Product.AllowedOperationsCollection.Changed;
        }
        #endregion
    }
}
