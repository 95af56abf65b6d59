/*
 * A WPF view model for the list of addresses belonging to one owner. Addresses are shown through
 * the collection's default view, filtered so that items marked Deleted, and those whose type the
 * user can't read, stay hidden. Deleting only sets that mark. Adding either revives a deleted
 * address of the chosen type or appends a template taken from PossibleAddresses, and fills both
 * with placeholder classifier values. Switching the owner's non-resident flag clears or restores
 * addresses of flagged types. A static buffer lets one address be copied into another across
 * instances.
 */
using System;
using System.Linq;
using System.Windows.Data;
using System.ComponentModel;
using QUARATOR.Activity.Core;
using QUARATOR.Business.Address;
using QUARATOR.Business.Address.Services;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Address.DALDAVEL
{
    public class AddressesViewModelBase : RBaseEditableViewModel
    {
        /// <summary>
        /// The cast selects the base constructor overload that takes an IActivity, here with no
        /// activity.
        /// </summary>
        public AddressesViewModelBase() : base((IActivity)null)
        {
        }

        private RAddressCollection _addressCollection;
        public RAddressCollection AddressCollection
        {
            get { return _addressCollection; }
            // The filter is reattached to the new collection's default view before notifications
            // go out, so bound lists never show the new collection unfiltered.
            set
            {
                _addressCollection = value;
                InitFilterDeleted();
                RaisePropertyChanged(() => Addresses);
                RaisePropertyChanged(() => CurrentAddress);
                RaisePropertyChanged(() => PossibleAddresses);
                RaisePropertyChanged(() => AddAddressButtonIsEnabled);
                RaisePropertyChanged(() => AddressCollection);
            }
        }

        /// <summary>
        /// Returns the raw collection, Deleted items included; code that loops over it sees them
        /// too, while bound controls see it through the filtered default view.
        /// </summary>
        public RAddressCollection Addresses
        {
            get
            {
                if (AddressCollection != null)
                {
                    return AddressCollection;
                }
                return null;
            }
        }

        private RAddress currentAddress;
        public RAddress CurrentAddress
        {
            get
            {
                return currentAddress;
            }
            // Every dependent flag reads the selection, so each is re-raised here.
            set
            {
                currentAddress = value;
                RaisePropertyChanged(() => CurrentAddress);
                RaisePropertyChanged(() => AddressSelected);
                RaisePropertyChanged(() => SinglAddressIsExpanded);
                RaisePropertyChanged(() => ButtonIsEnabled);
                RaisePropertyChanged(() => DeleteAddressButtonIsEnabled);
            }
        }

        private RAddressTypeCollection addressTypeCollection;

        /// <summary>
        /// Loaded on the first read while a collection is set, using the owner's TypeID, and then
        /// cached in the field; before any collection is set it returns null.
        /// </summary>
        public RAddressTypeCollection AddressTypeCollection
        {
            get
            {
                if (AddressCollection != null && addressTypeCollection == null)
                {
                    addressTypeCollection = RAddressCollectionPull.GetAddressTypeCollection((decimal)AddressCollection.Owner.TypeID).AccessedToRead;
                }
                return addressTypeCollection;
            }
        }

        /// <summary>
        /// Builds a fresh collection on every read, so each binding refresh gets new template
        /// objects that are not in AddressCollection. Example: types A, B and C, the collection
        /// holds A, and B lacks modify access, which yields one template, for C.
        /// </summary>
        public RAddressCollection PossibleAddresses
        {
            get
            {
                var possibleAddressCollection = new RAddressCollection();
                if (AddressCollection != null)
                {
                    foreach (var addressType in AddressTypeCollection)
                    {
                        // FindByAddressType skips addresses marked Deleted, so a type whose address
                        // is only marked Deleted is offered here again.
                        if (Addresses.FindByAddressType(addressType.Type) == null && addressType.HasUserModifyAccess && addressType.HasUserReadAccess)
                        {
                            var address = new RAddress(true) { AddressType = addressType, Owner = AddressCollection.Owner };
                            possibleAddressCollection.Add(address);
                        }
                    }
                }
                return possibleAddressCollection;
            }
        }

        /// <summary>
        /// The template picked from PossibleAddresses; AddPossibleAddress consumes it and resets it
        /// to null.
        /// </summary>
        public RAddress CurrentPossibleAddress
        {
            get;
            set;
        }

        private bool _addressIsEnabled;
        /// <summary>
        /// Master switch for editing; every button flag combines it with other checks, so all of
        /// them are re-raised.
        /// </summary>
        public bool AddressIsEnabled
        {
            get
            {
                return _addressIsEnabled;
            }
            set
            {
                _addressIsEnabled = value;
                RaisePropertyChanged(() => AddressIsEnabled);
                RaisePropertyChanged(() => AddressSelected);
                RaisePropertyChanged(() => ButtonIsEnabled);
                RaisePropertyChanged(() => AddAddressButtonIsEnabled);
                RaisePropertyChanged(() => DeleteAddressButtonIsEnabled);
            }
        }

        private RContactInfoCollection _contactCollection;
        public RContactInfoCollection ContactCollection
        {
            get
            {
                return _contactCollection;
            }
            set
            {
                _contactCollection = value;
                RaisePropertyChanged(() => ContactCollection);
            }
        }

        #region Счётчики и действия для раздела "Адреса"

        private bool? _isOwnerNonResident;
        /// <summary>
        /// The first non-null value only records a baseline, and only a later different value
        /// clears or restores. Example: null→true records true and changes nothing; true→false
        /// calls RestoreAddress on flagged types; false→true calls ClearAddress(true). Setting null
        /// leaves the baseline alone and only raises the change.
        /// </summary>
        public bool? IsOwnerNonResident
        {
            get
            {
                return _isOwnerNonResident;
            }
            set
            {
                _isOwnerNonResident = value;
                if (AddressCollection != null && _isOwnerNonResident.HasValue)
                {
                    bool needSetCountry = false;
                    if (!lastOwnerNonResidentcy.HasValue)
                    {
                        lastOwnerNonResidentcy = _isOwnerNonResident;
                    }
                    if (lastOwnerNonResidentcy != _isOwnerNonResident)
                    {
                        needSetCountry = true;
                        lastOwnerNonResidentcy = _isOwnerNonResident;
                    }
                    if (needSetCountry)
                    {
                        foreach (var address in AddressCollection)
                        {
                            if (address.AddressType != null)
                            {
                                if (address.AddressType.ClearCountryForNoResident)
                                {
                                    if (_isOwnerNonResident.Value)
                                    {
                                        address.ClearAddress(true);
                                    }
                                    else
                                    {
                                        address.RestoreAddress();
                                    }
                                }
                            }
                        }
                    }
                    RaisePropertyChanged(() => Addresses);
                }

                RaisePropertyChanged(() => IsOwnerNonResident);
            }
        }

        /// <summary>
        /// Each read of PossibleAddresses rebuilds the list, so this getter builds it twice.
        /// </summary>
        public bool AddAddressButtonIsEnabled
        {
            get
            {
                if (PossibleAddresses != null && AddressIsEnabled && PossibleAddresses.Count > 0)
                {
                    return true;
                }
                return false;
            }
        }

        public bool DeleteAddressButtonIsEnabled
        {
            get
            {
                // ButtonIsEnabled is checked first, so with short-circuit evaluation
                // CurrentAddress is known to be non-null before its AddressType is read.
                if (ButtonIsEnabled && CurrentAddress.AddressType.HasUserModifyAccess)
                {
                    return true;
                }
                return false;
            }
        }

        public bool ButtonIsEnabled
        {
            get
            {
                if (CurrentAddress != null && AddressIsEnabled)
                {
                    return true;
                }
                return false;
            }
        }

        public bool SinglAddressIsExpanded
        {
            get
            {
                if (CurrentAddress != null)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// All fourteen parts are sent in one request, joined with '|', and mapped back by
        /// position. The trailing null joins as an empty string, giving 15 parts and 14 separators;
        /// indexes 0–13 are read back. Any exception, such as a reply with fewer parts, is
        /// swallowed, and fields already assigned before the failure keep their new values.
        /// </summary>
        public void TransliterateAddress(RAddress address)
        {
            if (address != null)
            {
                // The adapter is created on first use and reused for later calls.
                if (_getTranslateAdapter == null)
                {
                    _getTranslateAdapter = new RGetTransliteratedTextAdapter();
                }
                try
                {
                    var txtToTranslate = string.Join("|", new string[]{address.Region.Name, address.Region.Type, address.Area.Name, 
                        address.Area.Type, address.City.Name, address.City.Type, address.PopulationAggregate.Name,
                        address.PopulationAggregate.Type, address.Street.Name, address.Street.Type, address.House, 
                        address.Building, address.Structure, address.Apartment, null });
                    var provider = REnvironment.Current.SaveProviderPool.GetProvider();
                    _getTranslateAdapter.TextRus = txtToTranslate;
                    _getTranslateAdapter.Execute(provider);
                    var translatedString = _getTranslateAdapter.TextEng;
                    var translatedValues = translatedString.Split('|');
                    address.Region.Name = translatedValues[0];
                    address.Region.Type = translatedValues[1];
                    address.Area.Name = translatedValues[2];
                    address.Area.Type = translatedValues[3];
                    address.City.Name = translatedValues[4];
                    address.City.Type = translatedValues[5];
                    address.PopulationAggregate.Name = translatedValues[6];
                    address.PopulationAggregate.Type = translatedValues[7];
                    address.Street.Name = translatedValues[8];
                    address.Street.Type = translatedValues[9];
                    address.House = translatedValues[10];
                    address.Building = translatedValues[11];
                    address.Structure = translatedValues[12];
                    address.Apartment = translatedValues[13];
                }
                catch (Exception) { }
            }
        }

        #endregion

        #region Действия с буфером адреса

        /// <summary>
        /// Static, so it is shared by every instance: an address copied in one view model can be
        /// pasted in another.
        /// </summary>
        private static RAddress _objBufferedAddress;

        public static RAddress BufferedAddress
        {
            get
            {
                // Lazily created as a new, empty address, so pasting before any copy still has a
                // source.
                if (_objBufferedAddress == null)
                {
                    _objBufferedAddress = new RAddress();
                    _objBufferedAddress.New = true;
                }
                return _objBufferedAddress;
            }
            set
            {
                _objBufferedAddress = value;
            }
        }

        /// <summary>
        /// Each read creates a new command object around the same method.
        /// </summary>
        public System.Windows.Input.ICommand CopyAddressToBufferCommand
        {
            get
            {
                return new RDelegateCommand(() => { CopyAddressToBuffer(); });
            }
        }

        public void CopyAddressToBuffer()
        {
            if (CurrentAddress != null)
            {
                // Without a selection both copy directions do nothing, and neither raises a
                // property change here.
                BufferedAddress.CopyFromAddress(CurrentAddress);
            }
        }

        public System.Windows.Input.ICommand CopyAddressFromBufferCommand
        {
            get
            {
                return new RDelegateCommand(() => { CopyAddressFromBuffer(); });
            }
        }

        public void CopyAddressFromBuffer()
        {
            if (CurrentAddress != null)
            {
                CurrentAddress.CopyFromAddress(BufferedAddress);
            }
        }

        #endregion

        public void ClearAddress()
        {
            if (CurrentAddress != null)
            {
                CurrentAddress.ClearAddress();
            }
            // Raised even when nothing is selected, so bindings to the selection re-read it after
            // the clear.
            RaisePropertyChanged(() => CurrentAddress);
        }

        /// <summary>
        /// Same condition as DeleteAddressButtonIsEnabled, but reads the backing field directly.
        /// </summary>
        public bool AddressSelected
        {
            get
            {
                if (AddressIsEnabled && currentAddress != null && currentAddress.AddressType.HasUserModifyAccess)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Does nothing unless a template was picked. needSetCountry ends up true only when the
        /// owner is flagged non-resident.
        /// </summary>
        public void AddPossibleAddress()
        {
            if (CurrentPossibleAddress != null)
            {
                bool needSetCountry = false;
                if (IsOwnerNonResident != null)
                {
                    needSetCountry = IsOwnerNonResident.HasValue ? IsOwnerNonResident.Value : false;
                }
                bool alreadyExist = false;
                // Every Deleted address of the chosen type is revived in place rather than added
                // again, and the template is then discarded. The non-resident clear runs after
                // GenerateInfo, so it acts on the filled-in address.
                foreach (var address in AddressCollection)
                {
                    if (address.Deleted && address.AddressType.Type == CurrentPossibleAddress.AddressType.Type)
                    {
                        address.Deleted = false;
                        address.ClearAddress();
                        GenerateInfo(address);
                        if (needSetCountry && address.AddressType.ClearCountryForNoResident)
                        {
                            address.ClearAddress(true);                            
                        }
                        alreadyExist = true;
                    }
                }
                // With no deleted match, the template itself is filled in and appended.
                if (alreadyExist == false)
                {
                    GenerateInfo(CurrentPossibleAddress);
                    if (needSetCountry && CurrentPossibleAddress.AddressType.ClearCountryForNoResident)
                    {
                        CurrentPossibleAddress.ClearAddress(true);
                    }
                    AddressCollection.Add(CurrentPossibleAddress);
                }
                // Loops over the raw collection and selects the last address of the chosen type in
                // collection order.
                foreach (var address in Addresses)
                {
                    if (address.AddressType.Type == CurrentPossibleAddress.AddressType.Type)
                    {
                        CurrentAddress = address;
                    }
                }
                CurrentPossibleAddress = null;
                RaisePropertyChanged(() => PossibleAddresses);
                RaisePropertyChanged(() => AddAddressButtonIsEnabled);
                // The filter is reapplied so the revived or added address becomes visible in the
                // view.
                InitFilterDeleted();
                RaisePropertyChanged(() => Addresses);
            }
        }

        /// <summary>
        /// Fills country, region, area, city and settlement with placeholder names. Each comes from
        /// the first item of its user collection; an empty collection makes First throw, and
        /// nothing here catches that. Addresses whose type uses the English language are then
        /// transliterated.
        /// </summary>
        private void GenerateInfo(RAddress address)
        {
            //Ставим непустыми нужные классификаторы
            address.Country = RCountry.ResidentCountry;
            address.Region.Name = RUserCollectionPull.GetUserCollection(RUserCollectionTypes.NoInfoRegionOrCity).First<IStandardCollectionItem>().Name;
            address.Region.Type = RUserCollectionPull.GetUserCollection(RUserCollectionTypes.NoInfoRegionOrCityType).First<IStandardCollectionItem>().Name;
            address.Area.Name = RUserCollectionPull.GetUserCollection(RUserCollectionTypes.NoInfoArea).First<IStandardCollectionItem>().Name;
            address.Area.Type = RUserCollectionPull.GetUserCollection(RUserCollectionTypes.NoInfoAreaType).First<IStandardCollectionItem>().Name;
            address.City.Name = RUserCollectionPull.GetUserCollection(RUserCollectionTypes.NoInfoCity).First<IStandardCollectionItem>().Name;
            address.City.Type = RUserCollectionPull.GetUserCollection(RUserCollectionTypes.NoInfoCityType).First<IStandardCollectionItem>().Name;
            address.PopulationAggregate.Name = RUserCollectionPull.GetUserCollection(RUserCollectionTypes.NoInfoPlace).First<IStandardCollectionItem>().Name;
            address.PopulationAggregate.Type = RUserCollectionPull.GetUserCollection(RUserCollectionTypes.NoInfoPlaceType).First<IStandardCollectionItem>().Name;

            //Если на языке, где адрес заполняется только латиницей, то применим транслитератор
            if (address.AddressType.LanguageCountry == LanguageCountryName.LangEnglish)
            {
                TransliterateAddress(address);
            }
        }

        public System.Windows.Input.ICommand DeleteAddressCommand
        {
            get
            {
                return new RDelegateCommand(() => { DeleteAddress(); });
            }
        }

        /// <summary>
        /// A soft delete: the address stays in the collection and is saved later with its Deleted
        /// mark. The filter is reapplied before the selection is cleared, so the view drops the
        /// item. Its type then reappears among the possible addresses.
        /// </summary>
        public void DeleteAddress()
        {
            if (CurrentAddress != null)
            {
                CurrentAddress.Deleted = true;
                InitFilterDeleted();
                CurrentAddress = null;
                RaisePropertyChanged(() => Addresses);
                RaisePropertyChanged(() => PossibleAddresses);
                RaisePropertyChanged(() => AddAddressButtonIsEnabled);
                RaisePropertyChanged(() => DeleteAddressButtonIsEnabled);
            }
        }
        /// <summary>
        /// The default view is one per collection object, so this filter applies to every binding
        /// that uses the collection's default view.
        /// </summary>
        private ICollectionView view;
        private RGetTransliteratedTextAdapter _getTranslateAdapter;

        private void InitFilterDeleted()
        {
            // With no collection set, no view is returned and no filter is attached.
            view = CollectionViewSource.GetDefaultView(AddressCollection);
            if (view != null)
            {
                view.Filter = FilterDeleted;
            }
        }

        /// <summary>
        /// The argument is the item the view is testing, not the selection field of the same name.
        /// </summary>
        private bool FilterDeleted(object currentAddress)
        {
            RAddress address = currentAddress as RAddress;
            return address != null && !address.Deleted && address.AddressType != null && address.AddressType.HasUserReadAccess;
        }

        /// <summary>
        /// Baseline for IsOwnerNonResident. AddressesChanged resets it, so the next non-null value
        /// becomes the new baseline instead of triggering a clear or restore.
        /// </summary>
        private bool? lastOwnerNonResidentcy = null;
        public void AddressesChanged()
        {
            lastOwnerNonResidentcy = null;
        }
    }
}
