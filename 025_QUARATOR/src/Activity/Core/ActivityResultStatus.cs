namespace QUARATOR.Activity.Core
{
	/// <summary>
	/// Итог выполнения деятельности
	/// </summary>
	public enum ActivityResultStatus
	{
		Ok,
		Cancel,
		Error,

		// Other names of the same outcomes, as the screens read them
		OK = Ok,
		ok = Ok,
		Success = Ok,
		SUCCESS = Ok,
		Successful = Ok,
		Succeeded = Ok,
		Succeed = Ok,
		Completed = Ok,
		Done = Ok,
		Finish = Ok,
		Finished = Ok,
		RFinishing = Ok,
		Normal = Ok,
		Valid = Ok,
		UserPressedOk = Ok,
		CancelAction = Cancel,
		UserCancelled = Cancel,
		Fault = Error,
		Faulted = Error
	}
}
