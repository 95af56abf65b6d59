using NUnit.Framework;
using QUARATOR.BankProduct.Product;
using QUARATOR.Business.TypeManager;

namespace QUARATOR.Tests.BankProduct.Product
{
	[TestFixture]
	public class TypicalOperationDirectoryTests
	{
		/// <summary>
		/// The allowed operations of a product are told apart by the contract bits of their
		/// classification: the individuals' bit and the legal entities' bit are read each on its
		/// own, whatever other bits the operation carries.
		/// </summary>
		[Test]
		public void ContractKindIsReadFromItsOwnClassificationBit()
		{
			var individuals = new TypicalOperationDirectory
			{
				ClassificationOperation = (decimal)(ClassificationOpFlags.WorkingWithPhysicalPersonsContracts | ClassificationOpFlags.ServiceOfPhysicalPersons)
			};
			var legal = new TypicalOperationDirectory
			{
				ClassificationOperation = (decimal)(ClassificationOpFlags.WorkingWithJuridicalPersonsContracts | ClassificationOpFlags.TechnologicalOperation)
			};

			Assert.IsTrue(individuals.IsContractsForIndividuals);
			Assert.IsFalse(individuals.IsContractsForLegal);
			Assert.IsTrue(legal.IsContractsForLegal);
			Assert.IsFalse(legal.IsContractsForIndividuals);
		}
	}
}
