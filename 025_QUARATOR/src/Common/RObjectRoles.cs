/*
 * Builds a list of object references linked to an owner by reading table T22 rows whose t22sbst
 * and t22scod equal the owner's TypeID and ID. Each distinct row becomes a CutObject tagged with
 * an IRoleBinder resolved from the service locator. An owner whose TypeID is not in the fixed list
 * gets an empty list. Contains finds an entry by a linear scan on ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;



using QUARATOR.Business.Core;
using QUARATOR.Core;
using QUARATOR.Unity.Core;
using QUARATOR.Core.NLog;
using QUARATOR.Business.BankTopology;

namespace QUARATOR.Common
{
    public class RObjectRoles : List<IBDObjectReference>
    {

        private static List<Int64> _avaiableTypes = new List<Int64>() { 102, 109, 101, 110, 103, 223, 100, 616 };

        public RObjectRoles(IBDObjectReference owner, Boolean getRoleForExistingUsers = true)
        {
            if (_avaiableTypes.Contains(owner.TypeID))
            {
                // Without the join, each row reports role 220 as a literal. With the join, only
                // rows matched in T25 with t25mbst=220 are returned.
                String selectString = "  220 as t25mbst  from T22 ";
                if (getRoleForExistingUsers)
                {
                    selectString = "t25mbst   from T22  join T25 on t22pcod=t25EMID  and t25mbst=220\n";
                }
                var objs = SqlHelper.ExecuteSelect(
                    "Select distinct t22pcod,\n" +
                    selectString +
                    "where t22sbst=:TypeID and t22scod= :ID ",
                    new NamedValue(owner.TypeID, "TypeID"),
                    new NamedValue(owner.ID, "ID")
                    );
                foreach (var obj in objs)
                {
                    Int64 typeId = Convert.ToInt64(obj["T22PCOD"]);
                    Int64 roleId = Convert.ToInt64(obj["T25MBST"]);

                    CutObject person = new CutObject(typeId, roleId);
                    person.TagObject = QUARATOR.Unity.Core.ServiceLocator.Instance.Resolve<IRoleBinder>();
                    this.Add(person);
                }
            }
        }

        public Boolean Contains(Decimal id)
        {
            foreach (IBDObjectReference person in this)
            {
                if (person.ID == id)
                    return (true);
            }
            return (false);
        }

    }
}
