namespace QUARATOR.TypeManager.Report
{
    /// <summary>
    /// Kinds of user setting, kept as the setting's type id (RUserSettingBase.SavedTypeID, column R12OBTP).
    /// </summary>
    public enum CurrentType
    {
        /// <summary>
        /// Values remembered for auto-completion (RUserSettingForAutoCmplit). Its type id is not
        /// given in the code; it is kept apart from the grid settings (10) and the reports (616).
        /// </summary>
        RAutoComplete = 11,
    }
}
