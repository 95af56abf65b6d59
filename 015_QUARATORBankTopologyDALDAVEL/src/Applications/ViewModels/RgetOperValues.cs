/*
 * Adapter for the DIVISION.getOperValues service, which takes no inputs; its integer output
 * parameter p_rVal is bound to the property of the same name.
 */
using System;
using QUARATOR.Common;
using System.Data;
using QUARATOR.User;
using QUARATOR.Business.BankOperation;
using QUARATOR.CoreActivities;

namespace QUARATOR.BankTopology.DALDAVEL.Applications.ViewModels
{
    [RServiceNameAttribute("DIVISION.getOperValues", AutoAddErrorParam = false)]
    public class RgetOperValues : RExecServiceAdapter
    {
        public RgetOperValues()
        {
        }

        [RServiceProperty("p_rVal", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Integer)]
        public Decimal p_rVal { get; set; }
    }
}
