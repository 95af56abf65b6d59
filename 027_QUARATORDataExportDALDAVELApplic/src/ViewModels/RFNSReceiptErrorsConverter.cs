/*
 * Turns a receipt text into a collection of RFNSReceiptError items for WPF binding. The text is
 * parsed as XML up to twice. The first pass runs when the text contains an Ошибки element and
 * collects error codes and names under Файл/Документ. The second pass runs when the text lacks
 * КодРезПроверки="01" and collects Результат entries under Файл/ПОДБНПРИНТ or Файл/КВТНОПРИНТ.
 * Both passes add to one collection, and a null or empty value gives string.Empty instead of a
 * collection.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Xml;
using QUARATOR.Collection;

namespace QUARATOR.DataExport.DALDAVEL.Applications.ViewModels
{
	[ValueConversion(typeof (object), typeof (ObservableCollection<RFNSReceiptError>))]
	public class RFNSReceiptErrorsConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			ObservableCollection<RFNSReceiptError> rfnsReceiptErrors = new ObservableCollection<RFNSReceiptError>();
			// The result stays string.Empty unless a pass finishes, so the bound target can
			// receive either a string or a collection.
			object val = string.Empty;
			if (value != null && value != (object)string.Empty)
			{
                var strError = value.ToString();

			    if (strError.Contains("<Ошибки"))
				{
					var xmlDoc = new XmlDocument();
					// With no resolver set, external resources referenced by the document are not
					// loaded.
					xmlDoc.XmlResolver = null;
					try
					{
						xmlDoc.InnerXml = value.ToString();
					}
					catch (XmlException)
					{
						return val;
					}
					XmlNode node = xmlDoc.SelectSingleNode("Файл/Документ");
					foreach (XmlNode xNode in node.ChildNodes)
					{
						if (xNode.Name == "Ошибки")
						{
							RFNSReceiptError rfnsReceiptError = new RFNSReceiptError();
							rfnsReceiptError.TypeName = xNode.Attributes["КодОшибки"].InnerText;
							rfnsReceiptError.Name = xNode.Attributes["НаимОшибки"].InnerText;

							rfnsReceiptErrors.Add(rfnsReceiptError);
						}
					}

					val = rfnsReceiptErrors;
				}

                // КодРезПроверки - 01 положительный результат

			    if (!strError.Contains("КодРезПроверки=\"01\""))
				{
					var xmlDoc = new XmlDocument();
					xmlDoc.XmlResolver = null;
					try
					{
						xmlDoc.InnerXml = value.ToString();
					}
					catch (XmlException)
					{
						// If the second parse fails, whatever the first pass already stored in val
						// is returned, which may be its collection.
						return val;
					}
					XmlNode nodeResult = xmlDoc.SelectSingleNode("Файл/ПОДБНПРИНТ|Файл/КВТНОПРИНТ");
					if (nodeResult != null)
					{
						foreach (XmlNode xNode in nodeResult.ChildNodes)
						{
							if (xNode.Name == "Результат")
							{
								RFNSReceiptError rfnsReceiptError = new RFNSReceiptError();
								rfnsReceiptError.TypeName = xNode.Attributes["КодРезПроверки"].InnerText;
								rfnsReceiptError.Name = string.Empty;
                                if (xNode.Attributes["Пояснение"] != null)
                                {
                                    rfnsReceiptError.Name = xNode.Attributes["Пояснение"].InnerText;
                                }
                                // The parts are joined with single spaces. For example, with no
                                // Пояснение and КодРекв="X", Name becomes " X", keeping the
                                // leading space.
                                if (xNode.Attributes["КодРекв"] != null)
                                {
									rfnsReceiptError.Name += " " + xNode.Attributes["КодРекв"].InnerText;
                                }
								if (xNode.Attributes["ЗначРекв"] != null)
                                {
									rfnsReceiptError.Name += " " + xNode.Attributes["ЗначРекв"].InnerText;
                                }
								// The name is looked up in the CheckReceiptsReasons collection
								// only when all three attributes are absent, by matching StringID
								// to the code; if nothing matches, the name stays empty.
								if (rfnsReceiptError.Name == string.Empty)
								{
									RStandardCollection StandCollection = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.CheckReceiptsReasons);
									IStandardCollectionItem item = StandCollection.FirstOrDefault(cur => cur.StringID == rfnsReceiptError.TypeName);
									rfnsReceiptError.Name = item != null ? item.Name : string.Empty;
								}
								rfnsReceiptErrors.Add(rfnsReceiptError);
							}
						}
					}

					val = rfnsReceiptErrors;
				}
			}
			return val;
		}

		/// <summary>
		/// This is a one-way conversion and always returns null.
		/// </summary>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return null;
		}
	}
}
