/*
 * Holds the financing items of a typical operation document and keeps their numbering. Items are
 * read from the database only for a saved document and then renumbered. Afterwards the collection
 * supplies free unique numbers and IDs and looks items up by document number.
 */
using QUARATOR.Business.Financial;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Common;
using System.Linq;

namespace QUARATOR.Financial.OperationDocuments
{
	public class RFinancingItemCollection :
		QUARATOR.Business.TypeManager.Report.RBaseViewObjCollection<RFinancingItem>
	{
		public RFinancingItemCollection(RTypicalOperationDocument baseDocument)
		{
			this.baseDocument = baseDocument;

			
			
			// A new or unsaved document has no stored rows, so nothing is read.
			if (!baseDocument.New && baseDocument.ID > 0)
			{
				LoadWires();
			}
		}

		private void LoadWires()
		{
			var cmd = new RBaseCommand(wires_Select);
			cmd.Parameters.Add("IDTP", baseDocument.ID);
			using (var provider = REnvironment.Current.SaveProviderPool.GetProvider())
			{
				using (var wiresReader = provider.ExecuteReader(cmd.SQL, cmd.Parameters))
				{
					// IsLoading is raised around the adds and cleared before ReOrder renumbers the
					// loaded rows.
					IsLoading = true;
					while (wiresReader.Read())
					{
						var item = new RFinancingItem(baseDocument);
						item.Load(wiresReader);
						base.Add(item);
					}
					IsLoading = false;
					ReOrder();
				}//using
			}//using
			
		}

		/// <summary>
		/// Returns the smallest non-negative whole number not used by any item, deleted ones
		/// included; with numbers 0, 1 and 3 the result is 2.
		/// </summary>
		public decimal GetNextUnicNumber()
		{
			decimal nextID = 0;
			while (ExistUnicNumber(nextID))
			{
				nextID++;
			}
			return nextID;
		}

		private bool ExistUnicNumber(decimal id)
		{
			foreach (RFinancingItem item in this)
			{
				if (item.UniqueNumber == id)
					return true;
			}
			return false;
		}

		public decimal GetNextID()
		{
			decimal nextID = 0;
			while (ExistID(nextID))
			{
				nextID++;
			}
			return nextID;
		}

		private bool ExistID(decimal id)
		{
			foreach (RFinancingItem item in this)
			{
				if (item.ID == id)
					return true;
			}
			return false;
		}

		/// <summary>
		/// OrderBy buffers and sorts before yielding, so rewriting DocumentNumber inside the loop
		/// does not disturb the order. Live items become 0, 1, 2 and so on with no gaps, while
		/// deleted items keep their old numbers.
		/// </summary>
		public void ReOrder()
		{
			int nNumber = 0;
			foreach (RFinancingItem item in Enumerable.OrderBy(this, c => c.DocumentNumber))
			{
				if (!item.Deleted)
				{
					item.DocumentNumber = nNumber;
					nNumber++;
				}
			}
		}

		/// <summary>
		/// Deleted items are searched too; the first match in collection order is returned, and
		/// null means no match.
		/// </summary>
		public RFinancingItem FindByDocumentNumber(int documentNumber)
		{
			foreach (RFinancingItem item in this)
			{
				if (item.DocumentNumber == documentNumber)
					return item;
			}
			return null;
		}

		private RTypicalOperationDocument baseDocument;

		static string wires_Select = "SELECT * FROM T59 WHERE T59IDTP=:IDTP ORDER BY T59DNUM ";
	} //RFinancingItemCollection
} //QUARATOR.Financial.OperationDocuments
