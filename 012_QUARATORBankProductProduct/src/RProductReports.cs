/*
 * Describes one printing form allowed for a bank product: the report, identified by its short
 * name, a printing group, a document number template and a number of copies. The product and the
 * printing group are stored as keys and resolved lazily into cached objects. Setting a key clears
 * its cache, so the next read resolves it again. The object follows the product's ID and New
 * changes through its PropertyChanged event. Validation checks the number of copies and whether
 * the report could be found.
 */
using System;
using System.Linq.Expressions;
using System.Collections.Generic;
using System.Data;
using System.ComponentModel;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Business.Core;
using QUARATOR.BusinessFactory;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.TypeManager;
using QUARATOR.TypeManager.Database;
using QUARATOR.TypeManager.Devices;
using QUARATOR.TypeManager.Security;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.TypeManager.Report;


namespace QUARATOR.BankProduct.Product
{
	/// <summary>
	/// Описание печатной формы банковского продукта.
	/// Используется для хранения списка печатных форм, которые могут быть сформированы для определенного 
	/// банковского продукта.
	/// </summary>
	[RContextParameter(RContextParameter.OPID, "p_nOPID", "p_nOPID")]
	[RContextParameter(RContextParameter.EMID, "p_nEMID", "p_nEMID")]
	[RContextParameter(RContextParameter.PHID, "p_nPHID", "p_nPHID")]
	[RContextParameter(RContextParameter.SEID, "p_nSEID", "p_nSEID")]
	[RLoadProcedure("PRODUCT.DUMMY", AutoAddErrorParam = false)]
	[RSavedProcedure("PRODUCT.ProductReports_Save", AutoAddErrorParam = true)]
	[RDeleteProcedure("PRODUCT.ProductReports_Delete", AutoAddErrorParam = true)]
	[RSavedClassProperty("p_bNew", "p_bNew", "New")]
	[RSavedClassProperty("p_nPKEY", "p_nPKEY", "ID", LoadDirection = ParameterDirection.Input, LoadOraType = DbParameterType.Number, SavedOraType = DbParameterType.Number, SavedDirection = ParameterDirection.InputOutput)]
	public class RProductReports : RObject
	{
		#region Declaring variables
		private decimal						nArchiveID;
		private decimal						nProductID;
		private RProductBase				objProduct;
		private decimal						nPrintingGroupID;
		private IStandardCollectionItem		objPrintingGroup;
		private string						sDocNumTemplate;
		private decimal?					nNumberOfCopies;
		private string                      sReportShortName;
		private CydaLixReport					objReport;
		#endregion

		#region Public Constructors
		public RProductReports() : base()
		{
		}

		public RProductReports(Boolean p_bNew) : base(p_bNew)
		{
		}

		public RProductReports(Boolean p_bNew, RProductBase p_objProduct) : base(p_bNew)
		{
			Product = p_objProduct;
		}
		#endregion

		#region	Public Properties
		[RSavedProperty("t34_arh", "p_nARH")]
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

