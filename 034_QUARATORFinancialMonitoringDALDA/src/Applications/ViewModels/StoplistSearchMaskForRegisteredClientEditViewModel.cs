/*
 * Edit view-model for a registered-client stop-list search mask, with many search fields that
 * depend on one another. Each field flag reads and writes the mask kept by the base class and then
 * calls EnableControlsAndRaiseAllPropertieschanged. The EnableControls override decides which
 * fields may be chosen, given IsEnabled and the current selection, and clears the mask flags of
 * any that may not. RaiseAllPropertiesChanged announces every enabled flag, field flag,
 * coefficient and combo selection. The coefficient properties convert between the view's integer,
 * where 0 stands for no value, and the nullable mask value.
 */
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using QUARATOR.Activity.Core;
using QUARATOR.FinancialMonitoring;
using QUARATOR.FinancialMonitoring.Core;

namespace QUARATOR.FinancialMonitoring.DALDAVEL.Applications.ViewModels
{
    public class StoplistSearchMaskForRegisteredClientEditViewModel : StoplistSearchMaskEditViewModel
    {
        #region Data members

        /// <summary>
        /// Gives the base a newly created registered-client mask, which Mask then reads back
        /// through GetLocalMask.
        /// </summary>
        public StoplistSearchMaskForRegisteredClientEditViewModel(IActivity activity, StoplistSearchMaskForRegisteredClientViewModel maskVM) : base(activity, maskVM, new RStoplistSearchMaskForRegisteredClient(false, true))
        {
        }

        /// <summary>
        /// The as cast yields null for a mask of another type, and the flag properties would then
        /// throw.
        /// </summary>
        protected RStoplistSearchMaskForRegisteredClient Mask
        {
            get { return GetLocalMask() as RStoplistSearchMaskForRegisteredClient; }
            set { SetLocalMask(value); }
        }

        private StoplistSearchMaskForRegisteredClientViewModel MaskVM { get; set; }

        #endregion


        #region Bussines logic

        #region Properties

        /// <summary>
        /// All field flags follow one pattern: write the mask, then recompute the enabled state,
        /// which can clear this flag again. For example, once EnableControls runs, setting IsName
        /// while IsSurname is false leaves IsName false.
        /// </summary>
        public bool IsSurname
        {
            get { return Mask.IsSurname; }
            set
            {
                Mask.IsSurname = value;
                EnableControlsAndRaiseAllPropertieschanged();
            }
        }

        public bool IsName
        {
            get { return Mask.IsName; }
            set
            {
                Mask.IsName = value;
                EnableControlsAndRaiseAllPropertieschanged();
            }
        }

        public bool IsMiddleName
        {
            get { return Mask.IsMiddleName; }
            set
            {
                Mask.IsMiddleName = value;
                EnableControlsAndRaiseAllPropertieschanged();
            }
        }

        public bool IsBirthDate
        {
            get { return Mask.IsBirthDate; }
            set
            {
                Mask.IsBirthDate = value;
                EnableControlsAndRaiseAllPropertieschanged();
            }
        }

        public bool IsDocumentSeries
        {
            get { return Mask.IsDocumentSeries; }
            set
            {
                Mask.IsDocumentSeries = value;
                EnableControlsAndRaiseAllPropertieschanged();
            }
        }

        public bool IsDocumentNumber
        {
            get { return Mask.IsDocumentNumber; }
            set
            {
                Mask.IsDocumentNumber = value;
                EnableControlsAndRaiseAllPropertieschanged();
            }
        }

        public bool IsDocumentType
        {
            get { return Mask.IsDocumentType; }
            set
            {
                Mask.IsDocumentType = value;
                EnableControlsAndRaiseAllPropertieschanged();
            }
        }

        public bool IsDocumentActive
        {
            get { return Mask.IsDocumentActive; }
            set
            {
                Mask.IsDocumentActive = value;
                EnableControlsAndRaiseAllPropertieschanged();
            }
        }

        /// <summary>
        /// Turning this on also removes fuzzy matching and transliteration when EnableControls
        /// runs, because the fuzzy check treats incomplete accordance as a blocker.
        /// </summary>
        public bool IsIncompleteAccordance
        {
            get { return Mask.IsIncompleteAccordance; }
            set
            {
                Mask.IsIncompleteAccordance = value;
                EnableControlsAndRaiseAllPropertieschanged();
            }
        }

