/*
 * A named value that also carries a color string.
 */
using QUARATOR.Core;
namespace QUARATOR.Collection.Builder
{
	public class RColoredNamedValue : NamedValue
	{
		private string _color;
		public string COLOR
		{
			get
			{
				return _color;
			}
			set
			{
				_color = value;
			}
		}
		public RColoredNamedValue(object value, string name, string color)
			: base(value, name)
		{
			COLOR = color;
		}
		public override string ToString()
		{
			// Name "A", value 5 and color "Red" give "A=5 Red".
			return string.Format("{0}={1} {2}", Name, Value, COLOR);
		}
	}
}
