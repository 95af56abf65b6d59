/*
 * Plain data holder that pairs a name and an item with an index path, a WPF control and a sequence
 * of further entries of the same type. No member checks or links the others.
 */
namespace QUARATOR.Controls.Xaml
{
    public class RFindObjectData
    {
        private string _name = null;
        private object _item = null;
        private System.Collections.Generic.IList<int> _path;

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        public object Item
        {
            get { return _item; }
            set { _item = value; }
        }
        public System.Collections.Generic.IList<int> Path
        {
            get { return _path; }
            set { _path = value; }
        }

        public System.Windows.FrameworkElement Control { get; set; }

        public System.Collections.Generic.IEnumerable<RFindObjectData> Path2 { get; set; }

        /// <summary>
        /// When Item implements IName, its Name replaces the stored one. The result is that name, a
        /// space and the control's text, so a null Control gives "name ".
        /// </summary>
        public override string ToString()
        {
            string name = Name;
            if (Item is QUARATOR.Business.Core.IName)
            {
                name = ((QUARATOR.Business.Core.IName)Item).Name;
            }
            return string.Format("{0} {1}", name, Control);
        }
    }
}
