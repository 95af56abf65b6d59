/*
 * Provides shared input checks for SWIFT message view models. Each check records an error under
 * the field's name when the value fails and removes that field's error when it passes. The checks
 * chain through their boolean results. For example, code validation runs format, then length, then
 * dictionary lookup, and stops at the first failure. A command also lets a view pad an
 * eight-character code with XXX, using reflection on a property named by the command parameter.
 */
using System;
using System.Windows;
using System.Windows.Input;
using QUARATOR.Activity.Core;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Interfaces.Tools;
using QUARATOR.PresentationCore.ViewModels;
using System.Reflection;
using System.Text.RegularExpressions;

namespace QUARATOR.DataExport.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Базовый класс для проверки корректности ввода SWIFT сообщений
    /// </summary>
    public class RSWIFTMessagesBaseViewModel : ContextMenuViewModel
    {
        /// <summary>
        /// This is a single character class of the characters allowed in SWIFT text, and \s also
        /// admits line breaks. The length quantifier is appended separately for each value.
        /// </summary>
        protected string m_RegexpSWIFTString = "[0-9a-zA-Z \\/\\-\\?\\:\\(\\)\\.\\,\\'\\+\\{\\}\\s]";

        public RSWIFTMessagesBaseViewModel(IActivity activity)
            : base(activity)
        {
        }

        protected bool checkFieldNotEmpty(string fieldName, string fieldDescription, string val)
        {
            bool res = false;
            if (val == null || val.Length == 0)
            {
                this.AddError(fieldName, "Поле " + fieldDescription + " не заполнено");
            }
            else
            {
                res = true;
                this.RemoveError(fieldName);
            }
            return res;
        }

        protected void checkForNotEmptyAndSWIFTFormat(string fieldName, string fieldDescription, string val)
        {
            if (this.checkFieldNotEmpty(fieldName, fieldDescription, val))
            {
                this.checkForSWIFTFormat(fieldName, val);
            }
        }

        protected void checkForSWIFTFormat(string fieldName, string val)
        {
            this.checkForSWIFTFormatBool(fieldName, val);
        }

        // Возвращаем признак того, что поле заполнено верно (для проверки в классах-потомках)
        protected bool checkForSWIFTFormatBool(string fieldName, string val)
        {
            bool res = false;
            if (val != null && val != String.Empty)
            {
                // IsMatch is not anchored, but it must find a run of exactly val.Length allowed
                // characters, so the whole string must consist of them. For "AB:C" the pattern
                // ends in {4} and matches; "AB@C" has no run of four allowed characters and fails.
                if (!Regex.IsMatch(val, m_RegexpSWIFTString + "{" + val.Length + "}"))
                {
                    this.AddError(fieldName, "Несоотвествие формату SWIFT ");
                }
                else
                {
                    res = true;
                    this.RemoveError(fieldName);
                }
            }
            else
            {
                // A null or empty value counts as valid format, because emptiness is checked
                // separately by checkFieldNotEmpty.
                res = true;
                this.RemoveError(fieldName);
            }

            return res;
        }

        protected void checkForSWIFTCode(string fieldName, string val)
        {
            // && short-circuits, so the length is checked only after the format passes. The
            // dictionary is queried only for a well-formed code of 11 characters.
            if (this.checkForSWIFTFormatBool(fieldName, val) && checkForSWIFTCodeLength(fieldName, val))
            {
                this.checkForSWIFTCodeExist(fieldName, val);
            }
        }

        protected bool checkForSWIFTCodeLength(string fieldName, string val)
        {
            bool res = false;
            // Only 11 characters pass, so an 8-character code must first be padded, as addSWIFTXXX
            // does: "ABCDEFGH" becomes "ABCDEFGHXXX".
            if (val == null || val.Length != 11)
            {
                this.AddError(fieldName, "Некорректный SWIFT-Код. Ошибка длины");
            }
            else
            {
                res = true;
                this.RemoveError(fieldName);
            }
            return res;
        }

        protected void checkForSWIFTCodeExist(string fieldName, string val)
        {
            if (RSWIFTDictionaryRecord.GetDictionaryRecordBySWIFTCode(val) == null)
            {
                this.AddError(fieldName, "Некорректный SWIFT-Код. Отсутствует запись в справочнике с таким кодом");
            }
            else
            {
                this.RemoveError(fieldName);
            }
        }

        protected void checkSummNotZero(string fieldName, string fieldDescription, string val)
        {
            // Null counts as zero. decimal.TryParse uses the current culture; text that is not a
            // number is recorded as an error.
            decimal summ;
            if (val == null || !decimal.TryParse(val, out summ) || summ == 0)
            {
                this.AddError(fieldName, "Поле " + fieldDescription + " не может быть равно 0");
            }
            else
            {
                this.RemoveError(fieldName);
            }
        }

        // Добавление XXX в конец свящифт кода при его длине равной 8 символьям
        protected void addSWIFTXXX(object SWIFTCodeFieldName)
        {
            var s = SWIFTCodeFieldName.ToString();

            Type t = this.GetType(); 
            PropertyInfo prop = t.GetProperty(s); 

            try
            {
                // A missing property, a null value, or a property without a setter throws here or
                // on SetValue. Every exception is ignored, which leaves the property unchanged.
                // Values of other lengths are written back as they are.
                var val = prop.GetValue(this, null).ToString();

                prop.SetValue(this, val.Length == 8 ? val + "XXX" : val, null);
            }
            catch (Exception ex)
            { }
        }

        public ICommand AddSWIFTCodeXXX
        {
            get
            {
                return new RDelegateCommand(new Action<object>((par) => this.addSWIFTXXX(par)));
            }
        }
    }
}
