/*
 * Receive states for a file, including rollback states; MarkToRollbackErrorOnReceive is -4, the
 * negation of MarkToRollbackOkOnReceive.
 */
namespace QUARATOR.Business.ExternalSystem
{
	public enum PostReceiveFileStates
	{
		MarkToReceive = 0,

		OnReceiving = 1,
		OkOnReceive = 2,
		ErrorOnReceive = 3,

		MarkToRollbackOkOnReceive = 4,
		ErrorOnRollbackOkOnReceive = 5,
		ErrorOnRollbackErrorOnReceive = 6,
		MarkToRollbackErrorOnReceive = -4
	}
}
