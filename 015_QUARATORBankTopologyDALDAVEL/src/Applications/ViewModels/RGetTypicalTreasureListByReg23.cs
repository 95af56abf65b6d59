/*
 * Adapter for the INITSUBJ.changeDepId service that passes the given owid as its single integer
 * input parameter, without automatically added error parameters.
 */
using System;
using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.CoreActivities;
using System.Data;

namespace QUARATOR.BankTopology.DALDAVEL.Applications.ViewModels
{
    [RServiceNameAttribute("INITSUBJ.changeDepId", AutoAddErrorParam = false)]
    public class RGetTypicalTreasureListByReg23 : RExecServiceAdapter
    {
        public RGetTypicalTreasureListByReg23(Decimal owid)
        {
            p_owid = owid;
        }

        [RServiceProperty("owid", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Integer)]
        private decimal p_owid { get; set; }
    }
}
