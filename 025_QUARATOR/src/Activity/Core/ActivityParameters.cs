/*
 * Activity parameters reuse the named value list unchanged, adding no members.
 */
using QUARATOR.Core;

namespace QUARATOR.Activity.Core   
{ 
	public class ActivityParameters : RNamedNullableValueListBase, IActivityParameters
	{
	}
}
