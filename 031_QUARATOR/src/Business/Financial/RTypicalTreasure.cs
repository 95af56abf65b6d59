/*
 * Models a typical treasure kind: its category, currency, unit, material, linked report, a set of
 * flag bits, and child lists of states and nominals. These are read and written through the stored
 * procedures in its attributes. Each reference is kept as a raw ID and turned into an object on
 * every read, by looking it up in a standard collection, the currency list or the report list. A
 * null or non-positive ID gives null. The boolean flag properties are views over one bit set kept
 * in two forms. Saving writes the object, then whichever child list has changes, and NeedToSave
 * reports changes in any of the three. RTreasureCategoryTypicalState describes one state of a
 * category and serves as the template for a new treasure's first state.
 */
using System;
using System.Data;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.BusinessFactory;
using QUARATOR.Collection;
using QUARATOR.Business.Money;
using QUARATOR.Business.TypeManager.Report;

namespace QUARATOR.Business.Financial
{
	/// <summary>
	/// Типовые ценности.
	/// </summary>
	[RSavedProcedure("TREASUREREG.TypicalTreasure_Save", CallLoad = false)]
	[RLoadProcedure("TREASUREREG.TypicalTreasure_GetCRS", AutoAddErrorParam = false)]
	[RSavedClassProperty("p_nTRID", "p_nTRID", "ID", LoadOraType = DbParameterType.Decimal, LoadDirection = ParameterDirection.Input, SavedOraType = DbParameterType.Decimal, SavedDirection = ParameterDirection.InputOutput)]
	[RBusinessFactoryCacheable]
	[RSavedClassProperty("t75tnam", "p_sTNAM", "Name")]
	[RSavedClassProperty("", "p_bNew", "New", SavedOraType = DbParameterType.Decimal, SavedDirection = ParameterDirection.Input)]
	[RDeleteProcedure("TREASUREREG.Dummy")]
	public class RTypicalTreasure : RObject
	{
		/// <summary>
		/// The ID fields are saved as they are. The public properties that wrap them look the
		/// referenced object up again on each read rather than caching it.
		/// </summary>
		private decimal nTreasureCategoryID;
		private decimal? nReportID;
		private decimal? nTreasureCurrencyID;
		private decimal? nTreasureUnitID;
		private decimal? nTreasureMaterialID;
		private decimal nArhiveID;
		private decimal? nTreasureRestTrackingID;
		private decimal? nTreasureNumberLength;
		/// <summary>
		/// nFlags is the saved form and enumTypicalTreasureFlags the working form of the same bits.
		/// Each setter that changes one of them updates the other.
		/// </summary>
		private decimal? nFlags;
		private RTypicalTreasureFlags enumTypicalTreasureFlags;
		/// <summary>
		/// objStates and objNominals are loaded lazily by their getters unless a constructor or
		/// setter has already supplied a list.
		/// </summary>
		private RTypicalTreasureStates objStates;
		private RTypicalTreasureNominals objNominals;

		public RTypicalTreasure(decimal pTreasureCategoryID, decimal pTreasureCurrencyID)
			: base(false)
		{
			// The assignments go through the private properties, which only store the value, so no
			// change notification is raised during construction.
			TreasureCategoryID = pTreasureCategoryID;
			TreasureCurrencyID = pTreasureCurrencyID;
			
			// Устанавливаем признак запрета загрузки объекта
			DisableAutoLoad = true;

			//Стандартное состояние при добавлении:1 - новая, доступная к сделкам
			objStates = new RTypicalTreasureStates(this);
			// Because objStates is already set, the States getter will not load states from the
			// database for this object. The list holds only the state added here.
			RTreasureCategoryTypicalState objTpiclState = new RTreasureCategoryTypicalState(pTreasureCategoryID, 1);
			// ID is set to -1 before the state is built, and the state receives the same -1, so
			// the new treasure and its first state refer to the same ID.
			ID = -1;
			RTypicalTreasureState objNew = new RTypicalTreasureState(-1, objTpiclState);
			objStates.Add(objNew);
		}		

		public RTypicalTreasure() : base(false) { }