        public bool IsINN
        {
            get { return Mask.IsINN; }
            set
            {
                Mask.IsINN = value;
                EnableControlsAndRaiseAllPropertieschanged();
            }
        }

        public bool IsFuzzyMatch
        {
            get { return Mask.IsFuzzyMatch; }
            set
            {
                Mask.IsFuzzyMatch = value;
                EnableControlsAndRaiseAllPropertieschanged();
            }
        }

        public bool IsConcatSeriesNumber
        {
            get { return Mask.IsConcatSeriesNumber; }
            set
            {
                Mask.IsConcatSeriesNumber = value;
                EnableControlsAndRaiseAllPropertieschanged();
            }
        }

        public bool IsTransliteration
        {
            get { return Mask.IsTransliteration; }
            set
            {
                Mask.IsTransliteration = value;
                EnableControlsAndRaiseAllPropertieschanged();
            }
        }

        /// <summary>
        /// Yields 0 with fuzzy matching off. Otherwise it yields the default constant while the
        /// combo box shows m_sCoeficientDefault, or else the stored value, with null read as 0.
        /// </summary>
        public override int FuzzyMatchSameLanguageCoefficient
        {
            get
            {
                int? coefficient = 0;
                if (IsFuzzyMatch)
                {
                    if (SelectedKslnComboBoxItem == m_sCoeficientDefault)
                        coefficient = RStoplistSearchMask.DefaultFuzzyMatchSameLanguagesCoefficient;
                    else
                        coefficient = ((RStoplistSearchMask) Mask).FuzzyMatchSameLanguageCoefficient;
                }

                return coefficient.GetValueOrDefault();
            }
            set
            {
                RStoplistSearchMaskForRegisteredClient mask = Mask;
                int? storedCoefficient;
                // Zero becomes null on the mask, so 0 and no value are the same to the getter.
                if (value != 0)
                    storedCoefficient = value;
                else
                    storedCoefficient = new int?();

                ((RStoplistSearchMask) mask).FuzzyMatchSameLanguageCoefficient = storedCoefficient;
                RaisePropertyChanged(() => FuzzyMatchSameLanguageCoefficient);
            }
        }

        /// <summary>
        /// Needs both fuzzy matching and transliteration; with either one off, the view gets 0
        /// whatever the mask holds.
        /// </summary>
        public override int FuzzyMatchWithTransliterationCoefficient
        {
            get
            {
                int? coefficient = 0;
                if (IsFuzzyMatch && IsTransliteration)
                {
                    if (SelectedKtrnComboBoxItem == m_sCoeficientDefault)
                        coefficient = RStoplistSearchMask.DefaultFuzzyMatchWithTransliterationCoefficient;
                    else
                        coefficient = ((RStoplistSearchMask) Mask).FuzzyMatchWithTransliterationCoefficient;
                }

                return coefficient.GetValueOrDefault();
            }
            // Stores 0 as null, just as the same-language setter does, and raises only this
            // property.
            set
            {
                RStoplistSearchMaskForRegisteredClient mask = Mask;
                int? storedCoefficient;
                if (value != 0)
                    storedCoefficient = value;
                else
                    storedCoefficient = new int?();

                ((RStoplistSearchMask) mask).FuzzyMatchWithTransliterationCoefficient = storedCoefficient;
                RaisePropertyChanged(() => FuzzyMatchWithTransliterationCoefficient);
            }
        }

        #endregion

        #region Enabled properties

        /// <summary>
        /// Enabled flags are auto-properties with no notification of their own;
        /// RaiseAllPropertiesChanged announces them after EnableControls sets them.
        /// </summary>
        public bool IsSurnameEnabled { get; set; }

        public bool IsNameEnabled { get; set; }

        public bool IsMiddleNameEnabled { get; set; }

        public bool IsBirthDateEnabled { get; set; }

        public bool IsDocumentSeriesEnabled { get; set; }

        public bool IsDocumentNumberEnabled { get; set; }

        public bool IsDocumentTypeEnabled { get; set; }

        public bool IsDocumentActiveEnabled { get; set; }

        public bool IsIncompleteAccordanceEnabled { get; set; }

        public bool IsFuzzyMatchEnabled { get; set; }

        public bool IsConcatSeriesNumberEnabled { get; set; }

