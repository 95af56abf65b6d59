using System;
using System.ComponentModel;
using System.Data;

using QUARATOR.Common;

using QUARATOR.BusinessFactory;
using QUARATOR.Collection;

namespace QUARATOR.Business.Financial
{
	/// <summary>состояние типизированной ценности (таблица "состояния типизированных ценностей")</summary>
	[RSavedClassProperty("", "p_bNew", "New", SavedOraType=DbParameterType.Number, SavedDirection=ParameterDirection.Input)]
	[RLoadProcedure("TREASUREREG.TypicalTreasureState_GetCRS", AutoAddErrorParam=false)]
	[RSavedProcedure("TREASUREREG.TypicalTreasureState_Save", CallLoad=false)]
	[RDeleteProcedure("TREASUREREG.TypicalTreasureState_Delete")]
	public class RTypicalTreasureState: RBaseObject
	{
		
		#region static members
		
		/// <summary>Все возможные типизированные состояния.</summary>
		private static RTreasureCategoryTypicalStates objTreasureCategoryTypicalStates;
		
		/// <summary>
		/// Свойство, возвращающее проходной массив TreasureCategoryTypicalStates
		/// </summary>
		public static RTreasureCategoryTypicalStates TreasureCategoryTypicalStates
		{
			get
			{
				// Shared by every instance and loaded once per process on first access; records
				// added to the database afterwards stay invisible until the cache is reset, and
				// concurrent first access may load it twice.
				if (objTreasureCategoryTypicalStates == null)
				{
					objTreasureCategoryTypicalStates = new RTreasureCategoryTypicalStates();
					objTreasureCategoryTypicalStates.Load();
				}
				return objTreasureCategoryTypicalStates;
			}
		}
		
		#endregion static members
		
		/// <summary>Конструктор по умолчанию.</summary>
		public RTypicalTreasureState() : base(false) { }
		
		/// <summary>Конструктор для нового состояния типизированной ценности.</summary>
		/// <param name="pTypicalTreasureID">Идентификатор типизированной ценности, для совокупности сведений о состоянии которой создаётся объект.</param>
		/// <param name="pobjTypicalState">Типизированное состояние для указанного класса типизированной ценности.</param>
		public RTypicalTreasureState(decimal pTypicalTreasureID, RTreasureCategoryTypicalState pobjTypicalState) : base(false)
		{
			// The state ID is copied from the typical state, so pobjTypicalState must not be null
			// here.
			nTypicalTreasureID = pTypicalTreasureID;
			objTypicalState = pobjTypicalState;
			nTreasureCategoryStateID = objTypicalState.StateID;
			// A freshly built record has nothing to read from the database, so automatic loading
			// is switched off to keep CheckLoad from overwriting the values set above.
			DisableAutoLoad = true;
		}
		
		/// <summary>Определения, заполняемые при создании объекта.</summary>
		private void Initialization()
		{}
		
		/// <summary>Типизированная ценность.</summary>
		private decimal nTypicalTreasureID;
		
		/// <summary>
		/// Свойство, возвращающее/устанавливающее типизированную ценность, для совокупности сведений о состоянии которой создаётся объект.
		/// </summary>
		[RSavedProperty("p_nTRID", "", LoadOraType=DbParameterType.Number, LoadDirection=ParameterDirection.Input)]
		[RSavedProperty("t86trid", "p_nTRID", DeleteName="p_nTRID")]
		private decimal TypicalTreasureID
		{
			get
			{
				CheckLoad();
				return nTypicalTreasureID;
			}
			set
			{
				nTypicalTreasureID = value;
				// Dropping the cached object makes the TypicalTreasure getter fetch the one
				// matching the new ID on next read.
				objTypicalTreasure = null;
				NotifyPropertyChanged("TypicalTreasure");
			}
		}
		
		/// <summary>Типизированная ценность, для совокупности сведений о состоянии которой создаётся объект.</summary>
		RTypicalTreasure objTypicalTreasure;

