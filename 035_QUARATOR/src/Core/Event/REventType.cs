namespace QUARATOR.Core.Event {

  public enum REventType {
    /// <summary>
    /// Default value of the enum, so an event whose kind was never set reads as Unknown.
    /// </summary>
    Unknown,

    // Object
    ObjectAdded,
    ObjectModified,
    ObjectDeleted,
    ClassAdded,
    ClassDeleted,
    ClassModified,
    AttributeAdded,
    AttributeDeleted,
    AttributeModified,
    MethodAdded,
    MethodDeleted,
    MethodModified,
    StateAdded,
    StateDeleted,
    StateModified,
    TransitionAdded,
    TransitionDeleted,
    TransitionModified,

    // Rules
    ValidationRuleAdded,
    ValidationRuleDeleted,
    ValidationRuleModified,

    /// <summary>
    /// Convertation values are paired; listeners that track whether conversion is allowed need
    /// both.
    /// </summary>
    ConvertationDenied,
    ConvertationEnable,

    /// <summary>
    /// Raised when the operating day changes, so anything cached against the old operating date
    /// should be refreshed.
    /// </summary>
    OperdateChanged,

    /// <summary>
    /// Tells clients to reload access rights instead of relying on what they cached.
    /// </summary>
    RefreshRights,

    T81_Changed,

    AuditRuleAdded,
    AuditRuleDeleted,
    AuditRuleModified,

    ProcessExternalSystemMessage,

    /// <summary>
    /// These two cover execute and rollback of a bank operation, matching ExecuteBankOperation and
    /// RollbackBankOperation on the operation engine.
    /// </summary>
    ExecuteOperation,
    RollbackOperation,

    /// <summary>
    /// Kind used for the events described by IUserTextMessageEvent.
    /// </summary>
    TextMessage,

    // Metadata structure changed
    SystemChange,

    // Other names of the same kinds, as the event handlers use them
    Save = ObjectModified,
    OBJECT_SAVE_EVENT_TYPE = ObjectModified,
    Modified = ObjectModified,
    Deleted = ObjectDeleted,
    New = ObjectAdded,
    OperationProcessed = ExecuteOperation,
    Edit = ObjectModified,
    Drop = ObjectDeleted,
    Delete = ObjectDeleted,
    UserMessage = TextMessage,
    TriceOperationDateChanged = OperdateChanged,
    TriceOperationRefreshRights = RefreshRights,
    ObjectRightsReset = RefreshRights,
    OperationRollbacked = RollbackOperation,

    // Operation control and targeted requests
    OperationOpened = SystemChange + 1,
    OperationClosed,
    CheckingAsked,
    CheckingReceived,
    TriceOperationInitialisation,

    // Object queries
    BeforeQueryObject,
    ObjectQueryFinished,
    ObjectQueryCancelled,

    // Editing of metadata objects
    BeforeEditActionMD,
    ActionEditedMD,
    ActionEditCancelledMD,
    BeforeEditEntryMD,
    EntryEditedMD,
    EntryEditCancelledMD,
    BeforeEditEntryRights,
    EntryRightsEdited,
    EntryRightsEditCancelled,
    BeforeEditEventClassMD,
    EventClassEditedMD,
    EventClassEditCancelledMD,
    BeforeEditGroupClassMD,
    GroupClassEditedMD,
    GroupClassEditCancelledMD,
    BeforeEditObjectTypeMD,
    ObjectTypeEditedMD,
    ObjectTypeEditCancelledMD,
    BeforeEditWorkflowMD,
    WorkflowEditedMD,
    WorkflowEditCancelledMD,

    // End of the generation of an operation or an operation document; its id is not given in the code
    EndGeneration,

    // An inserted object, under the name the reglament manager uses
    Insert = ObjectAdded,
    Update = ObjectModified
  }
}
