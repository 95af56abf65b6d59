/*
 * Keeps stop-list versions in an observable list, writes them as a VersionHistory element and
 * reads them back. It also picks the version that applies at a given moment. Date lookups treat
 * collection order as time order, with the first item's StartDate marking where the history
 * begins.
 */
using System;
using System.Xml;
using QUARATOR.Core;
using System.Collections.ObjectModel;
using System.Linq;

namespace QUARATOR.FinancialMonitoring
{
	public class RStoplistVersionCollection : ObservableCollection<IStoplistVersion>, IStoplistVersionCollection
	{
		/// <summary>
		/// Every item must be an RStoplistVersion because of the cast in the loop. The element is
		/// attached only when it has children, so an empty collection adds nothing. The method
		/// returns the parent document.
		/// </summary>
		public XmlDocument SerializeToDocument(XmlDocument parentDoc, XmlElement parentElement)
		{
			var element = parentDoc.CreateElement("VersionHistory");
			RStoplistVersion v;
			XmlElement el;
			foreach (RStoplistVersion item in this)
			{
				 v = item as RStoplistVersion;
				 el = v.SerializeToElement(parentDoc);
				 element.AppendChild(el);
			}
			if (element.HasChildNodes)
				parentElement.AppendChild(element);
			
			return parentDoc;
		}
		
		/// <summary>
		/// A null element gives an empty collection. Only direct VersionInfo children are read, in
		/// document order.
		/// </summary>
		public static RStoplistVersionCollection DeserializeFromElement(XmlElement xmlElement)
		{
			var coll = new RStoplistVersionCollection();
			if (xmlElement != null)
			{
				XmlNodeList lst = xmlElement.SelectNodes("VersionInfo");
				RStoplistVersion el;
				foreach (XmlNode item in lst)
				{
					el = RStoplistVersion.DeserializeFromElement(item as XmlElement);
					coll.Add(el);
				}
			}
			return coll;			
		}
		
		public static RStoplistVersionCollection Deserialize(string sXml)
		{
			var doc = new XmlDocument();
			doc.LoadXml(sXml);
			return DeserializeFromElement(doc.DocumentElement);
		}
		
		/// <summary>
		/// No date returns the last item. Otherwise it returns the last item whose StartDate is not
		/// after the date, and items with a null StartDate never match. A date before the history
		/// start returns the first item. For example, with starts on day 1 and day 10, day 5 gives
		/// the first item, day 12 the second, and day 0 the first through the fallback.
		/// </summary>
		public RStoplistVersion GetVersion(DateTime? date = null)
		{
			if (date.HasValue)
			{
				if ((HistoryStartDate != null) && (HistoryStartDate <= date))
				{
					return this.LastOrDefault(v => (v.StartDate <= date)) as RStoplistVersion;
				}
				else
				{
					return this.FirstOrDefault() as RStoplistVersion;
				}
			}
			else
			{
				return this.LastOrDefault() as RStoplistVersion;
			}
		}

		IStoplistVersion IStoplistVersionCollection.GetVersion(DateTime? date = null)
		{
			return GetVersion(date);
		}

		/// <summary>
		/// Null when the collection is empty or its first item has no StartDate.
		/// </summary>
		public DateTime? HistoryStartDate
		{
			get
			{
				var f = this.FirstOrDefault();
				if (f != null)
					return f.StartDate;
				else
					return null;
			}
		}
	}
}
