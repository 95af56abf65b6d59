/*
 * WPF one-way converter that maps a document type id to a short label, checking it against the
 * child types of the payment-order type and then the RD_STP_DOC__BAIL_PLAT_POR type, with a fixed
 * fallback label; converting back is not supported.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using QUARATOR.TypeManager;
using QUARATOR.Core;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;

namespace QUARATOR.Documents.DALDAVEL.MappingPlatPorAndReestr
{
    public class PlatPorTypeConvertor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string platName = "ПП";
            string ppkName = "ППК";
            if (parameter!=null)
            {
                // A parameter "A~B" sets the first label to A and the second to B; without a tilde
                // only the first is replaced.
                string[] names = parameter.ToString().Split('~');
                platName = names[0];
                if (names.Length > 1)
                {
                    ppkName = names[1];
                }
            }
           
            if (value!=null)
            {
                decimal platTypeId = System.Convert.ToDecimal(value);
                var platType = (IMetadataType)RTypePull.GetMetadataType(RObjectStandardTypes.PaymentOrder);
                // Payment-order children are checked first, so an id found in both hierarchies
                // gets the first label.
                foreach (var type in platType.AllChildrenTypes)
                {
                    if (type.ID == platTypeId)
                        return platName;
                }

                var ppkType = (IMetadataType)RTypePull.GetMetadataType(RObjectStandardTypes.RD_STP_DOC__BAIL_PLAT_POR);
                foreach (var type in ppkType.AllChildrenTypes)
                {
                    if (type.ID == platTypeId)
                        return ppkName;
                }
            }
            // Reached for a null value or an id matching neither hierarchy.
            return "П П";
        }

        public object ConvertBack(object value, Type targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
