/*
 * Models a precious-metal bar as a business object. Its ID, Name, TypeID and ApplicationStateID
 * come from the base class and, like the fields declared here, are tied by attributes to the
 * BARUTIL load, save and delete procedures. Every stored field's getter calls CheckLoad before
 * returning the field. Material, unit of mass, source type and quality type are kept as numeric
 * IDs and exposed as items looked up in shared collections, while country and owner are cached
 * objects whose IDs their setters keep in step. VirtSave runs Validate, then the base save, and
 * gathers warning-only errors from both into one exception thrown at the end.
 */
using System;
using System.Collections.Generic;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Business.Address;
using QUARATOR.BusinessFactory;

namespace QUARATOR.Business.Financial
{
	/// <summary>
	/// Слиток драгоценных металлов
	/// </summary>
	[RSavedClassPropertyAttribute("p_nOBID", "POBID", "ID", LoadOraType = DbParameterType.Number, LoadDirection = System.Data.ParameterDirection.Input, SavedOraType = DbParameterType.Number, SavedDirection = System.Data.ParameterDirection.InputOutput)]
	[RSavedClassPropertyAttribute("c33comm", "PCOMM", "Name")]
	[RSavedClassPropertyAttribute("c33obtp", "POBTP", "TypeID")]
	[RSavedClassPropertyAttribute("c33scde", "PSCDE", "ApplicationStateID")]
	[RSavedClassPropertyAttribute("", "P_NEW", "New", SavedOraType = DbParameterType.Number, SavedDirection = System.Data.ParameterDirection.Input)]
	[RLoadProcedureAttribute("BARUTIL.BarOfPreciousMetal_GetCRS", AutoAddErrorParam = false)]
	[RSavedProcedureAttribute("BARUTIL.Save", CallLoad = false)]
	[RDeleteProcedureAttribute("BARUTIL.Delete")]
	public class RBarOfPreciousMetal : RBusinessObject
	{		
		#region Protected & Private

		/// <summary>
		/// Holds the material ID. 0 means no material, and in that case the Material getter returns
		/// null.
		/// </summary>
		private decimal nBarMaterialID;
		/// <summary>
		/// Материал слитка
		/// </summary>
		[RSavedPropertyAttribute("c33trmt", "PTRMT")]
		private decimal BarMaterialID
		{
			get
			{
				this.CheckLoad();
				return this.nBarMaterialID;
			}
			// Unlike the public setters, this one raises no change notification; the Material
			// setter raises it after calling this.
			set
			{
				this.nBarMaterialID = value;
			}
		}

		#endregion

		#region Public

		public RStandardCollectionItem Material
		{
			get
			{
				// Only positive IDs are looked up. Convert.ToInt32 rounds a fractional decimal to
				// the nearest integer and throws OverflowException if the ID is beyond the int
				// range.
				if (BarMaterialID > 0)
					return RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.BarMaterial).FindByID(Convert.ToInt32(BarMaterialID));
				
				return null;	
			}
			set
			{
				// A null item is stored as ID 0, so the getter then returns null again rather than
				// a stale item.
				if (value != null)
				{
					this.BarMaterialID = value.ID;
				}
				else
				{
					this.BarMaterialID = 0;
				}
				this.NotifyPropertyChanged("Material");
			}
		}

		private string sWorksNumber;
		/// <summary>
		/// Заводской №
		/// </summary>
		[RSavedPropertyAttribute("c33name", "PNAME")]
		public string WorksNumber
		{
			get
			{
				this.CheckLoad();
				// Null is replaced by an empty string and stored back, so this getter never
				// returns null, although the setter can still store null. Factory, Features and
				// Label follow the same rule.
				if (this.sWorksNumber == null)
					this.sWorksNumber = string.Empty;

				return this.sWorksNumber;
			}
			set
			{
				this.sWorksNumber = value;
				this.NotifyPropertyChanged("WorksNumber");
			}
		}

		/// <summary>
		/// К лицензии импорта не привязывается, только значение можно вбить
		/// </summary>
		/// <value>The made country ID.</value>
		private decimal nMadeCountryID;
		[RSavedPropertyAttribute("c33cntr", "PCNTR")]
		private decimal MadeCountryID
		{
			get
			{
				this.CheckLoad();
				return this.nMadeCountryID;
			}
			set
			{
				this.nMadeCountryID = value;
				// Dropping the cached country makes the next MadeCountry read fetch the country
				// again for the new ID.
				this.objMadeCountry = null;                
				NotifyPropertyChanged("MadeCountry");
			}
		}

