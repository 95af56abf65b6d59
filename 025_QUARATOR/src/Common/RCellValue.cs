/*
 * Holds one cell's display data (name, text, width, format, value type, visibility and an error
 * flag), set through several constructors that each fill a different subset. ToString returns only
 * Text, so a cell can be shown wherever a string is expected.
 */
using System;

namespace QUARATOR.Common {
    public class RCellValue {
        public bool HasError { get; set; }
        public Int32 Wigth { get; set; }
        private String _name;
        public String Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }
        public String Text { get; set; }
        public String Format { get; set; }
        public Type Type { get; set; }
        /// <summary>
        /// Cells start visible, and no constructor changes this; only the Visible setter does.
        /// </summary>
        private bool _visible=true;
        public bool Visible
        {
            get {
                return _visible ;
            }
            set {
                _visible = value;
            }
        }
        private RCellValue() { }
        /// <summary>
        /// Only this constructor sets Type to string. The others leave Type null unless a type is
        /// passed, and leave Name null unless a name is passed.
        /// </summary>
        public RCellValue(String name,String text, Int32 wigth, String format = null)
            : this() {
                Name = name;
                Text = text;
                Wigth = wigth;
                Format = format;
                Type = typeof (string);
        }       
        public RCellValue(String name, String text, Type type)
            : this() {
            Name = name;
            Text = text;
            Type = type;
        }
        public RCellValue(String text, Int32 wigth)
            : this() {
                Text = text;
                Wigth = wigth;
        }

        public RCellValue(String text, Type type)
            : this(){
            Text = text;
            Type = type;
        }
        public RCellValue(String text, Type type, Int32 wigth)
            : this() {
            Text = text;
            Type = type;
            Wigth = wigth;
        }
        public override string ToString() {
            return Text;
        }
    }

}
