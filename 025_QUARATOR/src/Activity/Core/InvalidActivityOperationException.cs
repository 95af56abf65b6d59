using System;
using QUARATOR.Common;

namespace QUARATOR.Activity.Core
{
	/// <summary>
	/// Операция недопустима в текущем состоянии деятельности
	/// </summary>
	public class InvalidActivityOperationException : RGeneralException
	{
		public InvalidActivityOperationException(string message)
			: base(message)
		{
		}

		public InvalidActivityOperationException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}
}
