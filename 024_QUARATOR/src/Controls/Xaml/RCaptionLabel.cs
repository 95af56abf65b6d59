/*
 * A WPF caption label whose Text dependency property drives what it shows. Each change to Text
 * goes through TextPropertyChanged, which first rewrites the label's Content from Text and then
 * raises TextChanged with the new and old strings. The text is trimmed, given a trailing colon if
 * it lacks one, and given an upper-case first character. Content and HorizontalAlignment are
 * redeclared as read-only, non-browsable getters, so the caption is set through Text.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace QUARATOR.Controls.Xaml {
    /// <summary>
    /// Вартика заговловка для контролов - отдельный элемент, чтобы работал биндинг через Text для привязанных полей и элементов.
    /// </summary>
    [System.Windows.Markup.ContentProperty("Text")]
    public class RCaptionLabel : RLabel {

        /// <summary>
        /// The default is an empty string, and AffectsRender re-renders the label on every change.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(RCaptionLabel), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(TextPropertyChanged)));

        /// <summary>
        /// Content is refreshed before subscribers are notified, so handlers already see the
        /// formatted caption.
        /// </summary>
        protected static void TextPropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs arg) {
            RCaptionLabel c = (RCaptionLabel)o;
            c._SetContent();
            if (c.TextChangedEvent != null)
                c.TextChangedEvent(c, new TextChangedEventArgs((string)arg.NewValue, (string)arg.OldValue));
        }
        
        public string Text {
            get {
                return (string)GetValue(TextProperty);
            }
            set {
                SetValue(TextProperty, value);
            }
        }

        /// <summary>
        /// This is the backing delegate; the public TextChanged accessors lock on the instance
        /// while adding or removing handlers.
        /// </summary>
        private event EventHandler<TextChangedEventArgs> TextChangedEvent;
        public event EventHandler<TextChangedEventArgs> TextChanged {
            add {
                lock (this) {
                    TextChangedEvent += value;
                    
                }
            }

            remove {
                lock (this) {
                    TextChangedEvent -= value;
                }
            }
        }
        public class TextChangedEventArgs : EventArgs {

            public TextChangedEventArgs(string newValue, string oldValue) {
                OldValue = oldValue;
                NewValue = newValue;
            }
            public string NewValue {
                get;
                private set;
            }
            public string OldValue {
                get;
                private set;
            }
        }

        /// <summary>
        /// This is a reentrancy guard: while it is false, nested _SetContent calls do nothing.
        /// </summary>
        bool _isCanChange = true;

        /// <summary>
        /// For example, "  name " becomes "Name:". Empty or whitespace-only text goes to Content
        /// unchanged, and any exception while formatting is swallowed, leaving Content as it was.
        /// </summary>
        private void _SetContent() {
            lock (this) {
                if (this._isCanChange) {
                    this._isCanChange = false;
                    try {
                        string v = (string)GetValue(TextProperty);
                        if (v != null && v.Trim() != "") {
                            v = v.Trim();
                            // This is the last character of the trimmed text, checked for an
                            // existing colon.
                            string n = v.Substring(v.Length - 1, 1);
                            if (n != ":")
                                v += ":";
                            string t = v.Substring(0, 1).ToUpper();
                            v = v.Remove(0, 1);
                            v = t + v;
                        }
                        base.Content = v;
                    } catch (Exception) {
                    } finally {
                        this._isCanChange = true;
                    }
                }
            }
        }

        [System.ComponentModel.ReadOnly(true), System.ComponentModel.Browsable(false)]
        new public object Content {get{ return base.Content;}}
        [System.ComponentModel.ReadOnly(true), System.ComponentModel.Browsable(false)]
        new public HorizontalAlignment HorizontalAlignment { get { return base.HorizontalAlignment;} }
    }
}
