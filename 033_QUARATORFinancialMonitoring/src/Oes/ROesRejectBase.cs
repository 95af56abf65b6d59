using System;
using QUARATOR.Common;
using QUARATOR.Core;


namespace QUARATOR.FinancialMonitoring.Oes
{
	/// <summary>
	/// Базовый класс сообщений об отказах
	/// </summary>
	public abstract class ROesRejectBase : ROesBase
	{
		/// <summary>
		/// Версия сообщения
		/// </summary>
		private const string _sVersion = "3";

		#region Constructors

		/// <summary>
		/// <see cref="ROesRejectBase"/>
		/// </summary>
		protected ROesRejectBase()
		{
			// All reject, refusal and termination messages share this version unless a subclass
			// sets its own.
			Version = _sVersion;
		}

		/// <summary>
		/// <see cref="ROesRejectBase"/>
		/// <param name="bNew"></param>
		/// </summary>
		protected ROesRejectBase(bool bNew) : base(bNew)
		{
			Version = _sVersion;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Сведения о клиенте
		/// </summary>
		public IOesMemberBase ClientInfo
		{
			get
			{
				// The client is the first member not marked deleted; with no members there is no client.
				if (Members.Count <= 0)
					return null;
				foreach (var member in Members)
				{
					if (!member.Deleted)
						return member;
				}
				return Members[0];
			}

			set
			{
				if (Members.Count == 0)
				{
					Members.Add(value);
					return;
				}
				// Old members are marked deleted, not removed, so the delete is saved; the new
				// client is appended after them.
				foreach (var member in Members)
				{
					member.Deleted = true;
				}
				Members.Add(value);
			}
		}

		#endregion

		protected override void VirtSave(IRSaveProvider pConnection)
		{
			base.VirtSave(pConnection);

			// The owner is set just before saving so the member is tied to this message; with no
			// members there is no client to save.
			if (ClientInfo != null)
			{
				((ROesMemberBase)ClientInfo).Oes = this;
				ClientInfo.Save(pConnection);
			}
		}
	}
}
