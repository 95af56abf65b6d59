/*
 * Static helper that reads the access or edit right flag of one named attribute of an object.
 */
using System;
using QUARATOR.Common;
using QUARATOR.Business.Core.AdditionalInfo;


namespace QUARATOR.Agree.DALDAVEL
{
    public static class _agrSrv
    {

        public static bool CheckAttributeAccessRights(RObject obj, string attributeShortName,bool mode)
        {
            try
            {
                // obj must be an RObjectReference. A failed cast, any error from the lookup or a
                // missing attribute all give false.
                IAttributeValue av = ((RObjectReference)obj)[attributeShortName];
                if (av != null)
                {
                    // When mode is true, the access right is returned; when false, the edit right.
                    if (mode)
                        return av.Attribute.IsHasRightOnAccessTag;
                    else
                        return av.Attribute.IsHasRightOnEditTag;
                }
            }
            catch (Exception ex)
            {
                return false;
            }
            return false;
        }
    }

}