        public bool IsTransliterationEnabled { get; set; }

        public bool IsINNEnabled { get; set; }

        public bool IsKslnComboBoxEnabled { get; set; }

        public bool IsKslnTextBoxEnabled { get; set; }

        public bool IsKtrnComboBoxEnabled { get; set; }

        public bool IsKtrnTextBoxEnabled { get; set; }

        #endregion


        /// <summary>
        /// Enabled flags are raised first, then field flags, coefficients and combo selections, so
        /// every binding sees the state EnableControls has just computed.
        /// </summary>
        protected override void RaiseAllPropertiesChanged()
        {
            RaisePropertyChanged(() => IsSurnameEnabled);
            RaisePropertyChanged(() => IsNameEnabled);
            RaisePropertyChanged(() => IsMiddleNameEnabled);
            RaisePropertyChanged(() => IsBirthDateEnabled);
            RaisePropertyChanged(() => IsDocumentSeriesEnabled);
            RaisePropertyChanged(() => IsDocumentNumberEnabled);
            RaisePropertyChanged(() => IsDocumentTypeEnabled);
            RaisePropertyChanged(() => IsDocumentActiveEnabled);
            RaisePropertyChanged(() => IsIncompleteAccordanceEnabled);
            RaisePropertyChanged(() => IsINNEnabled);
            RaisePropertyChanged(() => IsFuzzyMatchEnabled);
            RaisePropertyChanged(() => IsConcatSeriesNumberEnabled);
            RaisePropertyChanged(() => IsTransliterationEnabled);
            RaisePropertyChanged(() => IsKslnComboBoxEnabled);
            RaisePropertyChanged(() => IsKslnTextBoxEnabled);
            RaisePropertyChanged(() => IsKtrnComboBoxEnabled);
            RaisePropertyChanged(() => IsKtrnTextBoxEnabled);
            RaisePropertyChanged(() => IsSurname);
            RaisePropertyChanged(() => IsName);
            RaisePropertyChanged(() => IsMiddleName);
            RaisePropertyChanged(() => IsBirthDate);
            RaisePropertyChanged(() => IsDocumentSeries);
            RaisePropertyChanged(() => IsDocumentNumber);
            RaisePropertyChanged(() => IsDocumentType);
            RaisePropertyChanged(() => IsDocumentActive);
            RaisePropertyChanged(() => IsIncompleteAccordance);
            RaisePropertyChanged(() => IsFuzzyMatch);
            RaisePropertyChanged(() => IsConcatSeriesNumber);
            RaisePropertyChanged(() => IsTransliteration);
            RaisePropertyChanged(() => IsINN);
            RaisePropertyChanged(() => FuzzyMatchSameLanguageCoefficient);
            RaisePropertyChanged(() => FuzzyMatchWithTransliterationCoefficient);
            RaisePropertyChanged(() => SelectedKslnComboBoxItem);
            RaisePropertyChanged(() => SelectedKtrnComboBoxItem);
        }

