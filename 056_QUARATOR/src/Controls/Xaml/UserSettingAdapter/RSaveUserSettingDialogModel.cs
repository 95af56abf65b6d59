/*
 * View model for a dialog that asks for the name under which a user setting is saved. Setting Name
 * validates it, and when it equals an existing item's name it also loads that item's default and
 * run-without-filter flags. The OK command is enabled only while no validation error is recorded.
 * OK sets Ok and closes the window, while Close only closes it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using System.Windows;
using System.Windows.Controls;

using QUARATOR.ViewModel.Core;
using QUARATOR.Activity.Core;

using QUARATOR.TypeManager.Report;

namespace QUARATOR.Controls.Xaml.UserSettingAdapter {
    public class RSaveUserSettingDialogModel : RBaseEditableViewModel {
        private System.Windows.Window _window;
        private RUserSettingBase _userSetting;

        private String _name;
        public String Name {
            get {
                return _name;
            }
            set {
                _name = value;
                if (_userSetting != null)
                foreach (RUserSettingItem item in _userSetting.SettingCollection) { 
                    if (item.Name == _name)
                    {
                        SetAsDefault = item.Default;
                        RunWithOutFilter = item.RunWithOutFilter;
                    }
                }
                testName();
                RaisePropertyChanged(() => Name);
            }
        }

        private void testName()
        {
            // Checks run in order: blank or whitespace first, then length; a 41-character name
            // gets the length error, while a 40-character one passes and clears any Name error.
            if (String.IsNullOrWhiteSpace(_name))
            {
                AddError("Name", "Имя настройки должно быть задано");
                return;
            }
            if (_name.Length > 40) {
                AddError("Name", "Имя настройки не может быть длиней 40 символов");
                return;
            }
            RemoveError("Name");
        }

        private Boolean _setAsDefault;
        public Boolean SetAsDefault {
            get { return _setAsDefault; }
            set { 
                _setAsDefault = value;
                RaisePropertyChanged(() => SetAsDefault);
            }
        }

        private Boolean _enableRunWithOutFilter;
        public Boolean EnableRunWithOutFilter {
            get { return _enableRunWithOutFilter; }
            set { 
                _enableRunWithOutFilter = value;
                RaisePropertyChanged(() => EnableRunWithOutFilter);
            }
        }

        private Boolean _runWithOutFilter;
        public Boolean RunWithOutFilter {
            get {
                // Reads true only when both flags are set, so turning EnableRunWithOutFilter off
                // hides a stored true value without clearing it.
                return _enableRunWithOutFilter && _runWithOutFilter;
            }
            set {
                _runWithOutFilter = value;
                RaisePropertyChanged(() => RunWithOutFilter);
            }
        }

        public List<String> ExsistSettingNames { get; private set; }

        public RSaveUserSettingDialogModel(IActivity activity)
            : base(activity) {
            // Validating the still-null name records an error at once, so OK starts disabled.
            testName();
        }

        /// <summary>
        /// The base receives a null activity; userSetting must be non-null because its collection
        /// is enumerated to fill ExsistSettingNames.
        /// </summary>
        public RSaveUserSettingDialogModel(System.Windows.Window window, RUserSettingBase userSetting) : base((IActivity)null)
        {
            _userSetting = userSetting;
            ExsistSettingNames = new List<String>();
            foreach (RUserSettingItem item in _userSetting.SettingCollection)
            {
                ExsistSettingNames.Add(item.Name);
            }

            _window = window;
            testName();

        }

        protected override Boolean OnCanOkCommand() {
            // An empty Error string from IDataErrorInfo means no property currently has an error.
            return String.IsNullOrEmpty(((IDataErrorInfo)this).Error);
        }

        internal Boolean Ok {
            get;
            private set;
        }

        protected override void OnOkCommand() {
            // Ok is set before the window closes, so it already reads true once closing completes.
            Ok = true;
            _window.Close();
        }

        protected override void OnCloseCommand() {
            // The window is closed before the base close handling runs.
            _window.Close();
            base.OnCloseCommand();
        }
    }
}
