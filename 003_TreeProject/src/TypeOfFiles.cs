/*
 * Keeps an in-memory, integer-keyed SortedList of StructTypeOfFile entries built from rows
 * returned by the RFILE_MANAGER stored procedures, and writes changes back through the same
 * package. The three Read overloads query TestedProcCOnIFilesS and pick the action with
 * p_operation 0, 1 or 2. Add, Redact and both Delete overloads call TestedProcCOnIFilesCh with
 * p_operation 3 to 6. Each database call adds its full parameter set in one fixed order and runs
 * inside try/finally, so the command is disposed on every path. The cached list changes only after
 * ExecuteNonQuery returns without throwing. The lookup methods scan that list in key order, so
 * they can find nothing until a Read or an Add has filled it.
 */
using System;
using System.Data;
using Oracle.DataAccess.Types;
using Oracle.DataAccess.Client;
using System.Collections;

using QUARATOR.RBase;
using QUARATOR.CYDALIX;
using QUARATOR.Core;
using QUARATOR.Common;

namespace TreeProject
{
	/// <summary>
	/// Summary description for TypeOfFiles.
	/// </summary>
	public class TypeOfFiles
	{
		/// <summary>
		/// The parameterless-argument Read overload sets this to true once it stores at least one
		/// row. While it is true, the Read(int, ...) overload returns without querying. Callers can
		/// change it through IsListOfFileReady.
		/// </summary>
		private bool isListOfFileReady;
		/// <summary>
		/// Поля-----------------------------
		/// </summary>
		private SortedList SLTreeNodes;

		/// <summary>
		/// Свойства-------------------------
		/// </summary>
		public bool IsListOfFileReady
		{
			get{
				return isListOfFileReady;
			}
			// Setting false lets the next Read(int, ...) call query again. Setting true turns that
			// call into a no-op even if the list is empty.
			set{
				isListOfFileReady = value;
			}
		}


		/// <summary>
		/// This is the number of cached entries, not the highest key. Keys stored by Read start at
		/// 1, and Add can store key 0, so keys and positions differ; positions always run from 0 to
		/// Count-1.
		/// </summary>
		public int Count
		{
			get{
				return SLTreeNodes.Count;
			}
		}
		/// <summary>
		/// Конструкторы---------------------
		/// </summary>
		public TypeOfFiles()
		{
			// The list starts empty and the flag cleared, so GetIndex returns -1 and the scanning
			// lookups return null until a Read overload or Add has run.
			isListOfFileReady = false;
			SLTreeNodes = new SortedList();
		}

		/// <summary>
		/// Методы---------------------------
		/// </summary>
		public void Read(int param, CYDALIXConnection oracleCon)
		{

			// When the flag is already set, the whole query is skipped and the list stays as it
			// is. This overload never sets the flag and never clears the list, so repeated calls
			// made while the flag is false append the matching rows again under new keys.
			if(!isListOfFileReady)
			{

				// Runs p_operation 1 on the S procedure with p_number set to param. The remaining
				// inputs are blank or 0 placeholders, so the list has the same names, types and
				// order that the other callers of this procedure bind.
				CYDALIXCommand OraCom = new CYDALIXCommand("RFILE_MANAGER.TestedProcCOnIFilesS", oracleCon);
				OraCom.CommandType = CommandType.StoredProcedure;

				OracleParameter pToSQ = new OracleParameter("p_number", OracleDbType.Decimal);
				pToSQ.Value = param;
				// p_number and p_numberInF are bound as InputOutput in every call in this class,
				// but their returned values are never read back.
				pToSQ.Direction = ParameterDirection.InputOutput;
				OraCom.Parameters.Add(pToSQ);

				OracleParameter pNumberInF = new OracleParameter("p_numberInF", OracleDbType.Varchar2);
				pNumberInF.Value = "";
				pNumberInF.Direction = ParameterDirection.InputOutput;
				OraCom.Parameters.Add(pNumberInF);

				OracleParameter pType = new OracleParameter("p_type", "");
				pType.Direction = ParameterDirection.Input;
				OraCom.Parameters.Add(pType);

				OracleParameter pName = new OracleParameter("p_name", "");
				pName.Direction = ParameterDirection.Input;
				OraCom.Parameters.Add(pName);

				OracleParameter pAlgForm = new OracleParameter("p_algForm", "");
				pAlgForm.Direction = ParameterDirection.Input;
				OraCom.Parameters.Add(pAlgForm);

				OracleParameter pQuery = new OracleParameter("p_query", "");
				pQuery.Direction = ParameterDirection.Input;
				OraCom.Parameters.Add(pQuery);

				OracleParameter pMaxNClearingP = new OracleParameter("p_maxNClearingP", OracleDbType.Decimal);
				pMaxNClearingP.Direction = ParameterDirection.Input;
				pMaxNClearingP.Value = 0;
				OraCom.Parameters.Add(pMaxNClearingP);

				OracleParameter pWayFormFields = new OracleParameter("p_wayFormFields", OracleDbType.Decimal);
				pWayFormFields.Direction = ParameterDirection.Input;
				pWayFormFields.Value = 0;
				OraCom.Parameters.Add(pWayFormFields);

				OracleParameter pSignUse = new OracleParameter("p_signUse", OracleDbType.Decimal);
				pSignUse.Direction = ParameterDirection.Input;
				pSignUse.Value = 0;
				OraCom.Parameters.Add(pSignUse);

				OracleParameter pCondPClMes = new OracleParameter("p_condPClMes", OracleDbType.Decimal);
				pCondPClMes.Direction = ParameterDirection.Input;
				pCondPClMes.Value = 0;
				OraCom.Parameters.Add(pCondPClMes);

				OracleParameter pSizeShiftM = new OracleParameter("p_sizeShiftM", OracleDbType.Decimal);
				pSizeShiftM.Direction = ParameterDirection.Input;
				pSizeShiftM.Value = 0;
				OraCom.Parameters.Add(pSizeShiftM);

				OracleParameter pCodeStateMes = new OracleParameter("p_codeStateMes", OracleDbType.Decimal);
				pCodeStateMes.Direction = ParameterDirection.Input;
				pCodeStateMes.Value = 0;
				OraCom.Parameters.Add(pCodeStateMes);

				OracleParameter pFeaturesFFile = new OracleParameter("p_featuresFFile", "");
				pFeaturesFFile.Direction = ParameterDirection.Input;
				OraCom.Parameters.Add(pFeaturesFFile);

				OracleParameter pMaskFNFile = new OracleParameter("p_maskFNFile", "");
				pMaskFNFile.Direction = ParameterDirection.Input;
				OraCom.Parameters.Add(pMaskFNFile);

				OracleParameter pDirectory = new OracleParameter("p_directory", "");
				pDirectory.Direction = ParameterDirection.Input;
				OraCom.Parameters.Add(pDirectory);

				OracleParameter pOperation = new OracleParameter("p_operation", OracleDbType.Decimal);
				pOperation.Direction = ParameterDirection.Input;
				pOperation.Value = 1;
				OraCom.Parameters.Add(pOperation);
				
				// The rows come back through this ref-cursor output parameter rather than as the
				// command's own result.
				OracleParameter pOfFiles = new OracleParameter("p_ofFiles", OracleDbType.RefCursor);
				pOfFiles.Direction = ParameterDirection.Output;
				OraCom.Parameters.Add(pOfFiles);
				// Sets how much of any LONG column is fetched together with each row. The same
				// 65535 is set before every call in this class.
				OraCom.InitialLONGFetchSize = 65535;

				try
				{
					// If this throws, the reading loop never runs and control goes straight to
					// finally, so the list is left unchanged.
					OraCom.ExecuteNonQuery();

					OracleDataReader OraReaderF=(OracleDataReader)pOfFiles.Value;
					while(OraReaderF.Read())
					{

						// Only rows whose T91EFTP equals param are kept, so the list gains just
						// the entries for that one number. int.Parse throws FormatException when
						// the column is empty or not an integer. Rows added before that point stay
						// in the list, and the finally block still disposes the command.
						if(param.Equals(int.Parse(OraReaderF["T91EFTP"].ToString())))
						{
							StructTypeOfFile StrT = new StructTypeOfFile();
							StrT.Name = OraReaderF["T91FTIT"].ToString();
							StrT.NameInFormat = OraReaderF["T91FLTP"].ToString();
							StrT.TypeForm = OraReaderF["T91TOFT"].ToString();
							StrT.Type = OraReaderF["T91AOFF"].ToString();
							StrT.Index = int.Parse(OraReaderF["T91EFTP"].ToString());
							StrT.Query = OraReaderF["T91SQLR"].ToString();
							// The key is Count+1, so on an empty list the keys run 1, 2, 3 in read
							// order. SortedList.Add throws ArgumentException when that key already
							// exists. For example, keys 2 and 3 left after removing key 1 give
							// Count+1 = 3.
							SLTreeNodes.Add(SLTreeNodes.Count+1, StrT);
						}

					}
					OraReaderF.Close();

				}
				finally
				{
					((RDisposableObject)OraCom).Dispose();
				}
			}
		}



