using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml;
using System.Xml.Linq;
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.Highlighting;
using ICSharpCode.AvalonEdit.Highlighting.Xshd;

namespace QUARATOR.Controls.Xaml
{
    /// <summary>
    /// Text editor of the SQL, log and condition screens: the syntax editor with word look-up
    /// under the mouse and syntax definitions extended by a list of highlighted words.
    /// </summary>
    public class RTextEditor : TextEditor
    {
        /// <summary>Offset of the text under the mouse, -1 while the mouse is off the text.</summary>
        public int OffsetUnderMouse { get; set; }

        public RTextEditor()
        {
            OffsetUnderMouse = -1;
            TextChanged += (sender, e) => BoundText = Text;
        }

        public static readonly DependencyProperty BoundTextProperty =
            DependencyProperty.Register("BoundText", typeof(string), typeof(RTextEditor),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnBoundTextChanged));

        /// <summary>The text as a bindable value: a model's text shown and edited in the editor.</summary>
        public string BoundText
        {
            get { return (string)GetValue(BoundTextProperty); }
            set { SetValue(BoundTextProperty, value); }
        }

        private static void OnBoundTextChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            RTextEditor editor = (RTextEditor)sender;
            string text = (string)e.NewValue ?? string.Empty;
            if (editor.Text != text)
                editor.Text = text;
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            OffsetUnderMouse = -1;
        }

        /// <summary>The word (letters, digits, '_' and '.') at the text under the mouse, else empty.</summary>
        public string WordUnderCursor
        {
            get { return WordAt(Text, OffsetUnderMouse); }
        }

        /// <summary>The word of the text that holds the offset or ends at it; empty where there is none.</summary>
        public static string WordAt(string text, int offset)
        {
            if (string.IsNullOrEmpty(text) || offset < 0 || offset > text.Length)
                return string.Empty;
            int start = offset;
            while (start > 0 && IsWordChar(text[start - 1]))
                start--;
            int end = offset;
            while (end < text.Length && IsWordChar(text[end]))
                end++;
            return text.Substring(start, end - start);
        }

        static bool IsWordChar(char c)
        {
            return char.IsLetterOrDigit(c) || c == '_' || c == '.';
        }

        /// <summary>
        /// Reads the syntax definition rulesBase (XSHD text) and adds to its main rule set the
        /// words of wordList, painted with the brush's colour.
        /// </summary>
        public static IHighlightingDefinition HighlightingDefinition(string rulesBase, Brush brush, List<string> wordList)
        {
            XDocument document = XDocument.Parse(rulesBase);
            XNamespace ns = document.Root.Name.Namespace;
            XElement ruleSet = document.Root.Elements(ns + "RuleSet").FirstOrDefault(r => r.Attribute("name") == null)
                ?? document.Root.Elements(ns + "RuleSet").FirstOrDefault();
            if (ruleSet == null)
            {
                ruleSet = new XElement(ns + "RuleSet");
                document.Root.Add(ruleSet);
            }
            List<string> words = wordList == null ? new List<string>() : wordList.Where(w => !string.IsNullOrEmpty(w)).Distinct().ToList();
            if (words.Count > 0)
            {
                SolidColorBrush solid = brush as SolidColorBrush;
                XElement keywords = new XElement(ns + "Keywords");
                if (solid != null)
                    keywords.SetAttributeValue("foreground", solid.Color.ToString());
                foreach (string word in words)
                    keywords.Add(new XElement(ns + "Word", word));
                ruleSet.Add(keywords);
            }
            using (XmlReader reader = document.CreateReader())
                return HighlightingLoader.Load(reader, HighlightingManager.Instance);
        }
    }
}
