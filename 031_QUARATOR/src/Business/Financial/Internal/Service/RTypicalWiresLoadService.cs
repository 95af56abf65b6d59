/*
 * Describes a read of typical wires for one ID, passed as parameter p_nIDTP to a database function
 * that returns a cursor.
 */
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Business.Financial.TypicalOperationDocument.Centura2CSharp;
using QUARATOR.Business.Financial.Internal.TypeManager;

namespace QUARATOR.Business.Financial.Internal.Service
{
  [RReadCollection("FINANCIALSHEMA.GetTypicalWires", Method = RReadMethod.FunctionReturnCursor)]
  internal class RTypicalWiresLoadService : RCollectionServiceAdapter
  {
    #region Public Properties
    /// <summary>
    /// Has no setter, so the ID is fixed when the instance is constructed.
    /// </summary>
    [RServiceProperty("p_nIDTP")]
    public long IDTP
    {
      get { return m_IDTP; }
    }
    #endregion

    #region Constructors
    public RTypicalWiresLoadService(long nIDTP)
    {
      m_IDTP = nIDTP;
    }
    #endregion

    #region Private Fields
    private long m_IDTP;
    #endregion
  }
}