		/// <summary>
		/// Replaces the cached list with every row the S procedure returns for p_operation 0, with
		/// no filter on T91EFTP. The old list is discarded before the query runs, so a failed call
		/// leaves the list empty. The rows come from the reader returned by ExecuteReader, which is
		/// called after ExecuteNonQuery. The flag is set inside the loop, so it becomes true only
		/// if at least one row arrives. With zero rows it keeps its previous value.
		/// </summary>
		public void Read(CYDALIXConnection oracleCon)
		{
			SLTreeNodes = new SortedList();

			CYDALIXCommand OraCom = new CYDALIXCommand("RFILE_MANAGER.TestedProcCOnIFilesS", oracleCon);
			OraCom.CommandType = CommandType.StoredProcedure;

			OracleParameter pToSQ = new OracleParameter("p_number", OracleDbType.Decimal);
			pToSQ.Value = 0;
			pToSQ.Direction = ParameterDirection.InputOutput;
			OraCom.Parameters.Add(pToSQ);

			OracleParameter pNumberInF = new OracleParameter("p_numberInF", OracleDbType.Varchar2);
			pNumberInF.Value = "";
			pNumberInF.Direction = ParameterDirection.InputOutput;
			OraCom.Parameters.Add(pNumberInF);

			OracleParameter pType = new OracleParameter("p_type", "");
			pType.Direction = ParameterDirection.Input;
			OraCom.Parameters.Add(pType);

			OracleParameter pName = new OracleParameter("p_name", "");
			pName.Direction = ParameterDirection.Input;
			OraCom.Parameters.Add(pName);

			OracleParameter pAlgForm = new OracleParameter("p_algForm", "");
			pAlgForm.Direction = ParameterDirection.Input;
			OraCom.Parameters.Add(pAlgForm);

			OracleParameter pQuery = new OracleParameter("p_query", "");
			pQuery.Direction = ParameterDirection.Input;
			OraCom.Parameters.Add(pQuery);

			OracleParameter pMaxNClearingP = new OracleParameter("p_maxNClearingP", OracleDbType.Decimal);
			pMaxNClearingP.Direction = ParameterDirection.Input;
			pMaxNClearingP.Value = 0;
			OraCom.Parameters.Add(pMaxNClearingP);

			OracleParameter pWayFormFields = new OracleParameter("p_wayFormFields", OracleDbType.Decimal);
			pWayFormFields.Direction = ParameterDirection.Input;
			pWayFormFields.Value = 0;
			OraCom.Parameters.Add(pWayFormFields);

			OracleParameter pSignUse = new OracleParameter("p_signUse", OracleDbType.Decimal);
			pSignUse.Direction = ParameterDirection.Input;
			pSignUse.Value = 0;
			OraCom.Parameters.Add(pSignUse);

			OracleParameter pCondPClMes = new OracleParameter("p_condPClMes", OracleDbType.Decimal);
			pCondPClMes.Direction = ParameterDirection.Input;
			pCondPClMes.Value = 0;
			OraCom.Parameters.Add(pCondPClMes);

			OracleParameter pSizeShiftM = new OracleParameter("p_sizeShiftM", OracleDbType.Decimal);
			pSizeShiftM.Direction = ParameterDirection.Input;
			pSizeShiftM.Value = 0;
			OraCom.Parameters.Add(pSizeShiftM);

			OracleParameter pCodeStateMes = new OracleParameter("p_codeStateMes", OracleDbType.Decimal);
			pCodeStateMes.Direction = ParameterDirection.Input;
			pCodeStateMes.Value = 0;
			OraCom.Parameters.Add(pCodeStateMes);

			OracleParameter pFeaturesFFile = new OracleParameter("p_featuresFFile", "");
			pFeaturesFFile.Direction = ParameterDirection.Input;
			OraCom.Parameters.Add(pFeaturesFFile);

			OracleParameter pMaskFNFile = new OracleParameter("p_maskFNFile", "");
			pMaskFNFile.Direction = ParameterDirection.Input;
			OraCom.Parameters.Add(pMaskFNFile);

			OracleParameter pDirectory = new OracleParameter("p_directory", "");
			pDirectory.Direction = ParameterDirection.Input;
			OraCom.Parameters.Add(pDirectory);

			OracleParameter pOperation = new OracleParameter("p_operation", OracleDbType.Decimal);
			pOperation.Direction = ParameterDirection.Input;
			// p_operation 0 separates this full read from the filtered read (1) and the detail
			// read (2) on the same procedure. p_number is 0 here rather than a caller's value.
			pOperation.Value = 0;
			OraCom.Parameters.Add(pOperation);
				
			OracleParameter pOfFiles = new OracleParameter("p_ofFiles", OracleDbType.RefCursor);
			pOfFiles.Direction = ParameterDirection.Output;
			OraCom.Parameters.Add(pOfFiles);
			OraCom.InitialLONGFetchSize = 65535;

			try
			{
				// An exception here skips both the reader and the loop, leaving the list empty
				// because it was already replaced above.
				OraCom.ExecuteNonQuery();

				IRDataReader OraReaderF=OraCom.ExecuteReader();
				while(OraReaderF.Read())
				{
					// Each row becomes a new StructTypeOfFile keyed Count+1, giving keys 1 to n in
					// arrival order. A row whose T91EFTP is empty makes int.Parse throw
					// FormatException; rows stored before it remain in the list.
					StructTypeOfFile StrT = new StructTypeOfFile();
					StrT.Name = OraReaderF["T91FTIT"].ToString();
					StrT.NameInFormat = OraReaderF["T91FLTP"].ToString();
					StrT.TypeForm = OraReaderF["T91TOFT"].ToString();
					StrT.Type = OraReaderF["T91AOFF"].ToString();
					StrT.Index = int.Parse(OraReaderF["T91EFTP"].ToString());
					StrT.Query = OraReaderF["T91SQLR"].ToString();
					SLTreeNodes.Add(SLTreeNodes.Count+1, StrT);
					isListOfFileReady = true;
				}
				OraReaderF.Close();
			}
			finally
			{
				((RDisposableObject)OraCom).Dispose();
			}
		}