        /// <summary>
        /// The checks run in a fixed order, and later ones read mask flags that earlier ones may
        /// have just cleared, so reordering blocks changes the outcome. Mask fields are written
        /// directly, not through the properties, so no setter starts a nested pass.
        /// </summary>
        protected override void EnableControls()
        {
            bool isEnabled = IsEnabled;
            IsSurnameEnabled = isEnabled;
            IsDocumentSeriesEnabled = isEnabled;
            IsDocumentNumberEnabled = isEnabled;
            IsINNEnabled = isEnabled;
            IsNameEnabled = isEnabled;
            // Name and middle name need a surname; without it they are disabled and unchecked.
            if (!Mask.IsSurname)
            {
                IsNameEnabled = false;
                Mask.IsName = false;
            }

            IsMiddleNameEnabled = isEnabled;
            if (!Mask.IsSurname)
            {
                IsMiddleNameEnabled = false;
                Mask.IsMiddleName = false;
            }

            IsFuzzyMatchEnabled = isEnabled;
            IsTransliterationEnabled = isEnabled;
            // && binds tighter than ||. Fuzzy match and transliteration are removed when none of
            // surname, series and number is chosen, and also whenever incomplete accordance is on.
            if (!Mask.IsSurname && !Mask.IsDocumentSeries && !Mask.IsDocumentNumber || Mask.IsIncompleteAccordance)
            {
                IsFuzzyMatchEnabled = false;
                Mask.IsFuzzyMatch = false;
                IsTransliterationEnabled = false;
                Mask.IsTransliteration = false;
            }

            IsConcatSeriesNumberEnabled = isEnabled;
            // Concatenating series and number needs both to be chosen; either one missing disables
            // and clears it.
            if (!Mask.IsDocumentSeries || !Mask.IsDocumentNumber)
            {
                IsConcatSeriesNumberEnabled = false;
                Mask.IsConcatSeriesNumber = false;
            }

            // Placed after the fuzzy block, so a fuzzy flag cleared there also clears
            // transliteration here.
            if (!Mask.IsFuzzyMatch)
            {
                IsTransliterationEnabled = false;
                Mask.IsTransliteration = false;
            }

            IsBirthDateEnabled = isEnabled;
            // Birth date needs at least one of surname, series or number.
            if (!Mask.IsSurname && !Mask.IsDocumentSeries && !Mask.IsDocumentNumber)
            {
                IsBirthDateEnabled = false;
                Mask.IsBirthDate = false;
            }

            IsDocumentTypeEnabled = isEnabled;
            IsDocumentActiveEnabled = isEnabled;
            // Document type and active status need series or number.
            if (!Mask.IsDocumentSeries && !Mask.IsDocumentNumber)
            {
                IsDocumentTypeEnabled = false;
                IsDocumentActiveEnabled = false;
                Mask.IsDocumentType = false;
                Mask.IsDocumentActive = false;
            }

            IsKslnComboBoxEnabled = isEnabled;
            IsKslnTextBoxEnabled = isEnabled;
            IsKtrnComboBoxEnabled = isEnabled;
            IsKtrnTextBoxEnabled = isEnabled;
            // With fuzzy matching off, all coefficient controls are locked and both stored
            // coefficients reset to null, which the getters report as 0.
            if (!Mask.IsFuzzyMatch)
            {
                IsKslnComboBoxEnabled = false;
                IsKslnTextBoxEnabled = false;
                IsKtrnComboBoxEnabled = false;
                IsKtrnTextBoxEnabled = false;
                ((RStoplistSearchMask) Mask).FuzzyMatchSameLanguageCoefficient = new int?();
                ((RStoplistSearchMask) Mask).FuzzyMatchWithTransliterationCoefficient = new int?();
            }
            else
            {
                // A text box stays editable only while its combo box holds
                // m_sCoeficientManuallySet.
                if (SelectedKslnComboBoxItem != m_sCoeficientManuallySet)
                    IsKslnTextBoxEnabled = false;
                if (Mask.IsTransliteration)
                {
                    if (SelectedKtrnComboBoxItem != m_sCoeficientManuallySet)
                        IsKtrnTextBoxEnabled = false;
                }
                else
                {
                    // Without transliteration, its coefficient controls are locked and the stored
                    // value is reset to null.
                    IsKtrnComboBoxEnabled = false;
                    IsKtrnTextBoxEnabled = false;
                    ((RStoplistSearchMask) Mask).FuzzyMatchWithTransliterationCoefficient = new int?();
                }
            }

            // Evaluated last because it reads the name, fuzzy and transliteration flags as already
            // cleared above. It is disabled when the first group holds (a name part missing,
            // exactly one of series and number, fuzzy or transliteration on), unless INN is chosen
            // with the full name, or with series, or with number. Example: surname, name and
            // middle name with nothing else gives a false first group, so it stays enabled.
            // Surname alone makes the group true and, with INN off, disables and clears it. INN
            // with series alone keeps it enabled.
            IsIncompleteAccordanceEnabled = isEnabled;
            if ((!Mask.IsSurname || !Mask.IsName || !Mask.IsMiddleName || !Mask.IsDocumentSeries && Mask.IsDocumentNumber ||
                 !Mask.IsDocumentNumber && Mask.IsDocumentSeries || Mask.IsFuzzyMatch || Mask.IsTransliteration) &&
                !(Mask.IsINN && (Mask.IsSurname && Mask.IsName && Mask.IsMiddleName || Mask.IsDocumentSeries || Mask.IsDocumentNumber)))
            {
                IsIncompleteAccordanceEnabled = false;
                Mask.IsIncompleteAccordance = false;
            }
        }

        #endregion
    }
}
