using System;
using System.Windows.Data;
using System.Windows.Media;
using QUARATOR.Common;

namespace QUARATOR.Legal.Applications.ViewModels
{
  //Convertor для получения и редактирования колличества основных видов осуществляемой иккомерческой организацией деятельности
    [ValueConversion(typeof(string), typeof(string))]
    public class OkvedToMainChaptersConverter : IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// Expects the saved string "code code ... N", where the last token N is how many leading
        /// codes are main activities; returns those first N codes, each followed by a space.
        /// Example: "01.1 02.2 03.3 2" gives "01.1 02.2 ".
        /// </summary>
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            //проверка на null на входе старого значения
            
            string newAuxAdapter = "";
            // Null and strings without a count token give an empty string, never null.
            if (value != null)
            {
                //старое значение рзделить на подстрочки по пробелу
                string[] arryOkved = value.ToString().Split(' ');
                //если подстрочек не меньше 2 значит значения есть и нужно дейстаствовать по алгоритму
                if (arryOkved.Length > 1)
                {
                    //вычисляем колличество
                    string strFinsly = arryOkved[arryOkved.Length - 1];
                    // A non-numeric or out-of-range last token makes Convert.ToInt16 throw, and
                    // the empty catch turns that into an empty result. A count larger than the
                    // number of codes also throws inside the loop, but by then newAuxAdapter
                    // already holds the codes appended so far.
                    try
                    {
                        //конвертируем число последнее
                        int count = System.Convert.ToInt16(strFinsly);
                        //если колличество больше 0 то заполняем новое значение
                        if (count > 0)
                        {
                            //собираем в цикле новое значение
                            for (int i = 0; i < count; i++)
                            {
                                // The index is not capped at Length - 1, so the count token itself
                                // is appended when N equals the number of codes.
                                newAuxAdapter = newAuxAdapter + arryOkved[i] + ' ';
                            }
                        }
                    }
                    catch
                    {
                    }
                }
                //возвращем значение 
                return newAuxAdapter;
            }
            else
            {
                //возвращем значение 
                return newAuxAdapter;
            }
        }

         /// <summary>
         /// One-way converter; the saved string is built by the view model, not from this display.
         /// </summary>
         public object ConvertBack(object value, Type targetTypes, object parameter,
            System.Globalization.CultureInfo culture)
        {
            return null;
        }

        #endregion
    }

    //Convertor для получения и редактирования колличества иных видов осуществляемой иккомерческой организацией деятельности
    [ValueConversion(typeof(string), typeof(string))]
    public class OkvedToOthersChaptersConverter : IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// Returns the codes after the first N main ones, excluding the trailing count. Example:
        /// "01.1 02.2 03.3 1" gives "02.2 03.3 ".
        /// </summary>
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            //проверка на null на входе старого значения

            string newAuxAdapter = "";
            if (value != null)
            {
                //старое значение рзделить на подстрочки по пробелу
                string[] arryOkved = value.ToString().Split(' ');
                //если подстрочек не меньше 2 значит значения есть и нужно дейстаствовать по алгоритму
                if (arryOkved.Length > 1)
                {
                    //вычисляем колличество
                    string strFinsly = arryOkved[arryOkved.Length - 1];
                    // Same parse and swallow rules as the main-activities converter. A count of
                    // zero returns nothing here, even though every code is then an "other"
                    // activity.
                    try
                    {
                        //конвертируем число последнее
                        int count = System.Convert.ToInt16(strFinsly);
                        //если колличество больше 0 то заполняем новое значение
                        if (count > 0)
                        {
                            //собираем в цикле новое значение
                            for (int i = count; i < arryOkved.Length - 1; i++)
                            {
                                newAuxAdapter = newAuxAdapter + arryOkved[i] + ' ';
                            }
                        }
                    }
                    catch
                    {
                    }
                }
                //возвращем значение 
                return newAuxAdapter;
            }
            else
            {
                //возвращем значение 
                return newAuxAdapter;
            }
        }

        public object ConvertBack(object value, Type targetTypes, object parameter,
            System.Globalization.CultureInfo culture)
        {
            return null;
        }

        #endregion
    }

    //класс цвета для подсветки найденного текста в дереве
    [ValueConversion(typeof(RHierarchicalStructureItem), typeof(Brush))]
    public class SWBackgroundConverter : IValueConverter
        {
            /// <summary>
            /// Reads SearchWordValue's static search state, so every tree item's colour depends on
            /// the last search set by the view model.
            /// </summary>
            public object Convert(object value , Type targetType , object parameter , System.Globalization.CultureInfo culture)
            {
                var item = (RHierarchicalStructureItem)value ;
            
                Brush result = Brushes.White;
                string strRazmer = string.Empty;
                // Param 1 matches against the description and Param 2 against the code. Any other
                // value leaves strRazmer empty.
                if (SearchWordValue.Param == 1)
                {
                    strRazmer = item.Description;
                }
                else if (SearchWordValue.Param == 2)
                {
                    strRazmer = item.Name;
                }

                // FlagParameter3 returns 1 for a match and 2 otherwise.
                if (SearchWordValue.FlagParameter3(strRazmer) == 1)
                {
                    result = Brushes.Aqua;
                }
                else
                {
                    result = Brushes.White;
                }
            
                return result;
            }

            public object ConvertBack(object value , Type targetType , object parameter , System.Globalization.CultureInfo culture)
            {
                return null ;
            }
        }

        [ValueConversion(typeof(RHierarchicalStructureItem), typeof(bool))]
        public class SWExpandedItemConverter : IValueConverter
        {
            /// <summary>
            /// Expands a node when any descendant matches the current search. An empty search
            /// leaves every node collapsed.
            /// </summary>
            public object Convert(object value , Type targetType , object parameter , System.Globalization.CultureInfo culture)
            {
                var item = (RHierarchicalStructureItem)value ;
            
                bool hasMatchingChild = false;
                if (SearchWordValue.Value != null && SearchWordValue.Value != "")
                {
                    // Only children and deeper are tested, so a matching node is highlighted but
                    // not expanded because of its own match.
                    foreach (RHierarchicalStructureItem child in item.Items)
                    {
                        if (SearchWordValue.ExpandedRecurs(child))
                        {
                            hasMatchingChild = true;
                            break;
                        }
                    }
                }
            
                return hasMatchingChild;

            }

            public object ConvertBack(object value , Type targetType , object parameter , System.Globalization.CultureInfo culture)
            {
                return null ;
            }
        }
}
