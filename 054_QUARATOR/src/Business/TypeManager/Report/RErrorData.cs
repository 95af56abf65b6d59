/*
 * An error entry tied to a property name and a type name. Its IsError flag is fixed at
 * construction, and IsWarning is always the opposite of that flag.
 */
using System.Text.RegularExpressions;
using QUARATOR.Common;

namespace QUARATOR.Business.TypeManager.Report
{
    public class RErrorData : RError
    {

        /// <summary>
        /// Matches a "$W" marker at the very end of a text, optionally followed only by spaces or
        /// line breaks.
        /// </summary>
        public static Regex WarningReg =  new Regex(@"\$W[\s\r\n]*$", RegexOptions.Compiled);

        private string _propertyName;
        public string PropertyName
        {
            get { return _propertyName; }
            private set { _propertyName = value; }
        }
        private string typeName;
        public string TypeName
        {
            get { return typeName; }
            private set { typeName = value; }
        }

        private bool isError;
        public override bool IsError
        {
            get { return isError; }
        }

        public override bool IsWarning
        {
            get
            {
                return !isError;
            }
        }
        private string text;
        /// <summary>
        /// For example, property "Name" with text "empty" gives "Name-&gt;empty". A null text
        /// returns null rather than "Name-&gt;".
        /// </summary>
        public string Text
        {
            get
            {
                if (text != null)
                    return _propertyName + "->" + text;
                return null;
            }
        }

        /// <summary>
        /// The code goes to the base constructor; the other values are stored unchanged and only
        /// readable afterwards.
        /// </summary>
        public RErrorData(string code, bool isError, string errorText, string propertyName, string typeName)
            : base(code)
        {
            this.isError = isError;
            text = errorText;
            this._propertyName = propertyName;
            this.typeName = typeName;
        }

    }
}