		private ICountry objMadeCountry;
		public ICountry MadeCountry
		{
			get
			{
				// The country is fetched through the factory only when nothing is cached and the
				// ID is positive. It is then kept until the ID or the object is set again.
				if ((this.objMadeCountry == null) && (MadeCountryID > 0))
				{
					this.objMadeCountry = QUARATOR.BusinessFactory.RBusinessObjectFactory.Current.GetObject<ICountry>(this.MadeCountryID);
				}
				return this.objMadeCountry;
			}
			set
			{
				this.objMadeCountry = value;
				if (this.objMadeCountry != null)
				{
					// The ID is written to the field directly rather than through MadeCountryID,
					// so the object just assigned stays cached instead of being cleared.
					this.nMadeCountryID = this.objMadeCountry.ID;
				}
				else
				{
					this.nMadeCountryID = 0;
				}

				NotifyPropertyChanged("MadeCountry");
			}
		}

		private string sFactory;
		/// <summary>
		/// Завод-изготовитель
		/// </summary>
		[RSavedPropertyAttribute("c33prod", "PPROD")]
		public string Factory
		{
			get
			{
				this.CheckLoad();
				if (this.sFactory == null)
					this.sFactory = string.Empty;

				return this.sFactory;
			}
			set
			{
				this.sFactory = value;
				this.NotifyPropertyChanged("Factory");
			}
		}

		private decimal nYearOfProduction;
		/// <summary>
		/// Год производства
		/// </summary>
		[RSavedPropertyAttribute("c33pdat", "PPDAT")]
		public decimal YearOfProduction
		{
			get
			{
				this.CheckLoad();
				return this.nYearOfProduction;
			}
			set
			{
				this.nYearOfProduction = value;
				this.NotifyPropertyChanged("YearOfProduction");
			}
		}

		private decimal nUnitOfMassID;
		/// <summary>
		/// Единица измерения массы
		/// </summary>
		[RSavedPropertyAttribute("c33dimn", "PDIMN")]
		private decimal UnitOfMassID
		{
			get
			{
				this.CheckLoad();
				return this.nUnitOfMassID;
			}
			set
			{
				this.nUnitOfMassID = value;
			}
		}

