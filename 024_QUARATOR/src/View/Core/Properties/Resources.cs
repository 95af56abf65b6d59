namespace QUARATOR.View.Core.Properties
{
    /// <summary>
    /// Image resources of the views, read by name through ResourceManager and merged into the
    /// application's resources by RResourceDictionary.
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

        /// <summary>
        /// The icon of a folder among the items of a tree.
        /// </summary>
        internal static System.Drawing.Bitmap Folder
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Folder", resourceCulture); }
        }
    }
}
