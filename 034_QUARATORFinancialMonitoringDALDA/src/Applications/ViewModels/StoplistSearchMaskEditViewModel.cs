/*
 * Base for the dialogs that edit a stoplist search mask. The local RStoplistSearchMask is filled
 * from the source mask, the user edits it, and OK passes it back to the source view model, while
 * Cancel does not. Two combo boxes choose, for the same-language and the transliteration fuzzy
 * match coefficients, between a manually set value and the default. Picking the default makes OK
 * write 0 for that coefficient. Derived classes supply the coefficient properties, control
 * enabling and property change notification.
 */
using System;
using System.Collections.Generic;
using QUARATOR.Activity.Core;
using QUARATOR.BankOperation;
using QUARATOR.Business.Core;
using QUARATOR.BusinessPrototype.Legal;
using QUARATOR.Clients;
using QUARATOR.Collection;
using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.Legal;
using QUARATOR.ViewModel.Core;
using QUARATOR.BusinessPrototype.EU.Resources;
using QUARATOR.Security;
using System.Windows;
using QUARATOR.Interfaces.Target;

namespace QUARATOR.FinancialMonitoring.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Вью-модель редактирования параметров маски поиска по стоп-листам
    /// </summary>
    public abstract class StoplistSearchMaskEditViewModel : RBaseEditableViewModel
    {
        /// <summary>
        /// Маска параметров поиска
        /// </summary>
        protected RStoplistSearchMask m_LocalMask;
        /// <summary>
        /// Источник вьюмодели
        /// </summary>
        protected StoplistSearchMaskViewModel m_SourceMaskVM;

        /// <summary>
        /// These two texts serve both as the combo items and as the markers OnOkCommand compares
        /// against, so changing one text changes both uses.
        /// </summary>
        protected String m_sCoeficientManuallySet = "задается вручную";

        protected String m_sCoeficientDefault = "по-умолчанию";
        /// <summary>
        /// Конструктор
        /// </summary>
        public StoplistSearchMaskEditViewModel(IActivity activity, StoplistSearchMaskViewModel maskVM, RStoplistSearchMask localMask)
            : base(activity)
        {
            m_SourceMaskVM = maskVM;
            // The local mask is filled from the source mask through SetMask before it becomes the
            // edited mask; OK later hands it back through CopyMaskParameters.
            localMask.SetMask(maskVM.GetMask());
            SetLocalMask(localMask);

            // A coefficient the mask already holds selects the manual option; a null one selects
            // the default option.
            if (m_LocalMask.FuzzyMatchSameLanguageCoefficient != null)
            {
                // Each combo assignment calls the abstract EnableControls and
                // RaiseAllPropertiesChanged; because this runs in the base constructor, derived
                // overrides execute before their own constructor bodies.
                SelectedKslnComboBoxItem = m_sCoeficientManuallySet;
            }
            else{
                SelectedKslnComboBoxItem = m_sCoeficientDefault;
            }

            if (m_LocalMask.FuzzyMatchWithTransliterationCoefficient != null)
            {
                SelectedKtrnComboBoxItem = m_sCoeficientManuallySet;
            }
            else{
                SelectedKtrnComboBoxItem = m_sCoeficientDefault;
            }

            EnableControls();
        }

        public abstract Int32 FuzzyMatchSameLanguageCoefficient {
            get; set;
        }

        public abstract Int32 FuzzyMatchWithTransliterationCoefficient{
            get; set;
        }

        private List<String> m_CoefficientOptions = null;

        public List<String> CoefficientOptions{
            get
            {
                if (m_CoefficientOptions == null)
                {
                    // Built once on first read, with the manual option first.
                    m_CoefficientOptions = new List<string>() { m_sCoeficientManuallySet, m_sCoeficientDefault };
                }
                return m_CoefficientOptions;
            }
        }


        public Boolean IsEnabled
        {
            get
            {
                // The enabled state follows the source view model, not the local mask.
                return this.m_SourceMaskVM.IsEnabled;
            }
        }

        public String m_nSelectedKslnComboBoxItem = null;

        public String SelectedKslnComboBoxItem
        {
            get
            {
                return m_nSelectedKslnComboBoxItem;
            }
            set
            {
                m_nSelectedKslnComboBoxItem = value;
                EnableControlsAndRaiseAllPropertieschanged();
            }
        }

        public String m_nSelectedKtrnComboBoxItem = null;

        public String SelectedKtrnComboBoxItem
        {
            get
            {
                return m_nSelectedKtrnComboBoxItem;
            }
            set
            {
                m_nSelectedKtrnComboBoxItem = value;
                EnableControlsAndRaiseAllPropertieschanged();
            }
        }

        protected abstract void EnableControls();

        protected void EnableControlsAndRaiseAllPropertieschanged()
        {
            EnableControls();

            RaiseAllPropertiesChanged();
        }

        protected abstract void RaiseAllPropertiesChanged();

        /// <summary>
        /// Возвращает ограничительную маску параметров поиска 
        /// </summary>
        /// <returns>Ограничительная маска</returns>
        protected RStoplistSearchMask GetLocalMask()
        {
            return m_LocalMask;
        }

        /// <summary>
        /// Установка ограничительной маски в качестве редактируемой
        /// </summary>
        /// <param name="mask">Ограничительная маска</param>
        protected void SetLocalMask(RStoplistSearchMask mask)
        {
            m_LocalMask = mask;
        }
        
        protected override void OnOkCommand()
        {
            var result = new RActivityResult(ActivityResultStatus.Ok, null);
            SetResult(result);

            // The result is set to Ok first. Then each coefficient left at the default option is
            // set to 0 through the derived setter before the mask is passed back; for example, a
            // default transliteration choice sends 0 even if a number was typed.
            if(SelectedKslnComboBoxItem == m_sCoeficientDefault){
                FuzzyMatchSameLanguageCoefficient = 0;
            }

            if (SelectedKtrnComboBoxItem == m_sCoeficientDefault){
                FuzzyMatchWithTransliterationCoefficient = 0;
            }

            this.m_SourceMaskVM.CopyMaskParameters(m_LocalMask);
            
            base.OnOkCommand();
        }

        protected override void OnCloseCommand()
        {
            // Cancel only sets the result; CopyMaskParameters is not called, so the source view
            // model receives nothing from the local mask.
            var result = new RActivityResult(ActivityResultStatus.Cancel, null);
            SetResult(result);
            base.OnCloseCommand();
        }

        protected virtual void CheckProperty()
        {
            // Only the upper bound is checked: a value above 100 adds an error keyed by the
            // property name and anything else clears it, so 150 is flagged while 0 passes.
            if (FuzzyMatchSameLanguageCoefficient > 100)
            {
                AddError("FuzzyMatchSameLanguageCoefficient", new RError("TEXT", "Коэффициент не может быть больше 100%"));
            }
            else
            {
                RemoveError("FuzzyMatchSameLanguageCoefficient");
            }
            if (FuzzyMatchWithTransliterationCoefficient > 100)
            {
                AddError("FuzzyMatchWithTransliterationCoefficient", new RError("TEXT", "Коэффициент не может быть больше 100%"));
            }
            else
            {
                RemoveError("FuzzyMatchWithTransliterationCoefficient");
            }
        }
    }
}
