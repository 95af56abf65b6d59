namespace QUARATOR.ViewModel.OperationEngine
{
  abstract partial class ROperationsFinishingMonitorViewModel
  {
    /// <summary>
    /// Whether the monitored child operations need no more waiting, so the phase may end
    /// </summary>
    protected abstract bool CheckToFinished();
  }
}
