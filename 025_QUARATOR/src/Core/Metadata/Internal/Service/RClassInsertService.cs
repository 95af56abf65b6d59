namespace QUARATOR.Core.Metadata.Internal.Service
{
	using System;
	using QUARATOR.Common;

	/// <summary>
	/// Сервис добавления класса
	/// </summary>
	[RServiceName("TYPE_MANAGER.Class_Insert", AutoAddErrorParam = false)]
	internal class RClassInsertService : RClassDeleteService
	{
		#region External sevice properties

		//входные

		/// <summary>
		/// Параметр сервиса p_nP01PRID
		/// </summary>
		[RServiceProperty("p_nP01PRID")]
		public Int64 ParentClassID { get; set; }

		/// <summary>
		/// Параметр сервиса p_sP01NAME
		/// </summary>
		[RServiceProperty("p_sP01NAME")]
		public String Name { get; set; }

		/// <summary>
		/// Параметр сервиса p_nP01FLAG
		/// </summary>
		[RServiceProperty("p_nP01FLAG")]
		public int Flags { get; set; }

		/// <summary>
		/// Параметр сервиса p_nP01TYPE
		/// </summary>
		[RServiceProperty("p_nP01TYPE")]
		public Int64 TypeID { get; set; }

		/// <summary>
		/// Параметр сервиса TableName
		/// </summary>
		[RServiceProperty("p_sP01TABL")]
		public String TableName { get; set; }

		/// <summary>
		/// Параметр сервиса Description
		/// </summary>
		[RServiceProperty("p_sP01DESC")]
		public String Description { get; set; }

		/// <summary>
		/// Параметр сервиса Assembly
		/// </summary>
		[RNonServiceProperty]
		public String Assembly { get; set; }

		/// <summary>
		/// Параметр сервиса NETClassName
		/// </summary>
		[RNonServiceProperty]
		public String NETClassName { get; set; }

		/// <summary>
		/// Параметр сервиса AssemblyInfo
		/// </summary>
		[RServiceProperty("p_sP01ASCL")]
		protected String AssemblyInfo
		{
			// Sent as p_sP01ASCL even though the getter is protected; it is built from Assembly
			// and NETClassName, which themselves are not sent.
			get
			{
				String res = null;
				// If both parts are blank, null is sent; if only one is given, the other appears
				// empty, e.g. Assembly "A" alone gives "[ass:A][class:]".
				if (!String.IsNullOrWhiteSpace(Assembly) || !String.IsNullOrWhiteSpace(NETClassName))
				{
					res = String.Format("[ass:{0}][class:{1}]", Assembly, NETClassName);
				}

				return res;
			}
		}

		/// <summary>
		/// Параметр сервиса AdditionalInfo
		/// </summary>
		[RServiceProperty("p_sP01INFO", OutDbType = DbParameterType.NString)]
		public String AdditionalInfo { get; set; }

		#endregion
	}
}
