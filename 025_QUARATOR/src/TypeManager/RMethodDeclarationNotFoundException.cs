/*
 * Reports that no row was loaded for a method, carrying code "TP060" and the method ID as text.
 */
namespace QUARATOR.TypeManager
{
    using QUARATOR.Common;

    public class RMethodDeclarationNotFoundException : RGeneralException
    {
        public RMethodDeclarationNotFoundException(decimal p_nMethodID) : base("TP060", p_nMethodID.ToString())
        {
        }
    }
}
