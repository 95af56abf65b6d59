/*
 * Drives selection of a legal payment recipient: the user picks an item from a menu tree found by
 * LegalPaymentTreeName, and that choice cascades through KindOfPayment into RecipientPoint, whose
 * setter reloads Currencies and clears Currency. Most lookups (tree, menu, provider services,
 * service, point of service, sum) are built lazily on first read and then cached.
 * LegalPaymentTreeName, ProviderSystemName and ProviderServiceSystemName therefore need to be set
 * before those properties are first read, and later changes to the names do not rebuild cached
 * values. OnValidate then checks currency, amount, service, kind of payment and recipient point.
 */
using System;
using QUARATOR.Activity.Core;
using QUARATOR.BusinessFactory;
using QUARATOR.External_System;
using QUARATOR.Payment;
using QUARATOR.PresentationCore.RViewModelResources;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.ProviderService.DALDAVEL.Applications.ViewModels
{
    class RLegalPaymentRecipientSelectViewModel : RBaseEditablePhaseViewModel
    {
        private string sLegalPaymentTreeName;
        private string sProviderSystemName;
        private string sProviderServiceSystemName;

        private RActionedKindOfPaymentMenu objLegalPaymentRecipientTree;
        private Business.TypeManager.RTypicalMenuItems objLegalPaymentRecipientMenu;
        private Business.TypeManager.RTypicalMenuItem objSelectedLegalPaymentRecipient;
        private Business.BankTopology.RPointOfService objRecipientPoint;
        private Business.Payment.RKindOfLegalPayment objKindOfPayment;
        private string sTypicalKindOfPaymentName;
        private RAnyServiceCollection objServices;
        private RAnyService objService;
        private Business.Money.RSum objSum;
        private RProviderAnaliticalIndicationValueCollection objCurrencies;
        private RProviderAnaliticalIndicationValue objCurrency;

        private QUARATOR.Business.BankTopology.RPointOfService objPoint;

        public RLegalPaymentRecipientSelectViewModel(IActivity activity)
            : base(activity)
        {
            UseStandardUserConfirmFramework = true;
        }

        protected override void OnClose()
        {
            base.OnClose();
        }


        public string LegalPaymentTreeName
        {
            get { return sLegalPaymentTreeName; }
            set { sLegalPaymentTreeName = value;  }
        }

        public string ProviderSystemName
        {
            get { return sProviderSystemName; }
            set { sProviderSystemName = value;  }
        }

        public string ProviderServiceSystemName
        {
            get { return sProviderServiceSystemName; }
            set { sProviderServiceSystemName = value;  }
        }

        public RActionedKindOfPaymentMenu LegalPaymentRecipientTree
        {
            get
            {
                // Looked up only while the field is null: a found tree is kept even if
                // LegalPaymentTreeName changes later, while a null result is retried on the next
                // read.
                if (objLegalPaymentRecipientTree == null)
                {
                    objLegalPaymentRecipientTree = RActionedKindOfPaymentMenu.GetActionedKindOfPaymentMenuByName(LegalPaymentTreeName);
                }
                return objLegalPaymentRecipientTree;
            }
            private set
            {
                objLegalPaymentRecipientTree = value;
                RaisePropertyChanged("LegalPaymentRecipientTree");
            }
        }

        public Business.TypeManager.RTypicalMenuItems LegalPaymentRecipientMenu
        {
            get
            {
                // Stays null while the tree or its menu is missing, and is retried on each read
                // until both exist.
                if ((objLegalPaymentRecipientMenu == null) && (LegalPaymentRecipientTree != null) && (LegalPaymentRecipientTree.Menu != null))
                {
                    objLegalPaymentRecipientMenu = LegalPaymentRecipientTree.Menu.Items;
                }
                return objLegalPaymentRecipientMenu;
            }
        }

        public Business.TypeManager.RTypicalMenuItem SelectedLegalPaymentRecipient
        {
            get { return objSelectedLegalPaymentRecipient; }
            set
            {

                objSelectedLegalPaymentRecipient = value;
                RaisePropertyChanged("SelectedLegalPaymentRecipient");

                // The selection is stored and announced first, then mapped to its kind of payment
                // by a linear search of the tree's menu items on menu item ID, where the first
                // match wins. For example, selecting an item with ID 5 when the tree holds items
                // with IDs 3 and 5 yields the second item's KindOfLegalPayment. A null selection
                // or no match sets KindOfPayment to null, which clears the recipient point and the
                // typical kind name.
                Business.Payment.RKindOfLegalPayment localKindOfPayment = null;

                if (objSelectedLegalPaymentRecipient != null)
                {
                    foreach (RKindOfPaymentMenuItem menuItem in LegalPaymentRecipientTree.KindOfPaymentMenuItems)
                    {
                        if (menuItem.MenuItem.ID == objSelectedLegalPaymentRecipient.ID)
                        {
                            localKindOfPayment = menuItem.KindOfLegalPayment;
                            break;
                        }
                    }
                }

                KindOfPayment = localKindOfPayment;

            }
        }

        public Business.BankTopology.RPointOfService RecipientPoint
        {
            get { return objRecipientPoint; }
            private set
            {
                objRecipientPoint = value;
                RaisePropertyChanged("RecipientPoint");
                // Runs on every assignment, including null, so changing the recipient point always
                // discards the chosen Currency.
                LoadCurrencies();
            }
        }

        public Business.Payment.RKindOfLegalPayment KindOfPayment
        {
            get { return objKindOfPayment; }
            private set
            {
                objKindOfPayment = value;
                RaisePropertyChanged("KindOfPayment");

                // Only a kind of payment with an owner produces a recipient point; a null kind or
                // a null owner falls to the else branch, which clears both the point and the
                // typical kind name.
                if (objKindOfPayment != null && objKindOfPayment.Owner != null)
                {
                    try
                    {
                        // The owner is fetched by ID with type code 33. The as-cast yields null
                        // when the object is of another type, and any exception from the lookup
                        // also leaves RecipientPoint null, so a failed lookup empties the point
                        // instead of propagating.
                        RecipientPoint = RBusinessObjectFactory.Current.GetObject(objKindOfPayment.Owner.ID, 33) 
                            as Business.BankTopology.RPointOfService;
                    }
                    catch
                    {
                        RecipientPoint = null;
                    }

                    // When the kind has no typical kind of payment, TypicalKindOfPaymentName is
                    // left at whatever it held before.
                    if (objKindOfPayment.TypicalKindOfPayment != null)
                    {
                        TypicalKindOfPaymentName = objKindOfPayment.TypicalKindOfPayment.Name;
                    }
                }
                else
                {
                    RecipientPoint = null;
                    TypicalKindOfPaymentName = string.Empty;
                }
            }
        }

        public string TypicalKindOfPaymentName
        {
            get { return sTypicalKindOfPaymentName; }
            private set
            {
                sTypicalKindOfPaymentName = value;
                RaisePropertyChanged("TypicalKindOfPaymentName");
            }
        }

        public Business.BankTopology.IDepartment Department
        {
            // Read through on every access from the current phase's owner division, not cached.
            get { return ScriptState.BankOperation.CurrentPhase.OwnerDivision; }
        }

        private RAnyServiceCollection Services
        {
            get 
            {
                if (objServices == null)
                {
                    // Built once for the provider system and department in the debit direction;
                    // ProviderSystemName must be set before the first read.
                    objServices = new RAnyServiceCollection(ProviderSystemName, Department, EnumDirection.Debit);                    
                }
                return objServices;
            }
        }

        public RAnyService Service
        {
            get
            {
                // Searched only while no service is cached and the collection is non-empty. IDs
                // are compared case-insensitively through ToUpper, so ProviderServiceSystemName
                // must be non-null here. With no match, the search repeats on every read.
                if (objService == null && Services.Count > 0)
                {
                    foreach (RAnyService service in Services)
                    {
                        if (service.ServiceId.ToUpper() == ProviderServiceSystemName.ToUpper())
                        {
                            objService = service;
                            break;
                        }
                    }
                }
                return objService;
            }
            set
            {
                objService = value;
                RaisePropertyChanged("Service");
            }
        }

        public Business.Money.RSum ProviderServiceSumm
        {
            get
            {
                // Created on first read so bindings and OnValidate get an RSum to work with,
                // unless null is later assigned through the setter.
                if (objSum == null)
                {
                    objSum = new Business.Money.RSum();

                }

                return objSum;

            }
            set
            {
                objSum = value;
                RaisePropertyChanged("ProviderServiceSumm");
            }
        }

        public RProviderAnaliticalIndicationValueCollection Currencies
        {
            get
            {
                return objCurrencies;
            }

            private set
            {
                objCurrencies = value;
                RaisePropertyChanged("Currencies");
            }
        }

        public RProviderAnaliticalIndicationValue Currency
        {
            get { return objCurrency; }
            set
            {
                objCurrency = value;
                RaisePropertyChanged("Currency");
            }
        }

        protected override void OnValidate()
        {
            // Every check runs and records its own error under code L1900, so several messages can
            // be reported at once.
            base.OnValidate();

            if (Currency == null)
            {
                SetError("L1900", "Не выбрана валюта платежа");
            }

            // True when the amount is missing or not positive: null, 0 or -5 enter the branch, 10
            // does not.
            if ((ProviderServiceSumm.Amount.HasValue && ProviderServiceSumm.Amount <= 0) || ProviderServiceSumm.Amount == null)
            {
                // Such an amount is still accepted when IsNullableAmountProviderPoint allows it
                // for the recipient point code and provider name; a missing point or service is
                // passed as an empty string.
                if (!Business.Payment.RBaseOnlineRemittance.IsNullableAmountProviderPoint
                    (RecipientPoint != null ? RecipientPoint.Code : string.Empty, Service != null ? Service.ProviderSysName : string.Empty))
                {
                    SetError("L1900", "Сумма платежа должна быть задана и больше 0");
                }
            }


            if (Service == null)
            {
                SetError("L1900", "Не определена услуга провйдера");
            }

            if (KindOfPayment == null)
            {
                SetError("L1900", "Не определен вид платежа");
            }

            if (RecipientPoint == null)
            {
                SetError("L1900", "Не определена точка обслуживания - получатель платежа");
            }
        }

        public Business.BankTopology.RPointOfService PointOfService
        {
            get
            {
                // Resolved from the department and the service on the first read after Service
                // becomes available, then cached.
                if (objPoint == null
                    && Service != null )
                {
                    objPoint = Business.BankTopology.RPointOfService.GetPointOfService(Department, Service);
                }
                return objPoint;
            }
            private set
            {
                objPoint = value;
                RaisePropertyChanged("PointOfService");
            }
        }

        private void LoadCurrencies()
        {
            // Currencies are loaded only when the service, the recipient point and its provider
            // address all exist. Otherwise both the list and the selection are cleared, which
            // makes OnValidate report that no currency is chosen.
            if (Service != null && RecipientPoint != null && RecipientPoint.ProviderAddress!=null)
            {
                RProviderAnaliticalIndicationValueCollection anaCollection = null;
                anaCollection =
                    RProviderAnaliticalIndicationValueCollection.GetProviderCurrenciesListByDestinationPointOfLegalPayment(Service, PointOfService, RecipientPoint);
                anaCollection.Load();
                // Currency is cleared before the new list is published, so a previous selection is
                // never paired with a list that may not contain it.
                Currency = null;
                Currencies = anaCollection;
            }
            else
            {
                Currency = null;
                Currencies = null;
            }
        }
    }
}
