using System;
using QUARATOR.Common;
using QUARATOR.Core;


namespace QUARATOR.FinancialMonitoring.Oes
{
	/// <summary>
	/// Cвязка между сведениями о подозрительной операции и сведениями о ее участниках
	/// </summary>
	[RSavedProcedureAttribute("OES.SuspectOperationLink_Save", AutoAddErrorParam = false)]
	[RSavedClassPropertyAttribute("", "p_nNew", "New")]
	[Obsolete]
	class RSuspectOperationInfoMemberLink : RBaseObject
	{
		/// <summary>
		/// Only declares the save procedure and its new-record flag through attributes; the type is
		/// marked obsolete.
		/// </summary>
		public RSuspectOperationInfoMemberLink()
		{
		}
	}
}
