/*
 * Shows an error collection in a modal RValidateResultForm and reports how the form was closed.
 * Each ShowErrors overload ends in the one taking an owner view. An exception is first wrapped in
 * an RErrorCollection, and a missing owner or caption is passed on as null. The form's selected
 * error is kept for SelectedError until the next call.
 */
using System;
using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.View.Core.Mdi;
using System.Windows;

namespace QUARATOR.View.Core
{
    public class RShowErrorProvider : IShowErrorProvider
    {
        /// <summary>
        /// Выбранная строка.
        /// </summary>
        private IError m_SelectedError = null;
        #region Конструкторы

        public RShowErrorProvider()
        {
        }

        #endregion
        #region Реализации

        /// <summary>
        /// Returns true only when the dialog result is true. On any other close, the control the
        /// form reports as focused, if there is one, gets focus back.
        /// </summary>
        bool IShowErrorProvider.ShowErrors(IView owner, IErrorCollection errorCollection, string caption)
        {
            RValidateResultForm form = new RValidateResultForm(owner, errorCollection, caption);
            bool? result = form.ShowDialog();
            m_SelectedError = form.SelectedError;
            UIElement focusedControl = form.FocusedControl;

            if (result.HasValue && result.Value == true)
            {
                return true;
            }
            else
            {
                if (focusedControl != null)
                {
                    focusedControl.Focus();
                }
                return false;
            }
        }

        bool IShowErrorProvider.ShowErrors(IErrorCollection errorCollection, string caption)
        {
            return (this as IShowErrorProvider).ShowErrors(null, errorCollection, caption);
        }

        bool IShowErrorProvider.ShowErrors(IErrorCollection errorCollection)
        {
            return (this as IShowErrorProvider).ShowErrors(errorCollection, null);
        }

        bool IShowErrorProvider.ShowErrors(Exception ex, string caption)
        {
            RErrorCollection errorCollection = new RErrorCollection(ex);
            return (this as IShowErrorProvider).ShowErrors(errorCollection, caption);
        }

        IError IShowErrorProvider.SelectedError
        {
            get { return m_SelectedError; }
        }

        #endregion

        /// <summary>
        /// покажет окно с ошибками
        /// </summary>
        /// <param name="ex">Ошибка, которую необходимо показать</param>
        public static void Show(Exception ex)
        {
            // A new provider is made for each call, so the selected error is not kept anywhere
            // after the form closes.
            IShowErrorProvider provider = new RShowErrorProvider();
            provider.ShowErrors(ex, null);
        }
    }
}