		/// <summary>
		/// Fetches the extra settings of one entry, named by number and name in format, with
		/// p_operation 2, and returns them in a new StructAddTypeOfFile; the cached list is not
		/// touched. If several rows come back, each overwrites the same fields, so the last row
		/// wins. If none come back, the freshly constructed struct is returned with no field
		/// assigned here.
		/// </summary>
		public StructAddTypeOfFile Read (int numberFormat, string nameInFormat, CYDALIXConnection oracleCon)
		{
			StructAddTypeOfFile StrAT = new StructAddTypeOfFile();

			CYDALIXCommand OraCom = new CYDALIXCommand("RFILE_MANAGER.TestedProcCOnIFilesS", oracleCon);
			OraCom.CommandType = CommandType.StoredProcedure;

			OracleParameter pToSQ = new OracleParameter("p_number", OracleDbType.Decimal);
			pToSQ.Value = numberFormat;
			pToSQ.Direction = ParameterDirection.InputOutput;
			OraCom.Parameters.Add(pToSQ);

			OracleParameter pNumberInF = new OracleParameter("p_numberInF", OracleDbType.Varchar2);
			pNumberInF.Value = nameInFormat;
			pNumberInF.Direction = ParameterDirection.InputOutput;
			OraCom.Parameters.Add(pNumberInF);

			OracleParameter pType = new OracleParameter("p_type", "");
			pType.Direction = ParameterDirection.Input;
			OraCom.Parameters.Add(pType);

			OracleParameter pName = new OracleParameter("p_name", "");
			pName.Direction = ParameterDirection.Input;
			OraCom.Parameters.Add(pName);

			OracleParameter pAlgForm = new OracleParameter("p_algForm", "");
			pAlgForm.Direction = ParameterDirection.Input;
			OraCom.Parameters.Add(pAlgForm);

			// Here p_query is typed Long and given no value, whereas the other reads pass an empty
			// string for it.
			OracleParameter pQuery = new OracleParameter("p_query", OracleDbType.Long);
			pQuery.Direction = ParameterDirection.Input;
			OraCom.Parameters.Add(pQuery);

			OracleParameter pMaxNClearingP = new OracleParameter("p_maxNClearingP", OracleDbType.Decimal);
			pMaxNClearingP.Direction = ParameterDirection.Input;
			pMaxNClearingP.Value = 0;
			OraCom.Parameters.Add(pMaxNClearingP);

			OracleParameter pWayFormFields = new OracleParameter("p_wayFormFields", OracleDbType.Decimal);
			pWayFormFields.Direction = ParameterDirection.Input;
			pWayFormFields.Value = 0;
			OraCom.Parameters.Add(pWayFormFields);

			OracleParameter pSignUse = new OracleParameter("p_signUse", OracleDbType.Decimal);
			pSignUse.Direction = ParameterDirection.Input;
			pSignUse.Value = 0;
			OraCom.Parameters.Add(pSignUse);

			OracleParameter pCondPClMes = new OracleParameter("p_condPClMes", OracleDbType.Decimal);
			pCondPClMes.Direction = ParameterDirection.Input;
			pCondPClMes.Value = 0;
			OraCom.Parameters.Add(pCondPClMes);

			OracleParameter pSizeShiftM = new OracleParameter("p_sizeShiftM", OracleDbType.Decimal);
			pSizeShiftM.Direction = ParameterDirection.Input;
			pSizeShiftM.Value = 0;
			OraCom.Parameters.Add(pSizeShiftM);

			OracleParameter pCodeStateMes = new OracleParameter("p_codeStateMes", OracleDbType.Decimal);
			pCodeStateMes.Direction = ParameterDirection.Input;
			pCodeStateMes.Value = 0;
			OraCom.Parameters.Add(pCodeStateMes);

			OracleParameter pFeaturesFFile = new OracleParameter("p_featuresFFile", "");
			pFeaturesFFile.Direction = ParameterDirection.Input;
			OraCom.Parameters.Add(pFeaturesFFile);

			OracleParameter pMaskFNFile = new OracleParameter("p_maskFNFile", "");
			pMaskFNFile.Direction = ParameterDirection.Input;
			OraCom.Parameters.Add(pMaskFNFile);

			OracleParameter pDirectory = new OracleParameter("p_directory", "");
			pDirectory.Direction = ParameterDirection.Input;
			OraCom.Parameters.Add(pDirectory);

			OracleParameter pOperation = new OracleParameter("p_operation", OracleDbType.Decimal);
			pOperation.Direction = ParameterDirection.Input;
			pOperation.Value = 2;
			OraCom.Parameters.Add(pOperation);
				
			OracleParameter pOfFiles = new OracleParameter("p_ofFiles", OracleDbType.RefCursor);
			pOfFiles.Direction = ParameterDirection.Output;
			OraCom.Parameters.Add(pOfFiles);
			OraCom.InitialLONGFetchSize = 65535;

			try
			{
				OraCom.ExecuteNonQuery();

				IRDataReader OraReaderF=OraCom.ExecuteReader();
				while(OraReaderF.Read())
				{
					// DBNull.ToString() returns an empty string, so a database null and empty text
					// both take the else branch and set the companion S flag instead of calling
					// int.Parse, which would throw on "". Non-empty text must be a valid int, or
					// FormatException propagates. The five checks below follow the same pattern.
					// For example, T91MMNB "" sets MaxNClearingPS.IsNull = true and leaves
					// MaxNClearingP unassigned, while "5" sets MaxNClearingP = 5.
					if(!OraReaderF["T91MMNB"].ToString().Equals(""))
						StrAT.MaxNClearingP = int.Parse(OraReaderF["T91MMNB"].ToString());
					else
						StrAT.MaxNClearingPS.IsNull = true;

					if(!OraReaderF["T91MCON"].ToString().Equals(""))
						StrAT.WayFormFields = int.Parse(OraReaderF["T91MCON"].ToString());
					else
						StrAT.WayFormFieldsS.IsNull = true;

					if(!OraReaderF["T91USFT"].ToString().Equals(""))
						StrAT.SignUse = int.Parse(OraReaderF["T91USFT"].ToString());
					else
						StrAT.SignUseS.IsNull = true;

					if(!OraReaderF["T91BTCR"].ToString().Equals(""))
						StrAT.CondPClMes = int.Parse(OraReaderF["T91BTCR"].ToString());
					else
						StrAT.CondPClMesS.IsNull = true;

					if(!OraReaderF["T91OFFM"].ToString().Equals(""))
						StrAT.SizeShiftM = int.Parse(OraReaderF["T91OFFM"].ToString());
					else
						StrAT.SizeShiftMS.IsNull = true;
				
					if(!OraReaderF["T91SCDE"].ToString().Equals(""))
						StrAT.CodeStateMes = int.Parse(OraReaderF["T91SCDE"].ToString());
					else
						StrAT.CodeStateMesS.IsNull = true;

					// The text columns are copied as plain strings, so a database null arrives as
					// an empty string with no separate null flag.
					StrAT.FeaturesFFile = OraReaderF["T91FPRP"].ToString();

					StrAT.MaskFNFile = OraReaderF["T91FNAM"].ToString();

					StrAT.Directory = OraReaderF["T91WDIR"].ToString();

					// The four T94 columns fill ConvProperty. Add and Redact send these same four
					// fields back as p_nameConvF, p_propConvF, p_nameConvI and p_propConvI.
					StrAT.ConvProperty.NameF = OraReaderF["T94SFNM"].ToString();
					
					StrAT.ConvProperty.PropertiesF = OraReaderF["T94SPAR"].ToString();
					
					StrAT.ConvProperty.NameI = OraReaderF["T94RFNM"].ToString();
					
					StrAT.ConvProperty.PropertiesI = OraReaderF["T94RPAR"].ToString();
				}
				OraReaderF.Close();

			}
			finally
			{
				((RDisposableObject)OraCom).Dispose();
			}
			return StrAT;
		}