		public RTypicalTreasure(bool bNew)
			: base(bNew)
		{
			if (bNew)
			{
				/* При добавлении новой типовой ценности считываем для неё новый ID
				 * Необходимо сделать так, так как при добавлении нескольких ценностей
				 * возникают ошибки бизнес-объектов с одинаковыми ID
				 */
				GetSeqID idService = new GetSeqID();
				idService.Execute();
				// ID is overwritten with the sequence value before any other property of the new
				// object is set.
				ID = idService.SeqID;
			}
		}

		/// <summary>
		/// Возвращает коллекцию типовых ценностей для выбранного рег. центра
		/// </summary>
		public static RTypicalTreasureCollection GetByReg(decimal p_memberId, decimal p_memberStatusCode)
		{
			// Each of the three Get methods builds an empty collection, sets a service as its
			// adapter and calls Load. Which rows come back therefore depends only on the service
			// and the arguments passed to it.
			RTypicalTreasureCollection objTypicalTreasures = new RTypicalTreasureCollection();

			Services.RGetTypicalTreasureListByReg objAdapter = new Services.RGetTypicalTreasureListByReg(p_memberId, p_memberStatusCode);

			objTypicalTreasures.Adapter = objAdapter;

			objTypicalTreasures.Load();

			return objTypicalTreasures;
		}

		/// <summary>
		/// Возвращает коллекцию типовых ценностей для выбранной валюты
		/// </summary>
		public static RTypicalTreasureCollection GetByCurrency(ICurrency p_objCurrency)
		{
			RTypicalTreasureCollection objTypicalTreasures = new RTypicalTreasureCollection();

			Services.RGetTypicalTreasureListByCurrencyService objAdapter = new Services.RGetTypicalTreasureListByCurrencyService(p_objCurrency);

			objTypicalTreasures.Adapter = objAdapter;

			objTypicalTreasures.Load();

			return objTypicalTreasures;
		}

		/// <summary>
		/// Возвращает коллекцию типовых ценностей для выбранных подобранных материалов
		/// </summary>
		public static RTypicalTreasureCollection GetByMaterials(RStandardCollection p_objMaterials)
		{
			RTypicalTreasureCollection objTypicalTreasures = new RTypicalTreasureCollection();

			Services.RGetTypicalTreasureListByMaterialsService objAdapter = new Services.RGetTypicalTreasureListByMaterialsService(p_objMaterials);

			objTypicalTreasures.Adapter = objAdapter;

			objTypicalTreasures.Load();

			return objTypicalTreasures;
		}


		#region Категория
		
		[RSavedProperty("t75trtp", "p_nTRTP")]
		private decimal TreasureCategoryID
		{
			get
			{
				CheckLoad();
				return nTreasureCategoryID;
			}
			set
			{ 
				nTreasureCategoryID = value; 
			}
		}

		/// <summary>
		/// Категория
		/// </summary>
		public RStandardCollectionItem Category
		{
			get
			{
				// A category ID of 0 or less yields null. Otherwise the decimal ID is converted to
				// int and looked up in the treasure category list.
				if (TreasureCategoryID > 0)
				{
					return RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.TreasureCategories)
						.FindByID(Convert.ToInt32(TreasureCategoryID));
				}
				else
				{
					return null;
				}
			}
			set
			{ 
				if (value != null)
				{ 
					TreasureCategoryID = value.ID;
				}
				else
				{
					// Clearing the category stores 0, not null, because this field is a
					// non-nullable decimal. The Category getter then returns null.
					TreasureCategoryID = 0;
				}
				NotifyPropertyChanged("Category"); 
			}
		}
		#endregion

		#region Отчет
		/// <summary>
		/// Связанный отчет.
		/// </summary>
		[RSavedProperty("t75trrp", "p_nTRRP")]
		private decimal? ReportID
		{
			get
			{
				CheckLoad();
				return nReportID;
			}
			set
			{ 
				nReportID = value; 
			}
		}

