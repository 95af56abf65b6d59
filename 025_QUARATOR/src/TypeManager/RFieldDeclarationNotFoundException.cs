/*
 * Raises the general error with code SM101, passing the attribute ID as text.
 */
using QUARATOR.Common;
namespace QUARATOR.TypeManager
{
	public class RFieldDeclarationNotFoundException: RGeneralException
	{
		public RFieldDeclarationNotFoundException(long p_nAttributeID):
			base("SM101", p_nAttributeID.ToString())
		{
		}
	}
}
