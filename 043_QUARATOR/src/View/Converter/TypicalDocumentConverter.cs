/*
 * Converts a typical operation document ID into its name when the converter parameter is "NAME",
 * matched after upper-casing. Other parameters or a null value return null. Lookups go through an
 * ITypicalOperationDocumentManager resolved from the service locator.
 */
using System;
using System.Windows.Data;
using QUARATOR.Business.Financial;
using QUARATOR.Unity.Core;
using QUARATOR.Core;

namespace QUARATOR.View.Converter
{
    public class TypicalDocumentConverter : IValueConverter
    {
        /// <summary>
        /// The field is static, so one manager instance is shared by every converter instance. It
        /// is resolved lazily on the first Convert call rather than at construction.
        /// </summary>
        private static ITypicalOperationDocumentManager m_TypicalOperationDocumentManager;
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (m_TypicalOperationDocumentManager == null)
            {
                m_TypicalOperationDocumentManager = ServiceLocator.Instance.Resolve<ITypicalOperationDocumentManager>();
            }
            object result = null;
            String type = parameter as String;
            if (String.IsNullOrEmpty(type))
            {
                type = String.Empty;
            }
            else
            {
                type = type.ToUpper();
            }

            if (value == null)
            {
                type = string.Empty;
            }

            if (type == "NAME")
            {
                decimal docID = new Decimal(0);
                if (value != null && value != DBNull.Value)
                {
                    docID = System.Convert.ToDecimal(value);
                }
                ITypicalOperationDocument document = null;
                try
                {
                    // A zero ID, which a DBNull value also produces, maps to the manager's Empty
                    // document instead of a lookup.
                    if (docID != new Decimal(0))
                    {
                        document = m_TypicalOperationDocumentManager.GetTypicalOperationDocument(docID);
                    }
                    else
                    {
                        document = m_TypicalOperationDocumentManager.Empty;
                    }
                    result = document.Name;
                }
                catch (Exception ex)
                {
                    result = ex.Message;
                }
            }
            return result;
        }

        public object ConvertBack(object value, Type targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {

            return null;
        }

    }

}
