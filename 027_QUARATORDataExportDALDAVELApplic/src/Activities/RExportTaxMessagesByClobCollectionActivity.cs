/*
 * Exports tax messages generated in the database to the file system on a background thread.
 * OnStarted starts a thread running Process, which resolves four configured system directories and
 * calls the SaveAllTaxMessages service through FormMessages. CreateBigTaxClob then reads back
 * every generated message and hands each one to FormOneFile, which picks a directory and writes
 * the file. The fields m_path and m_CurrentXMLDocument are reused for each message, so these calls
 * stay sequential on that one thread. Errors from each stage go to ScriptState.ErrorCollection,
 * and a failed directory lookup ends the run before any export.
 */
using Common = QUARATOR.Common;
using QUARATOR.Core.OperationEngine;
using Core = QUARATOR.Core;
using System;
using System.Data;
using QUARATOR.Configuration.Core;
using QUARATOR.DataExport.DALDAVEL.Applications.Activities;
using QUARATOR.Controls.RMessageBox;
using System.IO;
using QUARATOR.Activity;
using System.Collections.Generic;
using QUARATOR.CoreActivities.ProgressBar;
using QUARATOR.DataExport.DALDAVEL.Applications.ViewModels;
using QUARATOR.View.Core;
using IView = QUARATOR.View.Core.IView;
using System.Xml;
using System.Text;
using System.Threading;
using System.Xml.Serialization;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.DataExport.DALDAVEL.Applications.Activities
{
  /// <summary>
  /// Активность "Формирование налоговых сообщений по коллекции CLOB-ов."
  /// </summary>
  public class RExportTaxMessagesByClobCollectionActivity : RProgressBarActivity
	{
			/// <summary>
			/// Target directory for the message being written. FormOneFile sets it for each message
			/// and uses it to create the bank subfolders.
			/// </summary>
			private string m_path;
			
			/// <summary>
			/// Parsed wrapper of the current message, replaced on every FormOneFile call and also
			/// read by its parse-error message.
			/// </summary>
			private XmlDocument m_CurrentXMLDocument;
			
			/// <summary>
			/// Worker thread that runs Process; the activity does not wait for it.
			/// </summary>
			private Thread m_thread;    
			
			/// <summary>
			/// These four paths first hold configuration keys taken from the wrapper properties.
			/// Process then overwrites them with the resolved directory paths.
			/// </summary>
			private string m_openAccountPath; 
	
			private string m_closeAccountPath; 
			
			private string m_changeAccountPath;
			
			private string m_accountExcerptionsPath;
			
			
				
			#region Методы


			/// <summary>
			/// Конструктор
			/// </summary>
		  public RExportTaxMessagesByClobCollectionActivity(IScriptState scriptState)
				: base(scriptState)
			{

			}



      #region Общие свойства

      /// <summary>
      /// Признак показа сообщения о завершении выгрузки
      /// </summary>
      public Core.NumberWrapper ShowFinalWindow { get; set; }

      /// <summary>
      /// Системная директория для сообщений об открытии счетов
      /// </summary>
      public Core.StringWrapper OpenAccountSystemDirectory { get; set; }

      /// <summary>
      /// Системная директория для сообщений о закрытии счетов
      /// </summary>
      public Core.StringWrapper CloseAccountSystemDirectory { get; set; }

      /// <summary>
      /// Системная директория для сообщений об изменении счетов
      /// </summary>
      public Core.StringWrapper ChangeAccountSystemDirectory { get; set; }
      
      /// <summary>
      /// Системная директория для выписок
      /// </summary>
      public Core.StringWrapper AccountExcerptionsSystemDirectory { get; set; }

      #endregion



			/// <summary>
			/// Runs the export on a separate thread after the base start-up, so OnStarted returns
			/// at once; Process itself ends the activity with Terminate.
			/// </summary>
			protected override void OnStarted()
			{
				base.OnStarted();
		  	m_thread = new Thread(Process);
		  	m_thread.Start();
			}



			

  				/// <summary>
				/// Метод должен возвращать экземпляр класса, унаследованного от базового ViewModel
				/// </summary>
				protected override IViewModel OnGetViewModel()
				{
					// REmptyViewModel refuses the close command, so the progress window stays open
					// until the activity terminates.
					return new REmptyViewModel(this);  // Пустая модель
				}
			
		 					#region Формирование запроса и разбивка


				protected void Process()
				{
				 	try
							{
										// Each directory is resolved in two steps: the wrapper
										// value serves as a key into the application directories
										// section, and that entry's Path replaces it. A missing
										// wrapper gives an empty key. Any exception from these
										// lookups is caught below.
										m_openAccountPath = OpenAccountSystemDirectory != null && OpenAccountSystemDirectory.Value != null ?
							      OpenAccountSystemDirectory.Value : string.Empty;
							    
							    m_openAccountPath = RConfigurationManager.Instance.GetApplicationDirectoriesSection()
							      .Directories[m_openAccountPath].Path;
							      
							      m_closeAccountPath = CloseAccountSystemDirectory != null && CloseAccountSystemDirectory.Value != null ?
							      CloseAccountSystemDirectory.Value : string.Empty;
							   
							    
							    m_closeAccountPath = RConfigurationManager.Instance.GetApplicationDirectoriesSection()
							      .Directories[m_closeAccountPath].Path; 
							      
							       m_changeAccountPath = ChangeAccountSystemDirectory != null && ChangeAccountSystemDirectory.Value != null ?
							      ChangeAccountSystemDirectory.Value : string.Empty;
							   
							    
							    m_changeAccountPath = RConfigurationManager.Instance.GetApplicationDirectoriesSection()
							      .Directories[m_changeAccountPath].Path;
							      
							       m_accountExcerptionsPath = AccountExcerptionsSystemDirectory != null && AccountExcerptionsSystemDirectory.Value != null ?
							      AccountExcerptionsSystemDirectory.Value : string.Empty;
							   
							    
							    m_accountExcerptionsPath = RConfigurationManager.Instance.GetApplicationDirectoriesSection()
							      .Directories[m_accountExcerptionsPath].Path;
							      
							      
							}
								catch (Exception e)
								{
									// The error is recorded and the activity terminated before any
									// service call, so no messages are generated without resolved
									// directories.
									Common.RGeneralException exchange = new Common.RGeneralException("Ошибочно указана системная директория для выгрузки. Продолжение невозможно. \n StackTrace: " + e.StackTrace + ". \n Message: " + e.Message, e);
									ScriptState.ErrorCollection.AddRange(exchange.ErrorCollection);
									Terminate();
									return;
								}
                
                
                // Default target before any message is classified. FormOneFile keeps the previous
                // value whenever none of its routing checks match.
                m_path = m_openAccountPath;
                
                // FormMessages runs first, so the messages that CreateBigTaxClob reads for the
                // same OPID and PHID already exist. A failure here is logged, and the read still
                // runs.
                FormMessages();
				  	  	CreateBigTaxClob();
							  // The success box appears only when ShowFinalWindow is above zero
							  // and no stage logged an error. For example, ShowFinalWindow = 1
							  // with one logged write error shows nothing.
							  if(ShowFinalWindow != null && ShowFinalWindow.Value > 0 && ScriptState.ErrorCollection.Count == 0)
							    {
							      RMessageBox.Show("Выгрузка файлов завершена успешно");
							    }
				  
								Terminate();   
							}
				
			#endregion		
		
		#region Формирование LOB
		
		  		
  		private void FormMessages()
				{
							  try
								  {
									// All four resolved paths plus OPID and PHID go to the service
									// as input parameters. PHID is cast to decimal for the
									// constructor.
									SaveAllTaxMessagesAdapter saveAllTaxMessagesAdapter = 
									new SaveAllTaxMessagesAdapter(m_openAccountPath, m_closeAccountPath, m_changeAccountPath, m_accountExcerptionsPath,
									ScriptState.OPID, (decimal)ScriptState.PHID);
									saveAllTaxMessagesAdapter.Execute();
									}
								catch (Exception e)
									{
										Common.RGeneralException exchange = new Common.RGeneralException("Ошибка формирования документов:  \n StackTrace: " + e.StackTrace + ". \n Message: " + e.Message, e);
										ScriptState.ErrorCollection.AddRange(exchange.ErrorCollection);
									}
				}   
				
		

				private void CreateBigTaxClob()
				{
						// The table function returns one row per generated message, filtered by
						// the same OPID and PHID as the service call. Each row's OneFile column is
						// parsed as one wrapper document.
						string sql = "select COLUMN_VALUE as OneFile from table(TAX_DATA_EXCHANGE.GetAllTaxMessagesByOPID(:OPID,:PHID))";
						try
							{
								Common.RBaseCommand command = new Common.RBaseCommand(sql);
								command.Parameters.Add("OPID", ScriptState.OPID);
								command.Parameters.Add("PHID", ScriptState.PHID);
                Common.IRSaveProvider provider = Common.REnvironment.Current.SaveProviderPool.GetProvider();
                // The using block disposes the reader. An exception that escapes FormOneFile, for
                // example from LoadXml on malformed text, ends the loop and is logged once here,
                // so the remaining rows are not processed.
                using (IDataReader reader = provider.ExecuteReader(command.SQL, command.Parameters))
                {
                while (reader.Read())
                 {
                 string bigClob = Convert.ToString(reader["OneFile"]);
                 FormOneFile(bigClob);
                  }
               }
              }
							 catch (Exception e)
								{
									Common.RGeneralException exchange = new Common.RGeneralException("Ошибка обработки коллекции документов:  \n StackTrace: " + e.StackTrace + ". \n Message: " + e.Message, e);
									ScriptState.ErrorCollection.AddRange(exchange.ErrorCollection);
								}
		}
		
		
		
		
		
		private void FormOneFile(string bigClob)
				{
		
				// Clearing XmlResolver before loading stops external DTDs and entities referenced
				// in the text from being fetched.
				m_CurrentXMLDocument = new XmlDocument();
				m_CurrentXMLDocument.XmlResolver = null;
				m_CurrentXMLDocument.LoadXml(bigClob);

				String bankId = string.Empty;
				String fileId = string.Empty;
				String fileName = string.Empty;
				String fileContent = string.Empty;
				
				// A wrapper with non-empty ErrorMessage text is skipped entirely: nothing is
				// written and nothing is logged for it.
				XmlNode errorNode = m_CurrentXMLDocument.SelectSingleNode("FileWithClob//ErrorMessage");
				if(errorNode.InnerText == null || errorNode.InnerText == string.Empty)
				{
				
				try
						{
									// MBID names the bank subfolder, FileName is the full output
									// path, and the inner XML of FileContent is the body written
									// to disk.
									XmlNode messageBankIdNode = m_CurrentXMLDocument.SelectSingleNode("FileWithClob//MBID");
									bankId = messageBankIdNode.InnerText;
									
									XmlNode messageFileIdNode = m_CurrentXMLDocument.SelectSingleNode("FileWithClob//FSID");
									fileId = messageFileIdNode.InnerText;
									
									XmlNode messageFileNameNode = m_CurrentXMLDocument.SelectSingleNode("FileWithClob//FileName");
									fileName = messageFileNameNode.InnerText;
									
									XmlNode messageFileContentNode = m_CurrentXMLDocument.SelectSingleNode("FileWithClob//FileContent");
									fileContent = messageFileContentNode.InnerXml;
			
								// Routing checks run in order and the first match wins. A
								// СООБЩБАНКА file with an Открыт element goes to the open
								// directory and one with Закрыт to the close directory. СООБЩИЗМЕН
								// goes to the change directory, and the four statement types go to
								// the excerptions directory.
								if (m_CurrentXMLDocument.SelectSingleNode("FileWithClob//FileContent//Файл[ @ТипИнф = 'СООБЩБАНКА']//Документ//СвСчет//Открыт ") != null)
								   {
									m_path = m_openAccountPath;
								  }
							           
							           
									 else if (m_CurrentXMLDocument.SelectSingleNode("FileWithClob//FileContent//Файл[ @ТипИнф = 'СООБЩБАНКА']//Документ//СвСчет//Закрыт ") != null)
				             {
									         m_path = m_closeAccountPath;
				             }
				             
				             else if (m_CurrentXMLDocument.SelectSingleNode("FileWithClob//FileContent//Файл[ @ТипИнф = 'СООБЩИЗМЕН'] ") != null)
				             {
									         m_path = m_changeAccountPath;
				             }
				             
				             else if (m_CurrentXMLDocument.SelectSingleNode("FileWithClob//FileContent//Файл[ @ТипИнф = 'СПРБННАЛИЧ'] ") != null)
				             {
									         m_path = m_accountExcerptionsPath;
				             }
				             
				             else if (m_CurrentXMLDocument.SelectSingleNode("FileWithClob//FileContent//Файл[ @ТипИнф = 'СПРБНОСТАТ'] ") != null)
				             {
									         m_path = m_accountExcerptionsPath;
				             }
				             
				             else if (m_CurrentXMLDocument.SelectSingleNode("FileWithClob//FileContent//Файл[ @ТипИнф = 'ВЫПБНОСНОВ'] ") != null)
				             {
									         m_path = m_accountExcerptionsPath;
				             }
				             
				             else if (m_CurrentXMLDocument.SelectSingleNode("FileWithClob//FileContent//Файл[ @ТипИнф = 'ВЫПБНДОПОЛ'] ") != null)
				             {
									         m_path = m_accountExcerptionsPath;
				             }
				             
				             
				             }
				             catch (Exception e)
								{
				             	// A parse failure is logged but does not stop the write step
				             	// below. That step then runs with whatever fields were read and
				             	// the m_path left from before.
				             	Common.RGeneralException exchange = new Common.RGeneralException("Ошибка разбора CLOB: " + m_CurrentXMLDocument.InnerText + " \n StackTrace: " + e.StackTrace + ". \n Message: " + e.Message, e);
				         			ScriptState.ErrorCollection.AddRange(exchange.ErrorCollection);
								}
								 
				         try
					      {       	
				         	// Creates the bank folder and its OUT subfolder under the chosen
				         	// directory when they do not exist yet.
				         	if(!System.IO.Directory.Exists(m_path + "//" +  bankId))
					         {
					         	System.IO.Directory.CreateDirectory(m_path + "//" +  bankId);
					         }
					         
					            	if(!System.IO.Directory.Exists(m_path + "//" +  bankId + "//OUT"))
					         {
					         	System.IO.Directory.CreateDirectory(m_path + "//" +  bankId + "//OUT");
					         }

					         // The write goes ahead only when FileName resolves inside one of the
					         // four system directories, not necessarily the one in m_path. For
					         // example, a FileName under the close directory is accepted for an
					         // open-account message.
					         if (!IsUnderDirectory(fileName, m_openAccountPath) && !IsUnderDirectory(fileName, m_closeAccountPath)
					             && !IsUnderDirectory(fileName, m_changeAccountPath) && !IsUnderDirectory(fileName, m_accountExcerptionsPath))
					         {
					         	throw new Common.RGeneralException("Путь к файлу находится вне системных директорий выгрузки: " + fileName);
					         }

       				  		// Overwrites any existing file and writes code page 1251 text after a
       				  		// matching XML declaration.
       				  		StreamWriter sw = new StreamWriter(fileName, false, System.Text.Encoding.GetEncoding(1251));
       								sw.Write("<?xml version=\"1.0\" encoding=\"windows-1251\"?>");
					        sw.Write(fileContent);
					        sw.Close();
					    }
          catch (Exception e)
			    {
				      // Directory, path-check and write failures are logged per file, so the next
				      // row is still processed.
				      Common.RGeneralException exchange = new Common.RGeneralException("Ошибка выгрузки файла: " + fileName + " \n StackTrace: " + e.StackTrace + ". \n Message: "
				        + e.Message, e);
              ScriptState.ErrorCollection.AddRange(exchange.ErrorCollection);
          }
				}
    	}

		/// <summary>
		/// Returns true when the full, normalised form of path starts with the normalised
		/// baseDirectory plus a trailing separator, compared case-insensitively. The added
		/// separator stops C:\Out2\a.xml from matching the base C:\Out. An empty base falls back to
		/// the current directory, and normalisation removes .. segments before the comparison.
		/// </summary>
		private static bool IsUnderDirectory(string path, string baseDirectory)
		{
			string root = Path.GetFullPath(string.IsNullOrEmpty(baseDirectory) ? "." : baseDirectory);
			if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
			{
				root += Path.DirectorySeparatorChar;
			}
			return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
		}
		#endregion
		#endregion
  	}
}
