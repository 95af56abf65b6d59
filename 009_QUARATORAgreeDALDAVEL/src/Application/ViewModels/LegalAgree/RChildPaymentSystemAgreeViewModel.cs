/*
 * View model for a child payment-system agreement. It lets the user edit the agreement's
 * utility-payment routes as a list with add and delete commands, which are exposed as F8 and F9
 * menu items. The bound list is a cached, filtered and sorted copy of the agreement's routing
 * collection. Each add or delete changes the agreement's own collection, then drops the cache and
 * raises a change notification so the next read rebuilds the copy. The payments section is hidden
 * for this agreement.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Collections.ObjectModel;

using QUARATOR.Activity.Core;
using QUARATOR.Core;
using QUARATOR.WPF.Misc;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Business.Money;
using QUARATOR.Business.Agree.LegalAgree;
using QUARATOR.Common;
using QUARATOR.Controls;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Agree.DALDAVEL.Application.ViewModels.LegalAgree
{
    public class RChildPaymentSystemAgreeViewModel: LegalAgree_VM 
    {
        /// <summary>
        /// Menu items for the route list, built on first read of ExtRoutingObjects.
        /// </summary>
        private ObservableCollection<Object> extRoutingObjects;
        private RRouteUtilityPayment selectedRoutePayment;
        /// <summary>
        /// Cached view of the agreement's routes; null means it is rebuilt on the next read of
        /// RoutingUtilityPayments.
        /// </summary>
        private RRoutingUtilityPayments routingUtilityPayments;
        private ICommand addRoutCommand;
        private ICommand deleteRoutCommand;
        

        public RChildPaymentSystemAgreeViewModel(IActivity activity, RChildPaymentSystemAgree agree)
            : base(activity, agree)
        {

        }

        /// <summary>
        /// The "as" cast gives null when AgreeVM is not an RChildPaymentSystemAgree.
        /// </summary>
        protected RChildPaymentSystemAgree ParentPaymentSystemAgree 
        {
            get
            {
                return AgreeVM as RChildPaymentSystemAgree;
            }
        }

        public virtual bool IsShowRoutingPayments
        {
            get
            {
                return true;
            }
        }
        public override bool IsPaymentsVisible
        {
            get
            {
                return false;
            }
        }
   

        /// <summary>
        /// Команды работы с маршрутами
        /// </summary>
        public ObservableCollection<Object> ExtRoutingObjects
        {
            get
            {
                if (extRoutingObjects == null)
                {
                    extRoutingObjects = new ObservableCollection<Object>();
                    // Reading AddRoutCommand and DeleteRoutCommand here creates those commands if
                    // they do not exist yet, so the menu items and the properties share one
                    // command instance each.
                    extRoutingObjects.Add(new RViewModelMenuItem() { Icon = Images.Plus32X32BitmapImage, ToolTip = "Добавить", ItemCommand = AddRoutCommand, HotKeyText = "F8",
                        Gesture = new KeyGesture(Key.F8) });
                    extRoutingObjects.Add(new RViewModelMenuItem() { Icon = Images.Delete32X32BitmapImage, ToolTip = "Удалить", ItemCommand = DeleteRoutCommand, HotKeyText = "F9",
                        Gesture = new KeyGesture(Key.F9) });
                        
                }
                return extRoutingObjects;
            }
        }


        /// <summary>
        /// Выбранный маршрут
        /// </summary>
        public RRouteUtilityPayment SelectedRoutePayment
        {
            get
            {
                return selectedRoutePayment;
            }
            set
            {
                selectedRoutePayment = value;
                RaisePropertyChanged("SelectedRoutePayment");
            }
        }


        public RRoutingUtilityPayments RoutingUtilityPayments
        {
            get
            {
                // Stays null while the agreement has no routing collection, and the null check is
                // repeated on each read.
                if (routingUtilityPayments == null && ParentPaymentSystemAgree.RoutingUtilityPayments!=null)
                {
                    // Drops entries flagged Deleted and sorts by New before Name, so existing
                    // routes come first. For example, existing "C", new "A" and existing "B" are
                    // listed as B, C, A.
                    routingUtilityPayments = ParentPaymentSystemAgree.RoutingUtilityPayments.CreateNewCollection
                        (from entry in ParentPaymentSystemAgree.RoutingUtilityPayments
                         where !entry.Deleted
                         orderby entry.New, entry.Name
                         select entry);
                    // The copy is given the same Owner as the source collection.
                    routingUtilityPayments.Owner = ParentPaymentSystemAgree.RoutingUtilityPayments.Owner;
                }
                return routingUtilityPayments;
            }
        }

        /// <summary>
        /// Команда добавления маршрута
        /// </summary>
        public ICommand AddRoutCommand
        {
            get
            {
                if (addRoutCommand == null)
                {
                    addRoutCommand = new RDelegateCommand(p =>
                    {
                        AddRout();
                    });
                }
                return addRoutCommand;
            }
        }
        /// <summary>
        /// Does nothing when the agreement has no routing collection.
        /// </summary>
        private void AddRout()
        {
            if (ParentPaymentSystemAgree.RoutingUtilityPayments == null)
                return;
            RRouteUtilityPayment r = ParentPaymentSystemAgree.RoutingUtilityPayments.CreateNewElement();
            // Clearing the cache makes the notification below rebuild the list from the source
            // collection.
            routingUtilityPayments = null;
            RaisePropertyChanged(()=>RoutingUtilityPayments);
            // The selection is assigned after the list notification is raised.
            SelectedRoutePayment = r;
        }
        /// <summary>
        /// Команда удаления маршрута
        /// </summary>
        public ICommand DeleteRoutCommand
        {
            get
            {
                if (deleteRoutCommand == null)
                {
                    deleteRoutCommand = new RDelegateCommand(p =>
                    {
                        DeleteRout();
                    });
                }
                return deleteRoutCommand;
            }
        }
        /// <summary>
        /// A route that is still New is removed from the source collection. An existing route is
        /// only flagged Deleted, so it leaves the view but stays in the collection.
        /// </summary>
        private void DeleteRout()
        {
            if (SelectedRoutePayment == null)
                return;

            if (SelectedRoutePayment.New)
                ParentPaymentSystemAgree.RoutingUtilityPayments.Remove(SelectedRoutePayment);
             else
                SelectedRoutePayment.Deleted = true;

            // The list is rebuilt so that a removed or flagged route drops out of the view.
            routingUtilityPayments = null;
            RaisePropertyChanged(()=>RoutingUtilityPayments);
        }
    }
}