		/// <param name="number">Порядковый номер файла</param>
		/// <param name="name">Название файла</param>
		public StructTypeOfFile GetFileType(int number, string name)
		{
			// Scans linearly in key order and returns the first entry whose Index equals number
			// and whose Name equals name, or null if none matches. A null name throws
			// NullReferenceException once the list is non-empty, because Equals is called on it.
			StructTypeOfFile strT = null;

			for(int i=0; i < SLTreeNodes.Count; i++)
			{
				StructTypeOfFile strT1 = (StructTypeOfFile)SLTreeNodes.GetByIndex(i) ;
				if(number.Equals(strT1.Index) && name.Equals(strT1.Name))
				{
					strT = strT1;
					return strT;
				}
			}
			return strT;
		}					

		/// <summary>
		/// Uses the same scan as GetFileType but matches NameInFormat instead of Name. Redact
		/// relies on this pair, Index plus NameInFormat, to find the cached entry it refreshes, and
		/// GetIndex matches on the same pair.
		/// </summary>
		public StructTypeOfFile GetFileTypeT(int number, string nameIn)
		{
			StructTypeOfFile strT = null;

			for(int i=0; i < SLTreeNodes.Count; i++)
			{
				StructTypeOfFile strT1 = (StructTypeOfFile)SLTreeNodes.GetByIndex(i) ;
				if(number.Equals(strT1.Index) && nameIn.Equals(strT1.NameInFormat))
				{
					strT = strT1;
					return strT;
				}
			}
			return strT;
		}					

		/// <summary>
		/// Requires three fields to match: Index equals formatOf, TypeForm equals algF, and
		/// NameInFormat equals the string number. Returns the first match in key order, or null.
		/// </summary>
		public StructTypeOfFile GetFileT(int formatOf, string number, string algF)
		{
			StructTypeOfFile strT = null;

			for(int i=0; i < SLTreeNodes.Count; i++)
			{
				StructTypeOfFile strT1 = (StructTypeOfFile)SLTreeNodes.GetByIndex(i) ;
				if(formatOf == strT1.Index && algF.Equals(strT1.TypeForm) && number.Equals(strT1.NameInFormat))
				{
					strT = strT1;
					return strT;
				}
			}
			return strT;
		}					


