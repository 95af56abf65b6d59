/*
 * Holds a type's methods and finds one by linear scan, returning the first match or null. IDs must
 * match exactly, and names are compared case-insensitively.
 */
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.BusinessFactory;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.TypeManager
{
	internal class RMethodCollection : ObservableCollectionWithViewFactory<IMethod>, IMethodCollection
	{
		public IMethod FindByID(decimal id)
		{
			IMethod result = null;
			foreach (IMethod method in this)
			{
				if (method.ID == id)
				{
					result = method;
					break;
				}
			}
			return result;
		}

		public IMethod FindByName(string name)
		{
			IMethod result = null;
			foreach (IMethod method in this)
			{
				if (string.Compare(method.Name, name, true) == 0)
				{
					result = method;
					break;
				}
			}
			return result;
		}
	}
}
