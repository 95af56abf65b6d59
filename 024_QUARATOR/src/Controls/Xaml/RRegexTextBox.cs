/*
 * A WPF text box that checks each edit against two regular expressions: the text must match
 * OkRegExp and must not match NotOkRegExp. On each text change, RegExTest checks the new text, and
 * unless EnableIncorrectInput is set, restore puts back the last accepted text kept in oldText.
 * OnTextChanged then sets IsCorrect and Value, and MarkClearError adds or clears validation errors
 * on the Text and Value bindings. Pastes are checked against the full string they would produce
 * before they are applied. With IsReplace on, the key and selection handlers keep one character
 * selected so typing overwrites it, and the chan and selectionChang flags make the handlers skip
 * their logic while the control changes its own text or selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using QUARATOR.Core;
using QUARATOR.Core.Abstract;

namespace QUARATOR.Controls.Xaml
{
    using Validation = System.Windows.Controls.Validation;
    /// <summary>
    /// TextBox с проверкой ввода по регулярному выражению
    /// </summary>
    [ContentProperty("Value")]
    public class RRegexTextBox : RTextBox
    {
        /// <summary>
        /// Its shared instance marks validation errors raised by this control, so MarkClearError
        /// can tell them apart from errors added by bindings or other rules.
        /// </summary>
        public class RRegexTexBoxInnerInputException : Exception
        {
            public RRegexTexBoxInnerInputException()
                : base("Неверный ввод.")
            {
            }
        }

        /// <summary>
        /// Compiled OkRegExp. It stays null until that property first changes, because a
        /// property-changed callback does not run for the default value, and a null pattern lets
        /// every string pass.
        /// </summary>
        protected Regex _testRegExp = null;
        /// <summary>
        /// Compiled NotOkRegExp. It stays null until that property changes, and then any string it
        /// matches is rejected.
        /// </summary>
        protected Regex _unTestRegExp = null;
        /// <summary>
        /// Last text that RegExTest finished on. restore writes it back when input is rejected.
        /// </summary>
        string oldText = String.Empty;
        object oldToolTip = null;
        /// <summary>
        /// Set only when a pattern fails to compile while RegexpError is empty. It lets
        /// setRegexpError put back the saved tooltip once both patterns compile again.
        /// </summary>
        bool haveError = false;
        Brush oldBackGround = null;
        /// <summary>
        /// One static instance is shared by every control. MarkClearError compares errors with it
        /// by reference, so no other instance may be used for this purpose.
        /// </summary>
        private static RRegexTexBoxInnerInputException InnerException = new RRegexTexBoxInnerInputException();
        string _okRegExpError = null;
        string _notOkRegExpError = null;
        /// <summary>
        /// Error tooltip that _setToolTip builds on its first call only. Later changes to the
        /// pattern errors do not rebuild it.
        /// </summary>
        object _toolTip = null;
        /// <summary>
        /// Tooltip that was in place before this control showed its own error text. It is restored
        /// when the input becomes correct again.
        /// </summary>
        object _toolTipInner = null;
        /// <summary>
        /// Last tooltip taken from an outside validation error. It is kept so that tooltip is not
        /// mistaken for a user tooltip and saved into _toolTipInner.
        /// </summary>
        object _toolTipInnerError = null;
        /// <summary>
        /// While false, OnTextChanged skips validation. RegExTest lowers it so the Text assignment
        /// made by restore does not validate again.
        /// </summary>
        internal Boolean chan = true;
        /// <summary>
        /// While false, the IsReplace logic in OnPreviewKeyDown and the collapsing step in
        /// OnSelectionChanged are skipped. This keeps the control's own caret moves from
        /// re-entering them.
        /// </summary>
        Boolean selectionChang = true;


        public static readonly DependencyProperty RegexpErrorProperty =
            DependencyProperty.Register("RegexpError", typeof (string), typeof (RRegexTextBox),
                                        new UIPropertyMetadata(String.Empty));

        public static readonly DependencyProperty RegexpErrorBackgroundColorProperty =
            DependencyProperty.Register("RegexpErrorBackgroundColor", typeof (Brush), typeof (RRegexTextBox),
                                        new UIPropertyMetadata(Brushes.Red));

        /// <summary>
        /// Two-way by default, so a bound source receives the accepted text. Setting Value from
        /// code does not write it back into Text here.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof (string), typeof (RRegexTextBox),
                                        new FrameworkPropertyMetadata(String.Empty,
                                                                      FrameworkPropertyMetadataOptions.
                                                                          BindsTwoWayByDefault, OnValueChanged));

        public static readonly DependencyProperty IsCorrectProperty =
            DependencyProperty.Register("IsCorrect", typeof (bool), typeof (RRegexTextBox),
                                        new FrameworkPropertyMetadata(false,
                                                                      FrameworkPropertyMetadataOptions.
                                                                          BindsTwoWayByDefault));

        public static readonly DependencyProperty EnableIncorrectInputProperty =
            DependencyProperty.Register("EnableIncorrectInput", typeof (bool), typeof (RRegexTextBox),
                                        new FrameworkPropertyMetadata(false,
                                                                      FrameworkPropertyMetadataOptions.
                                                                          BindsTwoWayByDefault));

        /// <summary>
        /// When false, an empty Text counts as correct without running either pattern.
        /// </summary>
        public static readonly DependencyProperty CheckEmptyValueByRegexpProperty =
            DependencyProperty.Register("CheckEmptyValueByRegexp", typeof (bool), typeof (RRegexTextBox),
                                        new FrameworkPropertyMetadata(true,
                                                                      FrameworkPropertyMetadataOptions.
                                                                          BindsTwoWayByDefault));

        public static readonly DependencyProperty IsReplaceProperty =
            DependencyProperty.Register("IsReplace", typeof (bool), typeof (RRegexTextBox),
                                        new FrameworkPropertyMetadata(false));


        public static readonly DependencyProperty IsCanAllSelectedProperty =
            DependencyProperty.Register("IsCanAllSelected", typeof (bool), typeof (RRegexTextBox),
                                        new FrameworkPropertyMetadata(true));

        public RRegexTextBox()
        {
            // Pasting runs before the default paste and always cancels it. Text is only changed by
            // that handler.
            DataObject.AddPastingHandler(this, Pasting);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The error template dictionary is loaded from the QUARATOR.Core assembly and merged
            // into this control's own resources on every template application.
            Uri uri = new Uri("/QUARATOR.Core;component/Resources/ErrorTemplate.xaml", UriKind.Relative);
            ResourceDictionary dictionary = new ResourceDictionary();
            dictionary.Source = uri;
            Resources.MergedDictionaries.Add(dictionary);
        }

        private static void OnTestRegExpChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // If a new pattern fails to compile, the previous compiled Regex is kept and only the
            // error text changes.
            var treb = d as RRegexTextBox;
            try {
                // NewValue.ToString() means a null pattern throws here. That exception is reported
                // the same way as a malformed pattern.
                treb._testRegExp = new Regex(e.NewValue.ToString());
                treb._okRegExpError = null;
            } catch( Exception exc ) {
                // The old tooltip is saved only if no error is shown yet. This way a second
                // failure does not overwrite the saved tooltip with the error text.
                if(String.IsNullOrEmpty(treb.RegexpError)) {
                    treb.haveError = true;
                    treb.oldBackGround = treb.Background;
                    treb.oldToolTip = treb.ToolTip;
                    treb.ToolTip = exc.Message;
                }
                treb._okRegExpError = "Ошибка задания регулярного выражения Проверки по совпадению OkRegExp \n" + exc.Message;
            }
            // Either pattern's callback goes through setRegexpError, so RegexpError always
            // reflects both patterns together.
            treb.setRegexpError();
        }

        public string NotOkRegExp
        {
            get { return ( string ) GetValue(NotOkRegExpProperty); }
            set { SetValue(NotOkRegExpProperty, value); }
        }

        private static void OnUnTestRegExpChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var treb = d as RRegexTextBox;
            try {
                treb._unTestRegExp = new Regex(e.NewValue.ToString());
                treb._notOkRegExpError = null;
            } catch( Exception exc ) {
                if(String.IsNullOrEmpty(treb.RegexpError)) {
                    treb.haveError = true;
                    treb.oldBackGround = treb.Background;
                    treb.oldToolTip = treb.ToolTip;
                }
                treb._notOkRegExpError = "Ошибка задания регулюхи для поиска по НЕ совпадению NotOkRegExp \n" + exc.Message;
            }
            treb.setRegexpError();
        }

        private void setRegexpError()
        {
            // If either pattern has an error, both messages are joined with a newline and shown as
            // the tooltip. For example, only an OkRegExp failure gives a leading empty line
            // followed by that message.
            if ((!String.IsNullOrEmpty(_notOkRegExpError)) || (!String.IsNullOrEmpty(_okRegExpError)))
            {
                RegexpError = _notOkRegExpError + "\n" + _okRegExpError;
                ToolTip = RegexpError;
            }
            else if (haveError)
            {
                ToolTip = oldToolTip;
                RegexpError = null;
                haveError = false;
            }
        }

        public string RegexpError
        { 
            get { return (string)GetValue(RegexpErrorProperty); }
            set { SetValue(RegexpErrorProperty, value); }
          }

        public System.Windows.Media.Brush RegexpErrorBackgroundColor
        {
            get { return (System.Windows.Media.Brush)GetValue(RegexpErrorBackgroundColorProperty); }
            set { SetValue(RegexpErrorBackgroundColorProperty, value); }
        }

        /// <summary>
        /// Second name for the same value. Reading or writing it goes straight through
        /// RegexpErrorBackgroundColor.
        /// </summary>
        public System.Windows.Media.Brush RegexpErrorBacgroundColor
        {
            get { return RegexpErrorBackgroundColor; }
            set { RegexpErrorBackgroundColor = value; }
        }

        public string Value
        {
            get { return (string)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        protected static void OnValueChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            // Forwards to the instance overload so derived classes can react to Value changes by
            // overriding it.
            RRegexTextBox textBox = dependencyObject as RRegexTextBox;
            textBox.OnValueChanged(e);
        }

        protected virtual void OnValueChanged(DependencyPropertyChangedEventArgs e)
        {
        }

        public bool IsCorrect
        {
            get { return (bool)GetValue(IsCorrectProperty); }
            set { SetValue(IsCorrectProperty, value); }
        }

        public bool EnableIncorrectInput
        {
            get { return (bool)GetValue(EnableIncorrectInputProperty); }
            set { SetValue(EnableIncorrectInputProperty, value); }
        }

        public bool CheckEmptyValueByRegexp
        {
            get { return (bool)GetValue(CheckEmptyValueByRegexpProperty); }
            set { SetValue(CheckEmptyValueByRegexpProperty, value); }
        }

        public bool IsReplace
        {
            get { return (bool)GetValue(IsReplaceProperty); }
            set { SetValue(IsReplaceProperty, value); }
        }
        /// <summary>
        /// Возможность выделенить всю строку при вводе и переходе в поле редактирования
        /// для ввода IP адресов желательно поставить в false
        /// </summary>
        public bool IsCanAllSelected
        {
            get { return (bool)GetValue(IsCanAllSelectedProperty); }
            set { SetValue(IsCanAllSelectedProperty, value); }
        }

        public static readonly DependencyProperty OkRegExpProperty =
            DependencyProperty.Register("OkRegExp", typeof(string), typeof(RRegexTextBox),
                new UIPropertyMetadata(String.Empty, OnTestRegExpChanged));

        public string OkRegExp

        {
            get { return (string)GetValue(OkRegExpProperty); }
            set { SetValue(OkRegExpProperty, value); }
        }


              public static readonly DependencyProperty NotOkRegExpProperty =
            DependencyProperty.Register("NotOkRegExp", typeof(string), typeof(RRegexTextBox),
                new UIPropertyMetadata(String.Empty, OnUnTestRegExpChanged));

        /// <summary>
        /// The tooltip text is fixed at the first call. A pattern error that appears later is not
        /// added to this cached text.
        /// </summary>
        private void _setToolTip()
        {
            if (_toolTip == null)
            {
                _toolTip = _getErrorString();
            }
        }

      
        private string _getErrorString()
        {
            StringBuilder sb = new StringBuilder();
            // With no pattern errors, the generic input error message of InnerException is used.
            // Otherwise each pattern error goes on its own line.
            string toolTip = InnerException.Message;
            if (!String.IsNullOrEmpty(_okRegExpError))
            {
                sb.AppendLine( _okRegExpError);
                
            }
            if (!String.IsNullOrEmpty(_notOkRegExpError))
            {
                sb.AppendLine(_notOkRegExpError);

            }
            if (sb.Length > 0)
            {
                toolTip = sb.ToString();
            }
            return toolTip;
        }

        protected void MarkClearError()
        {
            _setToolTip();
            // Errors made by this control carry InnerException. The filter keeps only errors from
            // other sources, so they survive the clearing below.
            var errors = Validation.GetErrors(this);
            List<ValidationError> l = null;
            if (errors.Count > 0)
            {
                l = errors.Where(e => (e.Exception != InnerException)).ToList();
            }

            // The IsCorrect value set by OnTextChanged just before this call decides whether
            // errors are cleared or marked.
            if (IsCorrect)
            {
                // clear existing error
                var tbe = GetBindingExpression(TextProperty);
                if (tbe != null)
                {
                    // ClearInvalid removes every error on the binding, including the outside ones.
                    // That is why the filtered list l is marked again afterwards.
                    Validation.ClearInvalid(tbe);
                }
                tbe = GetBindingExpression(ValueProperty);
                if (tbe != null)
                {
                    Validation.ClearInvalid(tbe);
                }
                if (l != null && l.Count > 0)
                {
                    // add other error markers
                    BindingExpression bt = GetBindingExpression(TextProperty);
                    BindingExpression bv = GetBindingExpression(ValueProperty);
                    foreach (ValidationError ve in l)
                    {
                        if (bt != null)
                        {
                            Validation.MarkInvalid(bt, ve);
                        }
                        if (bv != null)
                        {
                            Validation.MarkInvalid(bv, ve);
                        }
                    }
                    // The current tooltip is saved as the user's own only if it is not this
                    // control's error text.
                    if (ToolTip != _toolTip)
                    {
                        _toolTipInner = ToolTip;
                    }
                    // The first outside error is shown as the tooltip, and it is remembered so the
                    // invalid branch does not save it as the user's tooltip.
                    ToolTip = l[0].ErrorContent;
                    _toolTipInnerError = ToolTip;
                }
                else
                {
                    // With no outside errors, the tooltip from before the error comes back.
                    ToolTip = _toolTipInner;
                }
            }
            else
            {
                // The message is rebuilt here, but the tooltip shown below is the cached _toolTip.
                string toolTip =_getErrorString();
                {
                    var tbe = GetBindingExpression(TextProperty);
                    {
                        var rule = new DataErrorValidationRule();
                        {
                            ValidationError error;
                            if (tbe != null)
                            {
                                // The rule object only satisfies the ValidationError constructor.
                                // Passing InnerException as the exception is what lets the valid
                                // branch recognize and drop this error later.
                                error = new ValidationError(rule, tbe, toolTip, InnerException);

                                Validation.MarkInvalid(tbe, error);
                            }
                            tbe = GetBindingExpression(ValueProperty);
                            {
                                ValidationError error2;
                                if (tbe != null)
                                {
                                    error2 = new ValidationError(rule, tbe, toolTip, InnerException);

                                    Validation.MarkInvalid(tbe, error2);
                                }
                                // The tooltip from before the error is saved unless it is already
                                // this control's error text or an outside error text, so repeated
                                // failures do not lose it.
                                if ((ToolTip != _toolTip)&&(ToolTip != _toolTipInnerError))
                                {
                                    _toolTipInner = ToolTip;
                                }
                                ToolTip = _toolTip;
                            }
                        }
                    }
                }
            }
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            // When chan is false, the change was made by restore, so validation is skipped and
            // only the base handler runs.
            if (chan)
            {
                if (RegExTest())
                {
                    IsCorrect = true;
                    // Value follows Text only for accepted input; rejected input empties Value
                    // unless EnableIncorrectInput lets the wrong text through or the restored text passes.
                    Value = Text;
                }
                else
                {
                    // When wrong input is allowed, the rejected text stays in the box and goes to
                    // Value, marked incorrect.
                    if (EnableIncorrectInput)
                    {
                        IsCorrect = false;
                        Value = Text;
                    }
                    else
                    {
                        // restore has already put oldText back, so it is checked again. For
                        // example, with OkRegExp ^\d*$ and old text "12", typing "12a" restores
                        // "12", which passes, so Value becomes "12". If the restored text fails
                        // too, IsCorrect is false and Value is emptied.
                        bool restoredOk = ((CheckEmptyValueByRegexp == false) && String.IsNullOrEmpty(Text)) || RegExTestString(Text);
                        IsCorrect = restoredOk;
                        Value = restoredOk ? Text : String.Empty;
                    }
                }

                MarkClearError();
            }
            base.OnTextChanged(e);
        }
         /// <summary>
         /// Проверка строки регуляркой
         /// </summary>
        /// <param name="str"></param>
         /// <returns></returns>
        protected Boolean RegExTestString(String str) {
            Boolean ok = true;
            if ((_testRegExp != null)&&(!_testRegExp.IsMatch(str)))
            {
                ok = false;
            }
            else if ((_unTestRegExp != null)&&(_unTestRegExp.IsMatch(str) ))
            {
                ok = false;
            }
  
            return ok;
        }

        /// <summary>
        ///Проверка введенного текста регуляркой
        /// </summary>
        internal bool RegExTest()
        {
            // chan is lowered before restore can assign Text, so the nested OnTextChanged does not
            // validate again.
            chan = false;

            // An empty value passes without the patterns only when CheckEmptyValueByRegexp is
            // false. Otherwise the empty string must satisfy the patterns like any other text.
            Boolean ok = (CheckEmptyValueByRegexp == false) && (String.IsNullOrEmpty(Text)); //если пустое значение проверять не требуется и значение равно "" то возвращаем истину 

            if (ok == false)  { ok = RegExTestString(Text);
            }

            if ((ok == false) &&((EnableIncorrectInput==false)))// не допускается ввод не по регуляркам, то возвращаем старое значение (которое было до ввода)
            {
                restore();
            }

            chan = true;
            // oldText is updated after any restore. It therefore holds the restored text when
            // input was rejected, or the new text when it was accepted or allowed.
            oldText = Text;
            return ok;
        }

        /// <summary>
        /// The caret is moved back because writing oldText resets the caret. For example, "123"
        /// with "a" typed at the start becomes "a123" with the caret at 1, and after restoring
        /// "123" the caret goes to 0.
        /// </summary>
        private void restore()
        {
            // selectionChang is lowered so the caret moves below do not trigger the IsReplace
            // collapsing in OnSelectionChanged.
            selectionChang = false;
            int selectionStart = SelectionStart;
            Text = oldText;
            if (Text.Length > selectionStart)
            {// при удалении точки и т.п. нечего будет выделить  нужно вернуть таке номер как и до выделения
                if (selectionStart > 0)
                { SelectionStart = selectionStart - 1; }
            }
            else //если в результате бреда пользователя длина строки сократилась то подводим курср к ближайшему возможному месту
            {
                // If the restored text is not longer than the old caret position, the caret goes
                // to the end of the text.
                SelectionStart = Text.Length;
            }

            selectionChang = true;
        }


        internal static void Pasting(object sender, DataObjectPastingEventArgs e)
        {
            // Проверяем, как процедура вставки передает управление обработчику.
            RRegexTextBox t = sender as RRegexTextBox;
            // sender is the control the handler was registered on in the constructor. Data that is
            // not a string is never inserted.
            if (t != null && e.DataObject.GetDataPresent(typeof (String)))
            { // Если вставляемый элемент - строка, то...
                String strInsStr = e.DataObject.GetData(typeof (String)).ToString();
                // Получаем строку, которая должна появиться в элементе управления.
                int textLen = t.Text.Length;
                // The new string is built by putting the clipboard text in place of the current
                // selection. For example, "1234" with start 1 and length 2, pasting "9", gives
                // "194" with the caret at 2.
                String strBeforeIns = t.SelectionStart <= textLen
                                          ? t.Text.Substring(0, t.SelectionStart)
                                          : String.Empty;
                String strAfterIns = (t.SelectionStart + t.SelectionLength) <= textLen
                                         ? t.Text.Substring(t.SelectionStart + t.SelectionLength)
                                         : String.Empty;
                // The paste check uses RegExTestString only. It ignores CheckEmptyValueByRegexp
                // and EnableIncorrectInput, so a paste that fails the patterns is dropped even
                // when wrong typing would be allowed.
                String strNew = strBeforeIns + strInsStr + strAfterIns;
                // Проверяем, удовлетворяет ли строка, которая должна появиться в элементе
                // управления, регулярному выражению, связанному с этим элементом.
                if (t.RegExTestString(strNew))
                {
                    // Удовлетворяет, вставку делаем.
                    int newPos = t.SelectionStart + strInsStr.Length;
                    // Assigning Text fires OnTextChanged, which runs the full check again and
                    // updates Value, IsCorrect and the error marks.
                    t.Text = strNew;
                    t.SelectionStart = newPos;
                }
                // Стандартную процедуру вставки в любом случае отменяем.
                e.CancelCommand();
            }
            else
            {
                // Если же вставляемый элемент - не строка, то вставку не делаем.
                e.CancelCommand();
            }
        }

        

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            var tb = this as TextBox;
            // In IsReplace mode, each key is handled with one character selected, so a typed
            // character overwrites that character instead of being inserted.
            if ((selectionChang == true)&&(IsReplace)) {

                if (tb.IsReadOnly)
                {
                    e.Handled = true;
                }
                selectionChang = false;
                // Backspace and Delete are swallowed so the text length cannot shrink in overwrite
                // mode.
                if (e.Key == Key.Back) // патологическая ситуация с удалением - запрещаем удаления 
                {
                    e.Handled = true;
                }
                if (e.Key == Key.Left)
                {
                    int place = tb.SelectionStart;
                    // The caret moves one place left but not below 0, and that character is
                    // selected. For example, start 2 in "abc" selects "b".
                    Left(ref place);
                    tb.SelectionStart = place;

                    tb.SelectionLength = 1;
                    e.Handled = true;
                }
                if (e.Key == Key.Right)
                {
                    int place = tb.SelectionStart;
                    // The caret moves one place right but never past the last character. For
                    // example, start 2 in "abc" stays at 2.
                    Right(ref place);
                    tb.SelectionStart = place;
                    
                    e.Handled = true;
                }
                if (e.Key == Key.Delete)
                {
                    e.Handled = true;
                }
               
                // This runs for every key, including typed characters, so one character is always
                // selected for the next overwrite.
                tb.SelectionLength = 1;
                selectionChang = true;
            }

            // The base handler still runs when e.Handled is true, because only routing to later
            // handlers is affected by that flag.
            base.OnPreviewKeyDown(e);
        }
        protected override void OnSelectionChanged(RoutedEventArgs e)
        {
            if ((IsReplace)) {
                // проблемы со вставкой символов
                var tb = this;
                if (tb != null) {
                    // A caret at the end of the text is pulled back onto the last character. An
                    // empty selection is then widened to one character. For example, the caret at
                    // 3 in "abc" selects "c".
                    if ((tb.SelectionStart > 0) && (tb.SelectionStart == tb.Text.Length) && (tb.Text.Length > 0))
                    {
                        tb.SelectionStart = tb.Text.Length - 1;
                    }
                    if ((tb.SelectionLength < 1) && (tb.SelectionStart < tb.Text.Length))
                    {
                        tb.SelectionLength = 1;
                    }

                }

            }


            // When IsCanAllSelected is false, SelectionStart is assigned to itself with
            // selectionChang lowered. This keeps the nested selection change from running this
            // block again.
            if ((selectionChang == true)&&(IsReplace)&&(IsCanAllSelected==false))
                {

                selectionChang = false;
                SelectionStart = SelectionStart; //сбрасывает выделение
                e.Handled = true;
                selectionChang = true;
                }

            
            base.OnSelectionChanged(e);
        }
        /// <summary>
        /// Уменьшает переменную place не меньше ч 0 для реализации нового функционала ввода (выделение одного символа
        /// и изменение линией)
        /// </summary>
        public void Left(ref int place)
        {
            // place is never reduced below zero, so the start of the text is a hard stop.
            if (place > 0) {place = place - 1;}
        }
        /// <summary>
        /// Обеспечивает неразделимость выделения символа с его правой позицией. не увеличивает переменную
        /// place за пределы строки string. для реализации нового функционала ввода (выделение одного символа
        /// и изменение линией)
        /// </summary>
        public void Right(ref int place) {
            // Text of length 0 or 1 leaves place unchanged. Otherwise place stops at Text.Length -
            // 1, so the last character can still be selected with length 1.
            if ((Text.Length > 1) && (place <  Text.Length -1))
            {
                place = place + 1;
            }
        }
    }
}
