namespace QUARATOR.Business.Document
{
    public enum FrozenAccountDocumentState
    {
        UserDefined = -1,
        New = 0,
        Active = 1,
        Closed = 2,
        // A revised (suspended) freeze; its state id is not given in the code
        Revised = -24111,
        // The names under which the frozen account document's screen uses the same states
        INITIAL = New,
        WORKING = Active,
        CLOSED = Closed,
    }

    public enum LegalTrustState
    {
        UserDefined = -1,
        New = 0,
        Active = 1,
        Blocked = 2,
    }

    public enum NotarialTestamentState
    {
        UserDefined = -1,
        New = 0,
        Registered = 1,
        Closed = 2,
    }

    public enum ProbateCaseState
    {
        UserDefined = -1,
        New = 0,
        InForce = 1,
        Closed = 2,
        // The name under which the probate case screen sets a saved case in force
        Executed = InForce,
    }

    /// <summary>
    /// AnswerSent follows Created; no further state is defined.
    /// </summary>
    public enum RQueryFBSStates
    {
        UserDefined = -1,
        Created = 0,
        AnswerSent = 1,
    }

    /// <summary>
    /// Here Canceled is 2 and InForce is 3, unlike ProbateCaseState where InForce is 1.
    /// </summary>
    public enum TestamentState
    {
        UserDefined = -1,
        New = 0,
        Registered = 1,
        Canceled = 2,
        InForce = 3,
        Executed = 4,
    }

    public enum TrustState
    {
        UserDefined = -1,
        New = 0,
        Active = 1,
        Blocked = 2,
        // The names under which the trust screen uses the same states
        Created = New,
        Confirmed = Active,
    }
}
