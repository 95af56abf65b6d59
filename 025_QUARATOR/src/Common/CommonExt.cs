/*
 * Static helpers used across the application: identifier and function-name encoding, type-name
 * lookup, rewriting old XAML namespaces, reflection and data-reader conveniences, number checks
 * and parsing, wrappers for operation parameters, the cached maximum fetch size, WPF-to-GDI image
 * conversion, nested transactions through savepoints, and hot-key parsing and lookup.
 * BeginTransactionOrSavePoint and RollbackTransactionOrSavePoint form a pair: the string returned
 * by the first decides what the second rolls back. KeyGestureParse and FindByHotKey both use the
 * hot-key text format "modifier-key" of numeric codes. GetValidName is also used to clean
 * savepoint names before they go into SQL.
 */
namespace QUARATOR.Common
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Data;
    using System.Data.Common;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using QUARATOR.BusinessFactory;
    using QUARATOR.Core;
    using QUARATOR.Core.OperationEngine;
    using QUARATOR.Utils;
    using QUARATOR.Utils.OperationEngine;
    using QUARATOR.Business.Core;
    using QUARATOR.ViewModel.Core;
    using QUARATOR.Common;

    /// <summary>
    /// Class extentions
    /// </summary>
    public static class CommonExt
    {
        private static Regex _paramNameReplace = null;
        /// <summary>
        /// Built on first access and cached in _paramNameReplace; it matches every character that
        /// is not a digit, a Latin or Cyrillic letter, or an underscore.
        /// </summary>
        private static Regex ParamNameReplace
        {
            get
            {
                return _paramNameReplace ?? (_paramNameReplace = new Regex(@"[^\da-zA-Zа-яА-Я_]", RegexOptions.Compiled));
            }
        }

        private static Regex _paramNumberReplace = null;
        /// <summary>
        /// Built on first access and cached; it matches only a leading digit, so GetValidName can
        /// tell when a name would start with a number.
        /// </summary>
        private static Regex ParamBeginNumberReplace
        {
            get
            {
                return _paramNumberReplace ?? (_paramNumberReplace = new Regex(@"^\d", RegexOptions.Compiled));
            }
        }

        /// <summary>
        /// Strips every character that ParamNameReplace matches, then prefixes "_" if the remainder
        /// starts with a digit. For example "1 a.b" becomes "1ab" and then "_1ab". Empty input, or
        /// input made only of stripped characters, returns an empty string.
        /// </summary>
        public static string GetValidName(this string parName)
        {
            parName = ParamNameReplace.Replace(parName, string.Empty);
            if (ParamBeginNumberReplace.IsMatch(parName))
            {
                parName = "_" + parName;
            }

            return parName;
        }


        /// <summary>
        /// Swaps spaces for character code 177 and dots for character code 166, and turns null into
        /// the literal text "null". GetOriginalFunctionName reverses this, but any of those two
        /// characters already present in the name will also come back as a space or a dot.
        /// </summary>
        public static string GetParsableFunctionName(this string name)
        {
            if (name == null)
            {
                name = "null";
            }
            name = name.Replace(' ', Convert.ToChar(177)).Replace('.', Convert.ToChar(166));
            return name;
        }

        /// <summary>
        /// Inverse of GetParsableFunctionName: code 177 goes back to a space and code 166 back to a
        /// dot.
        /// </summary>
        public static string GetOriginalFunctionName(this string name)
        {
            name = name.Replace(Convert.ToChar(177), ' ').Replace(Convert.ToChar(166), '.');
            return name;
        }

        /// <summary>
        /// A new Regex is created on every access. Group 1 captures the prefix bound to the toolkit
        /// namespace, which ChangeXamlForFramework4 then strips from element names.
        /// </summary>
        private static Regex RegexWPFToolkit
        {
            get
            {
                return new Regex(@"xmlns:(\w*?)=""clr-namespace:Microsoft.Windows.Controls;assembly=WPFToolkit""");
            }
        }

        /// <summary>
        /// Looks for a name in three steps: a member of RObjectStandardTypes, then the fixed text
        /// for -1, then the metadata name of an object built by the business factory. Any exception
        /// along the way, including one from the factory, yields "TypeId=" followed by the number.
        /// </summary>
        public static string GetTypeName(this long typ, bool fromRObjectStandardTypes = true)
        {
            try
            {
                string type = null;
                RObjectStandardTypes rObjectStandardTypes;
                if (fromRObjectStandardTypes && Enum.TryParse(typ.ToString(), out rObjectStandardTypes))
                {
                    type = rObjectStandardTypes.ToString();
                    long lType;
                    // Enum.TryParse succeeds for any numeric string, even one that matches no
                    // member, and ToString then returns the number itself. For example, an
                    // undefined 12345 gives "12345", which parses as a long, so type is reset to
                    // null and the factory lookup is used instead.
                    if (long.TryParse(type, out lType))
                    {
                        type = null;
                    }
                }
                // -1 is checked after the enum lookup, so it always overrides any enum result.
                if (typ == -1)
                {
                    type = "Тип метаданых";
                }

                if (type == null)
                {   
                    // Only reached when no name has been found yet; the object is created just to
                    // read MetadataObject.Name.
                    IObject ob = RBusinessObjectFactory.Current.CreateObject(typ);
                    type = ob.MetadataObject.Name;
                }
                return type; 
            }
            catch
                {
                    return "TypeId="+typ;
                }
            }


        /// <summary>
        /// Приведение имен неймспейсов к 4-му фреймворку
        /// </summary>
        /// <param name="xaml"></param>
        /// <returns></returns>
        public static string ChangeXamlForFramework4(this string xaml)
        {
            // проверяем на рудименты тулкита  и удаляем если необходимо
            Match m = RegexWPFToolkit.Match(xaml);

            // When the toolkit declaration is present, every matching declaration is removed. Then
            // all occurrences of the first match's "prefix:" text are deleted, so an element such
            // as "tk:Control" becomes plain "Control".
            if (m.Success)
            {
                xaml = RegexWPFToolkit.Replace(xaml, "");
                xaml = xaml.Replace(m.Groups[1].Value + ":", "");
            }

            // The velletix prefix is declared only when the text does not already contain it. The
            // prefix replacements below depend on that declaration.
            StringBuilder sb = new StringBuilder(xaml);

            // меняем неймспейсы

            if (xaml.Contains("velletix"))
            {
                // When the text already contains the prefix, the xx declaration only gets a
                // trailing space, so the prefix is not declared a second time.
                string xOld = @"xmlns:xx=""clr-namespace:QUARATOR.Controls.Xaml;assembly=QUARATOR.XamlControls""";
                string xNew = "xmlns:xx=\"clr-namespace:QUARATOR.Controls.Xaml;assembly=QUARATOR.XamlControls\" ";
                sb.Replace(xOld, xNew);
            }
            else
            {
                // Otherwise the second namespace is appended straight after the xx declaration. If
                // that declaration is not found verbatim, nothing is added, and the type
                // replacements below will use a prefix that is never declared.
                string xOld = @"xmlns:xx=""clr-namespace:QUARATOR.Controls.Xaml;assembly=QUARATOR.XamlControls""";
                string xNew = "xmlns:xx=\"clr-namespace:QUARATOR.Controls.Xaml;assembly=QUARATOR.XamlControls\" xmlns:velletix=\"http://www.velletix.ru/xaml/presentation\"";
                sb.Replace(xOld, xNew);
            }
            // меняем типы

            sb.Replace(@"xx:RDatePicker", @"velletix:RDatePicker");
            // Each replacement is a plain text substitution over the whole document. It also
            // rewrites any longer name that starts with the same text.
            sb.Replace(@"xx:RFiltredListBox", @"velletix:RFiltredListBox");
            sb.Replace(@"xx:RListBox", @"velletix:RListBox");
            sb.Replace(@"xx:RParamTextBox", @"velletix:RParamTextBox");
            sb.Replace(@"xxx:RNumberRangeParameterField", @"velletix:RNumberRangeParameterField");
            sb.Replace(@"xxx:RParameterAdapter", @"velletix:RParameterAdapter");
            sb.Replace(@"Conv:RColorConverter", @"velletix:RColorConverter");
            sb.Replace(@"xx:RNumberListTextBox", @"velletix:RNumberListTextBox");
            sb.Replace(@"Conv:NumberToVisibilityConverter", @"velletix:NumberToVisibilityConverter");
            sb.Replace(@"xxx:RDateRangeParameterField", @"velletix:RDateRangeParameterField");
            sb.Replace(@"xxx:RNumberRangeParameterField", @"velletix:RNumberRangeParameterField");
            sb.Replace(@"Conv:UnBoolToVisibilityConverter", @"velletix:UnBoolToVisibilityConverter");
            sb.Replace(@"conv:UnBoolConverter", @"velletix:UnBoolConverter");
            
            return sb.ToString();
        }

        /// <summary>
        /// Linear scan that stops at the first name matching under string.Compare with the given
        /// case rule. An empty array returns false.
        /// </summary>
        public static bool ExistProperty(this PropertyInfo[] props, string name, bool ignoreCase)
        {
            bool hashProp = false;


            foreach (PropertyInfo prop in props)
            {
                if (string.Compare(prop.Name, name, ignoreCase) == 0)
                {
                    hashProp = true;
                    break;
                }
            }

            return hashProp;
        }

        /// <summary>
        /// Checks only what Type.GetProperties returns, which is public properties.
        /// </summary>
        public static bool ExistProperty(Type T, string name, bool ignoreCase)
        {
            PropertyInfo[] props = T.GetProperties();
            return ExistProperty(props, name, ignoreCase);
        }

        /// <summary>
        /// Turns DBNull into null so callers can test for missing values with a null check. Any
        /// other value is returned as the reader gives it.
        /// </summary>
        public static Object ReadSafety(this System.Data.IDataReader reader, string name)
        {
            object val = reader[name];
            if (val == System.DBNull.Value)
                val = null;

            return val;
        }

        public static bool IsNumericType(this object o)
        {
            // Uses the runtime type of the value, so a boxed int? arrives here as int. A null
            // reference throws NullReferenceException from GetType.
            return IsNumericType(o.GetType());
        }

        public static bool IsNumericType(this Type typ)
        {
            if (typ == null)
            {
                throw new ArgumentNullException("typ");
            }
            bool res = false;
            // Nullable types are detected by name, and their first generic argument is checked
            // recursively, so int? counts as numeric.
            if (typ.Name.Contains("Nullable"))
            {
                Type ntyp = typ.GetGenericArguments()[0];
                res = ntyp.IsNumericType();
            }
            else switch (Type.GetTypeCode(typ))
            {
                // Type.GetTypeCode returns the underlying type's code for an enum, so enums count
                // as numeric. Char, Boolean, DateTime and String fall to default and do not.
                case TypeCode.SByte:
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    {
                        res = true;
                        break;
                    }
                default:
                    {
                        res = false;
                        break;
                    }
            }
            return res;

        }
        public static string TimeString(this TimeSpan ts)        
        {
            // Uses only the Hours component, so whole days are not shown. Milliseconds are cut to
            // hundredths: 1:02:03.456 gives "01:02:03.45".
            return  string.Format("{0:00}:{1:00}:{2:00}.{3:00}", ts.Hours, ts.Minutes, ts.Seconds, ts.Milliseconds / 10);
        }
        /// <summary>
        /// Tries the current culture first, then with commas turned into dots, then with every
        /// separator turned into a comma. The third attempt works on the string already changed by
        /// the second. Under a culture that uses a comma as decimal mark, "1.5" fails twice and
        /// then parses as "1,5", giving 1.5.
        /// </summary>
        public static bool TryParseToDecimal(this string s, out decimal result)
        {
            bool parsed = decimal.TryParse(s, out result);
            if (!parsed)
            {
                s = s.Replace(',', '.');
                parsed = decimal.TryParse(s, out result);
            }
            if (!parsed)
            {
                s = s.Replace('.', ',');
                parsed = decimal.TryParse(s, out result);
            }
            return parsed;
        }


        /// <summary>
        /// Picks the wrapper by parameter type. DBNull gives an empty wrapper of that kind, and
        /// anything other than Number, DateTime or Boolean is wrapped as a string. Booleans are
        /// built from the value's text.
        /// </summary>
        public static DataTypeWrapper GetWrapperForOperation(TypeOfParameter parType, object paramValue)
        {
            DataTypeWrapper val;
            switch (parType)
            {
                case TypeOfParameter.Number:
                    if (paramValue == DBNull.Value)
                        val = new NumberWrapper();
                    else
                        val = new NumberWrapper(Convert.ToDecimal(paramValue));
                    break;
                case TypeOfParameter.DateTime:
                    if (paramValue == DBNull.Value)
                        val = new DateWrapper();
                    else
                        val = new DateWrapper(Convert.ToDateTime(paramValue));
                    break;
                case TypeOfParameter.Boolean:
                    if (paramValue == DBNull.Value)
                        val = new BoolWrapper();
                    else
                        val = new BoolWrapper(paramValue.ToString());
                    break;
                default:
                    if (paramValue == DBNull.Value)
                        val = new StringWrapper();
                    else
                        val = new StringWrapper(paramValue.ToString());
                    break;
            }
            return val;
        }

        public static string CurrentTestName = null;
        private static Int32? _maxRecordsFetchAtTime=null;
        /// <summary>
        /// Reads REPORTS/MaxRecordsFetchAtTime once and caches it for the life of the process, so
        /// later changes to the configuration file are not seen. A blank value gives 5000. An
        /// unparsable value logs a debug message and also gives 5000.
        /// </summary>
        public static Int32 GetDefaultMaxRecord()
        {
            if (!_maxRecordsFetchAtTime.HasValue)
            {
                int i;
                string maxRecordsStr = QUARATOR.Configuration.Core.RConfigurationManager.GetConfigFileProperty("REPORTS", "MaxRecordsFetchAtTime");
                if (string.IsNullOrWhiteSpace(maxRecordsStr))
                {
                    i = 5000;
                }
                else if (!Int32.TryParse(maxRecordsStr, out i))
                {
                    REnvironment.Current.Protocol.PutDebugMessage("Невозможно разобрать значение параметра MaxRecordsFetchAtTime в конфигурационном файле " + maxRecordsStr);
                    i = 5000;
                }
                _maxRecordsFetchAtTime = i;
            }
            return _maxRecordsFetchAtTime.Value;
        }
        /// <summary>
        /// Returns null for any ImageSource that is not a BitmapSource. Otherwise it encodes the
        /// first frame as BMP into memory and loads a System.Drawing image from that stream.
        /// </summary>
        public static System.Drawing.Image WpfToWinFormImage(System.Windows.Media.ImageSource source)
        {
            BitmapSource bitmapSource = source as System.Windows.Media.Imaging.BitmapSource;
            if (bitmapSource == null) return null;
            var encoder = new System.Windows.Media.Imaging.BmpBitmapEncoder();
            encoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(bitmapSource));
            var bitmap = new MemoryStream();
            encoder.Save(bitmap);
            bitmap.Flush();
            // The MemoryStream is not disposed here because GDI+ expects the stream behind
            // Image.FromStream to stay open while the image is in use.
            return System.Drawing.Image.FromStream(bitmap);
        }

        /// <summary>
        /// Попытка начать транзакцию
        /// </summary>
        /// <param name="scriptState">состояние обработчика, посредством которого осуществляется транзакция</param>
        /// <returns>осуществлена новая транзакция или использована существующая</returns>
        public static string BeginTransactionOrSavePoint(IRSaveProvider pr, IScriptState scriptState)
        {
            string savp = null;
            if (pr.IsTransactionActive)
            {
                // "S" plus a GUID string gives "S", eight hex digits and a dash in the first ten
                // characters. Removing the dash leaves a nine-character name made only of letters
                // and digits.
                savp = ("S" + System.Guid.NewGuid()).Substring(0,10).Replace("-","");
                pr.ExecuteDml("savepoint  " +  savp, new RSavedParamCollection()  );
            }
            else
            {
                pr.BeginTransaction(scriptState);
            }
            // Null means a new transaction was started. A name means a savepoint inside the
            // existing one. The caller must pass this value unchanged to
            // RollbackTransactionOrSavePoint.
            return savp;
        }

        public static void RollbackTransactionOrSavePoint(IRSaveProvider pr, string savp)
        {
            if (savp != null)
            {
                // The savepoint name goes through GetValidName before it is placed in the SQL.
                // Names from BeginTransactionOrSavePoint hold only letters and digits, so they
                // pass through unchanged.
                pr.ExecuteDml("Rollback to  " + GetValidName(savp), new RSavedParamCollection());
            }
            else
            {
                pr.Rollback();
            }
        }

        
        public static System.Windows.Input.KeyGesture KeyGestureParse(string hotKey)
        {
            System.Windows.Input.Key key = System.Windows.Input.Key.None;
            System.Windows.Input.ModifierKeys modkey = System.Windows.Input.ModifierKeys.None;
            int ctrl = 0;
            int mykey = 0;
            // Hot keys are one or two decimal codes joined by '-', as "key" or "modifier-key".
            // Empty parts are dropped, so an empty string gives zero parts, and the result is a
            // gesture with Key.None and no modifiers.
            string[] HotKeys = hotKey.Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
            if (HotKeys.Length == 1 && (string)HotKeys.GetValue(0) == string.Empty)
            {
                return new System.Windows.Input.KeyGesture(key, modkey);
            }
            if (HotKeys.Length > 0)
            {
                // Three or more parts leave both codes at zero, which also gives Key.None with no
                // modifiers. A non-numeric part makes int.Parse throw a FormatException.
                switch (HotKeys.Length)
                {
                    case 1:
                        mykey = int.Parse(HotKeys[0]);
                        break;
                    case 2:
                        ctrl = int.Parse(HotKeys[0]);
                        mykey = int.Parse(HotKeys[1]);
                        break;
                }

                if (ctrl > 0)
                {
                    // Modifier codes map as 8 to Control, 4 to Shift and 10 to Alt. Code 9 and any
                    // other value leave no modifier.
                    switch (ctrl)
                    {
                        case 8:
                            modkey = System.Windows.Input.ModifierKeys.Control;
                            break;
                        case 4:
                            modkey = System.Windows.Input.ModifierKeys.Shift;
                            break;
                        case 9:
                            break;
                        case 10:
                            modkey = System.Windows.Input.ModifierKeys.Alt;
                            break;
                    }
                }
                if (mykey > 0)
                {
                    // Codes 65 to 90 are treated as the characters 'A' to 'Z' and converted
                    // through KeyConverter, so "8-83" gives Control+S.
                    if (mykey >= 65 && mykey <= 90)
                    {
                        var cnv = new System.Windows.Input.KeyConverter();
                        key = (System.Windows.Input.Key)cnv.ConvertFromString(((char)mykey).ToString());
                    }
                    else
                        if (mykey >= 112 && mykey <= 123)
                        {
                            // Codes 112 to 123 are shifted down by 22 onto Key enum values 90 to
                            // 101; 112 becomes 90. Any other key code leaves Key.None.
                            int delta = 112 - 90;
                            key = (System.Windows.Input.Key)(mykey - delta);
                        }

                }
            }
            return new System.Windows.Input.KeyGesture(key, modkey);
          
        }

        /// <summary>
        /// Depth-first search that returns the first matching leaf in list order, or null. An item
        /// with children is never matched itself; only its children are searched.
        /// </summary>
        public static QUARATOR.ViewModel.Core.IViewModelMenuItem FindByHotKey(IList<QUARATOR.ViewModel.Core.IViewModelMenuItem> menuItems, string hotKey)
        {
            if (menuItems != null)
            {
                // Поиск элемента меню среди наследников

                foreach (QUARATOR.ViewModel.Core.IViewModelMenuItem subItem in menuItems)
                {
                    if (subItem.ChildrenItems != null && subItem.ChildrenItems.Count > 0)
                    {
                        QUARATOR.ViewModel.Core.IViewModelMenuItem vmenu = FindByHotKey(subItem.ChildrenItems, hotKey);
                        if (vmenu != null)
                        {
                            return vmenu;

                        }
                    }
                    else
                    {//проверка  на  элемент с горячей клавишей  подходящим нам.
                        if (subItem.Gesture != null)
                        {
                            RViewModelMenuItem rsubItem = (subItem as RViewModelMenuItem);

                            // A leaf matches only if it has a gesture, is an RViewModelMenuItem,
                            // and its HotKeyText equals hotKey exactly, which is case-sensitive.
                            if (rsubItem != null)
                                if (rsubItem.HotKeyText == hotKey)
                                    return subItem;
                        }

                    }

                }

            }

            // успешный результат не найден  - возвращаем null
            return null;
        }    
    }
}
