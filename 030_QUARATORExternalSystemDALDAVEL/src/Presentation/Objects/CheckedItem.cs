/*
 * Holds a named item with an editable flag, a checked state and an optional decimal ID; only the
 * checked state can change after construction.
 */
namespace QUARATOR.ExternalSystem.DALDAVEL.Presentation.Objects
{
    public class CheckedItem
    {
        private string _name;
        private bool _editable;
        private bool _checked;
        private decimal _id;
        /// <summary>
        /// Shared base for the public constructors. Through chaining, Checked stays false and ID
        /// stays zero unless a later constructor sets them.
        /// </summary>
        private CheckedItem(string name, bool editable)
        {
            _name = name;
            _editable = editable;
        }

        public CheckedItem(string name, bool editable, bool value)
            : this(name, editable)
        {
            _checked = value;
        }

        public CheckedItem(string name, bool editable, bool value, decimal id)
            : this(name, editable, value)
        {
            _id = id;
        }

        public bool Checked       { get { return _checked; } set { _checked = value; } }
        public string Name        { get { return _name; } }
        public bool Editable      { get { return _editable; } }
        public decimal ID         { get { return _id; } }
    }
}
