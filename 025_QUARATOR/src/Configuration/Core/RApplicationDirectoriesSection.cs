using System.Configuration;

namespace QUARATOR.Configuration.Core
{
	/// <summary>
	/// Defines the application directories section in configuration file
	/// </summary>
    public class RApplicationDirectoriesSection: System.Configuration.ConfigurationSection
    {
		/// <summary>
		///  Gets or sets the collection of application directories defined in configuration.
		/// </summary>
		[ConfigurationProperty("", IsDefaultCollection = true, IsKey = false)]
		public RDirectoryConfigurationElementCollection Directories
		{
			// The default collection, so directory elements sit directly inside the section with
			// no wrapper element.
			get
			{
				return (RDirectoryConfigurationElementCollection)base[""];
			}
			set
			{
				base[""] = value;
			}
		}
	}
}
