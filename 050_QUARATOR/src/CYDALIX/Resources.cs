namespace QUARATOR.CYDALIX
{
    /// <summary>
    /// Resources of the data layer.
    /// </summary>
    internal static class Resources
    {
        private static System.Resources.ResourceManager resourceMan;

        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                    resourceMan = new System.Resources.ResourceManager("QUARATOR.CYDALIX.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        /// <summary>
        /// The cursor shown while a session waits for its connection, in the cursor file format.
        /// </summary>
        internal static byte[] sqlwait
        {
            get { return (byte[])ResourceManager.GetObject("sqlwait"); }
        }
    }
}
