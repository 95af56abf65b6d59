/*
 * Two exception types with fixed message text. The first formats the access end date as
 * day-month-year. The second names the object by its metadata name, or by its type's full name
 * when it has no metadata, followed by its SafetyName.
 */
using System;

using QUARATOR.Common;

using QUARATOR.Business.Core;

using QUARATOR.Core.Security.Internal.Service;

namespace QUARATOR.Core.Security
{

    public class RExpiryDateWarningException: RGeneralException
    {
        public RExpiryDateWarningException(DateTime expiryDate) : base("Прекращение доступа к базе данных произойдет после " + expiryDate.ToString("dd-MM-yyyy"))
        {

        }
    }
    public class RNoRightsException : RGeneralException
    {
        public RNoRightsException(IObject obj) :
            base(string.Format("Нет прав на {0} {1}", obj.MetadataObject != null ? ((IName)obj.MetadataObject).Name : obj.GetType().FullName,
        ((IObject)obj).SafetyName
        ))
        {
        }
    }
}
