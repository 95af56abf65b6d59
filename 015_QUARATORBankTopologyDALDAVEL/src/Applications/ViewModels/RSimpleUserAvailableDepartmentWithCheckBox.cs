/*
 * Adds no members to RSimpleBaseWithCheckBox; it only gives department entries their own type with
 * a parameterless constructor.
 */
using System.Linq.Expressions;

using QUARATOR.Common;
 
namespace QUARATOR.BankTopology.DALDAVEL.Applications.ViewModels
{
    public class RSimpleUserAvailableDepartmentWithCheckBox : RSimpleBaseWithCheckBox
    {
        public RSimpleUserAvailableDepartmentWithCheckBox() {
        }
    }
}