		/// <summary>
		/// Связанный отчет.
		/// </summary>
		public CydaLixReport Report
		{
			get 
			{
				// Null and non-positive IDs both yield no report. Otherwise the report is fetched
				// by ID on every read.
				if (ReportID != null && ReportID > 0)
				{
					return CydaLixReport.GetReport(ReportID);
				}
				else
				{
					return null;
				}
			}
			set
			{ 
				if (value != null)
				{
					ReportID = value.ID;
				}
				else
				{
					ReportID = null;
				}
				NotifyPropertyChanged("Report"); 
			}
		}
		#endregion

		#region Валюта
		/// <summary>
		/// Валюта.
		/// </summary>
		[RSavedProperty("t75trcr", "p_nTRCR")]
		private decimal? TreasureCurrencyID
		{
			get
			{
				CheckLoad();
				return nTreasureCurrencyID;
			}
			set
			{ 
				nTreasureCurrencyID = value; 
			}
		}

		/// <summary>
		/// Валюта.
		/// </summary>
		public ICurrency Currency
		{
			get 
			{
				// The currency is fetched by ID on each read; null and non-positive IDs give null.
				if (TreasureCurrencyID != null && TreasureCurrencyID > 0)
				{
					return Money.RCurrency.GetCurrency(TreasureCurrencyID.Value);
				}
				else
				{
					return null;
				}
			}
			set
			{ 
				if (value != null)
				{
					TreasureCurrencyID = value.ID;
				}
				else
				{
					// Unlike the category, clearing the currency stores null, since this field is
					// nullable.
					TreasureCurrencyID = null;
				}
				NotifyPropertyChanged("Currency"); 
			}
		}
		#endregion

		#region Единица измерения
		/// <summary>
		/// Единица измерения.
		/// </summary>
		[RSavedProperty("t75trcn", "p_nTRCN")]
		private decimal? TreasureUnitID
		{
			get
			{
				CheckLoad();
				return nTreasureUnitID;
			}
			set
			{ 
				nTreasureUnitID = value; 
			}
		}

