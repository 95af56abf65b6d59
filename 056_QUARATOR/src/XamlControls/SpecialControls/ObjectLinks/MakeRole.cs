/*
 * Multi-value converter that returns a new list of the roles in the first binding value, leaving
 * out the role given as the second value. Converting back is not supported and returns null.
 */
using System;
using System.Windows.Data;
using System.Collections.Generic;
using System.Globalization;
using QUARATOR.Business.TypeManager;

namespace QUARATOR.XamlControls.SpecialControls.ObjectLinks
{
	/// <summary>
	/// Выбирает все роли, которые представлены типичной ролью связи, кроме текущей.
	/// </summary>
	public class MakeRole : IMultiValueConverter
    {

		/// <summary>
		/// value[0] ITypicalLinkRoleCollection
		/// value[1] ITypicalLinkRole
		/// </summary>
		public Object Convert(Object[] value, Type targetType, Object parameter, CultureInfo culture)
        {
            List<ITypicalLinkRole> result = new List<ITypicalLinkRole>();

            // Both values are read with as, so a value of the wrong type becomes null. A missing
            // collection yields an empty list, and a missing role keeps every role.
            ITypicalLinkRoleCollection roles = value[0] as ITypicalLinkRoleCollection;
            ITypicalLinkRole omitRole = value[1] as ITypicalLinkRole;
            if (roles != null)
            {
                foreach (ITypicalLinkRole role in roles)
                {
                    // Interface operands compare by reference, so only that exact object is
                    // skipped; an equal but distinct instance stays in the list.
                    if (role != omitRole)
                    {
                        result.Add(role);
                    }
                }
            }
            return result;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

}