		/// <summary>
		/// Takes a zero-based position in key order, not a key. Valid positions are 0 to Count-1;
		/// any other value makes SortedList.GetByIndex throw ArgumentOutOfRangeException. For
		/// example, after Read stores keys 1 and 2 and Add stores key 0, position 0 returns the
		/// added entry.
		/// </summary>
		public StructTypeOfFile GetByIndex(int number)
		{
			return (StructTypeOfFile)SLTreeNodes.GetByIndex(number);
		}					
		/// <summary>
		/// Returns the position, not the key, of the first entry matching Index and NameInFormat,
		/// or -1 if none matches. Delete passes the result straight to RemoveAt, which works by
		/// position.
		/// </summary>
		public int GetIndex(int Index, string NameInF)
		{
			for(int i=0; i < SLTreeNodes.Count; i++)
			{
				StructTypeOfFile strT = (StructTypeOfFile)SLTreeNodes.GetByIndex(i) ;
				if(Index.Equals(strT.Index) && NameInF.Equals(strT.NameInFormat))
				{
					return i;
				}
			}
			return -1;
		}





		/// <summary>
		/// Inserts an entry through the Ch procedure with p_operation 3. Only after the call
		/// returns is strT added to the cached list; strAT is sent to the database but not cached.
		/// strT is stored by reference, so later changes to that object show up through the
		/// lookups.
		/// </summary>
		public void Add(StructTypeOfFile strT, StructAddTypeOfFile strAT, CYDALIXConnection oracleCon)
		{

			CYDALIXCommand OraCom = new CYDALIXCommand("RFILE_MANAGER.TestedProcCOnIFilesCh", oracleCon);
			OraCom.CommandType = CommandType.StoredProcedure;

			OracleParameter pToSQ = new OracleParameter("p_number", OracleDbType.Decimal);
			pToSQ.Value = strT.Index;
			pToSQ.Direction = ParameterDirection.InputOutput;
			OraCom.Parameters.Add(pToSQ);

			OracleParameter pNumberInF = new OracleParameter("p_numberInF", OracleDbType.Varchar2);
			pNumberInF.Value = strT.NameInFormat;
			pNumberInF.Direction = ParameterDirection.InputOutput;
			OraCom.Parameters.Add(pNumberInF);

			OracleParameter pType = new OracleParameter("p_type", strT.Type);
			pType.Direction = ParameterDirection.Input;
			OraCom.Parameters.Add(pType);

			OracleParameter pName = new OracleParameter("p_name", strT.Name);
			pName.Direction = ParameterDirection.Input;
			OraCom.Parameters.Add(pName);

			OracleParameter pAlgForm = new OracleParameter("p_algForm", strT.TypeForm);
			pAlgForm.Direction = ParameterDirection.Input;
			OraCom.Parameters.Add(pAlgForm);

			OracleParameter pQuery = new OracleParameter("p_query", strT.Query);
			pQuery.Direction = ParameterDirection.Input;
			OraCom.Parameters.Add(pQuery);

			// An optional value is assigned only when its S flag is clear; when IsNull is set, the
			// parameter is added with no value assigned. p_wayFormFields is handled differently:
			// it is passed through the constructor whatever WayFormFieldsS says.
			OracleParameter pMaxNClearingP = new OracleParameter("p_maxNClearingP", OracleDbType.Decimal);
			if(!strAT.MaxNClearingPS.IsNull)
				pMaxNClearingP.Value = strAT.MaxNClearingP;
			pMaxNClearingP.Direction = ParameterDirection.Input;
			OraCom.Parameters.Add(pMaxNClearingP);

			OracleParameter pWayFormFields = new OracleParameter("p_wayFormFields", strAT.WayFormFields);
			pWayFormFields.Direction = ParameterDirection.Input;
			OraCom.Parameters.Add(pWayFormFields);

			OracleParameter pSignUse = new OracleParameter("p_signUse", OracleDbType.Decimal);
			if(!strAT.SignUseS.IsNull)
				pSignUse.Value = strAT.SignUse;
			pSignUse.Direction = ParameterDirection.Input;
			OraCom.Parameters.Add(pSignUse);

			OracleParameter pCondPClMes = new OracleParameter("p_condPClMes", OracleDbType.Decimal);
			if(!strAT.CondPClMesS.IsNull)
				pCondPClMes.Value = strAT.CondPClMes;
			pCondPClMes.Direction = ParameterDirection.Input;
			OraCom.Parameters.Add(pCondPClMes);

			OracleParameter pSizeShiftM = new OracleParameter("p_sizeShiftM", OracleDbType.Decimal);
			if(!strAT.SizeShiftMS.IsNull)
				pSizeShiftM.Value = strAT.SizeShiftM;
			pSizeShiftM.Direction = ParameterDirection.Input;
			OraCom.Parameters.Add(pSizeShiftM);

			OracleParameter pCodeStateMes = new OracleParameter("p_codeStateMes", OracleDbType.Decimal);
			if(!strAT.CodeStateMesS.IsNull)
				pCodeStateMes.Value = strAT.CodeStateMes;
			pCodeStateMes.Direction = ParameterDirection.Input;
			OraCom.Parameters.Add(pCodeStateMes);

			OracleParameter pFeaturesFFile = new OracleParameter("p_featuresFFile", strAT.FeaturesFFile);
			pFeaturesFFile.Direction = ParameterDirection.Input;
			OraCom.Parameters.Add(pFeaturesFFile);

			OracleParameter pMaskFNFile = new OracleParameter("p_maskFNFile", strAT.MaskFNFile);
			pMaskFNFile.Direction = ParameterDirection.Input;
			OraCom.Parameters.Add(pMaskFNFile);

			OracleParameter pDirectory = new OracleParameter("p_directory", strAT.Directory);
			pDirectory.Direction = ParameterDirection.Input;
			OraCom.Parameters.Add(pDirectory);

			OracleParameter pOperation = new OracleParameter("p_operation", OracleDbType.Decimal);
			pOperation.Direction = ParameterDirection.Input;
			pOperation.Value = 3;
			OraCom.Parameters.Add(pOperation);

			// The Ch procedure takes four more inputs than the S procedure. They follow
			// p_operation in the same order in Add, Redact and both Delete overloads, and that
			// order should stay aligned across all four.
			OracleParameter pNameConvF = new OracleParameter("p_nameConvF", strAT.ConvProperty.NameF);
			pNameConvF.Direction = ParameterDirection.Input;
			OraCom.Parameters.Add(pNameConvF);

			OracleParameter pPropConvF = new OracleParameter("p_propConvF", strAT.ConvProperty.PropertiesF);
			pPropConvF.Direction = ParameterDirection.Input;
			OraCom.Parameters.Add(pPropConvF);

			OracleParameter pNameConvI = new OracleParameter("p_nameConvI", strAT.ConvProperty.NameI);
			pNameConvI.Direction = ParameterDirection.Input;
			OraCom.Parameters.Add(pNameConvI);

			OracleParameter pPropConvI = new OracleParameter("p_propConvI", strAT.ConvProperty.PropertiesI);
			pPropConvI.Direction = ParameterDirection.Input;
			OraCom.Parameters.Add(pPropConvI);



			OraCom.InitialLONGFetchSize = 65535;


			try
			{
				OraCom.ExecuteNonQuery();
				// Finds the lowest unused integer key starting from 0, since the SortedList
				// indexer returns null for a key that is absent. At most Count keys exist, so if 0
				// to Count-1 are all taken the loop stops at k = Count, which must then be free.
				// Examples: keys 1, 2, 3 give k = 0; keys 0, 1, 2 give k = 3; keys 0, 2, 3 give k
				// = 1.
				int k = 0;
				while(k < SLTreeNodes.Count)
				{
					if(SLTreeNodes[k] == null)
					{
						break;
					}
					k++;
				}
				// This runs only when ExecuteNonQuery did not throw, so a failed insert leaves the
				// cached list unchanged.
				SLTreeNodes.Add(k, strT);
			}
			finally
			{
				((RDisposableObject)OraCom).Dispose();
			}
		}


