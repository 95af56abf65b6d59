/*
 * Describes a read of working-department items through the REGSUBJ.GetAvailableDepartments
 * service, whose parameters p_nEMID and p_nMBST are filled from an owner object's ID and type ID
 * when the collection is constructed.
 */
using QUARATOR.BusinessFactory.BankTopology;
using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.Core.DataModel;
using QUARATOR.Business.Core;

namespace QUARATOR.Business.BankTopology
{
	/// <summary>
	/// Коллекция I_?_Структура рабочих отделов
	/// </summary>
    [RReadCollection("REGSUBJ.GetAvailableDepartments", ThisOnly = false)]
    internal class RAvailableDepartments: RBaseObjectCollection<RAvailableWorkingDepartment>
    {
        [RServiceProperty("p_nEMID")]
        private decimal EMID { get; set; }

        [RServiceProperty("p_nMBST")]
        private decimal MBST { get; set; }

        private RAvailableDepartments(decimal ownerID, decimal ownerTypeID)
        {
            EMID = ownerID;
            MBST = ownerTypeID;
        }

        public RAvailableDepartments(IObject owner)
        {
            EMID = owner.ID;
            // TypeID is cast to decimal because the property bound to p_nMBST is declared decimal.
            MBST = (decimal)owner.TypeID;
        }
    }
}
