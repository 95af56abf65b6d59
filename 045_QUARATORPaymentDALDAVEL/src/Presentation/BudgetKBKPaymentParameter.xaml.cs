/*
 * Edits one budget payment parameter, the budget classification code, either as free text or as a
 * choice from the parameter's accepted values. The KBKParameter dependency property supplies the
 * parameter object. Its change callback copies the stored value into the fields behind KBKValue
 * and KBKSelectedValueInAcceptedValues and raises their change notifications. An edit through
 * either of those properties writes back into KBKParameter.Value and refreshes the other property.
 * A stored "0" and an empty value both mean a blank code: the text shows empty, while the list
 * lookup uses "0".
 */
using System;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;

using QUARATOR.Business.Payment;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Collection;
using QUARATOR.Business.LegalPayment.Budget;
using QUARATOR.View.Core;
using QUARATOR.DataExport.DALDAVEL;

namespace QUARATOR.Payment.DALDAVEL.Presentation
{
    /// <summary>
    /// Параметр проводки - код бюджетной классификации
    /// </summary>
    public partial class BudgetKBKPaymentParameter : RObservableContentControl
    {
        #region Dependency properties

        /// <summary>
        /// Registered with a change callback, so assigning a new parameter object reloads the text
        /// and the list selection from its Value.
        /// </summary>
        public static readonly DependencyProperty KBKParameterProperty = DependencyProperty.Register("KBKParameter", typeof(RProviderLegalPaymentParameter), typeof(BudgetKBKPaymentParameter), new PropertyMetadata(new PropertyChangedCallback(KBKParameterPropertyUpdated)));

        /// <summary>
        /// Параметр бюджетного платежа - код бюджетной классификации
        /// </summary>
        public RProviderLegalPaymentParameter KBKParameter
        {
            get { return (RProviderLegalPaymentParameter)GetValue(KBKParameterProperty); }
            set { SetValue(KBKParameterProperty, value); }
        }

        /// <summary>
        /// Параметр бюджетного платежа - код бюджетной классификации
        /// </summary>
        private static void KBKParameterPropertyUpdated(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The callback writes the backing fields instead of calling the setters, so loading a
            // parameter never writes its Value back to it. A null parameter leaves the previous
            // fields and display unchanged.
            BudgetKBKPaymentParameter kbkParameter = d as BudgetKBKPaymentParameter;
            if (kbkParameter != null && kbkParameter.KBKParameter != null)
            {
                // A stored "0" is shown as empty text, which matches the selection setter blanking
                // the text when item "0" is picked.
                if (kbkParameter.KBKParameter.Value == "0")
                {
                    kbkParameter.objKBKValue = string.Empty;
                }
                else
                {
                    kbkParameter.objKBKValue = kbkParameter.KBKParameter.Value;
                }

                kbkParameter.RaisePropertyChanged(() => kbkParameter.KBKValue);

                if (kbkParameter.KBKParameter.TypicalLegalPaymentParameter.IsListParameter)
                {
                    // Only list parameters have a selection. An empty or null value is looked up
                    // as "0", so a blank code selects the accepted value with ID "0" if the list
                    // has one.
                    kbkParameter.objKBKSelectedValueInAcceptedValues = kbkParameter.KBKParameter.TypicalLegalPaymentParameter.AcceptedValues.FindByID(!string.IsNullOrEmpty(kbkParameter.KBKParameter.Value) ? kbkParameter.KBKParameter.Value : "0");
                    kbkParameter.RaisePropertyChanged(() => kbkParameter.KBKSelectedValueInAcceptedValues);
                }
            }
        }

        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register("IsReadOnly", typeof(Boolean), typeof(BudgetKBKPaymentParameter));
        /// <summary>
        /// Признак, что поля только для чтения
        /// </summary>
        public Boolean IsReadOnly
        {
            get { return (Boolean)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        #endregion

        #region Private properties

        /// <summary>
        /// These fields are written directly by the callback and by each other's setters, so a
        /// change is not sent back through the setters.
        /// </summary>
        private String objKBKValue = null;
        private IStandardCollectionItem objKBKSelectedValueInAcceptedValues = null;

        #endregion

        #region Contract properties

        /// <summary>
        /// Искомое значение параметра
        /// </summary>
        public String KBKValue
        {
            get { return objKBKValue; }
            set
            {
                objKBKValue = value;

                if (KBKParameter != null)
                {
                    // Typed text goes to the parameter unchanged, so entering an empty string
                    // stores empty, not "0".
                    KBKParameter.Value = objKBKValue;

                    if (KBKParameter.TypicalLegalPaymentParameter.IsListParameter)
                    {
                        objKBKSelectedValueInAcceptedValues = KBKParameter.TypicalLegalPaymentParameter.AcceptedValues.FindByID(!string.IsNullOrEmpty(KBKParameter.Value) ? KBKParameter.Value : "0");
                        RaisePropertyChanged(() => KBKSelectedValueInAcceptedValues);
                    }
                }

                RaisePropertyChanged(() => KBKValue);
            }
        }

        /// <summary>
        /// Искомое значение параметра(выбранный код)
        /// </summary>
        public IStandardCollectionItem KBKSelectedValueInAcceptedValues
        {
            get { return objKBKSelectedValueInAcceptedValues; }
            set
            {
                objKBKSelectedValueInAcceptedValues = value;
                RaisePropertyChanged(() => KBKSelectedValueInAcceptedValues);

                #region set KBKValue

                // The text and the stored value can differ. Picking item "0" gives KBKValue "" but
                // KBKParameter.Value "0". Clearing the selection to null gives empty for both.
                if (objKBKSelectedValueInAcceptedValues != null && objKBKSelectedValueInAcceptedValues.StringID == "0")
                {
                    objKBKValue = string.Empty;
                }
                else
                {
                    objKBKValue = objKBKSelectedValueInAcceptedValues != null ? objKBKSelectedValueInAcceptedValues.StringID : string.Empty;
                }

                // The parameter gets the raw StringID, so a later reload through the callback maps
                // "0" back to empty text and to item "0".
                KBKParameter.Value = objKBKSelectedValueInAcceptedValues != null ? objKBKSelectedValueInAcceptedValues.StringID : string.Empty;
                RaisePropertyChanged(() => KBKValue);

                #endregion
            }
        }

        #endregion

        public BudgetKBKPaymentParameter()
        {
            this.InitializeComponent();
        }
    }
}