		/// <summary>
		/// Updates an existing entry with p_operation 4, sending the same full parameter set as
		/// Add. It then refreshes the cached copy found by Index and NameInFormat.
		/// </summary>
		public void Redact(StructTypeOfFile strT, StructAddTypeOfFile strAT, CYDALIXConnection oracleCon)
		{

			CYDALIXCommand OraCom = new CYDALIXCommand("RFILE_MANAGER.TestedProcCOnIFilesCh", oracleCon);
			OraCom.CommandType = CommandType.StoredProcedure;

			OracleParameter pToSQ = new OracleParameter("p_number", OracleDbType.Decimal);
			pToSQ.Value = strT.Index;
			pToSQ.Direction = ParameterDirection.InputOutput;
			OraCom.Parameters.Add(pToSQ);

			OracleParameter pNumberInF = new OracleParameter("p_numberInF", OracleDbType.Varchar2);
			pNumberInF.Value = strT.NameInFormat;
			pNumberInF.Direction = ParameterDirection.InputOutput;
			OraCom.Parameters.Add(pNumberInF);

			OracleParameter pType = new OracleParameter("p_type", strT.Type);
			pType.Direction = ParameterDirection.Input;
			OraCom.Parameters.Add(pType);

			OracleParameter pName = new OracleParameter("p_name", strT.Name);
			pName.Direction = ParameterDirection.Input;
			OraCom.Parameters.Add(pName);

			OracleParameter pAlgForm = new OracleParameter("p_algForm", strT.TypeForm);
			pAlgForm.Direction = ParameterDirection.Input;
			OraCom.Parameters.Add(pAlgForm);

			OracleParameter pQuery = new OracleParameter("p_query", strT.Query);
			pQuery.Direction = ParameterDirection.Input;
			OraCom.Parameters.Add(pQuery);

			OracleParameter pMaxNClearingP = new OracleParameter("p_maxNClearingP", OracleDbType.Decimal);
			if(!strAT.MaxNClearingPS.IsNull)
				pMaxNClearingP.Value = strAT.MaxNClearingP;
			pMaxNClearingP.Direction = ParameterDirection.Input;
			OraCom.Parameters.Add(pMaxNClearingP);

			OracleParameter pWayFormFields = new OracleParameter("p_wayFormFields", strAT.WayFormFields);
			pWayFormFields.Direction = ParameterDirection.Input;
			OraCom.Parameters.Add(pWayFormFields);

			OracleParameter pSignUse = new OracleParameter("p_signUse", OracleDbType.Decimal);
			if(!strAT.SignUseS.IsNull)
				pSignUse.Value = strAT.SignUse;
			pSignUse.Direction = ParameterDirection.Input;
			OraCom.Parameters.Add(pSignUse);

			OracleParameter pCondPClMes = new OracleParameter("p_condPClMes", OracleDbType.Decimal);
			if(!strAT.CondPClMesS.IsNull)
				pCondPClMes.Value = strAT.CondPClMes;
			pCondPClMes.Direction = ParameterDirection.Input;
			OraCom.Parameters.Add(pCondPClMes);

			OracleParameter pSizeShiftM = new OracleParameter("p_sizeShiftM", OracleDbType.Decimal);
			if(!strAT.SizeShiftMS.IsNull)
				pSizeShiftM.Value = strAT.SizeShiftM;
			pSizeShiftM.Direction = ParameterDirection.Input;
			OraCom.Parameters.Add(pSizeShiftM);

			OracleParameter pCodeStateMes = new OracleParameter("p_codeStateMes", OracleDbType.Decimal);
			if(!strAT.CodeStateMesS.IsNull)
				pCodeStateMes.Value = strAT.CodeStateMes;
			pCodeStateMes.Direction = ParameterDirection.Input;
			OraCom.Parameters.Add(pCodeStateMes);

			OracleParameter pFeaturesFFile = new OracleParameter("p_featuresFFile", strAT.FeaturesFFile);
			pFeaturesFFile.Direction = ParameterDirection.Input;
			OraCom.Parameters.Add(pFeaturesFFile);

			OracleParameter pMaskFNFile = new OracleParameter("p_maskFNFile", strAT.MaskFNFile);
			pMaskFNFile.Direction = ParameterDirection.Input;
			OraCom.Parameters.Add(pMaskFNFile);

			OracleParameter pDirectory = new OracleParameter("p_directory", strAT.Directory);
			pDirectory.Direction = ParameterDirection.Input;
			OraCom.Parameters.Add(pDirectory);

			OracleParameter pOperation = new OracleParameter("p_operation", OracleDbType.Decimal);
			pOperation.Direction = ParameterDirection.Input;
			pOperation.Value = 4;
			OraCom.Parameters.Add(pOperation);

			OracleParameter pNameConvF = new OracleParameter("p_nameConvF", strAT.ConvProperty.NameF);
			pNameConvF.Direction = ParameterDirection.Input;
			OraCom.Parameters.Add(pNameConvF);

			OracleParameter pPropConvF = new OracleParameter("p_propConvF", strAT.ConvProperty.PropertiesF);
			pPropConvF.Direction = ParameterDirection.Input;
			OraCom.Parameters.Add(pPropConvF);

			OracleParameter pNameConvI = new OracleParameter("p_nameConvI", strAT.ConvProperty.NameI);
			pNameConvI.Direction = ParameterDirection.Input;
			OraCom.Parameters.Add(pNameConvI);

			OracleParameter pPropConvI = new OracleParameter("p_propConvI", strAT.ConvProperty.PropertiesI);
			pPropConvI.Direction = ParameterDirection.Input;
			OraCom.Parameters.Add(pPropConvI);



			OraCom.InitialLONGFetchSize = 65535;


			try
			{
				OraCom.ExecuteNonQuery();

				// Only Name, Query and Type are copied into the cached entry. TypeForm and all
				// strAT values are not copied, so a new TypeForm is not seen by GetFileT until the
				// list is read again. If no cached entry matches, the database is still updated
				// and nothing else happens.
				StructTypeOfFile strT1 = GetFileTypeT(strT.Index, strT.NameInFormat);
				if(strT1 != null)
				{
					strT1.Name = strT.Name;
					strT1.Query = strT.Query;
					strT1.Type = strT.Type;
				}
			}
			finally
			{
				((RDisposableObject)OraCom).Dispose();
			}
		}



