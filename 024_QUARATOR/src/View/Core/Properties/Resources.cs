namespace QUARATOR.View.Core.Properties
{
    /// <summary>
    /// Image resources of the views, read by name through ResourceManager and merged into the
    /// application's resources by RResourceDictionary. The images themselves are not part of
    /// the sources, so the set holds none.
    /// </summary>
    internal class Resources
    {
        private static System.Resources.ResourceManager resourceMan;

        private static System.Globalization.CultureInfo resourceCulture;

        internal Resources()
        {
        }

        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                    resourceMan = new System.Resources.ResourceManager("QUARATOR.View.Core.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }
    }
}
