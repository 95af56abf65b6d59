/*
 * Adds no members to RSimpleBaseWithCheckBox, giving job entries a distinct type with an empty
 * constructor.
 */
using System.Linq.Expressions;

using QUARATOR.Common;
 
namespace QUARATOR.BankTopology.DALDAVEL.Applications.ViewModels
{
    public class RSimpleUserJobWithCheckBox : RSimpleBaseWithCheckBox
    {
        public RSimpleUserJobWithCheckBox() {
        }
    }
}