		/// <summary>
		/// Removes one entry, named by Index and NameInFormat, with p_operation 5. Every other
		/// input is a blank or 0 placeholder.
		/// </summary>
		public void Delete(int Index, string nameInF, CYDALIXConnection oracleCon)
		{

			CYDALIXCommand OraCom = new CYDALIXCommand("RFILE_MANAGER.TestedProcCOnIFilesCh", oracleCon);
			OraCom.CommandType = CommandType.StoredProcedure;

			OracleParameter pToSQ = new OracleParameter("p_number", OracleDbType.Decimal);
			pToSQ.Value = Index;
			pToSQ.Direction = ParameterDirection.InputOutput;
			OraCom.Parameters.Add(pToSQ);

			OracleParameter pNumberInF = new OracleParameter("p_numberInF", OracleDbType.Varchar2);
			pNumberInF.Value = nameInF;
			pNumberInF.Direction = ParameterDirection.InputOutput;
			OraCom.Parameters.Add(pNumberInF);

			OracleParameter pType = new OracleParameter("p_type", "");
			pType.Direction = ParameterDirection.Input;
			OraCom.Parameters.Add(pType);

			OracleParameter pName = new OracleParameter("p_name", "");
			pName.Direction = ParameterDirection.Input;
			OraCom.Parameters.Add(pName);

			OracleParameter pAlgForm = new OracleParameter("p_algForm", "");
			pAlgForm.Direction = ParameterDirection.Input;
			OraCom.Parameters.Add(pAlgForm);

			OracleParameter pQuery = new OracleParameter("p_query", "");
			pQuery.Direction = ParameterDirection.Input;
			OraCom.Parameters.Add(pQuery);

			OracleParameter pMaxNClearingP = new OracleParameter("p_maxNClearingP", OracleDbType.Decimal);
			pMaxNClearingP.Direction = ParameterDirection.Input;
			pMaxNClearingP.Value = 0;
			OraCom.Parameters.Add(pMaxNClearingP);

			OracleParameter pWayFormFields = new OracleParameter("p_wayFormFields", OracleDbType.Decimal);
			pWayFormFields.Direction = ParameterDirection.Input;
			pWayFormFields.Value = 0;
			OraCom.Parameters.Add(pWayFormFields);

			OracleParameter pSignUse = new OracleParameter("p_signUse", OracleDbType.Decimal);
			pSignUse.Direction = ParameterDirection.Input;
			pSignUse.Value = 0;
			OraCom.Parameters.Add(pSignUse);

			OracleParameter pCondPClMes = new OracleParameter("p_condPClMes", OracleDbType.Decimal);
			pCondPClMes.Direction = ParameterDirection.Input;
			pCondPClMes.Value = 0;
			OraCom.Parameters.Add(pCondPClMes);

			OracleParameter pSizeShiftM = new OracleParameter("p_sizeShiftM", OracleDbType.Decimal);
			pSizeShiftM.Direction = ParameterDirection.Input;
			pSizeShiftM.Value = 0;
			OraCom.Parameters.Add(pSizeShiftM);

			OracleParameter pCodeStateMes = new OracleParameter("p_codeStateMes", OracleDbType.Decimal);
			pCodeStateMes.Direction = ParameterDirection.Input;
			pCodeStateMes.Value = 0;
			OraCom.Parameters.Add(pCodeStateMes);

			OracleParameter pFeaturesFFile = new OracleParameter("p_featuresFFile", "");
			pFeaturesFFile.Direction = ParameterDirection.Input;
			OraCom.Parameters.Add(pFeaturesFFile);

			OracleParameter pMaskFNFile = new OracleParameter("p_maskFNFile", "");
			pMaskFNFile.Direction = ParameterDirection.Input;
			OraCom.Parameters.Add(pMaskFNFile);

			OracleParameter pDirectory = new OracleParameter("p_directory", "");
			pDirectory.Direction = ParameterDirection.Input;
			OraCom.Parameters.Add(pDirectory);

			OracleParameter pOperation = new OracleParameter("p_operation", OracleDbType.Decimal);
			pOperation.Direction = ParameterDirection.Input;
			pOperation.Value = 5;
			OraCom.Parameters.Add(pOperation);

			OracleParameter pNameConvF = new OracleParameter("p_nameConvF", "");
			pNameConvF.Direction = ParameterDirection.Input;
			OraCom.Parameters.Add(pNameConvF);

			OracleParameter pPropConvF = new OracleParameter("p_propConvF", "");
			pPropConvF.Direction = ParameterDirection.Input;
			OraCom.Parameters.Add(pPropConvF);

			OracleParameter pNameConvI = new OracleParameter("p_nameConvI", "");
			pNameConvI.Direction = ParameterDirection.Input;
			OraCom.Parameters.Add(pNameConvI);

			OracleParameter pPropConvI = new OracleParameter("p_propConvI", "");
			pPropConvI.Direction = ParameterDirection.Input;
			OraCom.Parameters.Add(pPropConvI);



			OraCom.InitialLONGFetchSize = 65535;


			try
			{
				OraCom.ExecuteNonQuery();

				// The cached entry is located and removed only after the database call succeeds;
				// when GetIndex returns -1, the list is left as it is. RemoveAt shifts the
				// positions of later entries down by one but keeps their keys.
				int j = GetIndex(Index, nameInF);
				if(j != -1)
					SLTreeNodes.RemoveAt(j);
			}
			finally
			{
				((RDisposableObject)OraCom).Dispose();
			}
		}


