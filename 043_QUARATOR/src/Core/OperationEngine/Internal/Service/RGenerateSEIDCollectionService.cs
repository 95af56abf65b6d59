/*
 * Reads a sequence of new operation document IDs through OPERDOC.GetNextSEID. The requested count
 * is fixed in the constructor and exposed read-only as the p_nCount parameter.
 */
using System;
using QUARATOR.Common;

namespace QUARATOR.Core.OperationEngine.Internal.Service
{
    /// <summary>
    /// генерация последовательности действительных ID операционных документов
    /// </summary>
    [RReadCollection("OPERDOC.GetNextSEID", Method = RReadMethod.Auto)]
    class RGenerateSEIDCollectionService : RCollectionServiceAdapter
    {
        private int m_Count;

        public RGenerateSEIDCollectionService(int count)
        {
            this.m_Count = count;
        }

        [RServiceProperty("p_nCount")]
        public Int32 SEIDCount
        {
            get
            {
                return m_Count;
            }
        }
    }
}
