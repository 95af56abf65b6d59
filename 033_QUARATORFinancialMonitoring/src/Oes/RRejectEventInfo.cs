using System;

namespace QUARATOR.FinancialMonitoring.Oes
{
	/// <summary>Сведения об отказе от проведения операции.</summary>
	public class RRejectEventInfo : RH09Table, IRejectEventInfo
	{
		#region Constructor
		/// <summary>Конструктор по умолчанию.</summary>
		public RRejectEventInfo()
			: base()
		{
		}

		/// <summary>Конструктор с инициализацией у объекта состояния новости.</summary>
		public RRejectEventInfo(ROesBase oes)
			: base(oes)
		{
			// Only records for a new OES get defaults; loaded records keep their stored values.
			if (oes.New)
			{
				this.OnCreate();
			}
		}
		#endregion

		#region Implementation of IRejectEventInfo
		/// <summary>Дата отказа.</summary>
		public DateTime RejectDate
		{
			// Throws if DATS is null; new records avoid this because OnCreate fills it.
			get { return this.DATS.Value; }
			set { this.DATS = value; }
		}

		/// <summary>Дополнительная информация к отчету по отказу.</summary>
		public string AdditionalInformation
		{
			get { return this.DSCR; }
			set { this.DSCR = value; }
		}
		#endregion

		#region CreateNew
		/// <summary>Обработка создания нового объекта.</summary>
		protected virtual void OnCreate()
		{
			// Date only, with no time part; the freeze record uses the current time instead.
			this.RejectDate = DateTime.Today;
		}
		#endregion
	}
}
