/*
 * Picks a brush for a multi-binding from a '~'-separated code string in the first value. An
 * optional boolean second value asks for an alternative color. The part at Index is looked up in
 * Codes and turned into a SolidColorBrush by ConvertColorSafety, which keeps the previous brush
 * when the text is blank or cannot be converted. The starting brush is
 * SystemColors.ControlTextBrush.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;
using System.Windows.Media;

using QUARATOR.Common;
using QUARATOR.Protocol.Core;

namespace QUARATOR.View.Converter
{
    public class RColorConverter : IMultiValueConverter
    {
        private BrushConverter _bc = null;

        /// <summary>
        /// Pairs in the form key=color separated by ';', for example "A=Red;B=#FF00FF00". Keys are
        /// compared after trimming, and colors are used as written.
        /// </summary>
        public string Codes { get; set; }
        /// <summary>
        /// Zero-based position of the part of the first value to use.
        /// </summary>
        public int Index { get; set; }

        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            SolidColorBrush retVal = SystemColors.ControlTextBrush;
            string[] ss = null;
            object o;
            bool ConvertBackCOLOR = false;

            if (value.Length > 0)
            {
                o = value[0];
                if (o != null && o != DBNull.Value && o != DependencyProperty.UnsetValue)
                {
                    ss = o.ToString().Trim().Split(new char[] { '~' });
                    // Too few parts returns null rather than the default brush, so "Red~Blue" with
                    // Index 2 gives null.
                    if (ss.Length <= Index)
                    {
                        return null;
                    }
                    string s = ss[Index];
                    if (!string.IsNullOrWhiteSpace(s))
                    {

                        if (!string.IsNullOrWhiteSpace(this.Codes))
                        {
                            string[] items = this.Codes.Split(';');
                            string[] item;
                            foreach (string item_ in items)
                            {
                                item = item_.Split('=');
                                if (item.Length >= 2)
                                {
                                    // The first matching key wins. A part with no matching key is
                                    // used directly as the color text.
                                    if (item[0].Trim() == s)
                                    {
                                        s = item[1];
                                        break;
                                    }
                                }
                            }
                        }
                        retVal = ConvertColorSafety(s, retVal);
                    }
                }

                if (value.Length > 1)
                {
                    o = value[1];
                    if (o != null && o != DBNull.Value && o != DependencyProperty.UnsetValue)
                    {
                        ConvertBackCOLOR = System.Convert.ToBoolean(o);
                    }
                }

                // When the second value is true, Index 0 takes ss[2] and Index 1 takes ss[3] if
                // present. Otherwise each channel of the current brush is inverted into an opaque
                // color, so red (255,0,0) becomes (0,255,255), and a null brush gives blue. If the
                // first value was missing, ss is null and the brush is left alone.
                if (ConvertBackCOLOR)
                {
                    if (ss != null)
                    {
                        if (ss.Length > 2 && Index == 0)
                        {
                            retVal = ConvertColorSafety(ss[2], retVal);
                        }
                        else if (ss.Length > 3 && Index == 1)
                        {
                            retVal = ConvertColorSafety(ss[3], retVal);
                        }
                        else
                        {
                            int r = 0, g = 0, b = 255;
                            if (retVal != null)
                            {
                                r = 255 - retVal.Color.R;
                                g = 255 - retVal.Color.G;
                                b = 255 - retVal.Color.B;
                            }
                            Color color = Color.FromRgb((byte)r, (byte)g, (byte)b);

                            retVal = new SolidColorBrush(color);
                        }
                    }

                }
            }



            return retVal;
        }

        /// <summary>
        /// Creates the shared BrushConverter on first use. A conversion error is logged to the
        /// protocol together with the color text, and the incoming result is returned unchanged.
        /// </summary>
        private SolidColorBrush ConvertColorSafety(string color, SolidColorBrush result)
        {
            try
            {
                if (_bc == null)
                {
                    _bc = new BrushConverter();
                }

                if (!string.IsNullOrWhiteSpace(color))
                {
                    result = _bc.ConvertFrom(color) as SolidColorBrush;
                }
                
            }
            catch (Exception ex)
            {
                REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.Error, "QUARATOR.XamlControls.dll: QUARATOR.View.Converter.RColorConverter: Ошибка преобразования цвета " + color + Environment.NewLine + ex.ToString());
            }

            return result;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
