/*
 * Packs pending access-right changes into one CLOB string and passes it as p_AccRights to
 * REGSUBJ.SaveAccessRightsClobCollection. The constructor skips rights that are neither new nor
 * deleted. For each remaining right it writes one pipe-terminated record and clears the flag it
 * used, so a later adapter built over the same list skips those rights.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Core;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.BusinessFactory.BankTopology;
using QUARATOR.Core.DataModel;

namespace QUARATOR.Business.BankTopology
{
	///<summary>
	/// Передача коллекции объектов QUARATOR.Business.BankTopology.RObjectAccessRight
	/// процедуре Oracle REGSUBJ.SaveAccessRightsClobCollection
	///</summary>
	[RServiceName("REGSUBJ.SaveAccessRightsClobCollection", AutoAddErrorParam = false)]
	public class RSaveAccessRightsCollectionAdapter: RExecServiceAdapter
	{
		///<summary>
		/// Сведения о правах доступа
		///</summary>
		[RServiceProperty("p_AccRights", OutDbType = DbParameterType.CLOB, Direction = ParameterDirection.Input)]
		public string AccessRightssString{get; set;}
        
        public RSaveAccessRightsCollectionAdapter( List<RObjectAccessRight> accRList )
        {
            StringBuilder sb = new StringBuilder();

            foreach( IObjectAccessRight accr in accRList )
            {
                if( accr.Deleted || accr.New)
                {
                    // Each record has the form linkedID;linkedType;ownerID;ownerType;flag|. For
                    // example, a new right from owner 5 of type 110 to object 7 of type 30 gives
                    // 7;30;5;110;1|. Casting the IDs to long drops any fraction.
                    sb.Append((long)accr.LinkedObjectID);
                    sb.Append(";");
                    sb.Append(accr.LinkedObjectTypeID);
                    sb.Append(";");
                    sb.Append((long)accr.OwnerID);
                    sb.Append(";");
                    sb.Append(accr.OwnerTypeID);
                    sb.Append(";");
                    // Deleted takes precedence over New. A right with both flags set is written
                    // with 0, and its New flag stays set.
                    if(accr.Deleted)
                    {
                        sb.Append("0");
                        accr.Deleted = false;
                    }
                    else
                        if(accr.New)
                        {
                            sb.Append("1");
                            accr.New = false;
                        }
                    sb.Append("|");
                }
            }
            AccessRightssString = sb.ToString();
        }		
			
	}
}