		/// <summary>
		/// Свойство, возвращающее/устанавливающее типизированную ценность, для совокупности сведений о состоянии которой создаётся объект.
		/// </summary>
		public RTypicalTreasure TypicalTreasure
		{
			get
			{
				if (objTypicalTreasure == null)
				{
					// Looks the treasure up by TypicalTreasureID, which runs CheckLoad first, so
					// reading this on an unloaded record loads it.
					objTypicalTreasure = RBusinessObjectFactory.Current.GetObject(TypicalTreasureID, typeof(RTypicalTreasure)) as RTypicalTreasure;
				}
				return objTypicalTreasure;
			}
			set
			{
				if (objTypicalTreasure != value)
				{
					objTypicalTreasure = value;
					if (objTypicalTreasure != null)
					{
						// Assigning null clears the cached object but keeps the previous ID, so
						// the getter will fetch the old treasure again.
						nTypicalTreasureID = objTypicalTreasure.ID;
					}
					NotifyPropertyChanged("TypicalTreasure");
				}
			}
		}

		/// <summary>Идентификатор типизированного состояния.</summary>
		private decimal nTreasureCategoryStateID;
		
		/// <summary>
		/// Свойство, позволяющее получить/установить идентификатор состояния типизированной ценности.
		/// </summary>
		[RSavedProperty("t86trst", "p_nTRST", DeleteName="p_nTRST")]
		[RSavedProperty("p_nTRST", "", LoadOraType=DbParameterType.Number, LoadDirection=ParameterDirection.Input)]
		public decimal TreasureCategoryStateID
		{
			get
			{
				CheckLoad();
				return nTreasureCategoryStateID;
			}
			set
			{
				nTreasureCategoryStateID = value;
				// Clearing the cached state forces TypicalState to look it up again by the new ID.
				objTypicalState = null;
				NotifyPropertyChanged("TypicalState");
			}
		}
		
		/// <summary>Типизированное состояние.</summary>
		RTreasureCategoryTypicalState objTypicalState;
		
		/// <summary>
		/// Свойство, позволяющее получить/установить тип состояния типизированной ценности.
		/// </summary>
		public RTreasureCategoryTypicalState TypicalState
		{
			get
			{
				if (objTypicalState == null)
				{
					// Needs TypicalTreasure and its Category to be available; Find returns null
					// when the category has no state with this ID, and then every read repeats the
					// search.
					objTypicalState = TreasureCategoryTypicalStates.Find(this.TypicalTreasure.Category, TreasureCategoryStateID);
				}
				return objTypicalState;
			}
			set
			{
				objTypicalState = value;
				if (objTypicalState != null)
				{
					nTreasureCategoryStateID = objTypicalState.StateID;
				}
				NotifyPropertyChanged("TypicalState");
			}
		}
		
		/// <summary>Идентификатор балансовой группы лицевого счета.</summary>
		private decimal? nBalanceAccountGroupID;
		
		/// <summary>
		/// Свойство, позволяющее получить/установить идентификатор балансовой группы лицевого счета.
		/// </summary>
		[RSavedProperty("t86bcgn", "p_nBCGN")]
		private decimal? BalanceAccountGroupID
		{
			get
			{
				CheckLoad();
				return nBalanceAccountGroupID;
			}
			set
			{
				nBalanceAccountGroupID = value;
			}
		}
		
		/// <summary>Идентификатор номера забалансового счета.</summary>
		private decimal? sOffBalanceAccountGroupID;
		
		/// <summary>
		/// Свойство, позволяющее получить/установить идентификатор забалансового счета.
		/// </summary>
		[RSavedProperty("t86acgn", "p_sACGN")]
		public decimal? OffBalanceAccountGroupID
		{
			get
			{
				CheckLoad();
				return sOffBalanceAccountGroupID;
			}
			set
			{
				sOffBalanceAccountGroupID = value;
			}
		}

		/// <summary>Нумерованная типизированная ценность.</summary>
		private decimal? nNumberedEnumeration;
		
