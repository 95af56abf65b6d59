/*
 * Holds a named WPF Style stored as XAML text and tied to a setting through SettingID. Xaml and
 * NewStyle stay in step: reading Xaml re-serializes the live Style when there is one, and reading
 * NewStyle parses the stored text on first use. SetStyleForSave compares an element's current
 * property values with the setters of OldStyle and keeps only the values that differ. It also sets
 * IsChanged when those values differ from the previously held NewStyle. Clone copies both styles
 * through a XAML round trip, so the copy does not share Style objects with the source.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using QUARATOR.Common;
using System.Windows.Markup;
using QUARATOR.View.Core;

namespace QUARATOR.Controls.Xaml.Settings
{
    [RSavedProcedure("Setting.Save_Element_Setting")]
    [RDeleteProcedure("Setting.Delete_Element_Setting")]
    public class RStyle : RBaseObject
    {
        [RSavedProperty("P24XAID", "")]
        public decimal ID { get; set; }
        [RSavedProperty("P24XNAM", "XNAM", DeleteName="XNAM")]
        public string Name { get; set; }
        [RSavedProperty("P24SGID", "SGID", DeleteName="SGID")]
        public decimal SettingID { get; set; }
        [RSavedProperty("X10XDOC", "XDOC")]
        public string Xaml { get { if (newStyle != null) xaml = XamlWriter.Save(newStyle); return xaml; } set { xaml = value; } }
        [RSavedProperty("P24COMM", "COMM")]
        public string Comment { get { if (comment == null) comment = "RStyle"; return comment; } set { comment = value; } }
        [RSavedProperty("", "USER_")]
        public string User { get { return Environment.MachineName; } }
        
        
        /// <summary>
        /// Only SetStyleForSave writes this flag.
        /// </summary>
        public bool IsChanged;
        
        private string xaml;
        private string comment;
        private Style newStyle;
        public Style NewStyle { 
            get {
                   // Parsing is lazy; if the text is not a Style, `as` gives null and the parse is
                   // tried again on the next read.
                   if (newStyle == null && !string.IsNullOrEmpty(Xaml))
                     newStyle = XamlReader.Parse(Xaml) as Style; 
                   return newStyle; 
                } 
            set {
                    Xaml = XamlWriter.Save(value); 
                    newStyle = value; 
                } 
        }
        public Style OldStyle {get; set;}

        public RStyle()
        {
        }

        public RStyle(string Name, Style OldStyle)
        {
            this.Name = Name;
            this.OldStyle = OldStyle;
            this.New = true;
        }
        public override string ToString()
        {
            string setter = "";

            // NewStyle must be non-null here; each setter is listed as Property=Value; inside the
            // angle brackets.
            foreach (Setter item in NewStyle.Setters)
                setter += item.Property.Name + "=" + item.Value.ToString() + ";";
            return "Name=" + Name + " Changed=" + Changed.ToString() + " style.Setters=<"+setter+">";
        }

        /// <summary>
        /// Производит выбор, записаных в стиль новых значений
        /// Используется для записи сохраняемого стиля
        /// В стиль записываются те и только те настройки свойств, которые отличаются от указаных атрибутом OldStyle этого объекта
        /// </summary>
        /// <param name="Element">Объект у которого берут параметры для выборки</param>
        public void SetStyleForSave(FrameworkElement Element)
        {
            // FindSetter below enumerates NewStyle, so it must not be null; assigning through the
            // property also writes Xaml.
            if (NewStyle == null)
                NewStyle = new Style();

            Style TmpStyle = new Style();
            Type typeElement = Element.GetType();

            IsChanged = false;
            // OldStyle must be set, and every setter's property name must match a public CLR
            // property with a getter on the element's type.
            foreach (Setter setter in OldStyle.Setters)
            {
                DependencyProperty depProp = Helper.FindDependencyProperty(Element, setter.Property.Name);
                var GetMethod = typeElement.GetProperty(setter.Property.Name).GetGetMethod();
                var value = GetMethod.Invoke(Element, null);
                // If OldStyle has Width=100 and the element now has 120, then Width=120 goes into
                // the new style; if it is still 100, nothing is added.
                if (!Helper.IsEquals(setter.Value, value))
                    TmpStyle.Setters.Add(new Setter(depProp, value));

                // IsChanged - признак того что сохраняемый стиль содержит что либо отличное от загруженного, иначе
                // устанавливать его нет смысла
                if (!IsChanged)
                {
                    // IsChanged becomes true as soon as a current value differs from NewStyle, or
                    // NewStyle has no setter for that property, even when the value equals
                    // OldStyle.
                    Setter CurSetter = FindSetter(NewStyle, setter.Property.Name);
                    if (CurSetter != null)
                    {
                        if (!object.Equals(CurSetter.Value, value))
                            IsChanged = true;
                    }
                    else IsChanged = true;;
                }
            }
            // Assigning through the property replaces the previous NewStyle and serializes
            // TmpStyle into Xaml.
            NewStyle = TmpStyle;
        }

        public RStyle Clone()
        {
            RStyle _New = new RStyle();
            _New.SettingID = SettingID;
            _New.ID = ID;
            _New.Name = Name;
            _New.Xaml = Xaml;
            // The clone parses the text itself and so gets its own Style object.
            if(!string.IsNullOrEmpty(Xaml))
                _New.NewStyle = XamlReader.Parse(Xaml) as Style;
            if(OldStyle != null)
            {
                // A save-and-parse round trip gives a deep copy of OldStyle.
                var str = XamlWriter.Save(OldStyle);
                _New.OldStyle = XamlReader.Parse(str) as Style;
            }

            return _New;
        }

        private Setter FindSetter(Style style, string SetterName)
        {
            foreach (Setter s in style.Setters)
            {
                if (s.Property.Name == SetterName)
                    return s;
            }
            return null;
        }

        /// <summary>
        /// The loop stops at the first match because removing from Setters invalidates the foreach
        /// enumerator; later setters with the same name stay.
        /// </summary>
        private void DeleteSetter(Style style, string SetterName)
        {
            foreach (Setter s in style.Setters)
            {
                if (s.Property.Name == SetterName)
                {
                    style.Setters.Remove(s);
                    break;
                }
            }
        }
    }
}
