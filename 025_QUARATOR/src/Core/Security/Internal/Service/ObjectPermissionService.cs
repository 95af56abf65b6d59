/*
 * Wraps a call to OBJECT_PERMISSION.HasPermission with the object id, object type id and OPTP. The
 * nullable integer return value is turned into a bool through Value.
 */
using System;
using QUARATOR.Common;
using System.Data;

namespace QUARATOR.Core.Security.Internal.Service
{
    [RServiceNameAttribute("OBJECT_PERMISSION.HasPermission", AutoAddErrorParam = false)]
    class ObjectPermissionService : RExecServiceAdapter
    {
        public ObjectPermissionService(long objectID, long typeID, long optp)
        {
            ObjectID = objectID;
            TypeID = typeID;
            OPTP = optp;
        }

        [RServiceProperty("p_nObjectID")]
        public long ObjectID { get; private set; }

        [RServiceProperty("p_nObjectTypeID")]
        public long TypeID { get; private set; }

        [RServiceProperty("p_nOPTP")]
        public long OPTP { get; private set; }

        [RServiceProperty(Direction = ParameterDirection.ReturnValue, OutDbType = DbParameterType.Integer)]
        private int? InternalValue { get; set; }

        [RNonServiceProperty]
        public bool Value
        {
            get
            {
                // If the service leaves the return value null, permission defaults to true.
                // Otherwise Convert.ToBoolean maps zero to false and any other integer to true.
                bool res = true;

                if (InternalValue != null)
                {
                    res = Convert.ToBoolean(InternalValue.Value);
                }
                return res;
            }
        }
    }
}
