using System;
using Microsoft.Office.Interop.Word;
using System.Data;

namespace MailMergeWebApp
{
	/// <summary>
	/// Builds one Word document from a template, with one copy of the template per data row, each
	/// row after the first starting on a new page.
	/// </summary>
	public class MailMerge
	{
		/// <summary>
		/// Объедение данных в формате DataSet с MS Word дкументом
		/// </summary>
		/// <param name="sourceTemplatePath">Полный путь к входящему документу MS Word</param>
		/// <param name="outputDocPath">Полный путь к выходному документу, получаемому в результате объединения</param>
		/// <param name="sourceData">Dataset c исходными данными</param>
		/// <param name="errorString">Сообщения об ошибках</param>
		/// <returns>Возвращает true в случае успешного объединения и false в случае неудачного завершения</returns>
		public static bool MergeDataWithWordTemplate(string sourceTemplatePath, string outputDocPath, DataSet sourceData, out string errorString)
		{
			errorString = "";
			object missing = System.Reflection.Missing.Value;
			object SaveChanges = false;
			object oTemplate = sourceTemplatePath;
			object endPath = outputDocPath;
			// outputDocPath must contain ".doc"; otherwise IndexOf returns -1 and Substring
			// throws, which the catch turns into a false result. Example: "c:\out\a.docx" gives
			// the temp file "c:\out\a_temp.doc".
			object tempPath = outputDocPath.Substring(0, outputDocPath.IndexOf(".doc")) + "_temp.doc";
			object nextPage = Microsoft.Office.Interop.Word.WdSectionStart.wdSectionNewPage;

			Microsoft.Office.Interop.Word.Application objWordApplication = null;
			Microsoft.Office.Interop.Word.Document docTemplate = null;
			Microsoft.Office.Interop.Word.Document oMasterDoc = null;
			try
			{
				objWordApplication = new Microsoft.Office.Interop.Word.Application();
				objWordApplication.Visible = false;
				oMasterDoc = objWordApplication.Documents.Add(ref missing, ref missing, ref missing, ref missing);
				int count = 1;

				// Only the first table of the DataSet is used.
				foreach (DataRow dr in sourceData.Tables[0].Rows)
				{
					//Открываем шаблон
					docTemplate = objWordApplication.Documents.Add(ref oTemplate, ref missing, ref missing, ref missing);
					// A template with no fields ends the merge with false and nothing is saved;
					// Word is still quit in finally.
					if (docTemplate.Fields.Count > 0)
					{
						//Активируем шаблон
						docTemplate.Activate();

						//Перебираем и заменяем все поля слияния
						foreach (Microsoft.Office.Interop.Word.Field field in docTemplate.Fields)
						{
							Microsoft.Office.Interop.Word.Range rngFieldCode = field.Code;
							String fieldText = rngFieldCode.Text;

							// ONLY GETTING THE MAILMERGE FIELDS
							if (fieldText.StartsWith(" MERGEFIELD"))
							{
								// THE TEXT COMES IN THE FORMAT OF
								// MERGEFIELD  MyFieldName  \\* MERGEFORMAT
								// THIS HAS TO BE EDITED TO GET ONLY THE FIELDNAME "MyFieldName"

								Int32 endMerge = fieldText.IndexOf("\\");
								Int32 fieldNameLength = fieldText.Length;
								// 11 is the length of " MERGEFIELD". A code with no backslash
								// switch gives endMerge -1, so Substring throws and the merge
								// fails.
								String fieldName = fieldText.Substring(11, endMerge - 11);
								// GIVES THE FIELDNAE AS 'MyFieldName'
								fieldName = fieldName.Trim().Replace("\"", "");
								foreach (System.Data.DataColumn dc in sourceData.Tables[0].Columns)
								{
									string columnName = dc.ColumnName;
									string val = dr[columnName].ToString();
									
									// Names must match exactly, case included.
									if (fieldName == columnName)
									{
										// THE FIELD NAMES IN THE WORD DOCUMENT MUST MATCH THE COLUMN NAMES IN THE DATATABLE
										field.Select();
										objWordApplication.Selection.TypeText(val);
									}
								}
							}
						}
						
						// Each filled copy goes through a temporary file because InsertFile takes
						// a path; the same temp file is overwritten for every row.
						docTemplate.SaveAs(ref tempPath, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing);
						docTemplate.Close(ref SaveChanges, ref missing, ref missing);
						System.Runtime.InteropServices.Marshal.ReleaseComObject(docTemplate);
						docTemplate = null;
						oMasterDoc.Activate();
						objWordApplication.Selection.InsertFile(tempPath.ToString(), ref missing, ref missing, ref missing, ref missing);

						// No break after the last row, so the document does not end with an empty
						// page.
						if (count < sourceData.Tables[0].Rows.Count)
						{
							objWordApplication.Selection.InsertBreak(ref nextPage);
						}
						count++;
					}
					else
					{
						return false;
					}
				}

				oMasterDoc.SaveAs(ref endPath, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing);
				oMasterDoc.Close(ref SaveChanges, ref missing, ref missing);
				System.Runtime.InteropServices.Marshal.ReleaseComObject(oMasterDoc);
				oMasterDoc = null;
				// The temp file is deleted only on success; after a failure it may be left behind.
				System.IO.File.Delete(tempPath.ToString());
				return true;
			}
			
			catch (Exception ex)
			{
				errorString = ex.Message;
			}
			
			finally
			{
				if (objWordApplication != null)
				{
					objWordApplication.Quit(ref missing, ref missing, ref missing);
					System.Runtime.InteropServices.Marshal.ReleaseComObject(objWordApplication);
				}
				objWordApplication = null;
				// Forces collection so the released COM wrappers do not keep the Word process
				// alive.
				GC.Collect();
			}
			return false;
		}
	}
}
