/*
 * Represents one valuable item inside a deal, and the collection of such items for one deal, read
 * and written through the stored procedures named in the class attributes. The item keeps the deal
 * and the treasure as raw IDs and turns them into objects through the business object factory on
 * first read. Its Sum is built from the stored amount plus the currency of the deal's own sum. A
 * subscription to the deal's PropertyChanged keeps the stored deal ID and the cached sum in step.
 * Saving writes the treasure first, then the item, and merges warnings from both into one
 * exception.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using QUARATOR.Core;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Business.Core;
using QUARATOR.Business.Money;

namespace QUARATOR.Business.Financial
{
	/// <summary>
	/// Ценность в сделке.
	/// </summary>
	[RSavedProcedure("REESTR_DOC.SaveCost", CallLoad = false)]
	[RSavedClassProperty("POBID", "POBID", "ID", LoadOraType = DbParameterType.Decimal, LoadDirection = ParameterDirection.Input, SavedOraType = DbParameterType.Decimal, SavedDirection = ParameterDirection.InputOutput)]
	[RSavedClassProperty("", "p_bNew", "New", SavedOraType = DbParameterType.Decimal, SavedDirection = ParameterDirection.Input)]
	[RDeleteProcedure("REESTR_DOC.RemoveCost")]
	[RLoadProcedure("REESTR_DOC.TreasureInDeal_GetCRS", AutoAddErrorParam = false)]
	public class RTreasureInDeal : RObject
	{
		/// <summary>
		/// The ID and value fields hold what is saved. objDeal and objSum are caches filled on
		/// first read and dropped when their source value changes, so the next read rebuilds them.
		/// objTreasure is replaced only by the Treasure setter.
		/// </summary>
		private decimal nDealID;
		private RDeal objDeal;
		private decimal nTreasureID;
		private long nTreasureTypeID;
		private RObject objTreasure;
		private decimal? nQuotation;
		private decimal? nAmount;
		private ISum objSum;

		public RTreasureInDeal() : base(false) { }

		#region Сделка
		[RSavedProperty("n75reid", "PREID")]
		private decimal DealID
		{
			get
			{
				CheckLoad();
				return nDealID;
			}
			set
			{
				nDealID = value;
				// Dropping the cached deal makes the next Deal read fetch the object for the new
				// ID.
				objDeal = null;
				NotifyPropertyChanged("Deal");
			}
		}

		/// <summary>
		/// Сделка
		/// </summary>
		public RDeal Deal
		{
			get
			{
				// A deal is fetched only for a positive ID, so an ID of 0 leaves Deal null. The
				// handler is attached once, at the moment the object is fetched.
				if (objDeal == null && DealID > 0)
				{
					objDeal = QUARATOR.BusinessFactory.RBusinessObjectFactory.Current.GetObject(DealID, typeof(RDeal)) as RDeal;
					objDeal.PropertyChanged += objDeal_PropertyChanged;
				}
				return objDeal;
			}
			set
			{
				if (value != null)
				{
					// Detaching from the previous deal stops its later changes from updating this
					// item after it has been replaced.
					if (objDeal != null)
					{
						objDeal.PropertyChanged -= objDeal_PropertyChanged;
					}
					
					objDeal = value;
					
					nDealID = objDeal.ID;

					objDeal.PropertyChanged += objDeal_PropertyChanged;
				}
				else
				{
					throw new ArgumentNullException("Не допустимое значение для свойства Deal объекта класса 'Ценность в сделке'");
				}
				NotifyPropertyChanged("Deal");
			}
		}

		/// <summary>
		/// An ID change on the deal is copied into nDealID, so this item saves the deal's current
		/// ID. A Sum change drops the cached Sum, because the item's currency comes from the deal's
		/// sum.
		/// </summary>
		private void objDeal_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "ID")
			{
				nDealID = objDeal.ID;
			}
			if (e.PropertyName == "Sum")
			{
				objSum = null;

				NotifyPropertyChanged("Sum");
			}
		}
		#endregion

		#region Ценность
		[RSavedProperty("n75mbid", "PMBID")]
		private decimal TreasureID
		{
			get
			{
				CheckLoad();
				return nTreasureID;
			}
			set
			{
				nTreasureID = value;

				NotifyPropertyChanged("Treasure");
			}
		}

		[RSavedProperty("n75mbst", "PMBST")]
		private long TreasureTypeID
		{
			get
			{
				CheckLoad();
				return nTreasureTypeID;
			}
			set
			{
				nTreasureTypeID = value;

				NotifyPropertyChanged(() => Treasure);
			}
		}

		/// <summary>
		/// Ценность.
		/// Содержит ID и TypeID объекта ценности.
		/// </summary>
		public RObject Treasure
		{
			get
			{
				// Both the type and the ID must be positive because both are passed to the
				// factory. Otherwise Treasure stays null.
				if (objTreasure == null && TreasureTypeID > 0 && TreasureID > 0)
				{
					objTreasure = QUARATOR.BusinessFactory.RBusinessObjectFactory.Current.GetObject(TreasureID, TreasureTypeID) as RObject;
				}
				return objTreasure;
			}
			set
			{
				if (value != null)
				{
					objTreasure = value;

					// The backing fields are written directly, so the only notification raised is
					// the one for Treasure below.
					nTreasureID = objTreasure.ID;
					nTreasureTypeID = objTreasure.TypeID;
				}
				else
				{
					throw new ArgumentNullException("Не допустимое значение для свойства Treasure объекта класса 'Ценность в сделке'");
				}
				NotifyPropertyChanged("Treasure");
			}
		}
		#endregion

		#region Курс
		/// <summary>
		/// Курс ценности на дату сделки.
		/// </summary>
		[RSavedProperty("n75curs", "PCURS", SavedOraType = DbParameterType.Decimal, SavedDirection = ParameterDirection.InputOutput)]
		public decimal? Quotation
		{
			get
			{
				CheckLoad();
				return nQuotation;
			}
			set
			{
				nQuotation = value;

				NotifyPropertyChanged("Quotation");
			}
		}
		#endregion

		#region Сумма
		/// <summary>
		/// Сумма в минимальных единицах валюты.
		/// </summary>
		[RSavedProperty("n75summ", "PSUMM", SavedOraType = DbParameterType.Decimal, SavedDirection = ParameterDirection.InputOutput)]
		private decimal? Amount
		{
			get
			{
				CheckLoad();
				return nAmount;
			}
			set
			{
				nAmount = value;
				// Clearing objSum makes the Sum getter rebuild it from the new amount.
				objSum = null;
				NotifyPropertyChanged("Sum");
			}
		}

		/// <summary>
		/// Сумма ценности в валюте сделки.
		/// </summary>
		public ISum Sum
		{
			get
			{
				if (objSum == null)
				{
					// A Sum is built only for a positive amount with a deal present, so an amount
					// of null or 0 leaves Sum null. For example, an Amount of 1500 gives an RSum
					// of 1500 minimal units. Its currency is fetched again through the factory by
					// the ID of the deal's sum currency.
					if (Amount != null && Amount > 0 && Deal != null)
					{
						objSum = new RSum();
						objSum.AmountInMinimalUnit = Amount;
						objSum.Currency = BusinessFactory.RBusinessObjectFactory.Current.GetObject((Deal.Sum.Currency as IBDObjectReference).ID, typeof(ICurrency)) as ICurrency;
					}
				}
				
				return objSum; 
			}
			set
			{
				if (value != null)
				{
					objSum = value;
					// Value requires AmountInMinimalUnit to be set on the assigned sum. Only the
					// amount is copied into the saved field.
					nAmount = objSum.AmountInMinimalUnit.Value;
				}
				else
				{
					throw new ArgumentNullException("Не допустимое значение для свойства Sum объекта класса 'Ценность в сделке'");
				}
				NotifyPropertyChanged("Sum"); 
			}
		}
		#endregion

		#region Сохранение
		/// <summary>
		/// Сохранение ценности в сделке.
		/// </summary>
		/// <param name="pConnection"></param>
		protected override void VirtSave(IRSaveProvider pConnection)
		{
			// Warnings from either save are gathered here instead of stopping the method, so the
			// item is still written when the treasure save produced only warnings.
			RErrorCollection objErrors = new RErrorCollection();

			if (Treasure != null)
			{
				try
				{
					// The treasure is saved first so that its ID after saving is copied into
					// nTreasureID before the item itself is written.
					Treasure.Save(pConnection);
				}
				catch (RGeneralException ex)
				{
					if (ex.ErrorCollection.ContainsOnlyWarnings)
					{
						objErrors.AddRange(ex.ErrorCollection);
					}
					else
					{
						// Any error set that holds more than warnings is rethrown at once, and the
						// item itself is not saved.
						throw ex;
					}
				}
				nTreasureID = Treasure.ID;
			}

			//Если объект изменился - сохраняем изменения
			if (Changed || New)
			{
				try
				{
					base.VirtSave(pConnection);
				}
				catch (RGeneralException ex)
				{
					if (ex.ErrorCollection.ContainsOnlyWarnings)
					{
						objErrors.AddRange(ex.ErrorCollection);
					}
					else
					{
						throw ex;
					}
				}
			}

			// All collected warnings surface together as one exception after both saves have run.
			if (objErrors.Count > 0)
			{
				throw new QUARATOR.Common.RGeneralException(objErrors);
			}
		}
		#endregion
	}

	/// <summary>
	/// Коллекция Ценность в сделке.
	/// </summary>
	[RReadCollection("REESTR_DOC.TreasuresInDeal_GetListCRS", ColID = "n75obid", AutoAddErrorParam = false, Method = RReadMethod.Function)]
	public class RTreasureInDealCollection : RObjectCollection<RTreasureInDeal>
	{
		private RDeal objDeal;

		/// <summary>
		/// Конструктор объекта
		/// </summary>
		public RTreasureInDealCollection(RDeal p_objDeal)
		{
			Deal = p_objDeal;
		}
		/// <summary>
		/// Конструктор объекта
		/// </summary>
		public RTreasureInDealCollection(IEnumerable<RTreasureInDeal> coll)
			: base(coll)
		{ }
		
		/// <summary>
		/// Конструктор объекта
		/// </summary>
		public RTreasureInDealCollection()
		{
			Clear();
		}

		[RNonServiceProperty()]
		public RDeal Deal
		{
			get { return objDeal; }
			set { objDeal = value; }
		}

		/// <summary>
		/// Supplies the deal's ID as p_nREID for reading the collection. Deal is dereferenced here,
		/// so it must be set before loading.
		/// </summary>
		[RServiceProperty("p_nREID")]
		private decimal DealId
		{
			get 
			{
				return Deal.ID; 
			}
		}

		public RTreasureInDeal Find(RTreasureInDeal p_objTreasureInDeal)
		{
			try
			{
				// First throws when nothing matches, and the catch turns that, or any other
				// exception, into a null result.
				return this.First((RTreasureInDeal p) => p.Equals(p_objTreasureInDeal));
			}
			catch
			{
				return null;
			}
		}

		public RTreasureInDeal FindByTreasure(RObject p_objTreasure)
		{
			try
			{
				// Compares each item's treasure object with Equals. No match, or an item whose
				// Treasure is null, ends in the catch and yields null.
				return this.First((RTreasureInDeal p) => p.Treasure.Equals(p_objTreasure));
			}
			catch
			{
				return null;
			}
		}
	}

	public class RSourceDocument : RObject
	{
		public RSourceDocument() { }
	}
}