		/// <summary>
		/// Calls p_operation 6 with only Index set and an empty name in format. Unlike the other
		/// Delete, it leaves the cached list untouched, so entries with that Index remain visible
		/// to the lookups until the list is read again.
		/// </summary>
		public void Delete(int Index, CYDALIXConnection oracleCon)
		{

			CYDALIXCommand OraCom = new CYDALIXCommand("RFILE_MANAGER.TestedProcCOnIFilesCh", oracleCon);
			OraCom.CommandType = CommandType.StoredProcedure;

			OracleParameter pToSQ = new OracleParameter("p_number", OracleDbType.Decimal);
			pToSQ.Value = Index;
			pToSQ.Direction = ParameterDirection.InputOutput;
			OraCom.Parameters.Add(pToSQ);

			OracleParameter pNumberInF = new OracleParameter("p_numberInF", OracleDbType.Varchar2);
			pNumberInF.Value = "";
			pNumberInF.Direction = ParameterDirection.InputOutput;
			OraCom.Parameters.Add(pNumberInF);

			OracleParameter pType = new OracleParameter("p_type", "");
			pType.Direction = ParameterDirection.Input;
			OraCom.Parameters.Add(pType);

			OracleParameter pName = new OracleParameter("p_name", "");
			pName.Direction = ParameterDirection.Input;
			OraCom.Parameters.Add(pName);

			OracleParameter pAlgForm = new OracleParameter("p_algForm", "");
			pAlgForm.Direction = ParameterDirection.Input;
			OraCom.Parameters.Add(pAlgForm);

			OracleParameter pQuery = new OracleParameter("p_query", "");
			pQuery.Direction = ParameterDirection.Input;
			OraCom.Parameters.Add(pQuery);

			OracleParameter pMaxNClearingP = new OracleParameter("p_maxNClearingP", OracleDbType.Decimal);
			pMaxNClearingP.Direction = ParameterDirection.Input;
			pMaxNClearingP.Value = 0;
			OraCom.Parameters.Add(pMaxNClearingP);

			OracleParameter pWayFormFields = new OracleParameter("p_wayFormFields", OracleDbType.Decimal);
			pWayFormFields.Direction = ParameterDirection.Input;
			pWayFormFields.Value = 0;
			OraCom.Parameters.Add(pWayFormFields);

			OracleParameter pSignUse = new OracleParameter("p_signUse", OracleDbType.Decimal);
			pSignUse.Direction = ParameterDirection.Input;
			pSignUse.Value = 0;
			OraCom.Parameters.Add(pSignUse);

			OracleParameter pCondPClMes = new OracleParameter("p_condPClMes", OracleDbType.Decimal);
			pCondPClMes.Direction = ParameterDirection.Input;
			pCondPClMes.Value = 0;
			OraCom.Parameters.Add(pCondPClMes);

			OracleParameter pSizeShiftM = new OracleParameter("p_sizeShiftM", OracleDbType.Decimal);
			pSizeShiftM.Direction = ParameterDirection.Input;
			pSizeShiftM.Value = 0;
			OraCom.Parameters.Add(pSizeShiftM);

			OracleParameter pCodeStateMes = new OracleParameter("p_codeStateMes", OracleDbType.Decimal);
			pCodeStateMes.Direction = ParameterDirection.Input;
			pCodeStateMes.Value = 0;
			OraCom.Parameters.Add(pCodeStateMes);

			OracleParameter pFeaturesFFile = new OracleParameter("p_featuresFFile", "");
			pFeaturesFFile.Direction = ParameterDirection.Input;
			OraCom.Parameters.Add(pFeaturesFFile);

			OracleParameter pMaskFNFile = new OracleParameter("p_maskFNFile", "");
			pMaskFNFile.Direction = ParameterDirection.Input;
			OraCom.Parameters.Add(pMaskFNFile);

			OracleParameter pDirectory = new OracleParameter("p_directory", "");
			pDirectory.Direction = ParameterDirection.Input;
			OraCom.Parameters.Add(pDirectory);

			OracleParameter pOperation = new OracleParameter("p_operation", OracleDbType.Decimal);
			pOperation.Direction = ParameterDirection.Input;
			pOperation.Value = 6;
			OraCom.Parameters.Add(pOperation);

			OracleParameter pNameConvF = new OracleParameter("p_nameConvF", "");
			pNameConvF.Direction = ParameterDirection.Input;
			OraCom.Parameters.Add(pNameConvF);

			OracleParameter pPropConvF = new OracleParameter("p_propConvF", "");
			pPropConvF.Direction = ParameterDirection.Input;
			OraCom.Parameters.Add(pPropConvF);

			OracleParameter pNameConvI = new OracleParameter("p_nameConvI", "");
			pNameConvI.Direction = ParameterDirection.Input;
			OraCom.Parameters.Add(pNameConvI);

			OracleParameter pPropConvI = new OracleParameter("p_propConvI", "");
			pPropConvI.Direction = ParameterDirection.Input;
			OraCom.Parameters.Add(pPropConvI);



			OraCom.InitialLONGFetchSize = 65535;


			try
			{
				// Only the database call runs here; no output value or row is read, and nothing is
				// removed from the list.
				OraCom.ExecuteNonQuery();

			}
			finally
			{
				((RDisposableObject)OraCom).Dispose();
			}
		}




	}
}
