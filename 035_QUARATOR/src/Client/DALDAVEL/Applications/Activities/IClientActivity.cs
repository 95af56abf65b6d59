/*
 * A person activity that also carries a nullable new document type and a flag for changes in stop
 * lists.
 */
namespace QUARATOR.Client.DALDAVEL.Applications.Activities
{
    using System;

    public interface IClientActivity : IPhysicalPersonActivity
    {
        Nullable<decimal> NewDocumentType { get; set; }

        bool ChangesInStopLists { get; set; }
    }
}