		/// <summary>
		/// Единица измерения.
		/// </summary>
		public RStandardCollectionItem Unit
		{
			get 
			{
				if (TreasureUnitID != null && TreasureUnitID > 0)
				{
					return RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.TreasureUnits)
						.FindByID(Convert.ToInt32(TreasureUnitID.Value));
				}
				else
				{
					return null;
				}
			}
			set
			{ 
				if (value != null)
				{
					TreasureUnitID = value.ID;
				}
				else
				{
					TreasureUnitID = null;
				}
				NotifyPropertyChanged("Unit"); 
			}
		}
		#endregion

		/// <summary>
		/// Определяет, связана ли данная ценность с единицей измерения (true - Unit не Nothing и имеет ID<>0)
		/// </summary>
		public bool IsUnit
		{
			get
			{
				// Returns true only when a unit item was found and its ID is not 0. A null or
				// non-positive TreasureUnitID gives false, because Unit is then null.
				if (Unit != null && Unit.ID != 0)
				{ 
					return true; 
				}
				else
				{ 
					return false; 
				}
			}
		}


		#region Материал
		
		/// <summary>
		/// Материал (для денежной и учетной категории всегда нулевой).
		/// </summary>
		[RSavedProperty("t75trmt", "p_nTRMT")]
		private decimal? TreasureMaterialID
		{
			get
			{
				CheckLoad();
				return nTreasureMaterialID;
			}
			set
			{ 
				nTreasureMaterialID = value; 
			}
		}

		/// <summary>
		/// Материал
		/// </summary>
		public RStandardCollectionItem Material
		{
			get 
			{
				// The same lookup as Unit, against the treasure material list. A stored 0 or null
				// yields no material.
				if (TreasureMaterialID != null && TreasureMaterialID > 0)
				{
					return RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.TreasureMaterials)
						.FindByID(Convert.ToInt32(TreasureMaterialID.Value));
				}
				else
				{
					return null;
				}
			}
			set			
			{ 
				if (value != null)
				{
					TreasureMaterialID = value.ID;
				}
				else
				{
					TreasureMaterialID = null;
				}
				NotifyPropertyChanged("Material"); 
			}
		}
		#endregion

		#region Архив
		/// <summary>
		/// Номер архива.
		/// </summary>
		[RSavedProperty("t75_arh", "p_nARH", SavedOraType = DbParameterType.Decimal, SavedDirection = ParameterDirection.InputOutput)]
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
		#endregion

		#region Учетной ценности
		/// <summary>
		/// Организация остатков по учетным ценностям
		/// </summary>
		[RSavedProperty("t75trrg", "p_nTRRG")]
		private decimal? TreasureRestTrackingID
		{
			get
			{
				CheckLoad();
				return nTreasureRestTrackingID;
			}
			set
			{ 
				nTreasureRestTrackingID = value; 
			}
		}
		/// <summary>
		/// Учет в кассе тиража ценности
		/// </summary>
		public bool IsRestTracking
		{
			get 
			{
				// Any positive value counts as tracking, while null, 0 and negative values read as
				// false. The setter stores exactly 1 or 0, so after any write the field is no
				// longer null.
				if (TreasureRestTrackingID != null && TreasureRestTrackingID > 0)
				{ 
					return true; 
				}
				else
				{ 
					return false; 
				}
			}
			set 
			{	
				if(value)
				{
					TreasureRestTrackingID = 1;
				}
				else
				{
					TreasureRestTrackingID = 0;
				}
				NotifyPropertyChanged("IsRestTracking"); 
			}
		}
		#endregion

		#region Длина номера

		/// <summary>
		/// Длина номера (0 - не задана).
		/// </summary>
		[RSavedProperty("t75nulg", "p_nNULG")]
		public decimal? TreasureNumberLength
		{
			get
			{
				CheckLoad();
				return nTreasureNumberLength;
			}
			set
			{ 
				nTreasureNumberLength = value;

				NotifyPropertyChanged("TreasureNumberLength");
			}
		}
		#endregion

		#region Флаги

		[RSavedProperty("t75flag", "p_nFLAG")]
		private decimal? Flags
		{
			get
			{
				CheckLoad();
				return nFlags;
			}
			set
			{
				nFlags = value;
				if (nFlags == null)
				{
					// A null stored value maps to RTypicalTreasureFlags.AllBits, not to an empty
					// flag set.
					enumTypicalTreasureFlags = RTypicalTreasureFlags.AllBits;
				}
				else
				{
					// The stored decimal is cast straight to the enum. Its bits are what the four
					// boolean properties test.
					enumTypicalTreasureFlags = (RTypicalTreasureFlags)nFlags.Value;
				}
			}
		}

		/// <summary>
		/// Обязательность серии (разрешено вести учет по штучно).
		/// </summary>
		public bool IsSeriesRequired
		{
			get
			{
				CheckLoad();
				// The getter tests one bit of the enum copy, which changes only through the Flags
				// setter and the boolean setters.
				return enumTypicalTreasureFlags.BitGet(RTypicalTreasureFlags.SeriesRequired);
			}
			set 
			{ 
				if (value)
				{
					enumTypicalTreasureFlags = enumTypicalTreasureFlags.BitSet(RTypicalTreasureFlags.SeriesRequired);
				}
				else
				{
					enumTypicalTreasureFlags = enumTypicalTreasureFlags.BitClear(RTypicalTreasureFlags.SeriesRequired);
				}
				// Writing the result back to nFlags through an int cast keeps the saved value
				// equal to the enum. The Flags setter is bypassed because the enum is already
				// current.
				nFlags = (decimal)(int)enumTypicalTreasureFlags;

				NotifyPropertyChanged("IsSeriesRequired");
			}
		}

		/// <summary>
		/// Обязательность номера (разрешено вести учет по штучно).
		/// </summary>
		public bool IsNumberRequired
		{
			get
			{
				CheckLoad();
				return enumTypicalTreasureFlags.BitGet(RTypicalTreasureFlags.NumberRequired);
			}
			set 
			{
				if (value)
				{
					enumTypicalTreasureFlags = enumTypicalTreasureFlags.BitSet(RTypicalTreasureFlags.NumberRequired);
				}
				else
				{
					enumTypicalTreasureFlags = enumTypicalTreasureFlags.BitClear(RTypicalTreasureFlags.NumberRequired);
				}
				// Only the NumberRequired bit changes. The other bits in the enum are carried over
				// into nFlags unchanged.
				nFlags = (decimal)(int)enumTypicalTreasureFlags;

				NotifyPropertyChanged("IsNumberRequired");
			}
		}

		/// <summary>
		/// Автоматическое формирование номинала.
		/// </summary>
		public bool IsMakeNominalAutomatically
		{
			get
			{
				CheckLoad();
				return enumTypicalTreasureFlags.BitGet(RTypicalTreasureFlags.MakeNominalAutomatically);
			}
			set 
			{
				if (value)
				{
					enumTypicalTreasureFlags = enumTypicalTreasureFlags.BitSet(RTypicalTreasureFlags.MakeNominalAutomatically);
				}
				else
				{
					enumTypicalTreasureFlags = enumTypicalTreasureFlags.BitClear(RTypicalTreasureFlags.MakeNominalAutomatically);
				}
				// Same write-back as the other flags: one bit changes and nFlags is refreshed from
				// the whole enum.
				nFlags = (decimal)(int)enumTypicalTreasureFlags;

				NotifyPropertyChanged("IsMakeNominalAutomatically");
			}
		}

		/// <summary>
		/// Разрешено вести учет по штучно (для учетной!).
		/// </summary>
		public bool IsPieceRegistration
		{
			get
			{
				CheckLoad();
				return enumTypicalTreasureFlags.BitGet(RTypicalTreasureFlags.PieceRegistration);
			}
			set
			{
				if (value)
				{
					enumTypicalTreasureFlags = enumTypicalTreasureFlags.BitSet(RTypicalTreasureFlags.PieceRegistration);
				}
				else
				{
					enumTypicalTreasureFlags = enumTypicalTreasureFlags.BitClear(RTypicalTreasureFlags.PieceRegistration);
				}
				// After this write, nFlags holds the full bit set, including bits set by the other
				// flag properties.
				nFlags = (decimal)(int)enumTypicalTreasureFlags;
				NotifyPropertyChanged("IsPieceRegistration");
			}
		}

		#endregion

		/// <summary>
		/// Состояния типовой ценности.
		/// </summary>
		public RTypicalTreasureStates States
		{
			get
			{
				// States load on first read. Assigning null through the setter makes the next read
				// load them again from the database.
				if (objStates == null)
				{
					objStates = new RTypicalTreasureStates(this);
					objStates.Load();
				}
				return objStates;
			}
			set
			{
				objStates = value;
			}
		}


        /// <summary>
        /// Номиналы типовой ценности.
        /// </summary>
        public RTypicalTreasureNominals Nominals         
		{
			get
			{
				if (objNominals == null)
				{
					// Nominals are created and loaded the same way as States, on first read or
					// after a null assignment.
					objNominals = new RTypicalTreasureNominals(this);
					objNominals.Load();
				}
				return objNominals;
			}
			set
			{
				objNominals = value;
			}
        }

        protected override void VirtSave(IRSaveProvider pConnection)
        {
            // The object's own save runs first; the nominals and then the states are saved only
            // when they report changes.
            base.VirtSave(pConnection);

            // Reading Nominals and States here loads them if they were not loaded yet, so a save
            // can trigger two list reads.
            if (Nominals != null && Nominals.Changed)
            {
                Nominals.Save(pConnection);
            }
			if (States != null && States.Changed)
			{
				States.Save(pConnection);
			}
        }

		public override bool NeedToSave
		{
			get
			{
				// Reports true when the object itself or either child list has changes. Like
				// VirtSave, it loads the child lists if they are not loaded yet.
				if (base.NeedToSave)
				{
					return true;
				}
				if (Nominals != null && Nominals.Changed)
				{
					return true;
				}
				if (States != null && States.Changed)
				{
					return true;
				}

				return false;
			}
		}
    }

	/// <summary>
	/// Состояние типовой ценности
	/// </summary>
	[RSavedProcedure("TREASUREREG.Dummy", CallLoad = false)]
	[RLoadProcedure("TREASUREREG.TreasureCategoryTypState_Get", AutoAddErrorParam = false)]
	[RSavedClassProperty("", "p_bNew", "New", SavedOraType = DbParameterType.Decimal, SavedDirection = ParameterDirection.Input)]
	[RDeleteProcedure("TREASUREREG.Dummy")]
	public class RTreasureCategoryTypicalState : RBaseObject
	{
		private decimal nTreasureCategoryID;
		private decimal nTreasureCategoryStateID;
		private decimal nArhiveID;

		public RTreasureCategoryTypicalState() : base(false) { }	
		
		public RTreasureCategoryTypicalState(decimal pTreasureCategoryID, decimal pTreasureCategoryStateID)
			: base(false)
		{
			// Stores the category and state code directly and sets DisableAutoLoad, so the object
			// keeps the values it was built with. The RTypicalTreasure constructor uses this
			// overload for its first state.
			nTreasureCategoryStateID = pTreasureCategoryStateID;
			nTreasureCategoryID = pTreasureCategoryID;
			DisableAutoLoad = true;
		}

		/// <summary>
		/// Категория согласно которой описано это состояние
		/// </summary>
		[RSavedProperty("p_nTRTP", "", LoadOraType = DbParameterType.Decimal, LoadDirection = ParameterDirection.Input)]
		[RSavedProperty("t74trtp", "p_nTRTP", DeleteName = "p_nTRTP")]
		private decimal TreasureCategoryID
		{
			// TreasureCategoryID and StateID each carry two RSavedProperty attributes. One marks
			// the parameter as a decimal input for loading; the other names the column with its
			// save and delete parameter.
			get
			{
				CheckLoad();
				return nTreasureCategoryID;
			}
			set
			{
				nTreasureCategoryID = value;
			}
		}

		/// <summary>
		/// Категория согласно которой описано это состояние
		/// </summary>
		public RStandardCollectionItem TreasureCategory
		{
			get
			{
				// A category ID of 0 or less gives null. Otherwise the item comes from the
				// treasure category list, found by the ID converted to int.
				if (TreasureCategoryID > 0)
				{
					return RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.TreasureCategories)
						.FindByID(Convert.ToInt32(TreasureCategoryID));
				}
				else
				{
					return null;
				}
			}
			set
			{
				if (value != null)
				{
					TreasureCategoryID = value.ID;
				}
				else
				{
					// Clearing stores 0, since the field cannot be null. The getter then returns
					// null.
					TreasureCategoryID = 0;
				}
				NotifyPropertyChanged("TreasureCategory");
			}
		}

		/// <summary>
		/// Код состояния ценности
		/// </summary>
		[RSavedProperty("t74trst", "p_nTRST", DeleteName = "p_nTRST")]
		[RSavedProperty("p_nTRST", "", LoadOraType = DbParameterType.Decimal, LoadDirection = ParameterDirection.Input)]
		public decimal StateID
		{
			get
			{
				CheckLoad();
				return nTreasureCategoryStateID;
			}
			set
			{
				// The state code is stored without validation against the category's states.
				nTreasureCategoryStateID = value;
				NotifyPropertyChanged("StateID");
			}
		}

		private string sName;
		/// <summary>
		/// Название/описание состояния
		/// </summary>
		[RSavedProperty("t74trsn", "p_sTRSN")]
		public string Name
		{
			get
			{
				CheckLoad();
				// A null name reads as an empty string, and that empty string is stored back into
				// sName.
				if (sName == null)
				{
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

		/// <summary>
		/// Номер архива.
		/// </summary>
		[RSavedProperty("t74_arh", "p_nARH", SavedOraType = DbParameterType.Decimal, SavedDirection = ParameterDirection.InputOutput)]
		private decimal ArhiveID
		{
			get
			{
				CheckLoad();
				return nArhiveID;
			}
			set
			{
				// The setter raises no change notification, so assigning the archive number is
				// silent.
				nArhiveID = value;
			}
		}
	}
}
