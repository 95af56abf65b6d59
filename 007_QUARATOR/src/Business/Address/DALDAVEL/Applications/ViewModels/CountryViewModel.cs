/*
 * Edits a country record in the create, edit or view mode given by CountryActivity. The RCountry
 * is built lazily: a new one for create, otherwise one whose ID and type ID come from the first
 * operation document in ScriptState. Bound properties write straight into that object, and
 * VirtCheckValue validates them one property at a time, adding a uniqueness query for the code of
 * a new country. SameAsName keeps FullName equal to Name while it is on. OnOkCommand asks for
 * confirmation only when editing with unsaved changes, and VirtOnSave writes the record in the
 * create and edit modes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using QUARATOR.Activity.Core;
using QUARATOR.Business.Address.DALDAVEL.Applications.Activities;
using QUARATOR.Business.Money;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.EventBroker;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Core.Validation;
using QUARATOR.Data.CoreAddress;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Business.Address.DALDAVEL.Applications.ViewModels
{
    internal class CountryViewModel : RBaseEditablePhaseViewModel
    {
        /// <summary>
        /// Mode flags are set once in the constructor, and each one tests a different WorkMode
        /// value.
        /// </summary>
        private bool bIsNew;
        private bool bIsEditMode;
        private bool bSameAsName;
        private RCountry objCountry;
        private bool bIsReadOnly;
        private ICurrencyManager pCurrencyManager;
        private List<ICurrency> pCurrencyCollection;
        
        public CountryViewModel(IActivity activity) : base(activity)
        {
            // The standard confirmation framework is on, but its OK question is turned off because
            // OnOkCommand asks its own question in edit mode.
            UseStandardUserConfirmFramework = true;
            ConfirmQuestionOnOk = false;
            
            var objActivity = activity as CountryActivity;
            // IsNew must be set before Country is first read on the line below, since the Country
            // getter uses IsNew to choose between a new record and loading the ID from the
            // operation document.
            IsEditMode = objActivity.WorkMode.Equals(CountryWorkMode.Edit);
            IsNew = objActivity.WorkMode.Equals(CountryWorkMode.Create);
            IsReadOnly = objActivity.WorkMode.Equals(CountryWorkMode.View);
            // An existing country starts with SameAsName on only when its Name already equals its
            // FullName.
            bSameAsName = IsNew || Country.Name.Equals(Country.FullName);
            RaisePropertyChanged("SameAsName");
        }
        
        [RValidateProperty]
        public string ID
        {
            // Shows the code with at least three digits: 7 becomes "007", while 1234 stays "1234".
            get { return string.Format("{0:000}", Country.ID); }
            set
            {
                // Leading zeros are stripped before parsing, so "007" stores 7, and "000" or an
                // empty entry stores 0.
                value = value.TrimStart('0');
                if (string.IsNullOrEmpty(value))
                    Country.ID = 0;
                else
                    Country.ID = Convert.ToDecimal(value);

                RaisePropertyChanged("ID");
            }
        }
        
        public bool IsNew
        {
            get
            {
                return bIsNew;
            }
            set
            {
                bIsNew = value;
                RaisePropertyChanged("IsNew");
            }
        }

        public bool IsEditMode
        {
            get
            {
                return bIsEditMode;
            }
            set
            {
                bIsEditMode = value;
                RaisePropertyChanged("IsEditMode");
            }
        }

        public bool SameAsName
        {
            get
            {
                return bSameAsName;
            }
            set
            {
                bSameAsName = value;
                // Turning the flag on copies Name into FullName; turning it off clears FullName.
                Country.FullName = bSameAsName ? Country.Name : string.Empty;
                RaisePropertyChanged("SameAsName");
            }
        }

        public RCountry Country
        {
            get
            {
                if (objCountry == null)
                {
                    // For an existing country this needs at least one operation document in
                    // ScriptState to supply the ID and type ID.
                    objCountry = new RCountry(IsNew);
                    if (!IsNew)
                    {
                        objCountry.ID = ScriptState.OperationDocuments[0].PrimaryObjectID;
                        objCountry.TypeID = ScriptState.OperationDocuments[0].PrimaryObjectTypeID;
                    }
                }
                return objCountry;
            }
        }

		[RValidateProperty]
        public string CountryName
        {
            // Shown in upper case while the stored name keeps the typed case; a null name shows as
            // an empty string.
            get { return Country.Name == null ? string.Empty : Country.Name.ToUpper(); }
            set
            {
                Country.Name = value;
                // While SameAsName is on, every name edit is mirrored into FullName.
                if (SameAsName)
                    Country.FullName = Country.Name;
                RaisePropertyChanged("CountryName");
            }
        }
        
        public bool IsReadOnly
        {
            get { return bIsReadOnly; }
            set
            {
                bIsReadOnly = value;
                RaisePropertyChanged("IsReadOnly");
            }
        }

        public bool IsEnabled
        {
            get { return !IsReadOnly; }
        }

        public bool IsDebugMode
        {
            get { return REnvironment.Current.IsDebug; }
        }

        public string CancelButtonText
        {
            get { return IsReadOnly ? "Закрыть" : "Отменить"; }
        }
        protected ICurrencyManager CurrencyManager
        {
            get
            {
                if (pCurrencyManager == null)
                {
                    // Resolved from the service locator on first use and then cached.
                    pCurrencyManager = QUARATOR.Unity.Core.ServiceLocator.Instance.Resolve<ICurrencyManager>();
                }
                return pCurrencyManager;
            }
        }

        public List<ICurrency> CurrencyCollection
        {
            get
            {
                if (pCurrencyCollection == null)
                {
                    // Built once: precious metals are excluded and the rest sorted by name, so
                    // later changes in the manager do not show here.
                    pCurrencyCollection = CurrencyManager.CurrencyCollection.Where(currency => !currency.IsPreciousMetal)
                                             .OrderBy(entry => entry.Name).ToList();
                }
                return pCurrencyCollection;
            }
        }

        [RValidateProperty]
        public ICurrency Currency
        {
            get { return Country.Currency; }
            set
            {
                Country.Currency = value;
                RaisePropertyChanged(() => Currency);
            }
        }

        /// <summary>
        /// Looks up the display name of a setting bit from the enum's dictionary; TryGetValue
        /// leaves null when the bit has no entry.
        /// </summary>
        private string RCountryExtSettingName(RCountry.RCountryExtSetting bit)
        {
            string strBitName;
            IDictionary<RCountry.RCountryExtSetting, string> dicExtSettings = QUARATOR.Core.EnumUtility.GetDictionary<RCountry.RCountryExtSetting>();
            dicExtSettings.TryGetValue(bit, out strBitName);
            return strBitName;
        }

        /// <summary>
        /// Each BitN label shows the name of the setting bit BitN.
        /// </summary>
        public string Bit0
        {
            get { return RCountryExtSettingName(RCountry.RCountryExtSetting.Bit0); }
        }

        public string Bit1
        {
            get { return RCountryExtSettingName(RCountry.RCountryExtSetting.Bit1); }
        }

        public string Bit2
        {
            get { return RCountryExtSettingName(RCountry.RCountryExtSetting.Bit2); }
        }

        public string Bit3
        {
            get { return RCountryExtSettingName(RCountry.RCountryExtSetting.Bit3); }
        }

        public string Bit4
        {
            get { return RCountryExtSettingName(RCountry.RCountryExtSetting.Bit4); }
        }

        public string Bit5
        {
            get { return RCountryExtSettingName(RCountry.RCountryExtSetting.Bit5); }
        }

        public string Bit6
        {
            get { return RCountryExtSettingName(RCountry.RCountryExtSetting.Bit6); }
        }

        public string Bit7
        {
            get { return RCountryExtSettingName(RCountry.RCountryExtSetting.Bit7); }
        }
        
        protected override void OnOkCommand()
        {
            var needToExit = true;
            // Only edit mode with unsaved changes asks; choosing No keeps the window open, and
            // create or view mode proceeds straight to the base OK handling.
            if (IsEditMode && Country.NeedToSave)
            {
                var res = MessageBox.Show("Сохранить изменения?", "Подтверждение операции",
                                          MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
                if (res == MessageBoxResult.No)
                    needToExit = false;
            }

            if (needToExit)
                base.OnOkCommand();
        }

        protected override void VirtOnSave(IRSaveProvider provider, object okCommandParam)
        {
            // Edit and create modes save the record, and an id of -1 skips the save.
            if ((IsEditMode || IsNew) && Country.ID != -1)
                Country.Save(provider);

            // The base save runs in every mode, including when the country itself is not saved.
            base.VirtOnSave(provider, okCommandParam);
        }

        protected override IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            var errors = new RErrorCollection();
            // Read-only mode returns an empty collection and skips all checks.
            if (!IsReadOnly)
            {
                // Base checks run first, and the property-specific checks below add to that
                // result.
                errors = base.VirtCheckValue(propName, propValue) as RErrorCollection;
                switch (propName)
                {
                    case ("CountryName"):
                    {
                        errors.AddRange(Country.CheckValue("Name"));
                    }
                    break;

                    case ("ID"):
                    {
                        // The code is validated only for a new country, since an existing one
                        // takes its ID from the operation document.
                        if (!IsNew)
                            break;

                        errors.AddRange(Country.CheckValue("ID"));
                        // A code already found by the lookup service is reported as in use.
                        if (CheckID(Country.ID))
                            errors.Add(new RError("Введенный код уже используется"));
                    }
                    break;

                    case ("Currency"):
                    {
                        errors.AddRange(Country.CheckValue("CurrencyID"));
                        // A currency ID of 0 is treated as no currency chosen.
                        if (Country.Currency.ID == 0)
                            errors.Add(new RError("Не задана валюта"));
                    }
                    break;
                }
            }
            return errors;
        }

        private bool CheckID(decimal ID)
        {
            // Each call runs the lookup service for the given ID; IsFound equal to 1 means a
            // matching record exists.
            var service = new Services.RCountryParamsValidationService(ID);
            service.Execute();
            return service.IsFound == 1;
        }

    }
}
