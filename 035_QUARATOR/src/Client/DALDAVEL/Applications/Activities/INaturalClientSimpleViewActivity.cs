/*
 * An activity that holds a settable natural-person client.
 */
namespace QUARATOR.Client.DALDAVEL.Applications.Activities
{
	using QUARATOR.Activity.Core;
	using QUARATOR.Business.Client;

	public interface INaturalClientSimpleViewActivity: IActivity
	{
		INatural Client {get; set;}
	}
}