		/// <summary>
		/// Свойство, позволяющее получить/установить признак того, является ли типизированная ценность нумерованной. Если указанный признак не задан, свойству присваивается значение null, если указанный признак выключен (установлен в false), свойству присваивается 0, в противном случае - 1.
		/// </summary>
		[RSavedProperty("t86trnu", "p_nTRNU")]
		private decimal? NumberedEnumeration
		{
			get
			{
				CheckLoad();
				return nNumberedEnumeration;
			}
			set
			{
				nNumberedEnumeration = value;
			}
		}
		
		/// <summary>
		/// Свойство, позволяющее получить/установить признак того, является ли типизированная ценность нумерованной.
		/// </summary>
		public bool? IsNumberedEnumeration
		{
			get
			{
				if (!NumberedEnumeration.HasValue)
				{
					return null;
				}
				else
				{
					// Stored as 0 for false and 1 for true; any nonzero value read from the
					// database counts as true, so 2 reads back as true and is saved as 1 once set
					// again.
					return (NumberedEnumeration.Value != Convert.ToDecimal(false))
							? new bool?(true)
							: new bool?(false);
				}
			}
			set
			{
				if (value == null)
				{
					NumberedEnumeration = null;
				}
				else if (value == false)
				{
					// Convert.ToDecimal(false) is 0 and Convert.ToDecimal(true) is 1, matching the
					// column encoding described above.
					NumberedEnumeration = new decimal?(Convert.ToDecimal(false));
				}
				else
				{
					NumberedEnumeration = new decimal?(Convert.ToDecimal(true));
				}
				NotifyPropertyChanged("IsNumberedEnumeration");
			}
		}

		/// <summary>Номинальная ценность.</summary>
		private decimal? nNominalEnumeration;
		
		/// <summary>
		/// Свойство, позволяющее получить/установить признак того, является ли типизированная ценность номинальной. Если указанный признак не задан, свойству присваивается значение null, если указанный признак выключен (установлен в false), свойству присваивается 0, в противном случае - 1.
		/// </summary>
		[RSavedProperty("t86trnm", "p_nTRNM")]
		private decimal? NominalEnumeration
		{
			get
			{
				CheckLoad();
				return nNominalEnumeration;
			}
			set
			{
				nNominalEnumeration = value;
			}
		}

		/// <summary>
		/// Свойство, позволяющее получить/установить признак того, является ли типизированная ценность номинальной.
		/// </summary>
		public bool? IsNominalEnumeration
		{
			get
			{
				if (!NominalEnumeration.HasValue)
				{
					return null;
				}
				else
				{
					return (NominalEnumeration.Value != Convert.ToDecimal(false))
							? new bool?(true)
							: new bool?(false);
				}
			}
			set
			{
				if (value == null)
				{
					NominalEnumeration = null;
				}
				else if (value == false)
				{
					NominalEnumeration = new decimal?(Convert.ToDecimal(false));
				}
				else
				{
					NominalEnumeration = new decimal?(Convert.ToDecimal(true));
				}
				NotifyPropertyChanged("IsNominalEnumeration");
			}
		}

		/// <summary>ОН архивной записи.</summary>
		private decimal nArhiveID;
		
		/// <summary>
		/// Свойство, возвращающее/устанавливающее ОН архивной записи.
		/// </summary>
		[RSavedProperty("t86_arh", "p_nARH", SavedOraType=DbParameterType.Number, SavedDirection=ParameterDirection.InputOutput)]
		private decimal ArhiveID
		{
			get
			{
				CheckLoad();
				return nArhiveID;
			}
			set
			{
				nArhiveID = value;
			}
		}

		
		/// <summary>Обозначения группы лицевых счетов учета ценностей.</summary>
		private static RAccountTypeGroupeNamesCodeCollection objAccountGroupeNamesCode;
		
		/// <summary>
		/// Свойство, возвращающее проходной объект коллекции AccountType.
		/// </summary>
		public static RAccountTypeGroupeNamesCodeCollection AccountGroupeNamesCode
		{
			get
			{
				// Loaded once and shared by all instances, like the typical states cache above.
				if (objAccountGroupeNamesCode == null)
				{
					objAccountGroupeNamesCode = new RAccountTypeGroupeNamesCodeCollection();
					objAccountGroupeNamesCode.Load();
				}
				return objAccountGroupeNamesCode;
			}
		}
	}
}
