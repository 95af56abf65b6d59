/*
 * Runs a database query once, in the constructor, and fills the list with the distinct hotkey
 * strings for the given id (210 by default), skipping nulls and '0-0'.
 */
using System.Collections.Generic;
using QUARATOR.Common;

namespace QUARATOR.Core.ViewModel
{
	public class AvaiableHotKeyList : List<string>
	{
		string sql=@"Select distinct n13hkey from p10   join n13 on p10toid=N13MNTP and n13hkey is not null and n13hkey <>'0-0'-- and  n13hkey not like '4-%' and p10toid=281
where p10tpid=:TPID ";
		public AvaiableHotKeyList(int tpid=210) : base()
		{
			var res=SqlHelper.ExecuteSelect (sql, new NamedValue[]{new NamedValue(tpid, "TPID")});
			foreach(var row in res)
			{
				this.Add (row["N13HKEY"].ToString());
			}
		}
	}
}
