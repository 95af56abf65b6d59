using System;
using System.IO;
using System.Text;
using QUARATOR.Configuration.Core;

namespace QUARATOR.View.Core
{
    /// <summary>
    /// Files and the directories that the application configuration names.
    /// </summary>
    public static partial class Helper
    {
        /// <summary>
        /// Key of the reports' directory in the configuration.
        /// </summary>
        public const string ConfigReportDirName = "DirREPORT";

        /// <summary>
        /// The name with every character that a file name may not hold replaced by "_".
        /// </summary>
        public static string GetCorrectFileName(string name)
        {
            if (string.IsNullOrEmpty(name))
                return string.Empty;
            StringBuilder sb = new StringBuilder(name);
            foreach (char c in Path.GetInvalidFileNameChars())
                sb.Replace(c, '_');
            return sb.ToString();
        }

        public static string ReadFile(string path, Encoding encoding)
        {
            return File.ReadAllText(path, encoding);
        }

        /// <summary>
        /// The directory that the configuration names under the key, ending with a separator so a
        /// file name can be appended; false, with an empty directory, when the key is not set.
        /// </summary>
        public static bool GetConfigFileDirectory(string key, out string directory)
        {
            directory = string.Empty;
            RDirectoryConfigurationElement element = RConfigurationManager.Instance.GetApplicationDirectoriesSection().Directories[key];
            if (element == null || string.IsNullOrWhiteSpace(element.Path))
                return false;
            directory = element.Path;
            if (!directory.EndsWith(Path.DirectorySeparatorChar.ToString()) && !directory.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
                directory += Path.DirectorySeparatorChar;
            return true;
        }

        /// <summary>
        /// The configured directory when it exists, otherwise the current directory.
        /// </summary>
        public static string GetСonfigFileDirectorySafety(string key)
        {
            string directory;
            try
            {
                if (GetConfigFileDirectory(key, out directory) && System.IO.Directory.Exists(directory))
                    return directory;
            }
            catch (System.Configuration.ConfigurationException)
            {
            }
            return System.Environment.CurrentDirectory;
        }
    }
}
