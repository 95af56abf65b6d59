/*
 * Capitalises string content assigned to the check box: it trims surrounding spaces and
 * upper-cases the first character, and passes any other content through unchanged.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using QUARATOR.Controls.Base;


namespace QUARATOR.Controls.Xaml
{
    public class RCheckBox : RBaseCheckBox
    {
        /// <summary>
        /// Переопределяем вызов события OnContentChanged
        /// При назначении контента, в случае, если контент - строка
        /// то первый символ строки преобразуем к верхнему регистру
        /// </summary>
        /// <param name="oldContent"></param>
        /// <param name="newContent"></param>
        private bool _needOnContentChanged = true;
        /// <summary>
        /// A non-blank string such as "  ok now " becomes "Ok now" before the base handler sees it.
        /// Empty, whitespace-only, null and non-string content reach the base handler as they are.
        /// </summary>
        protected override void OnContentChanged(object oldContent, object newContent)
        {
            if (_needOnContentChanged)
            {
                if (newContent != null)
                    if (newContent is string)
                    {
                        string content = (string)newContent;
                        if (content != null)
                            if (content.Trim() != "")
                            {
                                content = content.Trim();
                                string first_letter = content.Substring(0, 1).ToUpper();
                                content = content.Remove(0, 1);
                                content = first_letter + content;
                                // Writing the converted text back raises OnContentChanged again.
                                // Clearing the flag first makes that nested call do nothing, so
                                // the base handler runs once, from this outer call, with the
                                // converted value.
                                _needOnContentChanged = false;
                                newContent = content;
                                SetCurrentValue(ContentProperty, newContent);
                                _needOnContentChanged = true;
                            }

                    }
                base.OnContentChanged(oldContent, newContent);
            }
        }
    }
}
