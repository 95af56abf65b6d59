/*
 * Holds one product's conditions for early repayment of a credit: a minimum debt amount, a minimum
 * period number, a minimum repayment percent, and minimum and maximum repayment amounts. Money
 * values are stored in the currency's minimal units and exposed through public properties that
 * convert them with the product's currency. The object is tied to an RProductBase through Product.
 * It listens to the product's PropertyChanged event and follows its New, ID, IsCredit and Currency
 * changes. VirtCheckValue checks the public values by property name and adds to the errors
 * returned by the base check.
 */
using System;
using System.Data;
using System.Linq.Expressions;
using System.ComponentModel;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Common;
using QUARATOR.BusinessFactory;
using QUARATOR.TypeManager.Devices;
namespace QUARATOR.BankProduct.Product
{
	/// <summary>
	/// Объект класса, представляющий условия для предоставления одном из условий 
	/// досрочного погашения кредита согласно кредитного договора.
	/// </summary>
	[RContextParameter(RContextParameter.OPID, "p_nOPID", "p_nOPID")]
	[RContextParameter(RContextParameter.PHID, "p_nPHID", "p_nPHID")]
	[RContextParameter(RContextParameter.SEID, "p_nSEID", "p_nSEID")]
	[RContextParameter(RContextParameter.EMID, "p_nEMID", "p_nEMID")]	
	[RSavedProcedure("PRODUCT.CredDebtPrdRepayAmnt_Save", AutoAddErrorParam = true, ThisOnly = true)]
	[RDeleteProcedure("PRODUCT.CredDebtPrdRepayAmnt_Delete", AutoAddErrorParam = true, ThisOnly = true)]
	[RSavedClassProperty("p_bNew", "p_bNew", "New", SavedOraType = DbParameterType.Number, SavedDirection = ParameterDirection.Input)]
	public class RConditionsForMOP : RBaseObject
	{
		#region Declaring variables
		/// <summary>
		/// Key of the owning product, kept in step with objProduct by the Product setter and by the
		/// product's ID change event.
		/// </summary>
		private decimal					nProductID;
		/// <summary>
		/// Cached product, filled lazily from ProductID by the Product getter.
		/// </summary>
		private RProductBase			objProduct;  
		/// <summary>
		/// Fields ending in InMinimalUnits hold whole minimal currency units, not amounts in the
		/// currency itself.
		/// </summary>
		private decimal					nMinDebtAmountInMinimalUnits; 
		private decimal					nMinPeriodNumber;
		private decimal?				nMinRepamentPercent;
		private decimal?				nMinRepamentAmountInMinimalUnits;
		private decimal?				nMaxRepamentAmountInMinimalUnits;
		private decimal					nArchiveID;
		#endregion
		#region	Constructors
		public RConditionsForMOP() : base()
		{
		}

		public RConditionsForMOP(bool p_bNew) : base(p_bNew)
		{   
		}

		/// <summary>
		/// Assigning the product here sets the key and subscribes to the product's events before
		/// any value is read.
		/// </summary>
		public RConditionsForMOP(RProductBase p_objProduct, bool p_bNew) : base(p_bNew)
		{
			Product = p_objProduct;
		}
		#endregion

		#region	Public properties
		[RSavedProperty("T38AGRC", "p_nAGRC", DeleteName = "p_nAGRC")]
		private decimal ProductID
		{
			get
			{
				CheckLoad();
				return nProductID;
			}
			set
			{
				nProductID = value;
				NotifyPropertyChanged(() => ProductID);
			}
		}

		public RProductBase Product
		{
			get
			{
				// A ProductID of zero or less means there is no product, so the getter returns
				// null instead of asking the factory. The handler is attached once, when the
				// product is first fetched.
				if (objProduct == null && ProductID > 0)
				{
					objProduct = RBusinessObjectFactory.Current.GetObject<RProductBase>(ProductID);
					objProduct.PropertyChanged += new PropertyChangedEventHandler(Product_PropertyChanged);
				}
				return objProduct;
			}
			set
			{
				if (value != null)
				{
					// The old product is unsubscribed first, so its events stop reaching this
					// object after the switch.
					if (objProduct != null)
						objProduct.PropertyChanged -= new PropertyChangedEventHandler(Product_PropertyChanged);

					objProduct = value;

					if (objProduct != null)
					{
						nProductID = objProduct.ID;
						objProduct.PropertyChanged += new PropertyChangedEventHandler(Product_PropertyChanged);
					}
					else
						nProductID = 0;
				}
				else
					throw new ArgumentNullException("Не допустимое значение для свойства Product объекта класса RConditionsForMOP");

				NotifyPropertyChanged(() => Product);
			}
		}
		
