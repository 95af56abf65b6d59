/*
 * Holds one stop-list version: its label, the list's date and the moment it takes effect. Each
 * setter raises a change notification, and the validation base checks the values. The object
 * writes itself to a VersionInfo element as three attributes and can be rebuilt from one. The
 * writer and the reader share the same day-first patterns, so they must change together.
 */
using System;
using System.Xml;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Common;
using System.Linq.Expressions;
using System.Globalization;

namespace QUARATOR.FinancialMonitoring
{
	public class RStoplistVersion : RValidateableObject, IStoplistVersion
	{
		private DateTime? m_dStartDate;
		[RValidateProperty]
        public DateTime? StartDate
		{
			get
			{
				return m_dStartDate;
			}
			set
			{
				m_dStartDate = value;
				RaisePropertyChanged(() => StartDate);
			}
		}
		
		private DateTime? m_dDate;
		[RValidateProperty]
		public DateTime? Date
		{
			get
			{
				return m_dDate;
			}
			set
			{
				m_dDate = value;
				RaisePropertyChanged(() => Date);
			}
		}
		
		private string m_sVersion;
		[RValidateProperty]
		public string Version
		{
			get
			{
				return m_sVersion;
			}
			set
			{
				m_sVersion = value;
				RaisePropertyChanged(() => Version);
			}
		}
		
		public RStoplistVersion()
		{
		}
		
		/// <summary>
		/// True sets StartDate to the current local time through the setter, which raises the
		/// notification. False leaves every value null.
		/// </summary>
		public RStoplistVersion(bool bCurrentDateTime)
		{
			if (bCurrentDateTime)
				StartDate = DateTime.Now;
		}
		
		public XmlElement SerializeToElement(XmlDocument doc)
		{
			XmlAttribute attr;
			XmlElement xmlNodeDeclarer = doc.CreateElement("VersionInfo");
			
			attr = doc.CreateAttribute("Version");
			attr.Value = Version;
			xmlNodeDeclarer.SetAttributeNode(attr);
			
			attr = doc.CreateAttribute("Date");
			// Only the calendar day is kept. A missing Date becomes an empty attribute, which the
			// reader turns back into null.
			attr.Value = Date.HasValue ? Date.Value.Date.ToString("dd.MM.yyyy") : string.Empty;
			xmlNodeDeclarer.SetAttributeNode(attr);
			
			attr = doc.CreateAttribute("StartDate");
			if (StartDate != null)
			{
				// The day, a literal T, then the time of day, so a start at 14:07:09 ends in
				// "T14:07:09". Fractions of a second are dropped.
				attr.Value = string.Format("{0}T{1}", StartDate.Value.Date.ToString("dd.MM.yyyy"), StartDate.Value.TimeOfDay.ToString("hh\\:mm\\:ss"));
			}
			else
			{
				attr.Value = string.Empty;
			}
			xmlNodeDeclarer.SetAttributeNode(attr);

			return xmlNodeDeclarer;
		}
		
		/// <summary>
		/// Adds one text error to the base result when Version is null or whitespace, or when Date
		/// or StartDate is null.
		/// </summary>
		protected override IErrorCollection VirtCheckValue(string propName, object propValue)
		{
			IErrorCollection errors = base.VirtCheckValue(propName, propValue);
			if (propName == "Version")
			{
				if (propValue == null || string.IsNullOrWhiteSpace(Convert.ToString(propValue)))
				{
					errors.Add(new RError("TEXT", "Не задана версия стоп-листа"));
				}
			}
			if (propName == "Date")
			{
				if (propValue == null)
				{
					errors.Add(new RError("TEXT", "Не задана дата стоп-листа"));
				}
			}
			if (propName == "StartDate")
			{
				if (propValue == null)
				{
					errors.Add(new RError("TEXT", "Не задана дата начала действия"));
				}
			}
			return errors;
		}
		
		public static RStoplistVersion DeserializeFromElement(XmlElement xmlElement)
		{
			string sDate = xmlElement.GetAttribute("Date");
			string sStartDate = xmlElement.GetAttribute("StartDate");
			// A non-empty attribute in any other pattern makes ParseExact throw FormatException.
			// Empty attributes yield null.
			return new RStoplistVersion
			{
				Version = xmlElement.GetAttribute("Version"),
				Date = string.IsNullOrEmpty(sDate) ? (DateTime?)null : DateTime.ParseExact(sDate, "dd.MM.yyyy", CultureInfo.InvariantCulture),
				StartDate = string.IsNullOrEmpty(sStartDate) ? (DateTime?)null : DateTime.ParseExact(sStartDate,"dd.MM.yyyyTHH:mm:ss", CultureInfo.InvariantCulture)
			};
		}
		
	}
}
