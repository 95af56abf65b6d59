/*
 * A WPF user control that turns a text box into a suggestion box backed by the DaData suggest
 * client. As the user types, it queries the suggestion kind named by ContentType and fills a popup
 * list box with the results. When an item is picked, fields of that item's data object are written
 * into report parameters found in the DataContext's ParameterCollection. The dependency property
 * callbacks parse "key=value, ..." strings into pair lists and copy other values into private
 * fields that the handlers read later. The constructor runs a test query, and if it fails,
 * IsConnect stays false and the text-changed handler does nothing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using QUARATOR.Collection;
using QUARATOR.Collection.Builder;
using QUARATOR.Controls.Xaml;
using suggestionscsharp;

namespace QUARATOR.Controls
{
    /// <summary>
    /// Логика взаимодействия для RDaDataTextBox.xaml
    /// </summary>
    public partial class RDaDataTextBox : UserControl
    {
        #region Зависимые свойства DependencyProperty
        public static readonly DependencyProperty SuggestionShortFormatProperty = DependencyProperty.Register(
            "SuggestionShortFormat", typeof(string), typeof(RDaDataTextBox), new FrameworkPropertyMetadata(SuggestionShortFormatChanged));

        /** Краткий формат адреса */
        public string SuggestionShortFormat
        {
            get { return (string)GetValue(SuggestionShortFormatProperty); }
            set { SetValue(SuggestionShortFormatProperty, value); }
        }

        /// <summary>
        /// Copies the new value into the private field only while the property is non-null, so
        /// setting it back to null leaves the previous value in SuggestionShortFormatVal.
        /// </summary>
        private static void SuggestionShortFormatChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var ctrl = sender as RDaDataTextBox;
            if (ctrl.SuggestionShortFormat != null)
                ctrl.SuggestionShortFormatVal = e.NewValue as string;
        }
        /// <summary>
        /// Comma-separated part names read by the "fio" branch of the text-changed handler, for
        /// example "SURNAME, NAME".
        /// </summary>
        private string SuggestionShortFormatVal;


        public static readonly DependencyProperty SaveValueProperty = DependencyProperty.Register(
            "SaveValue", typeof(string), typeof(RDaDataTextBox), new FrameworkPropertyMetadata(SaveValueChanged));

        /** Имя параметра из отчета для сохранения введеного пользователем значения*/
        public string SaveValue
        {
            get { return (string)GetValue(SaveValueProperty); }
            set { SetValue(SaveValueProperty, value); }
        }

        /// <summary>
        /// SaveValueName is what setParamByName receives on every qualifying text change. While it
        /// is null, typed text is not stored in any parameter.
        /// </summary>
        private static void SaveValueChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var ctrl = sender as RDaDataTextBox;
            if (ctrl.SaveValue != null)
                ctrl.SaveValueName = e.NewValue as string;
        }
        private string SaveValueName;

        /// <summary>
        /// Content string of the last picked list item, set in selectListBox. getXPathObj returns
        /// it for the path "value".
        /// </summary>
        private string PART_ListBox_txt;


        public static readonly DependencyProperty DefaultValueProperty = DependencyProperty.Register(
            "DefaultValue", typeof(string), typeof(RDaDataTextBox), new FrameworkPropertyMetadata(DefaultValueChanged));

        /** Значение по умолчанию */
        public string DefaultValue
        {
            get { return (string)GetValue(DefaultValueProperty); }
            set { SetValue(DefaultValueProperty, value); }
        }

        /// <summary>
        /// Extracts the text between " Value=" and " en=", for example "x Value=abc en=ru" gives
        /// "abc". A string with " en=" but no " Value=" becomes empty. Both markers count only past
        /// index 0, and " Value=" must be followed by " en=" for the second Substring to have a
        /// valid length. The result is shown in normal colour, replacing any watermark styling, and
        /// the popup is closed.
        /// </summary>
        private static void DefaultValueChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var ctrl = sender as RDaDataTextBox;
            if (ctrl.DefaultValue != null)
            {
                string x = e.NewValue as string;
                if ((x).IndexOf(" Value=") > 0)
                {
                    x = x.Substring(x.IndexOf(" Value=") + 7);
                    x = x.Substring(0, x.IndexOf(" en="));
                }
                if ((x).IndexOf(" en=") > 0)
                    x = "";
                ctrl.PART_EditableTextBox.Foreground = System.Windows.SystemColors.WindowTextBrush;
                ctrl.PART_EditableTextBox.Text = x;
                ctrl.Popup.IsOpen = false;
            }
        }


        public static readonly DependencyProperty SuggestionFormatProperty = DependencyProperty.Register(
            "SuggestionFormat", typeof(string), typeof(RDaDataTextBox), new FrameworkPropertyMetadata(SuggestionFormatChanged));

        /** Формат вывода выпадающего списка */
        public string SuggestionFormat
        {
            get { return (string)GetValue(SuggestionFormatProperty); }
            set { SetValue(SuggestionFormatProperty, value); }
        }

        /// <summary>
        /// A non-null format switches list items to ItemTemplateStyle2, records TypeListItem 2, and
        /// parses the format into SuggestionFormatStuct with GetParamStruct.
        /// </summary>
        private static void SuggestionFormatChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var ctrl = sender as RDaDataTextBox;
            ctrl.SuggestionFormat = e.NewValue as string;

            if (ctrl.SuggestionFormat != null)
            {
                Style ItemTemplateStyle = ctrl.FindResource("ItemTemplateStyle2") as Style;
                ctrl.PART_ListBox.ItemContainerStyle = ItemTemplateStyle;
                ctrl.TypeListItem = 2;

                ctrl.SuggestionFormatStuct = ctrl.GetParamStruct(ctrl.SuggestionFormat);
            }
        }


        /// <summary>
        /// Binds two-way by default. selectListBox sets it to the Tag of the picked item, which
        /// holds the suggestion's data object rather than its display text.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(
            "SelectedItem", typeof(object), typeof(RDaDataTextBox), new FrameworkPropertyMetadata() { BindsTwoWayByDefault = true });

        /** Выбранный элемент в выпадающем списке */
        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public static readonly DependencyProperty WatermarkProperty = DependencyProperty.Register(
            "Watermark", typeof(string), typeof(RDaDataTextBox), new FrameworkPropertyMetadata(WatermarkChanged));

        /** Подсказка о том, как заполнять формат */
        public string Watermark
        {
            get { return (string)GetValue(WatermarkProperty); }
            set { SetValue(WatermarkProperty, value); }
        }

        /// <summary>
        /// Calls the leave handler directly, so an empty box shows the new watermark at once
        /// instead of waiting for focus to leave.
        /// </summary>
        private static void WatermarkChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var ctrl = sender as RDaDataTextBox;
            ctrl.Watermark = e.NewValue as string;

            if (ctrl.Watermark != null)
            {
                // Вызов события Leave у TextBox
                ctrl.textBox1_Leave(null, null);
            }
        }


        public static readonly DependencyProperty ContentTypeProperty =
           DependencyProperty.Register("ContentType", typeof(string), typeof(RDaDataTextBox), new FrameworkPropertyMetadata(ContentTypeChanged));


        /** Тип контрола RDaDataTextBox */
        public string ContentType
        {
            get { return (string)GetValue(ContentTypeProperty); }
            set { SetValue(ContentTypeProperty, value); }
        }


        private static void ContentTypeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var ctrl = sender as RDaDataTextBox;
            ctrl.ContentType = e.NewValue as string;

        }


        /// <summary>
        /// Pairs of (report parameter name, path into the selected data object) parsed from
        /// ReportBind. selectListBox and cleanAllParam walk this list.
        /// </summary>
        public List<KeyValuePair<string, string>> ReportBindStuct { get; set; }

        /// <summary>
        /// Pairs parsed from SuggestionFormat by the same "key=value" rules as ReportBindStuct.
        /// </summary>
        public List<KeyValuePair<string, string>> SuggestionFormatStuct { get; set; }


        public static readonly DependencyProperty ReportBindProperty =
            DependencyProperty.Register("ReportBind", typeof(string), typeof(RDaDataTextBox), new FrameworkPropertyMetadata(ReportBindChanged));


        /** Параметры, который передаются в отчет */
        public string ReportBind
        {
            get { return (string)GetValue(ReportBindProperty); }
            set { SetValue(ReportBindProperty, value); }
        }


        /// <summary>
        /// A failed parse returns null, so an empty list is substituted to let the loops in
        /// selectListBox and cleanAllParam run without a null check.
        /// </summary>
        private static void ReportBindChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var ctrl = sender as RDaDataTextBox;
            ctrl.ReportBind = e.NewValue as string;
            if (ctrl.ReportBind != null)
            {
                ctrl.ReportBindStuct = ctrl.GetParamStruct(ctrl.ReportBind) ?? new List<KeyValuePair<string, string>>();
            }
        }


        /// <summary>
        /// Splits on commas, then each fragment on '=', trimming both sides. For example "Inn =
        /// inn, Addr=data.city" gives [("Inn","inn"), ("Addr","data.city")]. A fragment without '='
        /// or a null input throws inside the try, shows the message and returns null. Text after a
        /// second '=' in a fragment is dropped, and keys or values cannot contain commas.
        /// </summary>
        private List<KeyValuePair<string, string>> GetParamStruct(string StructInStr)
        {
            try
            {
                var fragments = StructInStr.Split(',').ToList();
                var structInArray = new List<KeyValuePair<string, string>>();
                for (int i = 0; i < fragments.Count; i++)
                {
                    var sides = fragments[i].Split('=');
                    structInArray.Add(new KeyValuePair<string, string>(sides[0].Trim(), sides[1].Trim()));
                }
                return structInArray;
            }
            catch (Exception)
            {
                MessageBox.Show("Ошибка! Не верно задан формат параметра ReportBind или SuggestionFormat.");
            }
            return null;
        }
        #endregion

        /// <summary>
        /// Starts at 1 and becomes 2 when SuggestionFormat is set, matching the item style chosen.
        /// </summary>
        int TypeListItem = 1;

        private string token = "";
        private string url = "";

        /// <summary>
        /// Cleared by the constructor when the test query fails or returns nothing. While false,
        /// the text-changed handler skips all querying, saving and clearing.
        /// </summary>
        bool IsConnect = true;

        public ObservableCollection<ListBoxItem> list = new ObservableCollection<ListBoxItem>();

        /// <summary>
        /// InitializeComponent must run first because everything after it uses the named parts
        /// PART_EditableTextBox, PART_ListBox and Popup. The token and URL come from the Name of
        /// two entries in the DaData connection standard collection.
        /// </summary>
        public RDaDataTextBox()
        {
            InitializeComponent();

            // Создаем список параметров, которые передаются в отчет
            ReportBindStuct = new List<KeyValuePair<string, string>>();

            token = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.DaDataConnectParam).FindByID((int)RStandardCollectionDaDataConnectParam.Dadata_Token).Name;
            url = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.DaDataConnectParam).FindByID((int)RStandardCollectionDaDataConnectParam.Dadata_Url).Name;

            // Проверка на соединение с DaData
            try
            {
                // The test query returns its response directly, so every new instance waits on it
                // during construction. Zero suggestions is treated the same as a failed request.
                int testCount = (new SuggestClient(token, url).QueryBank("втб")).suggestions.Count;
                if (testCount == 0)
                {
                    throw new InvalidOperationException("Нет связи с сервером DaData");
                }
            }
            catch (Exception)
            {
                MessageBox.Show("Ошибка! Нет связи с сервером DaData. Проверьте настройки соединения с сервером.");
                IsConnect = false;
            }

            // These two handlers implement the watermark: show it in grey on leaving an empty box,
            // and remove it on entering.
            PART_EditableTextBox.LostFocus += new RoutedEventHandler(textBox1_Leave);
            PART_EditableTextBox.GotFocus += new RoutedEventHandler(textBox1_Enter);


            // Устанавливаем стиль для TypeListItem=1
            Style ItemTemplateStyle = this.FindResource("ItemTemplateStyle1") as Style;
            // Default item style. SuggestionFormatChanged replaces it with ItemTemplateStyle2 when
            // a format is given.
            PART_ListBox.ItemContainerStyle = ItemTemplateStyle;

        }

        /// <summary>
        /// События на Leave/Enter для выбора Watermark
        /// </summary>
        public void textBox1_Leave(object sender, RoutedEventArgs e)
        {
            // Whitespace-only text counts as empty and is replaced by the watermark. The grey
            // foreground is what marks the text as a hint.
            if (PART_EditableTextBox.Text.Trim().Length == 0)
            {
                PART_EditableTextBox.Text = Watermark;
                PART_EditableTextBox.Foreground = System.Windows.SystemColors.GrayTextBrush;
                Popup.IsOpen = false;
            }
        }
        public void textBox1_Enter(object sender, RoutedEventArgs e)
        {
            // Clears only when the text equals the watermark exactly, so typed text identical to
            // the watermark is cleared too.
            if (Watermark == PART_EditableTextBox.Text)
            {
                PART_EditableTextBox.Text = "";
                PART_EditableTextBox.Foreground = System.Windows.SystemColors.WindowTextBrush;
                Popup.IsOpen = false;
            }
        }

        /// <summary>
        /// Case-insensitive membership test that trims each list entry but not the searched value.
        /// For example ["name", " Surname"] contains "SURNAME".
        /// </summary>
        private bool myindexOf(string[] splitVals, string currVals)
        {
            for (int j = 0; j < splitVals.Length; j++)
            {
                if (splitVals[j].Trim().ToUpper() == currVals.ToUpper())
                {
                    return true;
                }
            }
            return false;
        }

        private void PART_EditableTextBox_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // Если связь с DaData отсутствует - обычный TextBox без выпадающего списка
            if (IsConnect)
            {
                // Если данные были изменены в TextBox, то автоматически загружается выпадающий список с подсказками
                if (sender is TextBox)
                {
                    // Text of the box that raised the change. It is also compared against
                    // Watermark, so a watermark placed by the leave handler is neither queried nor
                    // saved.
                    TextBox txtbox = sender as TextBox;
                    String str = txtbox.Text;

                    // Запрос выполняется, если кол-во введеных символов в TextBox больше 1 и ContentType установлен
                    // в RDaDataTextBox.ContentType
                    if (str.Length > 1 && Watermark != str)
                    {
                        // Всегда сохраняется значение из TextBox в параметр отчета
                        setParamByName(SaveValueName, str);

                        // Runs only for two or more characters that are not the watermark. The
                        // typed text has just been saved to the SaveValue parameter, even if no
                        // suggestions come back. A new client is created on every change and its
                        // query returns the response directly.
                        SuggestClient api = new SuggestClient(token, url);

                        // Создаем список LIst of ListBox, который будет заполняться выпадающим списком
                        IList<ListBoxItem> itemList = new List<ListBoxItem>();

                        // Each case maps suggestions to list items showing value, with the data
                        // object in Tag. An unknown or null ContentType shows a message on every
                        // qualifying change and returns, leaving the popup as it was.
                        switch (ContentType)
                        {

                            case "address":
                                SuggestAddressResponse resultAddress = api.QueryAddress(str);
                                if (resultAddress.suggestions.Count > 0)
                                    itemList = resultAddress.suggestions.Select(
                                        p => new ListBoxItem() { Content = p.value, Tag = p.data }).ToList();

                                break;

                            case "bank":
                                SuggestBankResponse resultBank = api.QueryBank(str);
                                if (resultBank.suggestions.Count > 0)
                                    itemList = resultBank.suggestions.Select(
                                        p => new ListBoxItem() { Content = p.value, Tag = p.data }).ToList();
                                break;

                            case "party":
                                SuggestPartyResponse PartyResultsuggest = api.QueryParty(str);
                                if (PartyResultsuggest.suggestions.Count > 0)
                                    itemList = PartyResultsuggest.suggestions.Select(
                                        p => new ListBoxItem() { Content = p.value, Tag = p.data }).ToList();
                                break;

                            case "fio":

                                // The parts array has one slot per comma entry, but slots are
                                // filled only for recognised names and always in the fixed order
                                // NAME, SURNAME, PATRONYMIC. So "SURNAME, NAME" yields [NAME,
                                // SURNAME], and unrecognised entries leave their slots at the
                                // enum's default value. Without a short format the query keeps
                                // FioSuggestQuery's own parts.
                                FioSuggestQuery fioQuery = new FioSuggestQuery(str);
                                int j = 0;

                                if (SuggestionShortFormatVal != null)
                                {
                                    string[] splitVals = SuggestionShortFormatVal.Split(',');

                                    j = 0;
                                    fioQuery.parts = new FioPart[splitVals.Length];

                                    if (myindexOf(splitVals, "NAME")) fioQuery.parts[j++] = FioPart.NAME;
                                    if (myindexOf(splitVals, "SURNAME")) fioQuery.parts[j++] = FioPart.SURNAME;
                                    if (myindexOf(splitVals, "PATRONYMIC")) fioQuery.parts[j++] = FioPart.PATRONYMIC;
                                }

                                SuggestFioResponse FioResultsuggest = api.QueryFio(fioQuery);
                                if (FioResultsuggest.suggestions.Count > 0)
                                    itemList = FioResultsuggest.suggestions.Select(
                                        p => new ListBoxItem() { Content = p.value, Tag = p.data }).ToList();
                                break;

                            case "email":
                                SuggestEmailResponse EmailResultsuggest = api.QueryEmail(str);
                                if (EmailResultsuggest.suggestions.Count > 0)
                                    itemList = EmailResultsuggest.suggestions.Select(
                                        p => new ListBoxItem() { Content = p.value, Tag = p.data }).ToList();

                                break;

                            default:
                                MessageBox.Show("Ошибка! У контрола RDaDataTextBox не верно установлен обязательный атрибут ContentType");
                                return;
                        }


                        // Отображаем itemList в Popup
                        if (itemList.Count > 0)
                        {
                            // The popup opens before filling, and the list is cleared and rebuilt
                            // from scratch on every query rather than merged.
                            Popup.IsOpen = true;

                            PART_ListBox.Items.Clear();
                            for (int i = 0; i < itemList.Count; i++)
                            {
                                PART_ListBox.Items.Add(itemList[i]);
                            }
                        }
                        else
                        {
                            Popup.IsOpen = false;
                        }



                    }

                    // Если введеных символов меньше 3, тогда не показывать выпадающий список
                    if (str.Length < 3)
                    {
                        // Applied after the query, so two characters still trigger a query and a
                        // save, but the popup is closed again. Worked through: "ab" saves "ab",
                        // fills the list and closes the popup; "abc" leaves it open; "a" skips the
                        // query.
                        Popup.IsOpen = false;
                    }

                    // Если введеных символов менее 1х, тогда очистить все параметра отчета

                    if (str.Length < 1)
                    {
                        // An empty box clears every report parameter named in ReportBind, undoing
                        // what an earlier pick wrote.
                        cleanAllParam();
                    }

                }
            }
        }

        /// <summary>
        /// Поиск и установка параметра отчета на основе StandardReportParameterValues
        /// </summary>
        private void setParamByName(string paramName, string paramVal)
        {
            // Если значения сохранять не нужно, то не выполнять эту процедуру
            if (paramName != null)
            {
                // Expects Content to be a FrameworkElement whose DataContext is a
                // ParameterViewModelBase. Only the first parameter with a matching name is set,
                // then the method returns.
                object pa = (this.Content as FrameworkElement).DataContext;


                // Поиск среди параметров, который называется также как свойство
                CydaLixParameterCollection parCollection = (pa as ParameterViewModelBase).ParameterCollection;

                for (int j = 0; j < parCollection.Count; j++)
                {
                    if (parCollection[j].Name == paramName)
                    {
                        parCollection[j].Values.ValuesStr = paramVal;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// For each report parameter, the inner loop breaks at the first ReportBind key that
        /// matches its name and empties that parameter. The SaveValue parameter is cleared only if
        /// it is also listed in ReportBind.
        /// </summary>
        private void cleanAllParam()
        {
            object pa = (this.Content as FrameworkElement).DataContext;


            // Поиск среди параметров, который называется также как свойство
            CydaLixParameterCollection parCollection = (pa as ParameterViewModelBase).ParameterCollection;
            for (int j = 0; j < parCollection.Count; j++)
            {
                // Проверяем каждый параметр из отчета с параметрами из ReportBind
                for( int i=0; i < ReportBindStuct.Count; i++)
                    if (parCollection[j].Name == ReportBindStuct[i].Key)
                    {
                        parCollection[j].Values.ValuesStr = "";
                        break;
                    }
            }
        }


        #region Рефлексия по строке XPath
        /// <summary>
        /// Вывод значения атрибута выбранного таргета по строке XPath
        /// </summary>
        public string getXPathObj(object obj, string xPathString)
        {
            // Resolves a dotted path on the selected data object by reflection, reading a field or
            // property at each step, with null leaves becoming "". Any exception, including a null
            // intermediate value, returns "ERROR!", and so do paths of four or more segments. That
            // text is then written into the parameter as is.
            try
            {
                // Если из строке формата присланы параметры для обработки через отдельный List<KeyValuePair>
                if (xPathString == "value")
                    return PART_ListBox_txt;
                // Важно расположить частные случаи выше общего

                // Если в параметр в ReportBind присана строка XPATH
                string[] PropertysArr = xPathString.Split('.');

                // Одно свойство
                if (PropertysArr.Length == 1)
                {
                    object val = obj.GetType().InvokeMember(xPathString,
                    BindingFlags.GetField | BindingFlags.GetProperty, null, obj, null);
                    if (val == null) val = "";
                    return val.ToString();
                }

                // Два свойства
                if (PropertysArr.Length == 2)
                {
                    object val1 = obj.GetType().InvokeMember(PropertysArr[0],
                    BindingFlags.GetField | BindingFlags.GetProperty, null, obj, null);

                    object val2 = val1.GetType().InvokeMember(PropertysArr[1],
                    BindingFlags.GetField | BindingFlags.GetProperty, null, val1, null);
                    if (val2 == null) val2 = "";

                    return val2.ToString();
                }

                // Три свойства
                if (PropertysArr.Length == 3)
                {
                    // Проверяем является ли свойство строкой
                    object val1 = obj.GetType().InvokeMember(PropertysArr[0],
                       BindingFlags.GetField | BindingFlags.GetProperty, null, obj, null);

                    // A string first member is treated as JSON and converted to XML, and
                    // "//seg2/seg3" selects the first matching element. For example, a member
                    // holding {"a":{"b":"x"}} with path "raw.a.b" gives "x". No match throws and
                    // ends in "ERROR!".
                    if (val1.GetType() == typeof(string))
                    {
                        // Значит это string и нужно конвретировать его в XML
                        XmlDictionaryReader reader = JsonReaderWriterFactory.CreateJsonReader(Encoding.UTF8.GetBytes(val1 as string), new XmlDictionaryReaderQuotas());
                        var root = XElement.Load(reader);

                        var element = root.XPathSelectElement(@"//" + PropertysArr[1] + "/" + PropertysArr[2]);
                        return element.Value;
                    }
                    else
                    {
                        object val2 = val1.GetType().InvokeMember(PropertysArr[1],
                           BindingFlags.GetField | BindingFlags.GetProperty, null, val1, null);

                        object val3 = val2.GetType().InvokeMember(PropertysArr[2],
                           BindingFlags.GetField | BindingFlags.GetProperty, null, val2, null);
                        if (val3 == null) val3 = "";
                        return val3.ToString();
                    }
                }
            }
            catch(Exception)
            {
                return "ERROR!";
            }
            return "ERROR!";
        }
        #endregion


        private void selectListBox()
        {
            // Handles the item picked by mouse or Enter. PART_ListBox_txt is set here so that a
            // later "value" path returns the shown text. SelectedItem receives the item's data
            // object.
            ListBoxItem item = PART_ListBox.SelectedItem as ListBoxItem;

            if (item != null)
            {
                PART_ListBox_txt = item.Content as string;
                PART_EditableTextBox.Text = item.Content as string;
                SelectedItem = item.Tag;
                Popup.IsOpen = false;

                object pa = (this.Content as FrameworkElement).DataContext;

                // Report parameters are filled only when the DataContext is a
                // ParameterViewModelBase and ReportBind produced pairs. Unlike setParamByName,
                // every parameter with a matching name is set, and each value is resolved against
                // SelectedItem through getXPathObj.
                if ((pa is ParameterViewModelBase) && (ReportBindStuct.Count > 0))
                {
                    CydaLixParameterCollection parCollection = (pa as ParameterViewModelBase).ParameterCollection;

                    // В данной структуре заложены пары: что заполнять внутри отчета - и что брать из таргета 
                    for (int i = 0; i < ReportBindStuct.Count; i++)
                    {
                        // Поиск среди параметров, который называется также как свойство
                        for (int j = 0; j < parCollection.Count; j++)
                            if (parCollection[j].Name == ReportBindStuct[i].Key)
                            {
                                string val = getXPathObj(SelectedItem, ReportBindStuct[i].Value);
                                parCollection[j].Values.ValuesStr = val;
                            }
                    }
                }
            }

            // Focus goes back to the text box with the caret after the picked text, so typing can
            // continue from there.
            PART_EditableTextBox.Focus();
            PART_EditableTextBox.CaretIndex = PART_EditableTextBox.Text.Length;
        }


        /// <summary>
        /// Enter is swallowed so it does not reach later key handling. Up and Down move focus into
        /// the list box so the keyboard can walk the suggestions.
        /// </summary>
        private void PART_EditableTextBox_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Return:
                    e.Handled = true;
                    return;

                case Key.Down:
                    PART_ListBox.Focus();
                    return;

                case Key.Up:
                    PART_ListBox.Focus();
                    return;
            }
        }

        /// <summary>
        /// Enter is always marked handled, but it picks an item only when raised by a ListBox. On
        /// any other sender it is just swallowed.
        /// </summary>
        private void PART_EditableTextBox_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                e.Handled = true;

                if (sender is ListBox)
                    selectListBox();
            }
        }


        /// <summary>
        /// Returns true when the element is a ScrollViewer, or when a ScrollBar is found among its
        /// visual ancestors starting from the grandparent. The click handler uses this to tell
        /// scrolling from picking.
        /// </summary>
        public bool isItScroll(UIElement item)
        {
            if (item is ScrollViewer)
                return true;

            var p = VisualTreeHelper.GetParent(item);
            while (p != null)
            {
                p = VisualTreeHelper.GetParent(p);
                if (p is ScrollBar)
                {
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Clicks on the scroll bar do not pick. Any other press picks the item that the mouse-move
        /// handler has already made selected.
        /// </summary>
        private void PART_ListBox_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!isItScroll(e.OriginalSource as UIElement))
                selectListBox();
        }

        private void PART_ListBox_OnPreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Hovering makes the item under the mouse the selection, which is what selectListBox
            // reads on a click. A source that is not a ListBoxItem sets the selection to null.
            PART_ListBox.SelectedItem = e.Source as ListBoxItem;
        }
    }
}
