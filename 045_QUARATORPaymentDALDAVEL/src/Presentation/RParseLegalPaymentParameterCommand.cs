using System;
using System.Collections.Generic;
using QUARATOR.Business.Payment;
using System.Text.RegularExpressions;

namespace QUARATOR.Payment.DALDAVEL.Presentation
{
    /// <summary>
    /// Base for parse rules bound to one template parameter name; the optional regular expression
    /// decides whether a value can be parsed.
    /// </summary>
    internal abstract class RParseLegalPaymentParameterCommand : IParseLegalPaymentParameterCommand
    {
        /// <summary>
        /// Кэшированное регулярное выражения.
        /// </summary>
        private Regex regexV = null;

        #region IParseLegalPaymentParameterCommand Members

        /// <summary>
        /// Конструктор для правил 
        /// </summary>
        /// <param name="parameterName">Имя поля в шаблоне</param>
        /// <param name="regularExpression">регулярное выражение для определения возможности использования правила. Если значение null или string.Empty, то проверка будет пройдена всегда</param>
        public RParseLegalPaymentParameterCommand(string parameterName, string regularExpression)
        {
            ParameterName = parameterName;
            RegularExpression = regularExpression;
        }

        /// <summary>
        /// Имя для шаблона (для RTypicalLegalPaymentTemplateParameter)
        /// </summary>
        public string ParameterName
        {
            get;
            private set;
        }


        public string RegularExpression
        {
            get;
            private set;
        }

        public Regex RegexV
        {
            get
            {
                // Built once on first use and then reused; an empty or null expression leaves it
                // null, which CanExecute treats as "no restriction".
                if (regexV == null && !string.IsNullOrEmpty(RegularExpression))
                {
                    regexV = new Regex(RegularExpression, RegexOptions.IgnoreCase);
                }
                return regexV;
            }
        }

        //IParseLegalPaymentParameterCommand определяет, допустимо ли использование команды для этого шаблона
        public abstract bool IsGoodForTemplate(RTypicalLegalPaymentTemplate template);


        /// <summary>
        /// Empty or null values are never parseable; otherwise a value passes when there is no
        /// expression or when it matches (case-insensitive).
        /// </summary>
        public virtual bool CanExecute(string value)
        {
            return
                    //if we hasn't value to check for is possibility to parse, then we return false
                    !string.IsNullOrEmpty(value) &&

                    //if we has regular expression then we inspect for possibility to parse on that
                    (RegexV == null || (RegexV != null && RegexV.IsMatch(value)))
                    ;
        }


        /// <summary>
        /// Execute command with current value
        /// we change result on success
        /// </summary>
        public virtual void Execute(RProviderLegalPaymentParameterCollection parameters)
        {
            // Derived rules must override this; the base throws.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Возвращает список параметров шаблона (not providers!), от которых зависит парсинг
        /// </summary>
        public virtual List<string> DependentParameters
        {
            // Derived rules must override this; the base throws.
            get { throw new NotSupportedException(); }
        }

        #endregion
    }
}
