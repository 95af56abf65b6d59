/*
 * Turns a database record into a string and then edits or stores that string. GetObjectAsString
 * runs a query supplied by the caller with an ID parameter, keeps the first column of the first
 * row as Content and picks a Name for it. Its two Set methods parse Content as XML, append an
 * element filled from an RObject, and write the root element back into Content. BackUpHelper finds
 * a backup folder in the application directories configuration once, on first use, and writes
 * content there as timestamped UTF-8 files. Its static helpers check folders and file names.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;

using QUARATOR.Business;
using QUARATOR.Collection.Builder;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.TypeManager.Report;

using QUARATOR.Common;

using QUARATOR.Collection;
using QUARATOR.Interfaces.View;
using QUARATOR.Business.Core;
using QUARATOR.Unity.Core;
using QUARATOR.Protocol.Core;
using System.Text.RegularExpressions;
using System.IO;
using System.Xml;

using QUARATOR.Configuration.Core;



namespace QUARATOR.TypeManager
{
	/// <summary>
	/// Класс для выгрузки объекта в строковом представлении
	/// </summary>
	public class GetObjectAsString
	{
		private string sql;

		public string Sql
		{
			get { return sql; }
			set { sql = value; }
		}

		private string _content;

		public string Content
		{
			get { return _content; }
			set { _content = value; }
		}

		public string Name { get; private set; }


		/// <summary>
		/// Takes a provider from the pool for this call only and binds the ID in its string form,
		/// so the query must use a parameter named ID. A missing row throws. Otherwise Name comes
		/// from capture group 1 of nameRegex when it matches with a non-empty group, and falls back
		/// to the ID: ID 42 with no match gives "объект_42".
		/// </summary>
		public GetObjectAsString( object id, string sql, Regex nameRegex = null)
		{
			string objId = id.ToString();

			using( IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
			{

				var cmd = new RBaseCommand( sql);
				cmd.Parameters.Add( "ID", objId);


				using( var dr = provider.ExecuteReader( cmd.SQL, cmd.Parameters))
				{
					if( dr.Read())
					{
						Content = Convert.ToString( dr[0]);
						if( nameRegex != null)
						{
							var m = nameRegex.Match( Content);
							if( m.Success )
							{
								Name = m.Groups[1].Value;
							}
						}
						if(string.IsNullOrEmpty(Name))
						{
							Name = "объект_" + objId;
						}
					}
					else
					{
						throw new Exception( "Ошибка выгрузки oбъекта ID = " + objId);
					}

				}
			}

			
			

		}

		/// <summary>
		/// Устанавливает значения динамических атрибутов состояния
		/// </summary>
		public void SetAddInfo( RObject to)
		{
			XmlDocument xml = new XmlDocument();
			xml.PreserveWhitespace = true;
			// Content must be well-formed XML with a root element, or LoadXml throws; whitespace
			// is kept so the rewritten text keeps its layout.
			xml.LoadXml( Content);
			XmlElement addInfoXML = xml.CreateElement( "AddInfo");
			xml.DocumentElement.AppendChild( addInfoXML);
			to.AppendToXMLDynamicsAttributes( addInfoXML);
			// Only the root element is written back, so anything outside it, such as an XML
			// declaration, is dropped from Content.
			Content = xml.DocumentElement.OuterXml;
		}

		/// <summary>
		/// Добавляет коллекцию подписок внешних систем
		/// </summary>
		public void SetExternalSystemSubscribeCollection( RObject to)
		{
			XmlDocument xml = new XmlDocument();
			xml.PreserveWhitespace = true;
			xml.LoadXml( Content);

			if( to.ExternalSystemSubscribeCollection != null)
			{
				XmlElement added = xml.CreateElement( "externalSystemSubscribeCollection");
				xml.DocumentElement.AppendChild( added);
				to.ExternalSystemSubscribeCollection.AppendToXML( added);
			}
			// Content is written back even when the object has no subscriptions, so the root-only
			// rewrite happens on both paths.
			Content = xml.DocumentElement.OuterXml;

		}

	}



	public class BackUpHelper
	{
		/// <summary>
		/// Key looked up in the application directories configuration; set another key before the
		/// folder is first read, because BackUpDir caches what it finds.
		/// </summary>
		private string _BackUpPath = "BackUpPath";
		public string BackUpPath
		{
			get { return _BackUpPath; }
			set { _BackUpPath = value; }
		}



		private bool _existBackUpPath;
		private bool ExistBackUpPath
		{
			get
			{
				// Reading BackUpDir forces the lookup that fills _existBackUpPath; without it the
				// flag would stay false.
				var tmp = BackUpDir;
				return _existBackUpPath;
			}
		}
		public bool NeedBackUp
		{
			// Returns true until BackUpDir has been read and has resolved to a non-empty path.
			get { return string.IsNullOrEmpty( _backUpDir); }
		}



		private string _backUpDir;
		private string BackUpDir
		{
			get
			{
				// The lookup runs only while the cached path is empty, so a key with no configured
				// entry is looked up again on every read.
				if( string.IsNullOrEmpty( _backUpDir))
				{
					_existBackUpPath = GetConfigFileDirectory( BackUpPath, out _backUpDir);
					// Warns only when a path is configured but could neither be found nor created.
					if( !string.IsNullOrWhiteSpace( _backUpDir) && !_existBackUpPath)
					{
						REnvironment.Current.Protocol.PutMessage( RProtocolMessageTypes.Warning, "Не существует путь" + _backUpDir + " для бекапа операций указанный в кофиг файле");
					}
				}
				return _backUpDir;
			}
		}

		public static bool GetConfigFileDirectory( string configReportDirName, out string configDirectoryPath)
		{
			configDirectoryPath = string.Empty;
			bool exists;

			RApplicationDirectoriesSection appDirs = null;
			try
			{
				// Any failure while reading the configuration is swallowed, leaving appDirs null,
				// so the method returns false with an empty path.
				appDirs = Configuration.Core.RConfigurationManager.Instance.GetApplicationDirectoriesSection();
			}
			catch{}

			RDirectoryConfigurationElement dirElement = null;
			if( appDirs != null)
			{
				dirElement = appDirs.Directories[configReportDirName];
			}

			if( dirElement == null)
			{
				exists = false;
			}
			else
			{
				configDirectoryPath = dirElement.Path;
				// если путь не оканчивается символом \ добавляем его
				if(!Regex.IsMatch(configDirectoryPath.Trim(), @"(\\|/)$")) configDirectoryPath += "\\";
                
				// Existence and creation use the configured path as given, while the returned path
				// carries the added separator: C:\bk is checked as is and returned as C:\bk\, so
				// file names can be appended directly.
				if( !System.IO.Directory.Exists( dirElement.Path))
				{
					try
					{
                        System.IO.Directory.CreateDirectory( dirElement.Path);
						exists = true;
					}
					catch
					{
						exists = false;
					}
				}
				else
				{
					exists = true;
				}
			}


			return exists;


		}



		/// <summary>
		/// Создает бекап файл для указанного контента 
		/// </summary>
		public string BackUP( string content, string name, string ext)
		{
			if( ExistBackUpPath)
			{
				// The file name is the name, a timestamp to the second and the extension: name obj
				// and ext xml give obj_, then the day.month.year hour.minute.second stamp, then
				// _.xml. Two backups of one name within the same second share a file name.
				var bkpName = string.Format( "{1}_{0:dd.MM.yy HH.mm.ss}_.{2}", DateTime.Now, name, ext);
                System.IO.File.WriteAllText( BackUpDir + FileHelper.GetCorrectFileName( bkpName), content, Encoding.UTF8);
				return "Создан бекап файл "  + bkpName;
			}
			return string.Empty;
		}

		/// <summary>
		/// Returns false when the name contains any character from Path.GetInvalidFileNameChars.
		/// </summary>
		public static bool testFilename(string name)
		{
			char[] arrChar = Path.GetInvalidFileNameChars();

			foreach (char c in arrChar)
			{
				if (name.Contains(c.ToString())) return false;
			}
			return true;
		}

		/// <summary>
		/// Returns null when the path can be used. Otherwise it returns one message that gathers
		/// every problem found: a missing or unusable folder (created instead when createDirectory
		/// is true) and a missing or invalid file name.
		/// </summary>
		public static string testPath(string path, bool createDirectory)
		{
			if (String.IsNullOrEmpty(path)) return "Задано пустое имя файла.";
			string res = String.Empty;

			string dirPath = Path.GetDirectoryName(path);
			// A bare file name such as report.txt has no directory part, so the folder check is
			// skipped.
			if (!String.IsNullOrWhiteSpace(dirPath))
				try
				{
					if (!System.IO.Directory.Exists(dirPath))
					{
						if (createDirectory) System.IO.Directory.CreateDirectory(dirPath);
						else res = String.Format("Не существует директория '{0}' ", dirPath);
					}
				}
				catch (Exception ex) { res = ex.Message; }

			string fileName = Path.GetFileName(path);
			// A path ending in a separator has an empty file name and is reported as having none.
			if (!String.IsNullOrEmpty(fileName))
			{
				if (!testFilename(fileName)) res += String.Format("Имя файла '{0}' содержит не допустимые символы", fileName);
			}
			else { res += "Не задано имя файла"; }


			if (String.IsNullOrWhiteSpace(res)) return null;
			return String.Format("Путь {0} не корректный {1}", path, res);

		}








	}
}
