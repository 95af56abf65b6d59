namespace QUARATOR.Core.OperationEngine
{
    /// <summary>
    /// Names of the predefined global parameters of a bank operation, whose values come from its
    /// documents rather than from the typical operation's parameter list.
    /// </summary>
    public static class OperationGlobalParameters
    {
        public const string GL_DCID = "GL_DCID";
        public const string GL_DCTP = "GL_DCTP";
        public const string GL_DWID = "GL_DWID";
        public const string GL_SDID = "GL_SDID";
        public const string GL_SDTP = "GL_SDTP";
        public const string GL_SWID = "GL_SWID";
        public const string GL_SEID = "GL_SEID";
        public const string GL_FDID = "GL_FDID";
        public const string GL_DCIDSTAT = "GL_DCIDSTAT";
        public const string GL_SDIDSTAT = "GL_SDIDSTAT";
    }
}
