using System;
using System.Configuration;

namespace QUARATOR.Configuration.Core
{
	/// <summary>
	/// Defines the implementarion of one directory element in configuration file.
	/// </summary>
    public class RDirectoryConfigurationElement : ConfigurationElement
    {
		#region IsRelative
		/// <summary>
		/// Gets or sets attribute that specifies whether the directory is relative
		/// </summary>
		[ConfigurationProperty("isRelative", DefaultValue = false)]
		public bool IsRelative
		{
			get
			{
				return (bool)this["isRelative"];
			}
			set
			{
				this["isRelative"] = value;
			}
		}
		#endregion

		#region Name
		/// <summary>
		/// Gets or sets attribute that specifies the reference name of the directory
		/// </summary>
		[ConfigurationProperty("name", IsRequired = true, IsKey = true)]
		[StringValidator(InvalidCharacters = " ~!@#$%^&*()[]{}/;'\"|\\")]
		public string Name
		{
			// The key of the element; spaces and the listed symbols fail validation.
			get
			{
				return (string)this["name"];
			}
			set
			{
				this["name"] = value;
			}
		}
		#endregion

		#region Path
		/// <summary>
		/// Gets or sets attribute that specifies path to the directory from which 
		/// server will work with files in the application
		/// </summary>
		[ConfigurationProperty("path", IsRequired = true)]
		[StringValidator(InvalidCharacters = "*/\"|")]
		public string Path
		{
			// '/' is rejected by the validator, so backslashes must separate folders.
			get
			{
				return (string)this["path"];
			}
			set
			{
				this["path"] = value;
			}
		}
		#endregion

		#region AbsolutePath
		/// <summary>
		/// Gets absolute path of the directory. 
		/// If the property IsRelative is set to true, the absolute path is calculated using RootPath.
		/// Otherwise, the Path is an absolute path to directory and this property just returns its value.
		/// </summary>
		public string AbsolutePath
		{
			// A relative path is appended to the application base directory as plain text: base
			// "C:\App\" with Path "Data" gives "C:\App\Data".
			get
			{
				if (!this.IsRelative)
					return this.Path;
				else
					return AppDomain.CurrentDomain.BaseDirectory + this.Path;
			}
		}
		#endregion
	}

}