		private void Product_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only the change to New is followed: when the product becomes new, these conditions
			// become new too. The product turning old leaves New unchanged.
			if (e.PropertyName == "New")
			{
				if (Product.New)
				{
					New = true;
				}
			}
			else if (e.PropertyName == "ID")
			{
				// Picks up the product's key once it is assigned, for example after the product is
				// saved.
				nProductID = Product.ID;
			}
			else if (e.PropertyName == "IsCredit")
			{
				// The product's credit flag drives the Deleted state of these conditions: they are
				// kept while the product is a credit and marked deleted otherwise.
				if (Product.IsCredit)
				{
					Deleted = false;
				}
				else
				{
					Deleted = true;
					return;
				}
			}
			else if (e.PropertyName == "Currency")
			{
				// On a currency change, each stored minimal-unit amount is passed through the
				// product's EncodeAmountIntoNewCurrency, with a cast to double going in and back
				// to decimal coming out. The nullable repayment amounts are passed as nullable.
				MinDebtAmountInMinimalUnits = (decimal)Product.EncodeAmountIntoNewCurrency((double)MinDebtAmountInMinimalUnits).Value;
				MinRepamentAmountInMinimalUnits = (decimal?)Product.EncodeAmountIntoNewCurrency((double?)MinRepamentAmountInMinimalUnits);
				MaxRepamentAmountInMinimalUnits = (decimal?)Product.EncodeAmountIntoNewCurrency((double?)MaxRepamentAmountInMinimalUnits);
			}
		}

		[RSavedProperty("T38MDBT", "p_nMDBT", DeleteName = "p_nMDBT")]
		private decimal MinDebtAmountInMinimalUnits
		{
			get
			{
				CheckLoad();
				return nMinDebtAmountInMinimalUnits;
			}
			set
			{
				nMinDebtAmountInMinimalUnits = value;
				// The change is announced under MinDebtAmount, the public name used by validation
				// and display.
				NotifyPropertyChanged(() => MinDebtAmount);
			}
		}

		[RValidateProperty]
		public decimal MinDebtAmount
		{
			// Converts minimal units into a currency amount by multiplying by CRCF and rounding to
			// CRRM decimal places; for example, 12345 units with CRCF 0.01 and CRRM 2 give 123.45.
			get
			{
				// In Amount Currency 
				return Math.Round(MinDebtAmountInMinimalUnits * Product.Currency.CRCF, Product.Currency.CRRM);
			}
			set
			{
				// Saves in Minimal Units
				// it's very important to round it
				// because it will be saved in NUMBER field
				// not in Float
				nMinDebtAmountInMinimalUnits = Math.Round(value / Product.Currency.CRCF, 0);
				NotifyPropertyChanged(() => MinDebtAmount);
			}
		}

		[RSavedProperty("T38MPNM", "p_nMPNM", DeleteName = "p_nMPNM")]
		public decimal MinPeriodNumber
		{
			get
			{
				CheckLoad();
				return nMinPeriodNumber;
			}
			set
			{
				nMinPeriodNumber = value;
				NotifyPropertyChanged(() => MinPeriodNumber);
			}
		}

		[RSavedProperty("T38REPP", "p_nREPP")]
		[RValidateProperty]
		public decimal? MinRepamentPercent
		{
			get
			{
				CheckLoad();
				return nMinRepamentPercent;
			}
			set
			{
				nMinRepamentPercent = value;
				NotifyPropertyChanged(() => MinRepamentPercent);
			}
		}

		[RSavedProperty("T38MINR", "p_nMINR")]
		private decimal? MinRepamentAmountInMinimalUnits
		{
			get
			{
				CheckLoad();
				return nMinRepamentAmountInMinimalUnits;
			}
			set
			{
				nMinRepamentAmountInMinimalUnits = value;
				// Both repayment amounts are announced because each one's validation compares it
				// with the other.
				NotifyPropertyChanged(() => MinRepamentAmount);
				NotifyPropertyChanged(() => MaxRepamentAmount);
			}
		}