		public RStandardCollectionItem UnitOfMass
		{
			get
			{
				// Same lookup rule as Material: non-positive IDs give null, and the decimal ID is
				// converted with Convert.ToInt32.
				if (UnitOfMassID > 0)
					return RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.UnitOfMass).FindByID(Convert.ToInt32(UnitOfMassID));

				return null;
			}
			set
			{
				if (value != null)
				{
					this.UnitOfMassID = value.ID;
				}
				else
				{
					this.UnitOfMassID = 0;
				}
				this.NotifyPropertyChanged("UnitOfMass");
			}
		}

		/// <summary>
		/// Nullable, so "not given" is kept apart from 0.
		/// </summary>
		private decimal? nRealLigatureMass;
		/// <summary>
		/// Фактическая лигатурная масса (Rмас) = (Rмарк)
		/// </summary>
		[RSavedPropertyAttribute("c33rmas", "PRMAS")]
		public decimal? RealLigatureMass
		{
			get
			{
				this.CheckLoad();
				return this.nRealLigatureMass;
			}
			set
			{
				this.nRealLigatureMass = value;
				this.NotifyPropertyChanged("RealLigatureMass");
			}
		}

		private decimal nHallmark;
		/// <summary>
		/// Проба
		/// </summary>
		[RSavedPropertyAttribute("c33prob", "PPROB")]
		public decimal Hallmark
		{
			get
			{
				this.CheckLoad();
				return this.nHallmark;
			}
			set
			{
				this.nHallmark = value;
				this.NotifyPropertyChanged("Hallmark");
			}
		}

		private decimal? nMass;
		/// <summary>
		/// Масса слитка
		/// </summary>
		[RSavedPropertyAttribute("c33umas", "PUMAS", SavedOraType = DbParameterType.Number, SavedDirection = System.Data.ParameterDirection.Output)]
		public decimal? Mass
		{
			get
			{
				this.CheckLoad();
				return this.nMass;
			}
			// The setter is private, so callers cannot assign the mass. The attribute marks its
			// save parameter as an output.
			private set
			{
				this.nMass = value;
				this.NotifyPropertyChanged("Mass");
			}
		}
				
		/// <summary>
		/// Its attribute gives a load name but an empty save parameter name.
		/// </summary>
		private DateTime dtRegister;
		/// <summary>
		/// Верифицирован
		/// </summary>
		[RSavedPropertyAttribute("c33cdat", "")]
		public DateTime RegisterDate
		{
			get
			{
				this.CheckLoad();
				return this.dtRegister;
			}
			set
			{
				this.dtRegister = value;
				this.NotifyPropertyChanged("RegisterDate");
			}
		}

		private string sFeatures;
		/// <summary>
		/// Особенности
		/// </summary>
		[RSavedPropertyAttribute("c33spec", "PSPEC")]
		public string Features
		{
			get
			{
				this.CheckLoad();
				if (this.sFeatures == null)
					this.sFeatures = string.Empty;

				return this.sFeatures;
			}
			set
			{
				this.sFeatures = value;
				this.NotifyPropertyChanged("Features");
			}
		}

		private decimal nSourceObjectID;
		/// <summary>
		/// Идентификатор объект в форме (слиток хранится в SDKB_V2)
		/// </summary>
		[RSavedPropertyAttribute("c33frid", "PFRID")]
		public decimal SourceObjectID
		{
			get
			{
				this.CheckLoad();
				return this.nSourceObjectID;
			}
			set
			{
				this.nSourceObjectID = value;
				this.NotifyPropertyChanged("SourceObjectID");
			}
		}

		private decimal nSourceObjectTypeID;
		/// <summary>
		/// Тип объекта в форме (слиток хранится в SDKB_V2)
		/// </summary>
		[RSavedPropertyAttribute("c33soid", "PSOID")]
		private decimal SourceObjectTypeID
		{
			get
			{
				this.CheckLoad();
				return this.nSourceObjectTypeID;
			}
			set
			{
				this.nSourceObjectTypeID = value;
			}
		}

		public RStandardCollectionItem SourceObjectType
		{
			get
			{
				// Unlike the other lookups, this one runs even when the ID is 0; what comes back
				// then depends on FindByID.
				return RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.BarSourceOperationType).FindByID(Convert.ToInt32(SourceObjectTypeID));
			}
			set
			{
				if (value != null)
				{
					this.SourceObjectTypeID = value.ID;
				}
				else
				{
					this.SourceObjectTypeID = 0;
				}
				this.NotifyPropertyChanged("SourceObjectType");
			}
		}

		private string sLabel;
		/// <summary>
		/// Обозначение
        /// хранится TYPE_SLITOK
		/// </summary>
		[RSavedPropertyAttribute("c33mark", "PMARK")]
		public string Label
		{
			get
			{
				this.CheckLoad();
				if (this.sLabel == null)
					this.sLabel = string.Empty;

				return this.sLabel;
			}
			set
			{
				this.sLabel = value;
				this.NotifyPropertyChanged("Label");
			}
		}

		private decimal nLabelingLigatureMass;
		/// <summary>
		/// Лигатурная масса по маркировке Mмарк/Mмас
		/// </summary>
		[RSavedPropertyAttribute("c33lmas", "PLMAS")]
		public decimal LabelingLigatureMass
		{
			get
			{
				this.CheckLoad();
				return this.nLabelingLigatureMass;
			}
			set
			{
				this.nLabelingLigatureMass = value;
				this.NotifyPropertyChanged("LabelingLigatureMass");
			}
		}

		private decimal? nTypeOfQualityID;
		/// <summary>
		/// тип качественого показателя
		/// </summary>
		[RSavedPropertyAttribute("c33qual", "PQUAL")]
		private decimal? TypeOfQualityID
		{
			get
			{
				this.CheckLoad();
				return this.nTypeOfQualityID;
			}
			set
			{
				this.nTypeOfQualityID = value;
			}
		}

		public IStandardCollectionItem TypeOfQuality
		{
			get
			{
				// A null ID gives null. The user collection is cast explicitly to
				// IStandardCollection, which throws InvalidCastException if the collection does
				// not implement it.
				if (TypeOfQualityID.HasValue)
					return ((IStandardCollection)RUserCollectionPull.GetUserCollection(RUserCollectionTypes.BarQualityIndicator)).FindByID(Convert.ToInt32(TypeOfQualityID));
				
				return null;
			}
			set
			{
				if (value != null)
				{
					TypeOfQualityID = value.ID;
				}
				else
				{
					TypeOfQualityID = null;
				}
				NotifyPropertyChanged("TypeOfQuality");
			}
		}

		
		private decimal nOwnerID;
		/// <summary>
		/// ID владельца слитка
		/// </summary>
		[RSavedPropertyAttribute("c33ownr", "POWNR")]
		private decimal OwnerID
		{
			get
			{
				this.CheckLoad();
				return nOwnerID;
			}
			set
			{
				nOwnerID = value;
				// Changing the ID drops any cached owner so the next Owner read fetches the owner
				// again. A notification is raised only if an owner was cached.
				if (objOwner != null)
				{
					objOwner = null;
					NotifyPropertyChanged("Owner");
				}
			}
		}

		private long nOwnerTypeID;
		/// <summary>
		/// Тип владельца слитка
		/// </summary>
		[RSavedPropertyAttribute("c33owst", "POWST")]
		private long OwnerTypeID
		{
			get
			{
				this.CheckLoad();
				return nOwnerTypeID;
			}
			set
			{
				nOwnerTypeID = value;
				// Same rule as OwnerID: the cached owner is dropped so the ID and type are read
				// afresh on the next access.
				if (objOwner != null)
				{
					objOwner = null;
					NotifyPropertyChanged<RObject>(() => Owner);
				}
			}
		}

		private RObject objOwner;
		/// <summary>
		/// Владелец слитка
		/// </summary>
		public RObject Owner
		{
			get
			{
				// The owner is fetched from the ID and type pair. If the factory returns something
				// that is not an RObject, the "as" cast yields null, nothing is cached, and the
				// fetch is repeated on every read.
				if (objOwner == null)
				{
					objOwner = RBusinessObjectFactory.Current.GetObject(OwnerID, OwnerTypeID) as RObject;
				}
				return objOwner;
			}
			set
			{
				// Null is refused with ArgumentNullException. Otherwise both ID fields are copied
				// from the given owner, bypassing the ID setters so the new owner stays cached.
				if (value != null)
				{
					this.objOwner = value;
					nOwnerID = objOwner.ID;
					nOwnerTypeID = objOwner.TypeID;
					NotifyPropertyChanged("Owner");
				}
				else
				{
					throw new ArgumentNullException("Не допустимое значение для свойства Owner объекта класса 'Слиток драгоценных металлов'");
				}
			}
		}

		#endregion

		#region ctor
		public RBarOfPreciousMetal()
			: base(false)
		{ }
		#endregion

		#region Methods
		public void SetState(BarOfPreciousMetalStates p_objState)
		{
			// The enum's integer value becomes the application state ID.
			this.ApplicationStateID = (int)p_objState;
		}
		#endregion	

		#region Методы записи объекта
		/// <summary>
		/// проверка объекта перед записью
		/// </summary>
		protected virtual void Validate()
		{
			// Checks run in this order and stop at the first failure, so only one message is
			// reported per attempt.
			if (Material == null)
				throw new RGeneralException("Не выбран материал слитка");

			if (string.IsNullOrEmpty(Factory))
				throw new RGeneralException("Не указан завод - изготовитель");

			if (string.IsNullOrEmpty(Label))
				throw new RGeneralException("Не указано обозначение (типоразмер) слитка");

			if (string.IsNullOrEmpty(WorksNumber))
				throw new RGeneralException("Не указан заводской номер");

			if (LabelingLigatureMass <= 0)
				throw new RGeneralException("Не указана лигатурная масса по маркировке");

			// The bounds are inclusive: 375 and 1000 pass, 333 and 1001 fail.
			if ((Hallmark < (decimal)375) || (Hallmark > (decimal)1000))
				throw new RGeneralException("Не указана (не верно указана) проба");

			// Accepts 1900 through the current year. A year one above the clock's year fails.
			if (YearOfProduction < 1900 || YearOfProduction > DateTime.Now.Year)
                throw new RGeneralException("Неправильное значение года производства");                
		}

		protected override void VirtSave(QUARATOR.Common.IRSaveProvider pConnection)
		{
			// Warnings from validation and from the base save are collected here. When NeedToSave
			// is false, nothing runs and nothing is thrown.
			var warnings = new RErrorCollection();
			if (this.NeedToSave)
			{
				try
				{
					Validate();
				}
				catch (RGeneralException ex)
				{
					// An exception whose collection holds only warnings does not stop the save;
					// any other RGeneralException is rethrown before the base save runs.
					if (ex.ErrorCollection.ContainsOnlyWarnings)
					{
						warnings.AddRange(ex.ErrorCollection);
					}
					else
					{
						throw ex;
					}
				}

				try
				{
					// The same warning rule applies to the base save, so warnings do not undo a
					// save that has already been made.
					base.VirtSave(pConnection);
				}
				catch (RGeneralException ex)
				{
					if (ex.ErrorCollection.ContainsOnlyWarnings)
					{
						warnings.AddRange(ex.ErrorCollection);
					}
					else
					{
						throw ex;
					}
				}
			}

			// Collected warnings are raised as one exception after the save. A caller can
			// therefore receive an exception even though the object was saved.
			if (warnings.Count > 0)
			{
				throw new RGeneralException(warnings);
			}
		}
		#endregion
	}
}
