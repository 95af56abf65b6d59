namespace Entity.QUARATORCommon
{
    /// <summary>
    /// Types of the system's own storage objects that operation documents point to.
    /// </summary>
    public enum SystemObjectType
    {
        /// <summary>
        /// A record of the large text table (CLOB_TEXT) holding a file read into the database.
        /// Its type id is not in the code.
        /// </summary>
        Clob_Text = -25011
    }
}
