/*
 * Keeps one agreement's ordered list of repayment types and mirrors that list in a comma-separated
 * string of repayment type IDs. The constructor fills the list from one of two sources: the
 * product's repayment settings, sorted and deduplicated, or the agreement's saved string. Moving,
 * adding or deleting an item, or changing an item's RepaymentTypeID, ends in SetRepaymentOrder.
 * That method rebuilds the string and empties it when the list matches the product order, so an
 * empty string means "use the product order". Item PropertyChanged subscriptions are managed by
 * the CollectionChanged handler, and SelectedSettingRepayment is the item the move and delete
 * commands work on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUARATOR.Core;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using QUARATOR.Collection;

namespace QUARATOR.Business.Agree
{
    /// <summary>
    /// INotifyPropertyChanged is listed again so that the public PropertyChanged event declared
    /// below is the one this class exposes through that interface.
    /// </summary>
    public class RRepaymentCollection : ObservableCollection<RRepaymentTypeOrder>, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// repaymentOrderFromProduct is read lazily by ProductRepayCollection, so it has to be
        /// non-null whenever the product order is built or compared.
        /// </summary>
        public RRepaymentCollection(string repaymentOrderFromAgree, QUARATOR.BankProduct.Product.RSettignUpRepaymentOnCreditCollection repaymentOrderFromProduct)
        {
            RepaymentOrder = repaymentOrderFromAgree;
            SettignUpRepaymentOnCreditCollection = repaymentOrderFromProduct;            

            // The handler is attached before any item is added, so every item loaded below gets
            // its PropertyChanged subscription.
            this.CollectionChanged += new NotifyCollectionChangedEventHandler(repaymentCollection_CollectionChanged);

            // With no saved agreement order, the product items are copied as new instances, so
            // editing this list never changes the cached product list used for later comparisons.
            if (string.IsNullOrEmpty(this.RepaymentOrder))
            {
                foreach (var item in this.ProductRepayCollection)
                {
                    this.Add(new RRepaymentTypeOrder(item.OrderNumber ?? 0m, item.RepaymentType));    
                }         
            }
            else
            {             
                GetRepaimentOrderCollection();                                            
            }    
        }

        private string repaymentOrder;

        #region Properties
        /// <summary>
        /// The getter turns null into an empty string, so callers and the split below never see
        /// null.
        /// </summary>
        public string RepaymentOrder 
        {
            get
            {
                if (string.IsNullOrEmpty(repaymentOrder))
                {
                    repaymentOrder = string.Empty;
                }

                return repaymentOrder;
            }
            private set
            {
                repaymentOrder = value;
                NotifyPropertyChanged("RepaymentOrder");
                // UseProductRepaimentOrder is computed from this string, so its change is
                // announced too.
                NotifyPropertyChanged("UseProductRepaimentOrder");
            }
        }

        private QUARATOR.BankProduct.Product.RSettignUpRepaymentOnCreditCollection SettignUpRepaymentOnCreditCollection { get; set; }

        private ObservableCollection<RRepaymentTypeOrder> productRepayCollection;

        /// <summary>
        /// Built once on first access and cached, from the product settings held at that moment.
        /// </summary>
        private ObservableCollection<RRepaymentTypeOrder> ProductRepayCollection
        {
            get
            {
                if (productRepayCollection == null)
                {
                    productRepayCollection = new ObservableCollection<RRepaymentTypeOrder>();                        
                    // Sorting first means that when a RepaymentTypeID appears more than once, the
                    // entry with the lowest order number wins; for example, type 5 at orders 3 and
                    // 1 is kept once, with order 1.
                    var sortProductRPCollection = SettignUpRepaymentOnCreditCollection.OrderBy(i => i.OrderNumber).ToList();

                    if (sortProductRPCollection != null)
                    {
                        bool condition;
                        foreach (QUARATOR.BankProduct.Product.RSettignUpRepaymentOnCredit item in sortProductRPCollection)
                        {
                            condition = true;
                            foreach (var productRepayOrder in productRepayCollection)
                            {
                                if (productRepayOrder.RepaymentTypeID == item.RepaymentTypeID)
                                {
                                    condition = false;
                                    break;
                                }
                            }

                            if (condition)
                            {
                                // Settings without an order number are left out of the product
                                // order.
                                if(item.OrderNumber.HasValue)
                                {
                                    productRepayCollection.Add(new RRepaymentTypeOrder((decimal)item.OrderNumber, item.RepaymentType));    
                                }                                               
                            }                                
                        }
                    }                    
                }

                return productRepayCollection;                
            }
        }

        /// <summary>
        /// Each comma-separated token becomes an item whose order is its 1-based position, and the
        /// items go into this collection itself; for example, "3,1" gives (1, 3) and (2, 1).
        /// Convert.ToDecimal throws on a token that is not a number.
        /// </summary>
        private ObservableCollection<RRepaymentTypeOrder> GetRepaimentOrderCollection()
        {
            ObservableCollection<RRepaymentTypeOrder> result = new ObservableCollection<RRepaymentTypeOrder>();
            string[] items = this.RepaymentOrder.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < items.Length; i++)
            {
                Add(new RRepaymentTypeOrder(i + 1, Convert.ToDecimal(items[i])));
            }
            return result;
        }
        /// <summary>
        /// Использовать порядок погашения продукта
        /// </summary>
        public bool UseProductRepaimentOrder 
        {
            get 
            { 
                // True while the saved string is empty, meaning the agreement follows the product
                // order.
                return string.IsNullOrEmpty(this.RepaymentOrder); 
            }
            set 
            {
                // Setting true rebuilds the list from the product. Setting false only raises the
                // notification; the string stays empty until the list is edited.
                if (value) 
                {
                    SetDefaultRepaymentOrder();
                }

                NotifyPropertyChanged("UseProductRepaimentOrder");
            }
        }

        RRepaymentTypeOrder u_selectedSettingRepaymen;
        /// <summary>
        /// The item that UpRepay, DownRepay and DeleteRepay act on; AddRepay sets it to the new
        /// item.
        /// </summary>
        public RRepaymentTypeOrder SelectedSettingRepayment
        {
            get { return u_selectedSettingRepaymen; }
            set
            {
                u_selectedSettingRepaymen = value;
                NotifyPropertyChanged("SelectedSettingRepayment");
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Keeps exactly the items added through normal add/remove notifications subscribed, so a
        /// change to an item's RepaymentTypeID reaches SetRepaymentOrder.
        /// </summary>
        private void repaymentCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (RRepaymentTypeOrder item in e.NewItems)
                {
                    item.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(repaymentTypeOrder_PropertyChanged);
                }
            }

            if (e.OldItems != null)
            {
                foreach (RRepaymentTypeOrder item in e.OldItems)
                {
                    item.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(repaymentTypeOrder_PropertyChanged);
                }
            }
        }

        private void repaymentTypeOrder_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only a change of repayment type changes the saved string; other item properties are
            // ignored.
            if (e.PropertyName == "RepaymentTypeID")
            {
                SetRepaymentOrder();
            }
        }

        /// <summary>
        /// Joins the RepaymentTypeIDs in the current list order, with no trailing comma; for
        /// example, IDs 3, 1 and 2 give "3,1,2", and an empty list gives "".
        /// </summary>
        private string GetRepayOrder()
        {
            string result = string.Empty;
            if (this != null)
            {
                int i = 0;
                foreach (RRepaymentTypeOrder item in this)
                {
                    ++i;
                    result = result + item.RepaymentTypeID;                    
                    result += i == this.Count ? string.Empty : ",";
                }
            }

            return result;
        }

        /// <summary>
        /// True when both lists have the same count and the same RepaymentTypeID at each index.
        /// Order numbers are not compared.
        /// </summary>
        private bool IsRepaymentOrderLikeInProduct()
        {
            if (ProductRepayCollection != null && this != null)
            {
                if (ProductRepayCollection.Count != this.Count)
                {
                    return false;
                }

                for (int i = 0; i < ProductRepayCollection.Count; i++)
                {
                    if (ProductRepayCollection[i].RepaymentTypeID != this[i].RepaymentTypeID)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        private void SetRepaymentOrder()
        {
            // The string is built first and then emptied when it equals the product order, so the
            // agreement stores a value only when it differs from the product.
            RepaymentOrder = GetRepayOrder();
            if (IsRepaymentOrderLikeInProduct())
                RepaymentOrder = string.Empty; 
        }

        /// <summary>
        /// ClearItems is used instead of Clear, and the product items are re-added as fresh copies,
        /// which the CollectionChanged handler subscribes.
        /// </summary>
        private void SetDefaultRepaymentOrder()
        {
            RepaymentOrder = "";

            this.ClearItems();

            foreach (var item in this.ProductRepayCollection)
            {
                this.Add(new RRepaymentTypeOrder(item.OrderNumber ?? 0m, item.RepaymentType));
            }       
        }

        /// <summary>
        /// Swaps the selected item's order number with the one before it, then re-sorts. For
        /// example, with orders 1, 2 and 3 and the item at order 3 selected, it gets 2, its
        /// neighbour gets 3, and after sorting it sits at index 1. Nothing happens when it is
        /// already first.
        /// </summary>
        public void UpRepay()
        {
            for (int i = 0; i < this.Count; i++)
            {
                if (this[i].Equals(this.SelectedSettingRepayment)) 
                {
                    if (i == 0) { return; }

                    decimal? orderNumberPrev = this[i - 1].OrderNumber;
                    decimal? orderNumberCurrent = SelectedSettingRepayment.OrderNumber;

                    SelectedSettingRepayment.OrderNumber = orderNumberPrev;
                    this[i - 1].OrderNumber = orderNumberCurrent;

                    // The CollectionChanged handler is detached while sorting, so the reordering
                    // does not change any item subscriptions.
                    this.CollectionChanged -= new NotifyCollectionChangedEventHandler(repaymentCollection_CollectionChanged);
                    this.Sort((q1, q2) => (q1.OrderNumber < q2.OrderNumber) ? -1 : 1);
                    this.CollectionChanged += new NotifyCollectionChangedEventHandler(repaymentCollection_CollectionChanged);

                    // orderNumberPrev is now the moved item's number, so the selection follows the
                    // moved item.
                    for (int j = 0; j < this.Count; j++)
                    {
                        if (this[j].OrderNumber == orderNumberPrev)
                        {
                            SelectedSettingRepayment = this[j];
                        }
                    }

                    // Swapping order numbers does not raise a RepaymentTypeID change, so the
                    // string has to be rebuilt here.
                    SetRepaymentOrder();               

                    break;
                }
            }
        }

        /// <summary>
        /// Mirror of UpRepay: swaps the selected item's order number with the next item's. Nothing
        /// happens when it is already last.
        /// </summary>
        public void DownRepay()
        {
            for (int i = 0; i < this.Count; i++)
            {
                if (this[i].Equals(this.SelectedSettingRepayment))
                {
                    if (i == this.Count - 1) { return; }

                    decimal? orderNumberNext = this[i + 1].OrderNumber;
                    decimal? orderNumberCurrent = SelectedSettingRepayment.OrderNumber;

                    SelectedSettingRepayment.OrderNumber = orderNumberNext;
                    this[i + 1].OrderNumber = orderNumberCurrent;

                    this.CollectionChanged -= new NotifyCollectionChangedEventHandler(repaymentCollection_CollectionChanged);
                    this.Sort((q1, q2) => (q1.OrderNumber < q2.OrderNumber) ? -1 : 1);
                    this.CollectionChanged += new NotifyCollectionChangedEventHandler(repaymentCollection_CollectionChanged);

                    for (int j = 0; j < this.Count; j++)
                    {
                        if (this[j].OrderNumber == orderNumberNext)
                        {
                            SelectedSettingRepayment = this[j];
                        }
                    }

                    SetRepaymentOrder();

                    break;
                }
            }
        }

        public void AddRepay()
        {
            // The new item is numbered Count + 1, placing it last, and carries an empty standard
            // item as its repayment type until the user picks one.
            RRepaymentTypeOrder newSelectedSettingRepayment = new RRepaymentTypeOrder(this.Count() + 1, new RStandardCollectionItem(0, "",  "",  ""));
            this.Add(newSelectedSettingRepayment);
            SetRepaymentOrder();
            SelectedSettingRepayment = newSelectedSettingRepayment;
        }

        public void DeleteRepay()
        {
            if (SelectedSettingRepayment == null) { return; }

            // Items after the selected one are renumbered down by one, assuming each order number
            // equals its 1-based position. For example, with orders 1 to 4, deleting order 2 sets
            // the items at indexes 2 and 3 to 2 and 3. When the selected item has no order number,
            // the loop starts past the end and renumbers nothing.
            for (int i = (int)(SelectedSettingRepayment.OrderNumber ?? this.Count) + 1; i <= this.Count; i++)
            {
                this[i - 1].OrderNumber = (decimal)(i - 1);
            }

            this.Remove(SelectedSettingRepayment);
            SetRepaymentOrder();
            // Raised so that bindings re-read the selection after the removal.
            NotifyPropertyChanged("SelectedSettingRepayment");
        }
        #endregion

        #region INotifyPropertyChanged Members

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the PropertyChanged event declared in this class; with no subscribers, nothing is
        /// raised.
        /// </summary>
        protected internal void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(info));
            }
        }
        #endregion
    }
}
