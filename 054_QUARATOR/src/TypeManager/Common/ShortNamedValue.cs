using System;
using QUARATOR.Core;

namespace QUARATOR.TypeManager.Common
{
    /// <summary>
    /// A possible value of a variable offered among an argument's choices; the choices are grouped
    /// by GroupName, the name of the variable the value belongs to.
    /// </summary>
    public class ShortNamedValue : NamedValue
    {
        private string _groupName;

        public string GroupName
        {
            get
            {
                return _groupName;
            }
            set
            {
                _groupName = value;
                NotifyPropertyChanged((System.Linq.Expressions.Expression<Func<string>>)(() => GroupName));
            }
        }
    }
}