		[RSavedProperty("t34agrc", "p_nAGRC")]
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
				// Dropping the cached product makes the getter fetch the product for the new key.
				objProduct = null;
				NotifyPropertyChanged(() => Product);
			}
		}

		public RProductBase	Product
		{
			get
			{
				// A key of zero or less means there is no product. A fetched product has the
				// change handler attached once.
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
					if (objProduct != null)
						objProduct.PropertyChanged -= new PropertyChangedEventHandler(Product_PropertyChanged);

					objProduct = value;

					if (objProduct != null)
						objProduct.PropertyChanged += new PropertyChangedEventHandler(Product_PropertyChanged);

					// The key is copied from the stored object, so both agree when the change is
					// announced.
					nProductID = objProduct.ID;
				}
				else
					throw new ArgumentNullException("Не допустимое значение для свойства Product объекта класса печатной формы банковского продукта");
				NotifyPropertyChanged(() => Product);
			}
		}
		
		private void Product_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "ID")
			{
				nProductID = Product.ID;
			}
			else if (e.PropertyName == "New")
			{
				// When the product becomes new, the form becomes new too; this handler never sets
				// New back to false.
				if (Product.New)
				{
					New = true;
				}
			}
		}

		[RSavedProperty("t34dcfg", "p_nDCFG")]
		private decimal PrintingGroupID                
		{
			get
			{
				CheckLoad();
				return nPrintingGroupID;
			}	
			set		
			{
				nPrintingGroupID = value;
				objPrintingGroup = null;
				NotifyPropertyChanged(() => PrintingGroup);
			}
		}
				
		public IStandardCollectionItem	PrintingGroup
		{
			get
			{
				if (objPrintingGroup == null && PrintingGroupID > 0)
				{
					// The group is looked up by its ID, converted to int, in the
					// ReportTemplateGroups user collection. If the lookup yields null, the next
					// read tries again.
					objPrintingGroup = RUserCollectionPull.GetUserCollection (RUserCollectionTypes.ReportTemplateGroups).FindByID(Convert.ToInt32(PrintingGroupID));
				}
				return objPrintingGroup;
			}
			set		
			{
				// Only the ID is kept and a null group maps to ID 0; the object itself is looked
				// up again on the next read.
				if (value != null)
					nPrintingGroupID = value.ID;
				else
					nPrintingGroupID = 0;

				objPrintingGroup = null;
				NotifyPropertyChanged(() => PrintingGroup);
			}
		}

		[RSavedProperty("t34dntm", "p_sDNTM")]
		public string DocNumTemplate
		{
			get
			{
				CheckLoad();
				return sDocNumTemplate;
			}
			set
			{
				sDocNumTemplate = value;
				NotifyPropertyChanged(() => DocNumTemplate);
			}
		}

		[RSavedProperty("t34NOHC", "p_nNOHC")]
		[RValidateProperty] 
		public decimal? NumberOfCopies
		{
			get
			{
				CheckLoad();
				return nNumberOfCopies;
			}
			set
			{
				nNumberOfCopies = value;
				NotifyPropertyChanged(() => NumberOfCopies);
			}
		}
		
		[RSavedProperty("t34dcfc", "p_sDCFC")]
		private string ReportShortName
		{
			get
			{
				CheckLoad();
				return sReportShortName;
			}
			set
			{
				sReportShortName = value;
				// Clearing the cached report makes the next read resolve the new short name.
				objReport = null;
				NotifyPropertyChanged(() => Report);
			}
		}
		
		[RValidateProperty]
		public CydaLixReport Report
		{
			get
			{
				// Any exception from GetReport leaves the report null; VirtCheckValue then reports
				// it as not found, naming the short name.
				if (objReport == null && !string.IsNullOrEmpty(ReportShortName))
				{
					try
					{
						objReport = CydaLixReport.GetReport(ReportShortName);
					}
                    catch (Exception)
					{
					}
				}
				return objReport;
			}
			set
			{
				if (value != null)
				{
					// Only the short name is stored. The report object is resolved again from it
					// on the next read. A report chosen by its ID alone is not loaded, so its short
					// name is taken from the report list by the ID.
					sReportShortName = string.IsNullOrEmpty(value.ShortName) ? RReportsList.GetShortName(value.ID) : value.ShortName;
				}
				else
				{
					sReportShortName = string.Empty;
				}
				objReport = null;
				NotifyPropertyChanged(() => Report);
			}			
		}
		#endregion
		
		#region Reference method

		public override IList<IBDObjectReference> GetReferencesOnUsedObjects()
		{
			List<IBDObjectReference> rc = new List<IBDObjectReference>();
			// Reading Report here may trigger the lookup. An unresolved report adds no reference,
			// so the list comes back empty.
			if (Report != null)
				rc.Add(Report);

			return rc;
		}
		#endregion

		#region	Validate method
		protected override IErrorCollection VirtCheckValue(string propName, object propValue)
		{
            IErrorCollection objRes = base.VirtCheckValue(propName, propValue);

			if (string.Compare(propName, "NumberOfCopies", true) == 0)
			{
				decimal? objValue = (decimal?) propValue;
				// Zero copies pass and null is accepted; only a negative count adds an error.
				if (objValue < 0 && objValue != null)
				{
                    objRes.Add(new RError("TEXT", "Значение количества копий печатной формы должно быть больше либо равно 0"));
				}
			}

			else if (string.Compare(propName, "Report", true) == 0 && propValue == null)
			{
				// A null report with an empty short name means none was chosen. A null report with
				// a short name means the lookup failed.
				if (string.IsNullOrEmpty(ReportShortName))
				{
                    objRes.Add(new RError("TEXT", "Не выбрана печатная форма"));
				}
				else
				{
                    objRes.Add(new RError("TEXT", "Печатная форма " + ReportShortName + " не найдена"));
				}
			}
            return objRes;
		}

		#endregion

	}
}
