/*
 * State shared by person activities: the edit mode they work in, and the nullable id and type id
 * of the person.
 */
namespace QUARATOR.Client.DALDAVEL.Applications.Activities
{
    using System;

    using QUARATOR.ViewModel.Core;

    public interface IPhysicalPersonActivity
    {
        ViewModelEditMode WorkingMode { get; set; }
        Nullable<decimal> PhysicalPersonId { get; set; }
        Nullable<decimal> PhysicalPersonTypeId { get; set; }
    }
}
