/*
 * Pairs a target object type with its display text as one selectable item. Its properties are
 * plain auto-properties that raise no change notification.
 */
using QUARATOR.Core;

namespace QUARATOR.FinancialMonitoring.DALDAVEL.Applications.ViewModels
{
    public class StoplistSearchMaskTypeViewModel : ObservableObject
    {
        public StoplistSearchMaskTypeViewModel(RObjectStandardTypes destinationObjectType, string text)
        {
            DestinationObjectType = destinationObjectType;
            Text = text;
        }

        public RObjectStandardTypes DestinationObjectType { get; set; }
        public string Text { get; set; }
    }
}
