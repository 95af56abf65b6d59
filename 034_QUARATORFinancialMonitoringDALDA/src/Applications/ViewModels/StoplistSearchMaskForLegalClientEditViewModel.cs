/*
 * Edit view-model for a legal-client stop-list search mask. Each flag property reads and writes
 * the matching field of the mask held by the base class, and each flag write then calls the base
 * EnableControlsAndRaiseAllPropertieschanged. This class supplies two overrides. EnableControls
 * derives the *Enabled flags from IsEnabled and from the mask's fuzzy-match and transliteration
 * settings, and clears mask values whose controls become unreachable. RaiseAllPropertiesChanged
 * announces the enabled flags, the values and both combo selections. The two coefficient
 * properties convert between the integer the view binds to and the nullable value the mask stores.
 */
using QUARATOR.FinancialMonitoring;
using System.Linq.Expressions;
using System.Collections.Generic;
using QUARATOR.Activity;
using QUARATOR.Core;
using QUARATOR.FinancialMonitoring.Core;
using QUARATOR.Activity.Core;

namespace QUARATOR.FinancialMonitoring.DALDAVEL.Applications.ViewModels
{
    public class StoplistSearchMaskForLegalClientEditViewModel : StoplistSearchMaskEditViewModel
	{
		#region Data members
		/// <summary>
		/// Hands the base a newly created legal-client mask, which Mask then reads back through
		/// GetLocalMask unless SetLocalMask replaces it.
		/// </summary>
		public StoplistSearchMaskForLegalClientEditViewModel(IActivity activity, StoplistSearchMaskForLegalClientViewModel maskVM) : base(activity, maskVM, new RStoplistSearchMaskForLegalClient(false, true))
		{
		}

		#endregion
		#region Bussines logic
		private StoplistSearchMaskForLegalClientViewModel MaskVM
		{
			get;
			set;
		}

		/// <summary>
		/// The as cast yields null when the stored mask is of another type, and every flag property
		/// below would then throw on access.
		/// </summary>
		public RStoplistSearchMaskForLegalClient Mask
		{
			get
			{
				return GetLocalMask() as RStoplistSearchMaskForLegalClient;
			}
			set
			{
				SetLocalMask(value);
			}
		}
		/// <summary>
		/// Writes straight to the mask and then starts the enable-and-notify pass, which may change
		/// other flags or the stored coefficients.
		/// </summary>
		public bool IsName
		{
			get
			{
				return Mask.IsName;
			}
			set
			{
				Mask.IsName = value;
				EnableControlsAndRaiseAllPropertieschanged();
			}
		}
		public bool IsInn
		{
			get
			{
				return Mask.IsINN;
			}
			set
			{
				Mask.IsINN = value;
				EnableControlsAndRaiseAllPropertieschanged();
			}
		}
		public bool IsFuzzyMatch
		{
			get
			{
				return Mask.IsFuzzyMatch;
			}
			set
			{
				Mask.IsFuzzyMatch = value;
				EnableControlsAndRaiseAllPropertieschanged();
			}
		}
		public bool IsTransliteration
		{
			get
			{
				return Mask.IsTransliteration;
			}
			set
			{
				Mask.IsTransliteration = value;
				EnableControlsAndRaiseAllPropertieschanged();
			}
		}

		/// <summary>
		/// Enabled flags are plain auto-properties that raise no notification themselves; the view
		/// only learns of them through RaiseAllPropertiesChanged after EnableControls has set them.
		/// </summary>
		public bool IsNameEnabled
		{
			get;
			set;
		}

		public bool IsInnEnabled
		{
			get;
			set;
		}

		public bool IsFuzzyMatchEnabled
		{
			get;
			set;
		}

		public bool IsIncompleteAccordanceEnabled
		{
			get;
			set;
		}

		public bool IsTransliterationEnabled
		{
			get;
			set;
		}

		/// <summary>
		/// Yields 0 whenever fuzzy matching is off. Otherwise it yields the shared default constant
		/// while the combo box shows m_sCoeficientDefault, or else the mask's stored value, where a
		/// null value also reads as 0.
		/// </summary>
		public override int FuzzyMatchSameLanguageCoefficient
		{
            get
            {
                int? coefficient = 0;
                if (IsFuzzyMatch)
                {
                    if (this.SelectedKslnComboBoxItem == this.m_sCoeficientDefault)
                    {
                        coefficient = RStoplistSearchMask.DefaultFuzzyMatchSameLanguagesCoefficient;
                    }
                    else
                    {
                        coefficient = ((RStoplistSearchMask)Mask).FuzzyMatchSameLanguageCoefficient;
                    }
                }
                return coefficient.GetValueOrDefault();
            }
			set
			{
                RStoplistSearchMaskForLegalClient mask = Mask;
                int? storedCoefficient;
                // Zero is stored as null, so setting 0 and reading back with a non-default
                // selection gives null and then 0 again.
                if (value != 0)
                {
                    storedCoefficient = new int?(value);
                }
                else
                {
                    storedCoefficient = null;
                }
                ((RStoplistSearchMask)mask).FuzzyMatchSameLanguageCoefficient = storedCoefficient;
                RaisePropertyChanged(() => FuzzyMatchSameLanguageCoefficient);
            }
		}

