
/*
 * A NamedValue that implements ICheckedNamedValue and carries only an IsEnabled flag. The flag
 * starts true and, unlike CheckedNamedValue, raises no change notification when set.
 */
using QUARATOR.Business.Core;



using System.Xml.Serialization;

using QUARATOR.Business.TypeManager;


namespace QUARATOR.Core
{
    public class RCheckedNamedValue : NamedValue, ICheckedNamedValue
    {
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { _isEnabled = value; }
        }
        bool _isEnabled = true;
        
        public RCheckedNamedValue(object value, string name)
            : base(value, name)
        {

        }
        
        public RCheckedNamedValue():base()
        {

        }
    }

}
