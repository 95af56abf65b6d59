/*
 * Turns an RTypicalOperationDocument into the parameter set of the service
 * FINANCIALSHEMA.Save_TypicalOperationDocument. Each property's RServiceProperty attribute gives
 * the parameter name it feeds, and the class attribute sets AutoAddErrorParam. The constructor
 * fills every property from the document, and the setters are private, so the adapter holds the
 * document's values as they were when it was built.
 */
namespace QUARATOR.Business.Financial
{
	using System.Data;
	using QUARATOR.Common;
	using QUARATOR.Core;
	using QUARATOR.Interfaces;
	using QUARATOR.Money;
	using QUARATOR.TypeManager;

	[RServiceName("FINANCIALSHEMA.Save_TypicalOperationDocument", AutoAddErrorParam = true)]
    internal class SaveRTypicalOperationDocumentAdapter : RExecServiceAdapter
	{
		[RServiceProperty("ID", OutDbType = DbParameterType.Numeric, Direction = ParameterDirection.Input)]
		public decimal ID
		{
			get;
			private set;
		}

		/// <summary>
		/// TypeID is declared InputOutput, whereas ID is Input only.
		/// </summary>
		[RServiceProperty("TypeID", OutDbType = DbParameterType.Numeric, Direction = ParameterDirection.InputOutput)]
		public decimal TypeID
		{
			get;
			private set;
		}

		[RServiceProperty("FinDocName")]
		public string FinDocName
		{
			get;
			private set;
		}

		[RServiceProperty("TreeId")]
		public decimal TreeId
		{
			get;
			private set;
		}

		[RServiceProperty("FinNumberTemplate")]
		public string FinNumberTemplate
		{
			get;
			private set;
		}

		[RServiceProperty("PrintCopy")]
		public decimal PrintCopy
		{
			get;
			private set;
		}

		[RServiceProperty("TypeDoc")]
		public int TypeDoc
		{
			get;
			private set;
		}

		[RServiceProperty("SxemaFlags")]
		public string SxemaFlags
		{
			get;
			private set;
		}

		/// <summary>
		/// The property name differs from its parameter name, ParentTypeDoc; the attribute's name
		/// is the one the service uses.
		/// </summary>
		[RServiceProperty("ParentTypeDoc")]
		public decimal ParentDoc
		{
			get;
			private set;
		}

		[RServiceProperty("KassaSimvol")]
		public string KassaSimvol
		{
			get;
			private set;
		}

		[RServiceProperty("Cash")]
		public decimal Cash
		{
			get;
			private set;
		}

		[RServiceProperty("PrintReportName")]
		public string PrintReportName
		{
			get;
			private set;
		}

		[RServiceProperty("AnalyticalSignReportName")]
		public string AnalyticalSignReportName
		{
			get;
			private set;
		}

		[RServiceProperty("New")]
		public bool New
		{
			get;
			private set;
		}

		[RServiceProperty("Deleted")]
		public bool Deleted
		{
			get;
			private set;
		}

		/// <summary>
		/// Null text fields from the document become string.Empty, except DefaultCashSymbol, which
		/// is passed unchanged.
		/// </summary>
		public SaveRTypicalOperationDocumentAdapter(RTypicalOperationDocument operationDocument)
		{
			ID = operationDocument.ID;
			FinDocName = operationDocument.Name;
			// A document without a number template sends an empty template string.
			if (operationDocument.NumberTemplate != null)
			{
				FinNumberTemplate = operationDocument.NumberTemplate.Template;
			}
			else
			{
				FinNumberTemplate = string.Empty;
			}
			PrintCopy = operationDocument.PrintCopy;
			// TypeDoc is fixed at 1 and does not depend on the document.
			TypeDoc = 1;
			ParentDoc = operationDocument.ParentTypicalOperationDocumentID;
			SxemaFlags = ((operationDocument.SxemaFlags != null) ? operationDocument.SxemaFlags : string.Empty);
			KassaSimvol = operationDocument.DefaultCashSymbol;
			// CashFlags is converted to int and then stored as a decimal, so a flag value of 3
			// becomes 3m.
			Cash = (int)operationDocument.CashFlags;
			PrintReportName = ((operationDocument.PrintReportName != null) ? operationDocument.PrintReportName : string.Empty);
			TypeID = operationDocument.TypeID;
			AnalyticalSignReportName = ((operationDocument.AnalyticalSignReportName != null) ? operationDocument.AnalyticalSignReportName : string.Empty);
			TreeId = operationDocument.TreeId;
			// New and Deleted are passed straight through from the document.
			New = operationDocument.New;
			Deleted = operationDocument.Deleted;
		}
	}
}