		/// <summary>
		/// The getter checks only IsFuzzyMatch. After EnableControls has run with transliteration
		/// off, the stored value is null, so any selection other than m_sCoeficientDefault reads as
		/// 0.
		/// </summary>
		public override int FuzzyMatchWithTransliterationCoefficient
		{
            get
            {
                int? coefficient = 0;
                if (IsFuzzyMatch)
                {
                    if (this.SelectedKtrnComboBoxItem == this.m_sCoeficientDefault)
                    {
                        coefficient = RStoplistSearchMask.DefaultFuzzyMatchWithTransliterationCoefficient;
                    }
                    else
                    {
                        coefficient = ((RStoplistSearchMask)Mask).FuzzyMatchWithTransliterationCoefficient;
                    }
                }
                return coefficient.GetValueOrDefault();
            }
			set
			{
                RStoplistSearchMaskForLegalClient mask = Mask;
                int? storedCoefficient;
                if (value != 0)
                {
                    storedCoefficient = new int?(value);
                }
                else
                {
                    storedCoefficient = null;
                }
                ((RStoplistSearchMask)mask).FuzzyMatchWithTransliterationCoefficient = storedCoefficient;
                RaisePropertyChanged(() => FuzzyMatchWithTransliterationCoefficient);
            }
		}

		public bool IsKslnComboBoxEnabled
		{
			get;
			set;
		}

		public bool IsKslnTextBoxEnabled
		{
			get;
			set;
		}

		public bool IsKtrnComboBoxEnabled
		{
			get;
			set;
		}

		public bool IsKtrnTextBoxEnabled
		{
			get;
			set;
		}

        #endregion

        /// <summary>
        /// Enabled flags are raised before the values, and both combo selections are raised last.
        /// </summary>
        protected override void RaiseAllPropertiesChanged()
        {
            this.RaisePropertyChanged(() => IsNameEnabled);
            this.RaisePropertyChanged(() => IsInnEnabled);
            this.RaisePropertyChanged(() => IsFuzzyMatchEnabled);
            this.RaisePropertyChanged(() => IsTransliterationEnabled);
            this.RaisePropertyChanged(() => IsIncompleteAccordanceEnabled);
            this.RaisePropertyChanged(() => IsKslnComboBoxEnabled);
            this.RaisePropertyChanged(() => IsKslnTextBoxEnabled);
            this.RaisePropertyChanged(() => IsKtrnComboBoxEnabled);
            this.RaisePropertyChanged(() => IsKtrnTextBoxEnabled);
            this.RaisePropertyChanged(() => IsName);
            this.RaisePropertyChanged(() => IsFuzzyMatch);
            this.RaisePropertyChanged(() => IsTransliteration);
            this.RaisePropertyChanged(() => FuzzyMatchSameLanguageCoefficient);
            this.RaisePropertyChanged(() => FuzzyMatchWithTransliterationCoefficient);
            this.RaisePropertyChanged(() => SelectedKslnComboBoxItem);
            this.RaisePropertyChanged(() => SelectedKtrnComboBoxItem);
        }

        /// <summary>
        /// Every control starts from IsEnabled and is then narrowed. For legal clients, fuzzy match
        /// and incomplete accordance stay disabled even when IsEnabled is true.
        /// </summary>
        protected override void EnableControls()
        {
            bool isEnabled = IsEnabled;
            IsNameEnabled = isEnabled;
            IsInnEnabled = isEnabled;
            IsFuzzyMatchEnabled = false;
            IsIncompleteAccordanceEnabled = false;
            IsTransliterationEnabled = isEnabled; 
            // Transliteration needs fuzzy matching. The mask field is written directly rather than
            // through IsTransliteration, so that setter does not start another pass.
            if (!Mask.IsFuzzyMatch)
            {
                IsTransliterationEnabled = false;
                Mask.IsTransliteration = false;
            }
            
            IsKslnComboBoxEnabled = isEnabled;
            IsKslnTextBoxEnabled = isEnabled;
            IsKtrnComboBoxEnabled = isEnabled;
            IsKtrnTextBoxEnabled = isEnabled;
            if (Mask.IsFuzzyMatch)
            {
                // A coefficient text box stays editable only while its combo box holds
                // m_sCoeficientManuallySet; any other selection, the default included, locks it.
                if (this.SelectedKslnComboBoxItem != m_sCoeficientManuallySet)
                {
                    IsKslnTextBoxEnabled = false;
                }
                if (Mask.IsTransliteration)
                {
                    if (this.SelectedKtrnComboBoxItem != m_sCoeficientManuallySet)
                    {
                        IsKtrnTextBoxEnabled = false;
                    }
                }
                else
                {
                    // Without transliteration, its coefficient controls are locked and its stored
                    // value is reset to null, which the getter reports as 0.
                    IsKtrnComboBoxEnabled = false;
                    IsKtrnTextBoxEnabled = false;
                    ((RStoplistSearchMask)Mask).FuzzyMatchWithTransliterationCoefficient = new int?();
                }
            }
            else
            {
                // With fuzzy matching off, all four coefficient controls are locked and both
                // stored coefficients are reset to null, matching the getters' 0.
                IsKslnComboBoxEnabled = false;
                IsKslnTextBoxEnabled = false;
                IsKtrnComboBoxEnabled = false;
                IsKtrnTextBoxEnabled = false;
                ((RStoplistSearchMask) Mask).FuzzyMatchSameLanguageCoefficient = new int?();
                ((RStoplistSearchMask) Mask).FuzzyMatchWithTransliterationCoefficient = new int?();
            }
        }
	}
}