		[RValidateProperty]
		public decimal? MinRepamentAmount
		{
			get
			{
				// A null stored value maps to null, so an unset minimum stays unset instead of
				// becoming zero.
				if (MinRepamentAmountInMinimalUnits != null)
				{
					return Math.Round((MinRepamentAmountInMinimalUnits * Product.Currency.CRCF).Value, Product.Currency.CRRM);
				}
				else
					return null;
			}
			set
			{
				if (value != null)
				{
					// Uses the same conversion as MinDebtAmount: divide by CRCF and round to whole
					// minimal units.
					nMinRepamentAmountInMinimalUnits = Math.Round((value / Product.Currency.CRCF).Value, 0);
				}
				else
					nMinRepamentAmountInMinimalUnits = null;
				NotifyPropertyChanged(() => MinRepamentAmount);
				NotifyPropertyChanged(() => MaxRepamentAmount);
			}
		}

		[RSavedProperty("T38MAXR", "p_nMAXR")]
		private decimal? MaxRepamentAmountInMinimalUnits
		{
			get
			{
				CheckLoad();
				return nMaxRepamentAmountInMinimalUnits;
			}
			set
			{
				nMaxRepamentAmountInMinimalUnits = value;
				NotifyPropertyChanged(() => MaxRepamentAmount);
				NotifyPropertyChanged(() => MinRepamentAmount);
			}
		}

		[RValidateProperty]
		public decimal? MaxRepamentAmount
		{
			get
			{
				if (MaxRepamentAmountInMinimalUnits != null)
				{
					return Math.Round((MaxRepamentAmountInMinimalUnits * Product.Currency.CRCF).Value, Product.Currency.CRRM);
				}
				else
					return null;
			}
			set
			{
				if (value != null)
				{
					nMaxRepamentAmountInMinimalUnits = Math.Round((value / Product.Currency.CRCF).Value, 0);
				}
				else
					nMaxRepamentAmountInMinimalUnits = null;
				NotifyPropertyChanged(() => MaxRepamentAmount);
				NotifyPropertyChanged(() => MinRepamentAmount);
			}
		}

		[RSavedProperty("T38_ARH", "p_nARH")]
		private decimal ArchiveID
		{
			get
			{
				CheckLoad();
				return nArchiveID;
			}
			set
			{
				nArchiveID = value;
			}
		}
	    #endregion

	    #region	Validate method
        protected override IErrorCollection VirtCheckValue(string propName, object propValue)
		{
            IErrorCollection objRes = base.VirtCheckValue(propName, propValue);
			// Property names are compared case-insensitively, and each branch adds to the base
			// result rather than replacing it.
			if (String.Compare(propName, "MinDebtAmount", true) == 0)
			{
				// The as-cast yields null for a null or non-decimal value, so the null tests below
				// cover those cases too.
				decimal? objValue = propValue as decimal?;
				if (objValue < 0 && objValue != null)
				{
                    objRes.Add(new RError("TEXT", "Не верно указана минимальная сумма кредита"));
				}
			}                       
			else if (String.Compare(propName, "MinRepamentPercent", true) == 0)
			{
				decimal? objValue = propValue as decimal?;
				// The percent is required and must lie in the range 0 to 100 inclusive: 0 and 100
				// pass, while 100.5 or null fail.
				if ((objValue < 0 && objValue != null) || (objValue > 100 && objValue != null) || objValue == null)
				{
                    objRes.Add(new RError("TEXT", "Не верно указана процентная доля кредита для погашения за период! Значение должно быть от 0% до 100%"));
				}               
			}
			else if (String.Compare(propName, "MinRepamentAmount", true) == 0)
			{
				decimal? objValue = propValue as decimal?;
				// The comparison runs only when both amounts are set, and equal amounts pass.
				if (objValue > MaxRepamentAmount && objValue != null && MaxRepamentAmount != null)
				{
                    objRes.Add(new RError("TEXT", "Минимальная сумма доли погашения не может превышать максимальныю"));
				}                
				else if (objValue == null)
				{
                    objRes.Add(new RError("TEXT", "Минимальная сумма доли погашения должна быть задана"));
				}
			}
			else if (String.Compare(propName, "MaxRepamentAmount", true) == 0)
			{
				decimal? objValue = propValue as decimal?;
				// A null maximum is accepted. Otherwise the maximum must not be below the minimum,
				// and the message matches the one used for the minimum.
				if (objValue < MinRepamentAmount && objValue != null && MinRepamentAmount != null)
				{
                    objRes.Add(new RError("TEXT", "Минимальная сумма доли погашения не может превышать максимальныю"));
				}
			}
			return objRes;
		}
		#endregion
	}
}
