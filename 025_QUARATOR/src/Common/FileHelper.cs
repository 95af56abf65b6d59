/*
 * File-system helpers: a check of the current user's write access through the file or folder ACL,
 * a probe for whether a file can be opened exclusively, escaping of characters not allowed in file
 * names, preparing an output path, a cached directory of this assembly, and a recursive file
 * search. The methods share no state except the cached working directory, and each stands alone.
 */
namespace QUARATOR.Common
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Security.AccessControl;
    using System.Security.Principal;

    public static class FileHelper
    {
        /// <summary>
        /// Проверяет, если у текущего пользователя разрешения на запись в заданный файл.
        /// </summary>
        /// <param name="filePath">Полный путь к файлу.</param>
        /// <returns>
        /// <c>true</c>, если пользователь имеет разрешение на запись в файл, в противном случае <c>false</c>.
        /// </returns>
        public static bool HasWritePermission(string filePath)
        {            
            // Any exception while reading the ACL or checking rules, such as a missing folder or a
            // denied read of the ACL, makes the method return false.
            try
            {
                FileSystemSecurity security;
                // For a file that does not yet exist, the parent directory's rules are checked
                // instead.
                if (File.Exists(filePath))
                {
                    security = File.GetAccessControl(filePath);
                }
                else
                {
                    security = Directory.GetAccessControl(Path.GetDirectoryName(filePath));
                }

                // Both explicit and inherited rules are read and translated to account names.
                // Those that cannot be translated keep their SID string, which is why the loop
                // tests for the "S-1-" prefix.
                var rules = security.GetAccessRules(true, true, typeof(NTAccount));

                var currentSID = new WindowsPrincipal(WindowsIdentity.GetCurrent());
                var isAllow = false;
                foreach (FileSystemAccessRule rule in rules)
                {
                    // Rules that do not include every bit of FileSystemRights.Write are ignored.
                    if ((FileSystemRights.Write & rule.FileSystemRights) != FileSystemRights.Write)
                    {
                        continue;
                    }

                    if (rule.IdentityReference.Value.StartsWith("S-1-"))
                    {
                        var sid = new SecurityIdentifier(rule.IdentityReference.Value);
                        if (!currentSID.IsInRole(sid))
                        {
                            continue;
                        }
                    }
                    else
                    {
                        if (!currentSID.IsInRole(rule.IdentityReference.Value))
                        {
                            continue;
                        }
                    }

                    // Any applicable Deny wins no matter where it comes in the list, because an
                    // Allow only sets a flag and the loop keeps going. Without any applicable
                    // Allow the result is false.
                    if (rule.AccessControlType == AccessControlType.Deny)
                        return false;
                    if (rule.AccessControlType == AccessControlType.Allow)
                        isAllow = true;
                }
                return isAllow;
            }
            catch 
            {
                return false;
            }
        }

        public static bool IsFileLocked(string filename)
        {
            FileStream stream = null;

            try
            {
                // Opening for read/write with FileShare.None succeeds only if no other handle is
                // open. The probe handle is closed straight away in finally.
                stream = File.Open(filename, FileMode.Open, FileAccess.ReadWrite, FileShare.None);
            }
            catch (IOException) //the file is unavailable because it is:
            //still being written to
            //or being processed by another thread
            //or does not exist (has already been processed)
            {

                // An UnauthorizedAccessException is not an IOException, so it is not caught here
                // and reaches the caller.
                return true;

            }

            finally
            {

                if (stream != null)

                    stream.Close();

            }

            //file is not locked
            return false;
        }
        
        /// <summary>
        /// Метод для устранения некоректных символов имени файла
        /// </summary>
        /// <param name="inputName"></param>
        /// <returns></returns>
        public static string GetCorrectFileName(string inputName)
        {
            #region График отчета может содержать любые символы (по требованию заказчика)


            #region Вариант для проверки имени файла.  Обычно используется при заведения графиков построения отчетов
            // Each invalid character found is replaced by a fixed token. Quote, <, >, |, \, * and
            // ? have their own tokens, and every other invalid character, such as '/' or ':',
            // becomes "&AnyChar;". For example "a/b?c" gives "a&AnyChar;b&question;c".
            string resultName = inputName;

            var charArr = Path.GetInvalidFileNameChars();

            foreach (var curchr in charArr)
            {
                if (resultName.Contains(curchr.ToString()))
                    switch (curchr)
                    {
                        case '"':
                            resultName = resultName.Replace("\"", "&quot;");
                            break;
                        case '<':
                            resultName = resultName.Replace("<", "&lt;");
                            break;
                        case '>':
                            resultName = resultName.Replace(">", "&gt;");
                            break;
                        case '|':
                            resultName = resultName.Replace("|", "&stik;");
                            break;
                        case '\\':
                            resultName = resultName.Replace("\\", "&slach;");
                            break;
                        case '*':
                            resultName = resultName.Replace("*", "&star;");
                            break;
                        case '?':
                            resultName = resultName.Replace("?", "&question;");
                            break;
                        default:
                            resultName = resultName.Replace(curchr.ToString(), "&AnyChar;");
                            break;

                    }
            }

            return resultName;

            #endregion

            #endregion
        }

        /// <summary>
        /// Appends the enum value's name as the extension only when the file name has none. For
        /// example, "report" with a member named X becomes "report.X". Any existing file at the
        /// final path is deleted and a missing directory is created, and the final path is
        /// returned.
        /// </summary>
        public static string SetExtentionAndCreateDirectory(string fileName, Enum extE)
        {
            var ext = Path.GetExtension(fileName);
            if (String.IsNullOrEmpty(ext))
            {
                ext = extE.ToString();
                fileName += "." + ext;
            }

            var dir = Path.GetDirectoryName(fileName);
            if (File.Exists(fileName))
                File.Delete(fileName);
            if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
                Directory.CreateDirectory(dir);
            return fileName;
        }

        private static string _currentDirectory;
        /// <summary>
        /// Cached after the first call. It returns the folder of the assembly holding this class,
        /// not the process's current directory.
        /// </summary>
        public static string WorkingDirectory()
        {
            if (_currentDirectory == null)
            {
                string myAssembly = Assembly.GetExecutingAssembly().CodeBase;

                var uri = new UriBuilder(myAssembly);
                // CodeBase is a file URI, so the path is unescaped to turn sequences such as %20
                // back into spaces.
                string path = Uri.UnescapeDataString(uri.Path);

                _currentDirectory = Path.GetDirectoryName(path);
            }
            return _currentDirectory;
        }

        /// <summary>
        /// Lists files matching the search pattern in dirName first, then in each subdirectory
        /// depth-first. A missing directory throws a plain Exception, including when a subdirectory
        /// disappears during the walk.
        /// </summary>
        public static List<string> GetFiles(string dirName, string filtr)
        {
            var files = new List<string>();
            if (!Directory.Exists(dirName))
                throw new Exception("Директория " + dirName + " не существует ");
            string[] subDirs = Directory.GetDirectories(dirName);
            string[] fileNames = Directory.GetFiles(dirName, filtr);


            foreach (var fileName in fileNames)
            {
                files.Add(fileName);
            }
            foreach (var subDir in subDirs)
                files.AddRange(GetFiles(subDir, filtr));
            return files;

        }
    }
}
