/*
 * A phase view model for creating, editing or viewing a precious-metal bar, driven by the work
 * mode of its RBarOfPreciousMetalActivity. OnInitialize either builds a new bar with default
 * values or loads an existing one, and then subscribes to the bar's PropertyChanged event. OnClose
 * removes that subscription and, in New mode, passes the bar's ID back to the activity. Flags
 * derived from the work mode are computed on first read and cached in nullable fields. The bar's
 * material selects a list of ligature templates, and the chosen template sets the bar's labelling
 * mass and label. A change of material clears that chosen template. Saving is delegated to the bar
 * itself. Validation reports errors from two correctness flags that other code sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUARATOR.AddressService.RWS.Applications.ValueConverters;
using QUARATOR.BusinessFactory;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Activity.Core;
using QUARATOR.CoreActivities.Applications.RoleDescriptors;
using QUARATOR.ViewModel.Core;
using QUARATOR.Financial.DALDAVEL.Applications.Activities;
using WorkModeType = QUARATOR.Financial.DALDAVEL.Applications.Activities.WorkModeType;
using QUARATOR.AddressService.RWS.Applications.ViewModels;
using QUARATOR.CoreActivities.Applications.Services;
using QUARATOR.Core;
using QUARATOR.Core.Unity;
using QUARATOR.ViewModel.Core.BusinessCollectionWindow;
using QUARATOR.WindowsServices;
using QUARATOR.Business.Money;
using QUARATOR.AddressService.RWS.Applications.Services;
using QUARATOR.Business.Address;
using QUARATOR.TypeManager;
using QUARATOR.Interfaces;
using QUARATOR.BankDocument.RWS.Applications.ViewModels;
using QUARATOR.XamlControls.Services;
using QUARATOR.XamlControls;
using System.ComponentModel;
using QUARATOR.Financial.DALDAVEL.Applications.Views.Dialogs;
using QUARATOR.Business.Financial;

namespace QUARATOR.Financial.DALDAVEL.Applications.ViewModels
{
    public class RBarOfPreciousMetalViewModel : RBaseEditablePhaseViewModel
    {
        //variables
        private RBarOfPreciousMetal objBarOfPreciousMetal = null;
        /// <summary>
        /// The nullable caches use null to mean "not yet computed"; each getter fills its cache
        /// once from the activity's work mode and then reuses it.
        /// </summary>
        private bool? bIsEditable = null;
        /// <summary>
        /// These flags start as false, so OnValidate reports the year and hallmark errors until
        /// something sets the flag to true through its setter.
        /// </summary>
        private bool bIsMadeYearCorrect = false;
        private bool bIsHallmarkCorrect = false;
        private bool? bIsNewBarOfPreciousMetal = null;
        /// <summary>
        /// This flag is set to false only when the activity supplies a material;
        /// IsMaterialComboEnabled treats null as true.
        /// </summary>
        private bool? bIsMaterialComboEnabled = null;
        private bool? bIsNewOrEditBarOfPreciousMetal = null;
        IList<ICountry> objCountries = null;

        public RBarOfPreciousMetalViewModel(IActivity activity)
            : base(activity)
        { }

        #region Methods
        protected override void OnInitialize()
        {
            RBarOfPreciousMetalActivity objActivity = (RBarOfPreciousMetalActivity)this.Activity;
            base.UseStandardUserConfirmFramework = true;
            this.ConfirmQuestionOnOk = true;

            if (objActivity.WorkMode == WorkModeType.New)
            {
                // The new bar requires the activity's BarOfPreciousMetalOwnerID and
                // BarOfPreciousMetalOwnerTypeID to have values, because .Value throws on a null
                // nullable.
                objBarOfPreciousMetal = RBusinessObjectFactory.Current.CreateObject(objActivity.BarOfPreciousMetalTypeID) as RBarOfPreciousMetal;
                objBarOfPreciousMetal.New = true;
                objBarOfPreciousMetal.Owner = RBusinessObjectFactory.Current.GetObject(objActivity.BarOfPreciousMetalOwnerID.Value, objActivity.BarOfPreciousMetalOwnerTypeID.Value) as RObject;
                objBarOfPreciousMetal.SourceObjectID = this.ScriptState.EMID;
                objBarOfPreciousMetal.SourceObjectType = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.BarSourceOperationType).FindByID(0);
                objBarOfPreciousMetal.RegisterDate = DateTime.Now;
                objBarOfPreciousMetal.YearOfProduction = DateTime.Now.Year;
                objBarOfPreciousMetal.UnitOfMass = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.UnitOfMass).FindByID("г.");
                objBarOfPreciousMetal.MadeCountry = (ICountry)RCountry.ResidentCountry;
                objBarOfPreciousMetal.Hallmark = 999;

                // A material is preset, and the material combo is locked, only for a positive
                // MaterialID; a null or non-positive ID leaves the user to choose.
                if (objActivity.MaterialID != null && objActivity.MaterialID > 0)
                {
                    objBarOfPreciousMetal.Material = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.BarMaterial).FindByID((int)objActivity.MaterialID.Value);
                    bIsMaterialComboEnabled = false;
                }

                // The initial state is found by matching the activity's StateID against the states
                // of the bar's metadata object.
                objBarOfPreciousMetal.State = objBarOfPreciousMetal.MetadataObject.States.FindByApplicationStateID((int)objActivity.StateID);
            }
            else
            {
                // In the Edit and View modes the existing bar is fetched by ID and then loaded, so
                // BarOfPreciousMetalID must have a value.
                objBarOfPreciousMetal = RBusinessObjectFactory.Current.GetObject(objActivity.BarOfPreciousMetalID.Value, objActivity.BarOfPreciousMetalTypeID) as RBarOfPreciousMetal;
                objBarOfPreciousMetal.Load();
            }

            // The subscription lets a change of material reset the selected ligature template;
            // OnClose removes it.
            objBarOfPreciousMetal.PropertyChanged += objBarOfPreciousMetal_PropertyChanged;
        }

        protected override void OnClose()
        {
            RBarOfPreciousMetalActivity objActivity = (RBarOfPreciousMetalActivity)this.Activity;

            base.OnClose();

            this.BarOfPreciousMetal.PropertyChanged -= objBarOfPreciousMetal_PropertyChanged;

            // Only a positive ID is passed back through NewBarID, so a new bar without a positive
            // ID leaves NewBarID unchanged.
            if (objActivity.WorkMode == WorkModeType.New)
                if (BarOfPreciousMetal != null && BarOfPreciousMetal.ID > 0)
                    objActivity.NewBarID = BarOfPreciousMetal.ID;
        }
        #endregion

        #region Properties
        public RBarOfPreciousMetal BarOfPreciousMetal
        {
            get
            {
                return objBarOfPreciousMetal;
            }
        }

        public bool IsEditable
        {
            get
            {
                if (bIsEditable == null)
                {
                    RBarOfPreciousMetalActivity objActivity = (RBarOfPreciousMetalActivity)this.Activity;

                    if (objActivity.WorkMode == WorkModeType.View)
                        bIsEditable = false;
                    else
                        bIsEditable = true;
                }

                return (bool)bIsEditable;
            }
        }

        public bool IsMadeYearCorrect
        {
            get
            {
                return bIsMadeYearCorrect;
            }
            set
            {
                bIsMadeYearCorrect = value;
                this.RaisePropertyChanged(()=>this.IsMadeYearCorrect);
            }
        }

        public bool IsHallmarkCorrect
        {
            get
            {
                return bIsHallmarkCorrect;
            }
            set
            {
                bIsHallmarkCorrect = value;
                this.RaisePropertyChanged(()=>this.IsHallmarkCorrect);
            }
        }

        public bool IsNewBarOfPreciousMetal
        {
            get
            {
                if (bIsNewBarOfPreciousMetal == null)
                {
                    RBarOfPreciousMetalActivity objActivity = (RBarOfPreciousMetalActivity)this.Activity;

                    if (objActivity.WorkMode == WorkModeType.New)
                        bIsNewBarOfPreciousMetal = true;
                    else
                        bIsNewBarOfPreciousMetal = false;
                }

                return (bool)bIsNewBarOfPreciousMetal;
            }
        }

        public bool IsMaterialComboEnabled
        {
            get
            {
                if (bIsMaterialComboEnabled == null)
                    bIsMaterialComboEnabled = true;

                // The combo is enabled only in New mode when the activity gave no material. For
                // example, New mode with a MaterialID of 3 returns false, and Edit mode always
                // returns false.
                if ((bool)bIsMaterialComboEnabled && IsNewBarOfPreciousMetal == true)
                    return true;

                return false;
            }
        }

        public bool IsNewOrEditBarOfPreciousMetal
        {
            get
            {
                if (bIsNewOrEditBarOfPreciousMetal == null)
                {
                    RBarOfPreciousMetalActivity objActivity = (RBarOfPreciousMetalActivity)this.Activity;

                    if (objActivity.WorkMode == WorkModeType.View)
                        bIsNewOrEditBarOfPreciousMetal = false;
                    else
                        bIsNewOrEditBarOfPreciousMetal = true;
                }

                return (bool)bIsNewOrEditBarOfPreciousMetal;
            }
        }

        public IStandardCollection BarOfPreciousMetalMaterials
        {
            get
            {
                return RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.BarMaterial);
            }
        }

        public IStandardCollection Factories
        {
            get
            {
                return RUserCollectionPull.GetUserCollection(RUserCollectionTypes.FactoriesList);
            }
        }

        public RStandardCollectionItem Factory
        {
            get
            {
                RStandardCollectionItem objItem = null;

                // The match ignores case because both names are upper-cased. The first match wins,
                // and the getter returns null when no factory name matches.
                foreach (RStandardCollectionItem i in this.Factories)
                {
                    if (i.Name.ToUpper() == BarOfPreciousMetal.Factory.ToUpper())
                    {
                        objItem = i;
                        break;
                    }
                }

                return objItem;
            }
            set
            {
                // Only the item's name is stored on the bar, and the getter finds the item again
                // by that name.
                BarOfPreciousMetal.Factory = value.Name;
            }
        }

        public IList<ICountry> Countries
        {
            get
            {
                // The countries are sorted by name on the first read and cached for the life of
                // the view model.
                if (objCountries == null)
                    objCountries = RCountryCollection.CountryCollection.OrderBy(entry => entry.Name).ToList();

                return objCountries;
            }
        }

        public RStandardCollection UnitsOfMass
        {
            get
            {
                return RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.UnitOfMass);
            }
        }

        public IStandardCollection TypesOfQuality
        {
            get
            {
                return RUserCollectionPull.GetUserCollection(RUserCollectionTypes.BarQualityIndicator);
            }
        }

        public IStandardCollection DimensionsBar
        {
            get
            {
                // Templates exist only for bars whose TypeID is 717 and that have a material. Any
                // material name other than "Au", "Ag" or "Pt" falls to the Pd template list.
                if (BarOfPreciousMetal.TypeID == 717
                    && BarOfPreciousMetal.Material != null)
                {
                    switch (BarOfPreciousMetal.Material.Name)
                    {
                        case "Au":
                            return RUserCollectionPull.GetUserCollection(RUserCollectionTypes.AuLigatureTemplates);
                        case "Ag":
                            return RUserCollectionPull.GetUserCollection(RUserCollectionTypes.AgLigatureTemplates);
                        case "Pt":
                            return RUserCollectionPull.GetUserCollection(RUserCollectionTypes.PtLigatureTemplates);
                        default:
                            return RUserCollectionPull.GetUserCollection(RUserCollectionTypes.PdLigatureTemplates);
                    }
                }

                return null;
            }
        }

        public RStandardCollectionItem DimensionBar
        {
            get
            {
                // The selected item is found by comparing each template's ShortName with the bar's
                // LabellingLigatureMass turned into a string. For example, a mass of 100 matches
                // the template whose ShortName is "100", and the getter returns null when nothing
                // matches.
                if (DimensionsBar != null && DimensionsBar.Count > 0)
                {
                    RStandardCollectionItem item = null;
                    string LabelingLigatureMass = BarOfPreciousMetal.LabelingLigatureMass.ToString();
                    foreach (RStandardCollectionItem i in DimensionsBar)
                    {
                        if ((i).ShortName == LabelingLigatureMass)
                        {
                            item = i;
                            break;
                        }
                    }

                    return item;
                }

                return null;
            }
            set
            {
                if (value != null)
                {
                    Decimal Size;
                    // The template's ShortName is read as the mass. An unparseable ShortName, like
                    // a null selection, resets the mass to 0 and the label to an empty string.
                    if (Decimal.TryParse(value.ShortName, out Size))
                    {
                        BarOfPreciousMetal.LabelingLigatureMass = Size;
                        BarOfPreciousMetal.Label = value.Name;
                    }
                    else
                    {
                        BarOfPreciousMetal.LabelingLigatureMass = 0;
                        BarOfPreciousMetal.Label = String.Empty;
                    }
                }
                else
                {
                    BarOfPreciousMetal.LabelingLigatureMass = 0;
                    BarOfPreciousMetal.Label = String.Empty;
                }

                // The change is raised after the mass and label are updated, so bindings re-read
                // DimensionBar against the new mass.
                RaisePropertyChanged("DimensionBar");
            }
        }
        #endregion

        #region Event
        void objBarOfPreciousMetal_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // When the material changes, the template list is refreshed, and the selection is
            // cleared through the DimensionBar setter, which also sets the mass to 0 and the label
            // to empty.
            if (e.PropertyName == "Material")
            {
                RaisePropertyChanged("DimensionsBar");
                DimensionBar = null;
            }
        }
        #endregion

        protected override void VirtOnSave(IRSaveProvider provider, object okCommandParam)
        {
            // The save is delegated to the bar with the given provider; okCommandParam is not
            // used.
            this.BarOfPreciousMetal.Save(provider);
        }

        protected override void OnValidate()
        {
            // The base validation runs first, and then errors for the year and hallmark flags are
            // added to the script state.
            base.OnValidate();

            if (!IsMadeYearCorrect)
                ScriptState.AddError("TEXT", "Неправильный год производства слитка");
            if (!IsHallmarkCorrect)
                ScriptState.AddError("TEXT", "Неправильная проба");
        }

        protected override void OnOkCommand(object param)
        {
            // The title is set before the base OK handling so that the confirmation prompt, which
            // OnInitialize enabled, shows it.
            QuestionTitleOnOk = "Сохранить слиток драгоценных металлов?";
            base.OnOkCommand(param);
        }

        protected override bool OnCanOkCommand()
        {
            // The OK command is available in the New and Edit modes and unavailable in View mode.
            if (IsNewOrEditBarOfPreciousMetal == true)
                return true;

            return false;
        }
    }
}
