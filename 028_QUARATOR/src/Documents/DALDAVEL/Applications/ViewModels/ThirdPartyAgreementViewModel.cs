/*
 * Wraps agreements for display: the base view model exposes an agreement, a computed account rest
 * and ordering by agreement name. The derived model adds enabled and pay-off flags that raise
 * change notifications. The collection subscribes to each item's PropertyChanged on insert and
 * unsubscribes on removal. When any item's IsForPayOff changes, it raises PayOffStatusChanged and
 * then sets every other item's IsEnabled to the opposite of that flag, so marking one agreement
 * for pay-off disables the rest.
 */
using System;
using System.Linq;

using QUARATOR.Business.Financial;
using QUARATOR.Business.Agree;

namespace QUARATOR.Documents.DALDAVEL.Applications.ViewModels
{
    public class ThirdPartyAgreementViewModel : QUARATOR.Core.ObservableObject, IComparable, IComparable<ThirdPartyAgreementViewModel>
    {
        public ThirdPartyAgreementViewModel(IBaseAgree agree)
        {
            ThirdPartyAgreement = agree;
        }       

        private IBaseAgree m_ThirdPartyAgreement;
        public IBaseAgree ThirdPartyAgreement
        {
            get
            {
                return m_ThirdPartyAgreement;
            }
            set
            {
                m_ThirdPartyAgreement = value;
                this.RaisePropertyChanged(() => this.ThirdPartyAgreement);
            }
        }

        public decimal TotalAccountRest
        {
			get
			{
				decimal restSum = 0;
				if (ThirdPartyAgreement != null)
				{
					// Picks the first account whose type, or whose type's parent, has ID 1; any
					// further matches are ignored.
					var acc = ThirdPartyAgreement.Accounts.Where(a => a.AccountType.ID == 1 || a.AccountType.ParentAccountType.ID == 1).FirstOrDefault();
					if (acc != null)
					{
						var rest = acc.AccountRest(QUARATOR.Business.Financial.AccountRestTypes.Balance, this.ThirdPartyAgreement.DateEnd);
						var sum = acc.AccountTurn(QUARATOR.Business.Financial.AccountTurnTypes.SumMoves, this.ThirdPartyAgreement.DateEnd, this.ThirdPartyAgreement.DateEnd);
						// Balance at DateEnd plus the moves on DateEnd alone, with a null amount
						// counted as zero; e.g. a balance of 100 and a null turn give 100. Without
						// an agreement or a matching account the result stays 0.
						restSum = (rest.Amount ?? 0) + (sum.Amount ?? 0);
					}
				}
				return restSum;
			}
        }
        
        #region IComparable
        public int CompareTo(Object obj)
        {
            // The "as" cast turns null or a different type into null, which the typed overload
            // sorts before this item by returning 1.
            return this.CompareTo(obj as ThirdPartyAgreementViewModel);
        }
        public int CompareTo(ThirdPartyAgreementViewModel other)
        {
            if(other == null)
            {
                return 1;
            }

            return this.ThirdPartyAgreement.Name.CompareTo(other.ThirdPartyAgreement.Name);            
        }
        #endregion 
    }

    public class LegacyAgreementViewModel : ThirdPartyAgreementViewModel
    {
        public LegacyAgreementViewModel(IBaseAgree agree, bool bIsForPayOff, bool bIsEnabled)
            : base(agree)
        {
            IsForPayOff = bIsForPayOff;
            IsEnabled = bIsEnabled;
        }

        /// <summary>
        /// The default is overwritten by the constructor, so it only matters before construction
        /// finishes.
        /// </summary>
        private bool m_IsEnabled = true;
        public bool IsEnabled
        {
            get
            {
                return m_IsEnabled;
            }
            set
            {
                m_IsEnabled = value;
                this.NotifyPropertyChanged(() => this.IsEnabled);
            }
        }

        private bool m_IsForPayOff = false;
        public bool IsForPayOff
        {
            get
            {
                return m_IsForPayOff;
            }
            set
            {
                m_IsForPayOff = value;
                this.NotifyPropertyChanged(() => this.IsForPayOff);
            }
        }
    }

    public class LegacyAgreementViewModelsCollection : QUARATOR.Collection.ObservableCollectionWithViewFactory<LegacyAgreementViewModel>
    {
        public event System.EventHandler PayOffStatusChanged;

        #region Подписки на событие PropertyChanged элементов коллекции
        // -------------------------------------
        // подписки на событие PropertyChanged элементов коллекции
        protected override void InsertItem(int index, LegacyAgreementViewModel item)
        {
            item.PropertyChanged += Item_PropertyChanged;
            base.InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            // Unsubscribes before the base removal, while the index still refers to the departing
            // item.
            this[index].PropertyChanged -= Item_PropertyChanged;
            base.RemoveItem(index);
        }

        // событие на изменение в произвольное свойство элемента
        void Item_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsForPayOff")
            {
                if (PayOffStatusChanged != null)
                {
                    // Listeners are notified before the other items' IsEnabled values are updated.
                    PayOffStatusChanged(this, new System.EventArgs());
                }

                foreach (var item in this)
                {
                    // Matching is by agreement ID, so the sender and any item sharing its ID keep
                    // their state.
                    if (item.ThirdPartyAgreement.ID != (sender as LegacyAgreementViewModel).ThirdPartyAgreement.ID)
                    {
                        // Changing IsEnabled raises PropertyChanged for "IsEnabled", which this
                        // handler ignores, so the loop does not recurse.
                        item.IsEnabled = !(sender as LegacyAgreementViewModel).IsForPayOff;
                    }
                }
            }
        }    
        // -------------------------------------
        #endregion
    }
}
