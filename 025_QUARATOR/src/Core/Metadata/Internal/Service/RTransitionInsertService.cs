namespace QUARATOR.Core.Metadata.Internal.Service
{
	using System;
	using QUARATOR.Common;

	/// <summary>
	/// Сервис добавления перехода
	/// </summary>
	[RServiceName("TYPE_MANAGER.Transition_Insert", AutoAddErrorParam = false)]
	internal class RTransitionInsertService : RTransitionDeleteService
	{
		#region External sevice properties

		/// <summary>
		/// Параметр сервиса p_nP09PRID
		/// </summary>
		[RServiceProperty("p_nP09PRID")]
		public long ParentTransitionID { get; set; }

		/// <summary>
		/// Параметр сервиса p_sP09NAME
		/// </summary>
		[RServiceProperty("p_sP09NAME")]
		public String Name { get; set; }

		/// <summary>
		/// Параметр сервиса p_nP09TPID
		/// </summary>
		[RServiceProperty("p_nP09TPID")]
		public long TypeDeclarationID { get; set; }

		/// <summary>
		/// Параметр сервиса p_nP09FLAG
		/// </summary>
		[RServiceProperty("p_nP09FLAG")]
		public int Flags { get; set; }

		/// <summary>
		/// Параметр сервиса p_nP09STST
		/// </summary>
		[RServiceProperty("p_nP09STST")]
		public int StartStateID { get; set; }

		/// <summary>
		/// Параметр сервиса p_nP09FNST
		/// </summary>
		[RServiceProperty("p_nP09FNST")]
		public int FinishStateID { get; set; }

		/// <summary>
		/// Параметр сервиса p_nP09MTID
		/// </summary>
		[RServiceProperty("p_nP09MTID")]
		public long MethodID { get; set; }

		/// <summary>
		/// Параметр сервиса p_sP09COND
		/// </summary>
		[RServiceProperty("p_sP09COND")]
		public String Condition { get; set; }

		/// <summary>
		/// Параметр сервиса p_nP09INID
		/// </summary>
		[RServiceProperty("p_nP09INID")]
		public int InitializatorID { get; set; }

		/// <summary>
		/// Параметр сервиса p_nP09SYSN
		/// </summary>
		[RServiceProperty("p_nP09SYSN")]
		public int SystemNameCode { get; set; }

		/// <summary>
		/// Параметр сервиса p_nP09STAT
		/// </summary>
		[RServiceProperty("p_nP09STAT")]
		public int State { get; set; }

		/// <summary>
		/// Параметр сервиса p_nP09TYPE
		/// </summary>
		[RServiceProperty("p_nP09TYPE")]
		public long TypeID { get; set; }

		/// <summary>
		/// Параметр сервиса p_nForwardToChildren
		/// </summary>
		[RServiceProperty("p_nForwardToChildren")]
		public int ForwardToChildren { get; set; }

		/// <summary>
		/// Параметр сервиса p_sP09INFO
		/// </summary>
		[RServiceProperty("p_sP09INFO", OutDbType = DbParameterType.NString)]
		public String AdditionalInfo { get; set; }

		#endregion
	}
}
