/*
 * Binds REGLAMENT.GetDBTimeZone, which declares no inputs. DBTimeZone receives the routine's
 * VarChar return value, with the error parameter not added automatically.
 */
using System.Data;
using QUARATOR.Common;

namespace QUARATOR.Business.TypeManager.Reglament.Service
{
	[RServiceName("REGLAMENT.GetDBTimeZone", AutoAddErrorParam=false)]
	internal class GetDBTimeZoneService : RExecServiceAdapter
	{
		string m_DBTimeZone;
		
		[RServiceProperty(Direction=ParameterDirection.ReturnValue, OutDbType=DbParameterType.VarChar)]
		public string DBTimeZone {
			get {
				return m_DBTimeZone;
			}
			private set {
				m_DBTimeZone = value;
			}
		}
	}
}
