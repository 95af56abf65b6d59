/*
 * Turns a value whose text contains a UsersAccessRights XML document into an ObservableCollection
 * of RPotentialUserAccessRight, one per child of UsersAccessRights/Objects, carrying its TypeName
 * and Name. Any other value, including null, becomes an empty string. Conversion runs one way
 * only, since ConvertBack returns null.
 */
using System;
using System.Linq;
using System.Globalization;
using System.Windows.Data;
using System.Xml;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.PresentationCore;
using QUARATOR.PresentationCore.ViewModels;
using QUARATOR.TypeManager.DALDAVEL.Applications.Activities;
using QUARATOR.Business.BankTopology;
using System.Collections.ObjectModel;

namespace QUARATOR.TypeManager.DALDAVEL.Applications.ViewModels
{
	[ValueConversion(typeof(System.Object), typeof(System.Collections.ObjectModel.ObservableCollection<QUARATOR.Business.BankTopology.RPotentialUserAccessRight>))]
    public class RAuditFactCommentConverter : IValueConverter
    {
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			ObservableCollection<RPotentialUserAccessRight> result = new ObservableCollection<RPotentialUserAccessRight> ();
			object converted_value = string.Empty;
			if (value != null)
			{
				string s = value.ToString();
				if (s.Contains("<UsersAccessRights>"))
				{
					XmlDocument objectsXML = new XmlDocument();
					// With no resolver set, external resources referenced by the XML are not
					// fetched while parsing.
					objectsXML.XmlResolver = null;
					objectsXML.InnerXml = (value.ToString());
					XmlNode objectsNode = objectsXML.SelectSingleNode("UsersAccessRights/Objects");
					// Each child under Objects is read for its TypeName and Name child elements.
					foreach (XmlNode node in objectsNode.ChildNodes)
					{
						RPotentialUserAccessRight newRight = new RPotentialUserAccessRight();
						newRight.TypeName = node.SelectSingleNode("TypeName").InnerText;
						newRight.Name = node.SelectSingleNode("Name").InnerText;
						result.Add(newRight);
					}
					converted_value = result;
				}
			}
            return converted_value;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return null;
		}
    }
}
