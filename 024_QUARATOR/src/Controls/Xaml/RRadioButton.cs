/*
 * Trims string Content and raises its first letter to upper case before it reaches the base radio
 * button, so "  yes " becomes "Yes". Non-string or blank content passes through unchanged. Writing
 * the new value back re-enters OnContentChanged, and the _needOnContentChanged flag makes that
 * nested call do nothing.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;

using QUARATOR.Controls.Base;

namespace QUARATOR.Controls.Xaml
{
    /// <summary>
    /// Радиокнопка
    /// </summary>
    public class RRadioButton : RBaseRadioButton
    {
        /// <summary>
        /// Cleared only around SetCurrentValue so the nested call skips all work, including its own
        /// base call.
        /// </summary>
        bool _needOnContentChanged = true;

        /// <summary>
        /// Вызывается при изменении свойства Content
        /// </summary>
        /// <param name="oldContent">Предыдущее значение свойства</param>
        /// <param name="newContent">Новое значения свойства</param>
        protected override void OnContentChanged(object oldContent, object newContent)
        {
            if (_needOnContentChanged)
            {
                // Обработка свойства Content в виде строки - делает первый символ содержимого символом верхнего регистра
                object v = newContent;
                if (v != null)
                {
                    if (v is string)
                    {
                        string s = (string)v;
                        if (s != null)
                        {
                            // Blank strings are skipped, which also ensures Substring(0, 1) has a
                            // character to take.
                            if (s.Trim() != "")
                            {
                                s = s.Trim();
                                string f = s.Substring(0, 1).ToUpper();
                                s = s.Remove(0, 1);
                                s = f + s;

                                _needOnContentChanged = false;
                                v = s;
                                // SetCurrentValue changes the value without replacing any binding
                                // on Content.
                                SetCurrentValue(ContentProperty, v);
                                _needOnContentChanged = true;
                            }
                        }
                    }
                }
                // Receives the adjusted string, so the base sees the capitalized text once.
                base.OnContentChanged(oldContent, v);
            }
        }
    }
}
