/*
 * Two stored-function calls that return the ID of the history record in effect for an object, one
 * by date and one by date-time. The owner's ID and type are read from Owner when the parameters
 * are gathered. Owner is excluded from the parameters itself and must be non-null before Execute.
 */
using System;
using System.Data;
using QUARATOR.Common;

namespace QUARATOR.Business.Core.Service
{

    [RServiceName("OBJECT_HISTORY.Get_HTID_On_Date", AutoAddErrorParam = false)]
    internal class RGetObjectHtidOnDateService : RExecServiceAdapter
    {
        public RGetObjectHtidOnDateService(IObject owner)
        {
            Owner = owner;
            // A null date is sent as the date parameter; RCutOfHistory uses this form to ask for
            // the latest record.
            Date = null;
        }

        public RGetObjectHtidOnDateService(IObject owner, DateTime date)
        {
            Owner = owner;
            Date = date;
        }

        [RNonServiceProperty]
        public IObject Owner { get; set; }
        
        /// <summary>
        /// Computed from Owner rather than stored, so replacing Owner before Execute changes both
        /// the ID and the type sent.
        /// </summary>
        [RServiceProperty("p_nObjectID")]
        private decimal ObjectID { get { return Owner.ID; }}
        
        [RServiceProperty("p_nObjectType")]
        private decimal ObjectTypeID { get { return Owner.TypeID; } }

        [RServiceProperty("p_dDate")]
        private DateTime? Date { get; set; }

        /// <summary>
        /// Returned history ID; callers treat only positive values as found.
        /// </summary>
        [RServiceProperty(Direction = ParameterDirection.ReturnValue, OutDbType = DbParameterType.Decimal)]
        public Decimal? Result { get; set; }
    }

    [RServiceName("OBJECT_HISTORY.Get_HTID_On_DateTime", AutoAddErrorParam = false)]
    internal class RGetObjectHtidOnDateTimeService : RExecServiceAdapter
    {
        public RGetObjectHtidOnDateTimeService(IObject owner, DateTime date)
        {
            Owner = owner;
            Date = date;
        }

        [RNonServiceProperty]
        public IObject Owner { get; set; }
        
        [RServiceProperty("p_nObjectID")]
        private decimal ObjectID { get { return Owner.ID; } }
        
        [RServiceProperty("p_nObjectType")]
        private decimal ObjectTypeID { get { return Owner.TypeID; } }

        /// <summary>
        /// Exact point in time, unlike the date-only form above.
        /// </summary>
        [RServiceProperty("p_dDateTime")]
        private DateTime? Date { get; set; }

        [RServiceProperty(Direction = ParameterDirection.ReturnValue, OutDbType = DbParameterType.Decimal)]
        public Decimal? Result { get; set; }
    }
}
