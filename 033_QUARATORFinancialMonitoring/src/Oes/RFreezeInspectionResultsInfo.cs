/*
 * Holds a freeze-inspection record that packs six counters into one '|'-separated string in FKOL,
 * next to a date in DATS and text in DSCR. On first access the counters are parsed from FKOL into
 * a cached list. Each KOL property setter updates one slot of that list and then rejoins the whole
 * list into FKOL. A record built for a new state object starts at today's date with the string
 * "0|0|0|0|0|0".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace QUARATOR.FinancialMonitoring.Oes
{
	/// <summary>Сведения о замораживании (блокировании денежных средств или иного имущества) (см.Журнал учета операций, подлежащих контролю).</summary>
	public class RFreezeInspectionResultsInfo : RH09Table
	{
		#region Constructor
		/// <summary>Конструктор по умолчанию.</summary>
		public RFreezeInspectionResultsInfo()
			: base()
		{
		}

		/// <summary>Конструктор с инициализацией у объекта состояния новости.</summary>
		public RFreezeInspectionResultsInfo(ROesBase oes)
			: base(oes)
		{
			if (oes.New)
			{
				this.OnCreate();
			}
		}
		#endregion
		#region Member
		private char AmountIndicatorsSplitter = '|';
		private List<int> m_AmountIndicatorArray;
		#endregion

		/// <summary>Дата замораживания.</summary>
		public DateTime EndDate
		{
			get { return this.DATS.Value; }
			set { this.DATS = value; }
		}

		/// <summary>Число записей в журнале.</summary>
		private List<int> AmountIndicatorArray
		{
			// Parsing is lazy and cached. For example, FKOL "3|0|1|0|0|2" gives [3,0,1,0,0,2], so
			// KOL50 reads 2. A non-integer piece makes int.Parse throw, and with fewer than six
			// pieces the higher KOL indexes fail.
			get { if (m_AmountIndicatorArray == null) m_AmountIndicatorArray = 
							(from string element in
								this.FKOL.Split(AmountIndicatorsSplitter) 
									select int.Parse( element )
			).ToList();
				return m_AmountIndicatorArray; }
			set { m_AmountIndicatorArray = value; }
		}

		public int KOL11
		{
			get { return AmountIndicatorArray[0]; }
			set { AmountIndicatorArray[0] = value;
				this.AssembleIndicatorString();}
		}

		public int KOL12
		{
			get { return AmountIndicatorArray[1]; }
			set { AmountIndicatorArray[1] = value;
				this.AssembleIndicatorString(); }
		}

		public int KOL20
		{
			get { return AmountIndicatorArray[2]; }
			// Writing one counter rewrites all of FKOL: with the list above, setting KOL20 to 5
			// stores "3|0|5|0|0|2".
			set { AmountIndicatorArray[2] = value;
				this.AssembleIndicatorString(); }
		}

		public int KOL31
		{
			get { return AmountIndicatorArray[3]; }
			set { AmountIndicatorArray[3] = value;
				this.AssembleIndicatorString(); }
		}

		public int KOL32
		{
			get { return AmountIndicatorArray[4]; }
			set { AmountIndicatorArray[4] = value;
				this.AssembleIndicatorString(); }
		}

		public int KOL50
		{
			get { return AmountIndicatorArray[5]; }
			set { AmountIndicatorArray[5] = value;
				this.AssembleIndicatorString(); }
		}


		/// <summary>Дополнительная информация.</summary>
		public string AdditionalInformation
		{
			get { return this.DSCR; }
			set { this.DSCR = value; }
		}

		private void AssembleIndicatorString(List<int> values)
		{
			this.FKOL = String.Join(AmountIndicatorsSplitter.ToString(), values );
		}

		private void AssembleIndicatorString()
		{
			AssembleIndicatorString(AmountIndicatorArray);
		}

		private void AssembleIndicatorStringWithDefaultValues()
		{
			// Six zeros, one per KOL property, join to "0|0|0|0|0|0". The cached list stays null
			// and is parsed from this string on first read.
			var defaultValues = Enumerable.Repeat(0, 6).ToList();
			AssembleIndicatorString(defaultValues);
		}

		/// <summary>Обработка создания нового объекта.</summary>
		private void OnCreate()
		{
			EndDate = DateTime.Today;
			AssembleIndicatorStringWithDefaultValues();
		}

	}
}
