namespace QUARATOR.FinancialMonitoring.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// One choice of the stop-list interpretation form's working mode: its caption and the
    /// WorkingModes value it stands for.
    /// </summary>
    public class InterpretViewWorkingMode
    {
        public string WorkingModeName { get; set; }

        public int WorkingModeID { get; set; }

        public override string ToString()
        {
            return WorkingModeName;
        }
    }
}
