/*
 * Holds an attribute-coerced named value that also carries an MCOD code, set after the base
 * constructor has applied the value.
 */
using QUARATOR.Business.TypeManager;
using QUARATOR.Core;

namespace QUARATOR.TypeManager
{
	internal class MCODNamedValue : AttributeNamedValue
	{
		private long m_MCOD;

		public long MCOD
		{
			get
			{
				return m_MCOD;
			}
			set
			{
				m_MCOD = value;
			}
		}

		public MCODNamedValue(IAttribute attribute, object value, string name, long mcod)
			: base(attribute, value, name)
		{
			MCOD = mcod;
		}

		public MCODNamedValue(IAttribute attribute)
			: base(attribute)
		{
		}
	}
}
