/*
 * Lets the user pick an address from a hierarchical reference book with six cascading lists for
 * levels 0 to 5 (country, region, area, city, population aggregate, street). The lists can be
 * filled by choosing level by level or from a search result that sets them top-down.
 * ReferenceBookTypeID drives everything: its change callback stores it in a field, drops the
 * cached root and country list and re-raises the visibility flags. Each Selected setter above
 * street calls ReloadBookReference with its own level. That method loads the chosen element's
 * children, sorts them by level and refills every list below through CloneAndSort. Each reload,
 * and the street setter, ends in SetSelectedReferenceBookElement, which publishes the lowest
 * visible non-blank choice.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using QUARATOR.Business.Address.ReferenceBooks;
using QUARATOR.View.Core;
using QUARATOR.View.RAddressMetadata;

namespace QUARATOR.Address.DALDAVEL
{
    public partial class AddressSelectFromReferenceBookView : RObservableContentControl
    {
        #region Dependency properties

        /// <summary>
        /// The change callback is what resets the cached type-dependent state, so any new type ID,
        /// including a change back to 0, goes through DependencyPropertyUpdated.
        /// </summary>
        public static readonly DependencyProperty ReferenceBookTypeIDProperty = DependencyProperty.Register("ReferenceBookTypeID", typeof(long), typeof(AddressSelectFromReferenceBookView), new PropertyMetadata(new PropertyChangedCallback(DependencyPropertyUpdated)));
        public long ReferenceBookTypeID
        {
            get { return (long)GetValue(ReferenceBookTypeIDProperty); }
            set { SetValue(ReferenceBookTypeIDProperty, value); }
        }

        /// <summary>
        /// Registered without a callback: it is an output, written only by
        /// SetSelectedReferenceBookElement, and setting it from outside triggers no reload.
        /// </summary>
        public static readonly DependencyProperty SelectedReferenceBookElementProperty = DependencyProperty.Register("SelectedReferenceBookElement", typeof(RAddressReferenceBookElement), typeof(AddressSelectFromReferenceBookView));
        public RAddressReferenceBookElement SelectedReferenceBookElement
        {
            get { return (RAddressReferenceBookElement)GetValue(SelectedReferenceBookElementProperty); }
            set { SetValue(SelectedReferenceBookElementProperty, value); }
        }
        
        #endregion

        #region Dependency property changed

        // on remark certain dependency properties update the view
        private static void DependencyPropertyUpdated(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as AddressSelectFromReferenceBookView;
            if (control != null)
            {
                // The getters below read this field rather than calling GetValue, so it must be
                // refreshed before any notification is raised.
                control.referenceBookTypeID = control.ReferenceBookTypeID;
                // Clearing both caches makes the next read of ReferenceBookCountries rebuild the
                // list from a freshly loaded root for the new type.
                control.referenceBookCountries = null;
                control.referenceBookRootElement = null;
                // For a negative ID the notification is still raised, but the getters check for a
                // positive value and so return null.
                if (control.referenceBookTypeID != 0)
                {
                    control.RaisePropertyChanged("ReferenceBookCountries");
                }
                // Dropping the cached address type makes the Show flags, re-raised next, read the
                // fill modes of the new type, or all report true when the type ID is not positive.
                control.referenceBookAddressType = null;
                control.RaisePropertyChanged("ShowCountry");
                control.RaisePropertyChanged("ShowRegion");
                control.RaisePropertyChanged("ShowArea");
                control.RaisePropertyChanged("ShowCity");
                control.RaisePropertyChanged("ShowPopulationAggregate");
                control.RaisePropertyChanged("ShowStreet");
            }
        }

        #endregion

        #region Find Reference Book Address
        /// <summary>
        /// The search row the user picked last; it is kept only so the setter can hand its ID to
        /// SetSelectedAddress.
        /// </summary>
        private QUARATOR.Collection.RStandardCollectionItem selectedSearchAddress = null;
        RFindReferenceBookAddressesService searchAddressesAdapter = null;
        public RFindReferenceBookAddressesService SearchAddressesAdapter
        {
            get
            {
                if (searchAddressesAdapter == null)
                {
                    // Created on first use and then reused for every search, so each search button
                    // click loads through this same instance.
                    searchAddressesAdapter = new RFindReferenceBookAddressesService(685);
                }
                return searchAddressesAdapter;
            }
        }

        QUARATOR.Collection.RStandardCollection searchResults = null;
        public QUARATOR.Collection.RStandardCollection SearchResults
        {
            get
            {
                if (searchResults == null)
                {
                    // Created empty so a binding has something to show before any search;
                    // FindAddressesButton_Click later swaps in a new instance.
                    searchResults = new QUARATOR.Collection.RStandardCollection();
                }
                return searchResults;
            }
        }

        public QUARATOR.Collection.RStandardCollectionItem SelectedSearchAddress
        {
            get
            {
                return selectedSearchAddress;
            }
            set
            {
                selectedSearchAddress = value;
                // Setting null only clears the field and notifies; the cascading lists and
                // selections keep what they held.
                if (selectedSearchAddress != null)
                {
                    SetSelectedAddress();
                }
                RaisePropertyChanged("SelectedSearchAddress");
            }
        }
        void SetSelectedAddress()
        {
            // The same SelectedReferenceBookAddress object is reused: it is marked new, given the
            // search row's ID and reloaded, so bindings to it see the new data after the
            // notification.
            SelectedReferenceBookAddress.New = true;
            SelectedReferenceBookAddress.ID = (decimal)selectedSearchAddress.ID;
            SelectedReferenceBookAddress.Load();
            RaisePropertyChanged("SelectedReferenceBookAddress");
            
            // Collects the chosen element and its ancestors lowest-first. For example, a street
            // gives [street, population aggregate, city, area, region, country] when every level
            // is present.
            RAddressReferenceBookCollection elements = new RAddressReferenceBookCollection();
            RAddressReferenceBookElement element = SelectedReferenceBookAddress;
            elements.Add(element);

            // The walk stops at level 0 or at the first element with no parent, so a chain that is
            // broken above still yields its lower part.
            while (element.Level.ID != 0)
            {
                RAddressReferenceBookElement parentElement = element.ParentElement;
                if (parentElement == null)
                {
                    break;
                }
                elements.Add(parentElement);
                element = parentElement;
            }
            // The loop runs from the top ancestor down, because each Selected setter reloads the
            // lists below it, and the next level's FindByID needs those lists filled. With the
            // example chain, country is set first, which fills the region list where the region is
            // then found, and so on.
            for (int i = elements.Count - 1; i >= 0; i--)
            {
                if (elements[i].Level.ID == 0)
                {
                    // Each element is replaced by the matching object from the bound list, so the
                    // selection is an instance that the list actually holds. Levels missing from
                    // the chain are not assigned here and keep their earlier value.
                    elements[i] = ReferenceBookCountries.FindByID(elements[i].ID);
                    SelectedCountry = elements[i];
                }
                else if (elements[i].Level.ID == 1)
                {
                    elements[i] = ReferenceBookRegions.FindByID(elements[i].ID);
                    SelectedRegion = elements[i];
                }
                else if (elements[i].Level.ID == 2)
                {
                    elements[i] = ReferenceBookAreas.FindByID(elements[i].ID);
                    SelectedArea = elements[i];
                }
                else if (elements[i].Level.ID == 3)
                {
                    elements[i] = ReferenceBookCities.FindByID(elements[i].ID);
                    SelectedCity = elements[i];
                }
                else if (elements[i].Level.ID == 4)
                {
                    elements[i] = ReferenceBookPopulationAggregates.FindByID(elements[i].ID);
                    SelectedPopulationAggregate = elements[i];
                }
                else if (elements[i].Level.ID == 5)
                {
                    elements[i] = ReferenceBookStreets.FindByID(elements[i].ID);
                    SelectedStreet = elements[i];
                }
            }
        }
        /// <summary>
        /// Returns true only while a search row is selected.
        /// </summary>
        bool CanSetSelectedAddress()
        {
            if (SelectedSearchAddress == null)
                return false;
            return true;

        }

        /// <summary>
        /// Finds the reference book's addresses by the typed part of a name and offers them in a
        /// new list, so the bound list shows them.
        /// </summary>
        private void FindAddressesButton_Click(object sender, RoutedEventArgs e)
        {
            // A new collection is made instead of clearing the old one, so the raised
            // SearchResults notification is what makes bindings switch to the new results.
            searchResults = new QUARATOR.Collection.RStandardCollection();
            searchResults.Load(SearchAddressesAdapter);
            RaisePropertyChanged("SearchResults");
        }
        #endregion Find Reference Book Address

        #region Reference book element selection

        /// <summary>
        /// Copy of ReferenceBookTypeID kept by the change callback; while it is 0 no root,
        /// countries or address type are loaded.
        /// </summary>
        long referenceBookTypeID = 0;

        public QUARATOR.Business.Address.RAddressType ReferenceBookAddressType
        {
            get
            {
                // Built lazily only for a positive type ID; with none, this stays null and every
                // Show flag below reports true.
                if (referenceBookAddressType == null && referenceBookTypeID > 0)
                {
                    referenceBookAddressType = new QUARATOR.Business.Address.RAddressType((decimal)referenceBookTypeID, 1);
                }
                return referenceBookAddressType;
            }
        }
        QUARATOR.Business.Address.RAddressType referenceBookAddressType = null;

        public bool ShowCountry
        {
            get
            {
                if (ReferenceBookAddressType == null)
                    return true;

                // A level is shown unless the type's fill mode for that level is Disabled; the
                // five flags below follow the same rule for their own level.
                return ReferenceBookAddressType.FillModeCountry != QUARATOR.Business.Address.AddressFieldFillingMode.Disabled;
            }
        }
        public bool ShowRegion
        {
            get
            {
                if (ReferenceBookAddressType == null)
                    return true;

                return ReferenceBookAddressType.FillModeRegion != QUARATOR.Business.Address.AddressFieldFillingMode.Disabled;
            }
        }
        public bool ShowArea
        {
            get
            {
                if (ReferenceBookAddressType == null)
                    return true;

                return ReferenceBookAddressType.FillModeArea != QUARATOR.Business.Address.AddressFieldFillingMode.Disabled;
            }
        }
        public bool ShowCity
        {
            get
            {
                if (ReferenceBookAddressType == null)
                    return true;

                return ReferenceBookAddressType.FillModeCity != QUARATOR.Business.Address.AddressFieldFillingMode.Disabled;
            }
        }
        public bool ShowPopulationAggregate
        {
            get
            {
                if (ReferenceBookAddressType == null)
                    return true;

                return ReferenceBookAddressType.FillModePopulationAggregate != QUARATOR.Business.Address.AddressFieldFillingMode.Disabled;
            }
        }
        public bool ShowStreet
        {
            get
            {
                if (ReferenceBookAddressType == null)
                    return true;

                return ReferenceBookAddressType.FillModeStreet != QUARATOR.Business.Address.AddressFieldFillingMode.Disabled;
            }
        }

        public QUARATOR.Business.Address.ReferenceBooks.RAddressReferenceBookElement SelectedReferenceBookAddress
        {
            get 
            {
                // Never returns null: a new element marked as new stands in until a search result
                // is loaded into it.
                if (selectedReferenceBookAddress == null)
                {
                    selectedReferenceBookAddress = new RAddressReferenceBookElement();
                    selectedReferenceBookAddress.New = true;
                }
                return selectedReferenceBookAddress; 
            }
            set
            {
                selectedReferenceBookAddress = value;
                RaisePropertyChanged("SelectedReferenceBookAddress");
            }
        }
        RAddressReferenceBookElement selectedReferenceBookAddress = null;
        RAddressReferenceBookElement referenceBookRootElement = null;

        /// <summary>
        /// Loaded once per type ID, and only for a positive type ID, by asking for the element with ID -1 of
        /// this type. The root is kept only when exactly one row comes back; otherwise it stays
        /// null, and a later read tries again.
        /// </summary>
        RAddressReferenceBookElement ReferenceBookRootElement
        {
            get
            {
                // Skipping the load when the cache is already set means the root is fetched once
                // per type ID, since the change callback clears this field.
                if (referenceBookRootElement == null && referenceBookTypeID > 0)
                {
                    RAddressReferenceBookElement rootAddressReferenceBookElement = new QUARATOR.Business.Address.ReferenceBooks.RAddressReferenceBookElement();
                    rootAddressReferenceBookElement.New = true;
                    rootAddressReferenceBookElement.TypeID = referenceBookTypeID;
                    rootAddressReferenceBookElement.ID = -1;
                    RAddressReferenceBookCollection rootAddressReferenceBookCollection = new RAddressReferenceBookCollection(rootAddressReferenceBookElement);
                    rootAddressReferenceBookCollection.Load();
                    if (rootAddressReferenceBookCollection.Count == 1)
                    {
                        referenceBookRootElement = rootAddressReferenceBookCollection[0];
                    }
                }
                return referenceBookRootElement;
            }
        }

        RAddressReferenceBookElement emptyReferenceBookElement = null;
        /// <summary>
        /// A single shared blank row put at the head of every non-empty lower list. Because it is
        /// one object, the checks in this file compare the current selections against this same
        /// instance to tell "nothing chosen" from a real element.
        /// </summary>
        RAddressReferenceBookElement EmptyReferenceBookElement
        {
            get
            {
                if (emptyReferenceBookElement == null)
                {
                    emptyReferenceBookElement = new QUARATOR.Business.Address.ReferenceBooks.RAddressReferenceBookElement();
                    emptyReferenceBookElement.New = true;
                    emptyReferenceBookElement.ID = 0;
                    emptyReferenceBookElement.Name = String.Empty;
                }
                return emptyReferenceBookElement;
            }
        }

        public RAddressReferenceBookCollection ReferenceBookCountries
        {
            get
            {
                // Built once per type ID, from the root's children, skipping state 2 and
                // sorted by name. Unlike the lower lists, it gets no blank row.
                if (referenceBookCountries == null && referenceBookTypeID > 0)
                {
                    // The countries are the root's children, so with no root loaded for the type
                    // the list is built from whatever that collection yields.
                    RAddressReferenceBookCollection addressReferenceBookCollection = new RAddressReferenceBookCollection(ReferenceBookRootElement);
                    addressReferenceBookCollection.Load();
                    // select only elements that are not deleted
                    IOrderedEnumerable<RAddressReferenceBookElement> orderedAddressReferenceBookCollection = addressReferenceBookCollection.Where(item => item.State.ApplicationStateID != 2).OrderBy(item => item.Name);
                    // The filtered and sorted sequence is copied into a new collection, which
                    // stays fixed until the type ID changes.
                    referenceBookCountries = new RAddressReferenceBookCollection(orderedAddressReferenceBookCollection);
                }
                return referenceBookCountries;
            }
        }
        RAddressReferenceBookCollection referenceBookCountries = null;

        public RAddressReferenceBookElement SelectedCountry
        {
            get
            {
                return selectedCountry;
            }
            set
            {
                selectedCountry = value;
                RaisePropertyChanged("SelectedCountry");
                // Level 0 means every list from regions down is rebuilt from the new country's
                // children.
                ReloadBookReference(selectedCountry, 0);
            }
        }
        QUARATOR.Business.Address.ReferenceBooks.RAddressReferenceBookElement selectedCountry = null;

        public RAddressReferenceBookCollection ReferenceBookRegions
        {
            get
            {
                // Created once and never replaced: ReloadBookReference clears and refills this
                // same instance, and no property change is raised for it, so bindings keep
                // pointing at it. The other lower lists work the same way.
                if (referenceBookRegions == null)
                {
                    referenceBookRegions = new RAddressReferenceBookCollection();
                }
                return referenceBookRegions;
            }
        }
        QUARATOR.Business.Address.ReferenceBooks.RAddressReferenceBookCollection referenceBookRegions = null;
        
        public RAddressReferenceBookElement SelectedRegion
        {
            get
            {
                return selectedRegion;
            }
            set
            {
                selectedRegion = value;
                RaisePropertyChanged("SelectedRegion");
                // Level 1 rebuilds the area, city, population aggregate and street lists; region
                // and country lists stay as they are.
                ReloadBookReference(selectedRegion, 1);
            }
        }
        QUARATOR.Business.Address.ReferenceBooks.RAddressReferenceBookElement selectedRegion = null;

        public RAddressReferenceBookCollection ReferenceBookAreas
        {
            get
            {
                if (referenceBookAreas == null)
                {
                    referenceBookAreas = new RAddressReferenceBookCollection();
                }
                return referenceBookAreas;
            }
        }
        QUARATOR.Business.Address.ReferenceBooks.RAddressReferenceBookCollection referenceBookAreas = null;

        public RAddressReferenceBookElement SelectedArea
        {
            get
            {
                return selectedArea;
            }
            set
            {
                selectedArea = value;
                RaisePropertyChanged("SelectedArea");
                // Level 2 rebuilds the lists for cities and below.
                ReloadBookReference(selectedArea, 2);
            }
        }
        QUARATOR.Business.Address.ReferenceBooks.RAddressReferenceBookElement selectedArea = null;

        public RAddressReferenceBookCollection ReferenceBookCities
        {
            get
            {
                if (referenceBookCities == null)
                {
                    referenceBookCities = new RAddressReferenceBookCollection();
                }
                return referenceBookCities;
            }
        }
        QUARATOR.Business.Address.ReferenceBooks.RAddressReferenceBookCollection referenceBookCities = null;

        public RAddressReferenceBookElement SelectedCity
        {
            get
            {
                return selectedCity;
            }
            set
            {
                selectedCity = value;
                RaisePropertyChanged("SelectedCity");
                // Level 3 rebuilds the population aggregate and street lists.
                ReloadBookReference(selectedCity, 3);
            }
        }
        QUARATOR.Business.Address.ReferenceBooks.RAddressReferenceBookElement selectedCity = null;

        public RAddressReferenceBookCollection ReferenceBookPopulationAggregates
        {
            get
            {
                if (referenceBookPopulationAggregates == null)
                {
                    referenceBookPopulationAggregates = new RAddressReferenceBookCollection();
                }
                return referenceBookPopulationAggregates;
            }
        }
        QUARATOR.Business.Address.ReferenceBooks.RAddressReferenceBookCollection referenceBookPopulationAggregates = null;

        public RAddressReferenceBookElement SelectedPopulationAggregate
        {
            get
            {
                return selectedPopulationAggregate;
            }
            set
            {
                selectedPopulationAggregate = value;
                RaisePropertyChanged("SelectedPopulationAggregate");
                // Level 4 rebuilds only the street list.
                ReloadBookReference(selectedPopulationAggregate, 4);
            }
        }
        QUARATOR.Business.Address.ReferenceBooks.RAddressReferenceBookElement selectedPopulationAggregate = null;

        public RAddressReferenceBookCollection ReferenceBookStreets
        {
            get
            {
                if (referenceBookStreets == null)
                {
                    referenceBookStreets = new RAddressReferenceBookCollection();
                }
                return referenceBookStreets;
            }
        }
        QUARATOR.Business.Address.ReferenceBooks.RAddressReferenceBookCollection referenceBookStreets = null;

        public RAddressReferenceBookElement SelectedStreet
        {
            get
            {
                return selectedStreet;
            }
            set
            {
                // Street is the lowest level, so nothing below it is reloaded. This setter only
                // recomputes SelectedReferenceBookElement.
                selectedStreet = value;
                RaisePropertyChanged("SelectedStreet");
                SetSelectedReferenceBookElement();
            }
        }
        QUARATOR.Business.Address.ReferenceBooks.RAddressReferenceBookElement selectedStreet = null;

        private void ReloadBookReference(RAddressReferenceBookElement currentElement, int currentlevel)
        {
            // Fresh buckets for each level below; if nothing is loaded they stay empty, so a null
            // selection empties every list below currentlevel.
            RAddressReferenceBookCollection regionCollection = new QUARATOR.Business.Address.ReferenceBooks.RAddressReferenceBookCollection();
            RAddressReferenceBookCollection areaCollection = new QUARATOR.Business.Address.ReferenceBooks.RAddressReferenceBookCollection();
            RAddressReferenceBookCollection cityCollection = new QUARATOR.Business.Address.ReferenceBooks.RAddressReferenceBookCollection();
            RAddressReferenceBookCollection populationAggregateCollection = new QUARATOR.Business.Address.ReferenceBooks.RAddressReferenceBookCollection();
            RAddressReferenceBookCollection streetCollection = new QUARATOR.Business.Address.ReferenceBooks.RAddressReferenceBookCollection();

            // parent element
            if (currentElement != null && referenceBookTypeID> 0)
            {
                // Picking the blank row means the lists below should reflect the nearest real
                // choice above. The loop walks upward from the level just above, and the first
                // non-blank selection becomes the parent and its level the new currentlevel. For
                // example, blank chosen in City (level 3) with a blank area and a chosen region
                // gives the region at level 1, so areas, cities and lower lists are refilled from
                // that region.
                if (currentElement == EmptyReferenceBookElement)
                {
                    // \u043d\u0430\u043f\u0440\u0430\u0432\u043b\u0435\u043d\u0438\u0435 \u043e\u0442 currentlevel \u043a 0 \u043f\u043e\u0438\u0441\u043a \u043f\u043e\u043b\u0435\u0439 \u0441 \u043d\u0435\u043f\u0443\u0441\u0442\u044b\u043c\u0438 \u0434\u0430\u043d\u043d\u044b\u043c\u0438
                    for (int i = currentlevel - 1; i >= 0; i--)
                    {
                        // Select street/population aggregate
                        if (i == 4)
                        {
                            // Each branch below only matches its own i, so at most one level is
                            // checked per pass of the loop, and break leaves the loop at the first
                            // hit.
                            if (SelectedPopulationAggregate != null)
                            {
                                if (SelectedPopulationAggregate != EmptyReferenceBookElement)
                                {
                                    currentElement = SelectedPopulationAggregate;
                                    currentlevel = 4;
                                    break;
                                }
                            }
                        }
                        // Select city
                        if (i == 3)
                        {
                            if (SelectedCity != null)
                            {
                                if (SelectedCity != EmptyReferenceBookElement)
                                {
                                    currentElement = SelectedCity;
                                    currentlevel = 3;
                                    break;
                                }
                            }
                        }
                        // Select area/village
                        if (i == 2)
                        {
                            if (SelectedArea != null)
                            {
                                if (SelectedArea != EmptyReferenceBookElement)
                                {
                                    currentElement = SelectedArea;
                                    currentlevel = 2;
                                    break;
                                }
                            }
                        }
                        // Select region
                        if (i == 1)
                        {
                            if (SelectedRegion != null)
                            {
                                if (SelectedRegion != EmptyReferenceBookElement)
                                {
                                    currentElement = SelectedRegion;
                                    currentlevel = 1;
                                    break;
                                }

                            }
                        }
                        // Select country
                        if (i == 0)
                        {
                            if (SelectedCountry != null)
                            {
                                if (SelectedCountry != EmptyReferenceBookElement)
                                {
                                    currentElement = SelectedCountry;
                                    currentlevel = 0;
                                    break;
                                }

                            }
                        }
                    }
                }
                // Loads the direct children of the parent. They can belong to several levels, so a
                // region holding both areas and cities fills both buckets.
                RAddressReferenceBookCollection parentReferenceBookCollection = new RAddressReferenceBookCollection(currentElement);
                parentReferenceBookCollection.Load();
                foreach (RAddressReferenceBookElement e in parentReferenceBookCollection)
                {
                    // Children in application state 2 are skipped, the same filter the country
                    // list uses.
                    if (e.State.ApplicationStateID == 2)
                        continue;
                    // Children at level 0 or at any level outside 1 to 5 fall through every branch
                    // and are dropped.
                    decimal level = (decimal)e.Level.ID;
                    if (level == 1)
                    {
                        regionCollection.Add(e);
                    }
                    else if (level == 2)
                    {
                        areaCollection.Add(e);
                    }
                    else if (level == 3)
                    {
                        cityCollection.Add(e);
                    }
                    else if (level == 4)
                    {
                        populationAggregateCollection.Add(e);
                    }
                    else if (level == 5)
                    {
                        streetCollection.Add(e);
                    }
                }
            }
            // regions
            if (currentlevel < 1)
            {
                // clone and sort
                CloneAndSort(regionCollection, ReferenceBookRegions);
            }

            // areas
            if (currentlevel < 2)
            {
                // clone and sort
                CloneAndSort(areaCollection, ReferenceBookAreas);
            }

            // cities
            if (currentlevel < 3)
            {
                // clone and sort
                CloneAndSort(cityCollection, ReferenceBookCities);
            }

            // population aggregates
            if (currentlevel < 4)
            {
                // clone and sort
                CloneAndSort(populationAggregateCollection, ReferenceBookPopulationAggregates);
            }

            // streets
            if (currentlevel < 5)
            {
                // clone and sort
                CloneAndSort(streetCollection, ReferenceBookStreets);
            }

            // Runs on every reload, even when nothing was loaded, so the published element always
            // matches the current selections.
            SetSelectedReferenceBookElement();
        }

        private void CloneAndSort(RAddressReferenceBookCollection first, RAddressReferenceBookCollection result)
        {
            // Orders the source by name, then empties the bound target and refills it. For
            // example, [B, A] becomes [blank, A, B], and an empty source leaves the target empty
            // with no blank row.
            IOrderedEnumerable<RAddressReferenceBookElement> ordered = first.OrderBy(item => item.Name);
            result.Clear();
            if (ordered.Count() > 0)
            {
                // The blank row is the same shared instance in every list, so choosing it anywhere
                // is recognised by the checks in ReloadBookReference and
                // SetSelectedReferenceBookElement.
                result.Add(EmptyReferenceBookElement);
            }
            foreach (RAddressReferenceBookElement e in ordered)
            {
                result.Add(e);
            }
        }

        private void SetSelectedReferenceBookElement()
        {
            // Checks levels from street up to country, and the first visible, non-null, non-blank
            // selection wins. For example, a blank street with a hidden population aggregate and a
            // chosen city publishes the city. Hidden levels are passed over even when something is
            // selected there.
            RAddressReferenceBookElement set = null;
            // selected element (lowest level)
            if (ShowStreet && SelectedStreet != null)
            {
                if (SelectedStreet != EmptyReferenceBookElement)
                {
                    set = SelectedStreet;
                }
            }
            if (set == null && ShowPopulationAggregate && SelectedPopulationAggregate != null)
            {
                if (SelectedPopulationAggregate != EmptyReferenceBookElement)
                {
                    set = SelectedPopulationAggregate;
                }
            }
            if (set == null && ShowCity && SelectedCity != null)
            {
                if (SelectedCity != EmptyReferenceBookElement)
                {
                    set = SelectedCity;
                }
            }
            if (set == null && ShowArea && SelectedArea != null)
            {
                if (SelectedArea != EmptyReferenceBookElement)
                {
                    set = SelectedArea;
                }
            }
            if (set == null && ShowRegion && SelectedRegion != null)
            {
                if (SelectedRegion != EmptyReferenceBookElement)
                {
                    set = SelectedRegion;
                }
            }
            if (set == null && ShowCountry && SelectedCountry != null)
            {
                if (SelectedCountry != EmptyReferenceBookElement)
                {
                    set = SelectedCountry;
                }
            }
            // Null when no visible level has a real choice.
            SelectedReferenceBookElement = set;
        }
        #endregion

        #region Constructor

        public AddressSelectFromReferenceBookView()
        {
            // Loads the XAML-defined content; no lists are loaded until ReferenceBookTypeID is set
            // to a positive value.
            this.InitializeComponent();
        }
        #endregion
    }
}
