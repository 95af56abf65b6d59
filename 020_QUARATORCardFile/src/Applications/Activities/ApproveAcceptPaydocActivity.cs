/*
 * Declares two work-mode enumerations with explicit values; WorkModeType leaves 1 to 4 unused, so
 * Acceptance is 5.
 */
using QUARATOR.Core;
using QUARATOR.Core.AppSystem;
using QUARATOR.Interfaces.CardFile;
using QUARATOR.Interfaces.Payment;
using QUARATOR.CardFile.Applications.Presenters;

namespace QUARATOR.CardFile.Applications.Activities
{
	public enum WorkModeType
	{
		View=0,
		Acceptance=5
	}

    public enum AcceptWorkMode
    {
        View=0,
        Edit=1,
        New=2
    }
}
