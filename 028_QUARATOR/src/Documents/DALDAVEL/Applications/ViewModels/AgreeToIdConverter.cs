/*
 * Converts between agreement objects and their decimal ID for WPF data binding. Convert reads the
 * ID from an RBaseAgree or RExternalAgree and gives 0 for anything else, including null.
 * ConvertBack always builds a new RExternalAgree.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using QUARATOR.Business.Agree;
using QUARATOR.Business.Client;
using QUARATOR.Business.Document;
using QUARATOR.Business.Money;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.View.Core.CalcBinding;

namespace QUARATOR.Documents.DALDAVEL.Applications.ViewModels
{
    public class AgreeToIdConverter : IValueConverter
    {
        public FalseToVisibility FalseToVisibility { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            decimal _id = 0m;
            if (value is RBaseAgree)
            {
                RBaseAgree st = value as RBaseAgree;
                _id = st.ID;
            }
            else if (value is RExternalAgree)
            {
                RExternalAgree st = value as RExternalAgree;
                _id = st.ID;
            }
            return _id;
        }

        /// <summary>
        /// Only a boxed decimal gets through the as-cast to decimal?. Null or any other type, such
        /// as a boxed int 5, gives an agreement with ID 0.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            RExternalAgree _agree = new RExternalAgree { ID = 0m };
            decimal? st = (value as decimal?);
            if (st !=null)
            {
                _agree = new RExternalAgree { ID = (decimal)st };
            }

            return _agree;

        }
    }
}
