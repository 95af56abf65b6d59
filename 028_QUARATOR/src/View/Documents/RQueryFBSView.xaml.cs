/*
 * Holds the code-behind for RQueryFBSView and three one-way WPF value converters for its bindings.
 * One converter shows period controls only for the Period query type and collapses them for every
 * other type and for null. The other two render a user or an identity document type as "code -
 * name", and give an empty string for null or another type. Every ConvertBack throws
 * NotSupportedException, so these converters fit only one-way bindings.
 */
using System;
using System.Windows.Controls;
using QUARATOR.View.Core;
using QUARATOR.Controls.Xaml;
using System.Windows.Data;
using QUARATOR.Business.Document;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Core;

namespace QUARATOR.View.Documents
{
    /// <summary>
    /// Логика взаимодействия для RQueryFBSView.xaml
    /// </summary>
    public partial class RQueryFBSView : RContentControl
    {
        public RQueryFBSView()
        {
            InitializeComponent();
        }

    }

    [ValueConversion(typeof(RAvailableFBSQueryTypes), typeof(System.Windows.Visibility))]
    class RSubType_IsPeriodVisibility : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            System.Windows.Visibility ret = System.Windows.Visibility.Collapsed;
            if (value != null)
            {
                // Unlike the other converters here, this one uses a direct cast, so a non-null
                // value of an unrelated type throws InvalidCastException instead of giving
                // Collapsed.
                RAvailableFBSQueryTypes type = (RAvailableFBSQueryTypes)value;
                if (type == RAvailableFBSQueryTypes.Period)
                {
                    ret = System.Windows.Visibility.Visible;
                }
            }
            return ret;
        }

        /// <summary>
        /// The explicit interface implementation is still what WPF calls when a binding writes
        /// back, so a two-way binding through this converter fails.
        /// </summary>
        object IValueConverter.ConvertBack(object value, Type targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion

    }

    [ValueConversion(typeof(IUser), typeof(String))]
    class RUserNameConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string ret = string.Empty;
            if (value != null)
            {
                IUser user = value as IUser;
                if (user != null)
                {
                    // An ID of 15 gives "15 - " followed by the name. A null Name leaves just "15
                    // - ", because concatenation treats null as empty.
                    ret = user.ID + " - " + user.Name;
                }
            }
            return ret;
        }

        object IValueConverter.ConvertBack(object value, Type targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }

    [ValueConversion(typeof(RFBSIdentDocType), typeof(String))]
    class RFBSIdentDocTypeNameConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string ret = string.Empty;
            if (value != null)
            {
                RFBSIdentDocType docType = value as RFBSIdentDocType;
                if (docType != null)
                {
                    // This is formatted like the user converter, with the document type code first
                    // and its name after " - ".
                    ret = docType.FBS_DOC_TYPE + " - " + docType.FBS_NAME;
                }
            }
            return ret;
        }

        object IValueConverter.ConvertBack(object value, Type targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
