/*
 * Stores validation messages per property name, with names compared case-insensitively, and
 * exposes them to data binding through IDataErrorInfo. A message beginning with "#" becomes a
 * warning and any other becomes an error. The dictionary is created on the first PutError and
 * dropped when its last entry is cleared, so null means there are no messages. CheckValue
 * delegates to the wrapped object only when it is not an IBaseObject or is in edit mode, and it
 * turns a thrown exception into an error collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;

using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.Business.Core;

namespace QUARATOR.ViewModel.Core
{
	/// <summary>
	/// Проверка значений реквизитов.
	/// </summary>
	internal class DataErrorInfoWrapper : IDataErrorInfo
	{
		private RValidateableObject m_Object;
		private IDictionary<string, string> m_ErrorDict;

		public DataErrorInfoWrapper(RValidateableObject obj)
		{
			m_Object = obj;
		}

		public IErrorCollection ErrorCollection
		{
			get
			{
				// Built fresh on each read from the current messages, skipping blank ones.
				RErrorCollection ret = new RErrorCollection();
				if (m_ErrorDict != null)
				{
					foreach (string err in ErrorDict.Values)
					{
						if (!string.IsNullOrWhiteSpace(err))
						{
							// A "#" prefix marks a warning; the text is kept with the "#" in it.
							if (err.StartsWith("#"))
							{
								ret.Add(new RWarning("TEXT", err));
							}
							else
							{
								ret.Add(new RError("TEXT", err));
							}
						}
					}
				}
				return ret;
			}
		}

		private IDictionary<string, string> ErrorDict
		{
			get
			{
				if (m_ErrorDict == null)
				{
					// Case-insensitive keys make "Name" and "NAME" share one entry.
					m_ErrorDict = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
				}
				return m_ErrorDict;
			}
		}

		/// <summary>
		/// Коллекция с наименованиями свойств, для которых установлены значения.
		/// </summary>
		internal IList<string> Keys
		{
			get
			{
				List<string> ret = new List<string>();
				if (m_ErrorDict != null)
				{
					// Returns a copy, so callers cannot change the dictionary's keys through it.
					ret.AddRange(ErrorDict.Keys.ToList());
				}
				return ret;
			}
		}

		/// <summary>
		/// Очистка ошибок.
		/// </summary>
		/// <param name="key"></param>
		public void ClearError(string key)
		{
			if (m_ErrorDict != null)
			{
				m_ErrorDict.Remove(key);
				// Releasing the empty dictionary keeps null meaning "no messages", which the
				// readers check before touching ErrorDict.
				if (m_ErrorDict.Count == 0)
				{
					m_ErrorDict = null;
				}
			}
		}

		/// <summary>
		/// Сохранить значение для указанного реквизита.
		/// </summary>
		public void PutError(string key, string value)
		{
			// A null, empty or whitespace value clears the entry instead of storing it.
			if (string.IsNullOrWhiteSpace(value))
			{
				ClearError(key);
			}
			else
			{
				ErrorDict[key] = value;
			}
		}

		/// <summary>
		/// Выполнить проверку значений реквизита.
		/// </summary>
		public IErrorCollection CheckValue(string propName, object propValue)
		{
			IErrorCollection retVal = null;

			IBaseObject baseObj = m_Object as IBaseObject;
			// An IBaseObject that is not in edit mode gets null, not an empty collection.
			if (baseObj == null || (baseObj != null && baseObj.IsEditMode))
			{
				try
				{
					retVal = m_Object.CheckValue(propName, propValue);
				}
				catch (Exception ex)
				{
					retVal = new RErrorCollection(ex);
				}
			}
			return retVal;
		}

		#region IDataErrorInfo
		string IDataErrorInfo.Error
		{
			get
			{
				StringBuilder sbld = new StringBuilder();

				IErrorCollection errors = ErrorCollection;
				foreach (IError error in errors)
				{
					// Only entries whose IsError is true are joined, one per line.
					if (error.IsError)
					{
						sbld.AppendLine(error.Text);
					}
				}
				return sbld.ToString();
			}
		}

		string IDataErrorInfo.this[string name]
		{
			get
			{
				string retErr = null;
				if (m_ErrorDict != null)
				{
					// A name with no entry yields null, meaning no error for that property.
					ErrorDict.TryGetValue(name, out retErr);
				}
				return retErr;
			}
		}
		#endregion //IDataErrorInfo

	}
}
