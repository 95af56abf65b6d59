/*
 * Checks how setting Parent fills the three links, depending on the department's status. Each test
 * makes new departments with chosen IDs, sets Parent and reads ParentOwnerId, ParentOwner1Id and
 * ParentOwner2Id. In these checks -1 is the value an unfilled link reads.
 */
using NUnit.Framework;
using QUARATOR.Business.BankTopology;

namespace QUARATOR.Tests.Business.BankTopology
{
	/// <summary>
	/// A department's parent is kept as three links (PARO, PAR1, PAR2), filled by the level of the
	/// department and of its new parent: bank, branch, office (Department) and division.
	/// </summary>
	[TestFixture]
	public class DepartmentParentTests
	{
		private static RDepartment Department(decimal id, RDepartmentStatus status)
		{
			return new RDepartment { New = true, ID = id, Status = status };
		}

		private static void AssertLinks(RDepartment department, decimal paro, decimal par1, decimal par2)
		{
			Assert.AreEqual(paro, department.ParentOwnerId, "PARO");
			Assert.AreEqual(par1, department.ParentOwner1Id, "PAR1");
			Assert.AreEqual(par2, department.ParentOwner2Id, "PAR2");
		}

		[Test]
		public void EachLevelUnderTheBankFillsItsLinks()
		{
			RDepartment bank = Department(1m, RDepartmentStatus.Bank);

			RDepartment branch = Department(5m, RDepartmentStatus.Branch);
			branch.Parent = bank;
			// Traced under the bank with ID 1: a branch fills one link, an office fills two and a
			// division fills all three; the rest read -1.
			AssertLinks(branch, 1m, -1m, -1m);

			RDepartment office = Department(7m, RDepartmentStatus.Department);
			office.Parent = bank;
			AssertLinks(office, 1m, 1m, -1m);

			RDepartment division = Department(9m, RDepartmentStatus.Division);
			division.Parent = bank;
			AssertLinks(division, 1m, 1m, 1m);
		}

		[Test]
		public void DivisionUnderAnOfficeWithoutParentsFallsBackToTheOffice()
		{
			RDepartment office = Department(7m, RDepartmentStatus.Department);

			RDepartment division = Department(9m, RDepartmentStatus.Division);
			division.Parent = office;

			// The office has no parents of its own, so all three of the division's links take the
			// office's ID, 7.
			AssertLinks(division, 7m, 7m, 7m);
		}

		[Test]
		public void UnknownStatusRefusesAParent()
		{
			RDepartment bank = Department(1m, RDepartmentStatus.Bank);
			RDepartment department = Department(3m, (RDepartmentStatus)999);

			// A status outside the enum throws on assignment and leaves all three links at -1.
			Assert.Throws<RDepartmentInvalidStatus>(() => department.Parent = bank);
			AssertLinks(department, -1m, -1m, -1m);
		}
	}
}
