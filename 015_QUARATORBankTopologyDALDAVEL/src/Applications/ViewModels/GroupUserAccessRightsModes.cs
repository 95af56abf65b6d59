/*
 * Two-state mode enum: AccessRightOff is 0 and AccessRightOn takes the next value, 1.
 */
namespace QUARATOR.BankTopology.DALDAVEL.Applications.ViewModels
{
    public enum GroupUserAccessRightsModes
    {
        AccessRightOff = 0,
        AccessRightOn
    }
}
