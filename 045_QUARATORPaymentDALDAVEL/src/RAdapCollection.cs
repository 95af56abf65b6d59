using System.Data;
using System.Linq;
using QUARATOR.Common;

namespace QUARATOR.Payment.DALDAVEL
{
    /// <summary>
    /// Дополнительные аналитические признаки, допустимые для типового документа операции.
    /// </summary>
    [RReadCollection("SOURCEDOC.GetADAPList", ColID = "ID", ThisOnly = true)]
    public class RAdapCollection : RObjectCollection<RAdap>
    {
        private decimal m_TypicalOperationDocumentID;

        /// <summary>
        /// Типовой документ операции
        /// </summary>
        [RServiceProperty("p_nIDTP", Direction = ParameterDirection.Input)]
        public decimal TypicalOperationDocumentID
        {
            get { return m_TypicalOperationDocumentID; }
            set { m_TypicalOperationDocumentID = value; }
        }

        /// <summary>
        /// Reads the signs of the typical operation document.
        /// </summary>
        public void Load(decimal typicalOperationDocumentID)
        {
            TypicalOperationDocumentID = typicalOperationDocumentID;
            Load();
        }

        /// <summary>
        /// The sign with this ID, or null when the list has none.
        /// </summary>
        public RAdap Find(decimal id)
        {
            return this.FirstOrDefault(sign => sign.ID == id);
        }
    }
}
