using System;
using System.Data;

using QUARATOR.Common;
using QUARATOR.BusinessFactory;

namespace QUARATOR.Business.Financial
{
	/// <summary>купюра или монетный номинал</summary>
	[RLoadProcedure("TREASUREREG.TypicalTreasureNominal_GetCRS", AutoAddErrorParam=false)]
	[RSavedClassProperty("", "p_bNew", "New", SavedOraType=DbParameterType.Number, SavedDirection=ParameterDirection.Input)]
	[RSavedProcedure("TREASUREREG.TypicalTreasureNominals_Save", CallLoad=false)]
	[RDeleteProcedure("TREASUREREG.TypicalTreasureNominals_Delete", AutoAddErrorParam=false)]
	public class RTypicalTreasureNominal: RBaseObject
	{
		/// <summary>Конструктор.</summary>
		public RTypicalTreasureNominal() : base(false) { Initialization(); }
		
		/// <summary>
		/// Абстрактный класс RObjectReference определяет метод Equals для своих последователей.
		/// По причине того, что для разных свежезагруженных в документ экземпляров одной и той же сущности ценности
		/// этот метод всегда возвращает false, был переопределён тем же в классе RTypicalTreasureNominal.
		/// Данный метод используется в DataGrid-ах, а также в наборе ~Е для определения выбранного элемента.
		/// </summary>
		/// <param name="obj">Неопределённый объект, с которым сравнивается данный экземпляр.</param>
		public override bool Equals(object obj)
		{
			// 1. An object should be equal to itself.
			if (object.ReferenceEquals (this, obj))
			{
				return true;
			}
			// 2. Null is never equal to a non-null reference.
			if (obj == null)
			{
				return false;
			}
			// 3. If the objects are of different types, they cannot be equal.
			if (!(obj is RTypicalTreasureNominal))
			{
				return false;
			}
			RTypicalTreasureNominal objSecond = (RTypicalTreasureNominal)obj;
            // 4. Nominals with the same ID are equal.
            if (this.NominalID == objSecond.NominalID)
			{
				return true;
			}
            // 5. Otherwise compare as the base class does.
            return base.Equals(obj);
		}
		
		/// <summary>Определения, заполняемые при создании объекта.</summary>
		private void Initialization()
		{}
		
		/// <summary>
		/// Для загрузки данных необходимо переопределить метод CheckLoad, т.к. используется
		/// одна процедура загрузки.
		/// </summary>
		protected void CheckLoad()
		{
			// Loading is skipped until both keys are positive, because the single load procedure
			// needs both the treasure ID and the nominal ID; a new record with zero IDs never hits
			// the database.
			if ((nTypicalTreasureID > 0) && (nNominalID > 0))
			{
				base.CheckLoad();
			}
		}
		
		/// <summary>Типозированная ценность.</summary>
		private decimal nTypicalTreasureID;
		
		/// <summary>
		/// Свойство, возвращающее/устанавливающее ОН типизированной ценности.
		/// </summary>
		[RSavedProperty("p_nTRID", "", LoadOraType=DbParameterType.Number, LoadDirection=ParameterDirection.Input)]
		[RSavedProperty("t76trid", "p_nTRID", DeleteName="p_nTRID")]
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
				objTypicalTreasure = null;
				NotifyPropertyChanged("TypicalTreasure");
			}
		}
		
		/// <summary>Типозированная ценность, с которой ассоциирован объект.</summary>
		RTypicalTreasure objTypicalTreasure;

		/// <summary>
		/// Свойство, возвращающее/устанавливающее типизированную ценность, с которой ассоциирован объект.
		/// </summary>
		public RTypicalTreasure TypicalTreasure
		{
			get
			{
				if (objTypicalTreasure == null)
				{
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

		/// <summary>Идентификатор номинала ценности.</summary>
		private decimal nNominalID;
		
		/// <summary>
		/// Свойство, возвращающее/устанавливающее идентификатор номинала типизированной ценности.
		/// </summary>
		[RSavedProperty("t76nmid", "p_nNMID", DeleteName="p_nNMID")]
		[RSavedProperty("p_nNMID", "", LoadOraType=DbParameterType.Number, LoadDirection=ParameterDirection.Input)]
		public decimal NominalID
		{
			get
			{
				CheckLoad();
				return nNominalID;
			}
			set
			{
				nNominalID = value;
				NotifyPropertyChanged("NominalID");
			}
		}

		/// <summary>Наименование.</summary>
		private string sName;
		
		/// <summary>
		/// Свойство, возвращающее/устанавливающее наименование купюры (монетного номинала).
		/// </summary>
		[RSavedProperty("t76nmnm", "p_sNMNM")]
		public string Name
		{
			get
			{
				CheckLoad();
				if (sName == null)
				{
					// Never returns null: a missing name is replaced with an empty string and
					// cached.
					sName = string.Empty;
				}
				return sName;
			}
			set
			{
				sName = value;
				NotifyPropertyChanged("Name");
			}
		}

		
		/// <summary>Количество банкнот/монет.</summary>
		private decimal nUnitCount;
		
		/// <summary>
		/// Свойство, возвращающее/устанавливающее количество купюр (монетных номиналов).
		/// </summary>
		[RSavedProperty("t76nmcn", "p_nNMCN")]
		public decimal UnitCount
		{
			get
			{
				CheckLoad();
				return nUnitCount;
			}
			set 
			{
				nUnitCount = value;
				NotifyPropertyChanged("UnitCount");
			}
		}
		
		/// <summary>ОН архивной записи.</summary>
		private decimal nArhiveID;
		
		/// <summary>
		/// Свойство, возвращающее/устанавливающее ОН архивной записи.
		/// </summary>
		[RSavedProperty("t76_arh", "p_nARH", SavedDirection=ParameterDirection.InputOutput, SavedOraType=DbParameterType.Number)]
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
	}
}
