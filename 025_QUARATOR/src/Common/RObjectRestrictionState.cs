namespace QUARATOR.Common
{
    /// <summary>
    /// States of an object restriction (RObjectRestriction.ApplicationState), under the names its callers use.
    /// </summary>
    public enum RObjectRestrictionState
    {
        Undefined = 0,
        New,
        Draft,
        Created,
        Confirmed,
        Active,
        Works,
        Suppress,
        Blocked,
        Obsolete,
        StateRegistered,
        StateNotRegistred,
        StateCanceled,
        EnteredInOperDay,

        // Other names under which the callers use the same states
        INITIAL = New,
        Opened = Active,
        Work = Works,
        WORKING = Works,
        CLOSED = Obsolete,
    }
}
