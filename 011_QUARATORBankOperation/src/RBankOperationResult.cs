/*
 * Wraps a bank operation's result as a read-only data wrapper that loads lazily. The first value
 * getter or Is... check runs PrepareValue, which calls the result service for the stored ID,
 * splits the text on semicolons and converts it by the type code into one value or a typed list.
 * The value, array flag and DataType are then cached; Assign and Serialize are refused.
 */
using System;
using System.Collections.Generic;

using QUARATOR.Business.BankOperation;
using QUARATOR.Core;
using QUARATOR.Data;
using QUARATOR.Common;
using QUARATOR.BankOperation.Service;

namespace QUARATOR.BankOperation
{
	internal class RBankOperationResult : IBankOperationResult
	{
		private QUARATOR.Core.TypeOfParameter m_DataType;

		public QUARATOR.Core.TypeOfParameter DataType
		{
			get { return m_DataType; }
			private set { m_DataType = value; }
		}

		public bool IsObject { get { return false; } }

		#region Members

		private decimal m_nOperationID = 0;
		private object m_Value;
		private bool m_bValueInitialized = false;
		private bool m_bIsArray = false;

		#endregion

		#region Constructor

		public RBankOperationResult(decimal opid)
		{
			if (opid == 0)
				throw new ArgumentOutOfRangeException("opid");
			m_nOperationID = opid;
			m_bValueInitialized = false;
			m_bIsArray = false;
		}

		#endregion

		#region Private methods

		/// <summary>
		/// The work runs once per instance because the flag is set at the end, even for an empty
		/// result, so a null value is cached too. If the service or a conversion throws, the flag
		/// stays false and the next access tries again.
		/// </summary>
		private void PrepareValue()
		{
			if (!m_bValueInitialized)
			{
				object resVal = null;
				m_bIsArray = false;

				RGetOperationResultService service = new RGetOperationResultService(m_nOperationID);
				service.Execute();

				if (!String.IsNullOrEmpty(service.Value))
				{
					// Semicolons separate array elements: with type N, "1;2;3" becomes a
					// List<decimal> of 1, 2 and 3, while "5" stays a single decimal.
					string[] tmpVal = service.Value.Split(new char[] { ';' });

					if (tmpVal.Length == 1)
					{
						// A single date comes from the separate DateValue output rather than the
						// text. Array dates are parsed from text in the yyyyMMddHHmmss form.
						if (service.ResultType == "N")
							resVal = Convert.ToDecimal(service.Value);
						else if (service.ResultType == "D")
							resVal = service.DateValue;
						else if (service.ResultType == "B")
							resVal = Convert.ToBoolean(service.Value);
						else
							resVal = service.Value;
					}
					else
					{
						if (service.ResultType == "N")
						{
							List<decimal> TmpList = new List<decimal>();
							foreach (string s in tmpVal)
							{
								TmpList.Add(Convert.ToDecimal(s));
							}
							resVal = TmpList;
						}
						else if (service.ResultType == "D")
						{
							List<DateTime> TmpList = new List<DateTime>();
							foreach (string s in tmpVal)
							{
								TmpList.Add(DateTime.ParseExact(s, "yyyyMMddHHmmss", null));
							}
							resVal = TmpList;
						}
						else if (service.ResultType == "B")
						{
							List<bool> TmpList = new List<bool>();
							foreach (string s in tmpVal)
							{
								TmpList.Add(Convert.ToBoolean(s));
							}
							resVal = TmpList;
						}
						else
						{
							List<string> TmpList = new List<string>();
							foreach (string s in tmpVal)
							{
								TmpList.Add(s);
							}
							resVal = TmpList;
						}
						// resVal is always a list at this point, so any value containing a
						// semicolon is an array. A trailing semicolon leaves an empty last
						// element, which the N, D and B conversions reject by throwing.
						m_bIsArray = resVal != null;
					}

					// DataType is set only when the text is non-empty. For a null or empty value
					// it keeps the enum's default, and the Is... checks compare against that
					// default.
					if (service.ResultType == "N")
						DataType = QUARATOR.Core.TypeOfParameter.NUM;
					else if (service.ResultType == "D")
						DataType = QUARATOR.Core.TypeOfParameter.DATE;
					else if (service.ResultType == "B")
						DataType = QUARATOR.Core.TypeOfParameter.BOOL;
					else
						DataType = QUARATOR.Core.TypeOfParameter.STR;

				}

				m_Value = resVal;
				m_bValueInitialized = true;
			}
		}

		#endregion

		#region Public properties

		public decimal OperationID { get { return m_nOperationID; } }

		#endregion

		#region IDataWrapper Members

		public void Assign(object val)
		{
			throw new NotSupportedException();
		}

		public string Serialize()
		{
			throw new NotSupportedException();
		}

		public object GetValue()
		{
			PrepareValue();
			return m_Value;
		}

		public object Value
		{
			get { return GetValue(); }
		}

		public bool IsNull
		{
			get
			{
				PrepareValue();
				return Value == null;
			}
		}

		public bool IsArray
		{
			get
			{
				PrepareValue();
				return m_bIsArray;
			}
		}

		public bool IsDate
		{
			get
			{
				PrepareValue();
				return DataType == TypeOfParameter.DATE;
			}
		}

		public bool IsString
		{
			get
			{
				PrepareValue();
				return DataType == TypeOfParameter.STR;
			}
		}

		public bool IsNumber
		{
			get
			{
				PrepareValue();
				return DataType == TypeOfParameter.NUM;
			}
		}

		public bool IsBoolean
		{
			get
			{
				PrepareValue();
				return DataType == TypeOfParameter.BOOL;
			}
		}

		#endregion
	}
}
