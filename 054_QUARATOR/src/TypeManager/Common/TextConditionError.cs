/*
 * Holds one problem found while parsing condition text: the object involved, a place, the error
 * type, the failing text, an optional explicit description and format parameters. ErrorDescription
 * and ToString build the message anew on each call, and an explicit description always takes
 * priority over a generated one.
 */
using QUARATOR.TypeManager.Common;
using System.Collections.Generic;

namespace QUARATOR.TypeManager.Common
{
    public class TextConditionError
    {
        RVariable _variable;
        int _errorPlace;
        string _eCond;
        TextConditionErrorType _errorType;
        List<object> _ep;
        string _errorDescription;

        public RVariable Variable
        {
            get { return _variable; }
            set { _variable = value; }
        }

        public int ErrorPlace
        {
            get { return _errorPlace; }
            set { _errorPlace = value; }
        }

        /// <summary>
        /// Ошибочный условие
        /// </summary>
        public string ErrorCondition
        {
            get { return _eCond; }
        }

        public TextConditionErrorType ErrorType
        {
            get { return _errorType; }
        }
        public string ErrorDescription
        {
            get { return GetDiscr(); }
        }
        /// <summary>
        /// A default message is formatted only when no description was given and the parameters
        /// have the shape the type expects. Any other case returns the stored description
        /// unchanged.
        /// </summary>
        private string GetDiscr()
        {
            string discr = _errorDescription;
            switch (ErrorType)
            {
                case TextConditionErrorType.TypeMismatch:
                    // The parameters are the expected domain name, the actual domain name and the
                    // 1-based argument number, as MadeFunction supplies them. The message also
                    // reads _variable.Name, so the variable must be set.
                    if (string.IsNullOrEmpty(_errorDescription) && _ep !=null && _ep.Count == 3)
                        discr = string.Format("Функция  {4} \nНесоответствие типа  {2}-го аргумента({3})  ожидалось '{0}' получено '{1}'", _ep[0], _ep[1], _ep[2], _eCond, _variable.Name);
                    break;
                case TextConditionErrorType.WrongNumberOfArguments:
                    if (string.IsNullOrEmpty(_errorDescription) && _ep !=null && _ep.Count == 2)
                        discr = string.Format("Функция {2} \nНесоответствие количества аргументов  ожидалось '{0}' получено '{1}'", _ep[0], _ep[1], _eCond);
                    break;
                case TextConditionErrorType.DoNotParsed:
                    // Unlike the other two types, this default needs the parameter list to be
                    // null, not merely empty.
                    if (string.IsNullOrEmpty(_errorDescription) && _ep == null)
                        discr = string.Format("Не разобрано выражение '{0}'", _eCond);
                    break;
            }
            return discr;
        }

        public TextConditionError(RVariable variable, int place, TextConditionErrorType errorType, string condition, string errorDisct, List<object> errorParam)
        {
            _variable = variable;
            _errorPlace = place;
            _errorType = errorType;
            _errorDescription = errorDisct;
            _eCond = condition;
            _ep = errorParam;
        }

        public override string ToString()
        {
            return GetDiscr();
        }
    }
}
