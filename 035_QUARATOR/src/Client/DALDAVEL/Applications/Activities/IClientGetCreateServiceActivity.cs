/*
 * A client edit activity with read-only and client-validation flags.
 */
namespace QUARATOR.Client.DALDAVEL.Applications.Activities
{
	public interface IClientGetCreateServiceActivity: IClientEditActivity
	{
		bool ReadOnly { get; }
		bool NeedValidateClient { get; }
	}
}
