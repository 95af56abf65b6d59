/*
 * Gathers the values for the RCARD.ChangeCardDCTP service from a bank operation, a card and a new
 * client document type. The constructor only stores the three objects. The four private
 * RServiceProperty getters read their IDs and the current phase number each time they are
 * accessed, so later changes to those objects show up in the values. None of the getters checks
 * for null, so all three objects must be set before the values are read.
 */
using QUARATOR.Common;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Card;
using QUARATOR.Business.Client;

namespace QUARATOR.Card.PLSQL.StroredProcedures
{
    [RServiceName("RCARD.ChangeCardDCTP", AutoAddErrorParam = false)]
    public class RChangeCardDocumentType : RExecServiceAdapter
    {
        /// <summary>
        ///  Конструктор
        /// </summary>
        /// <param name="bankOperation">Банковская операция</param>
        /// <param name="card">Карта</param>
        /// <param name="newDocumentType">Новый тип</param>
        public RChangeCardDocumentType(IBankOperation bankOperation, ICard card, INaturalIdentDocType newDocumentType)
        {
            BankOperation = bankOperation;
            Card = card; 
            NewDocumentType = newDocumentType;
        }

        [RNonServiceProperty]
        public ICard Card { get; private set; }

        [RNonServiceProperty]
        public INaturalIdentDocType NewDocumentType { get; private set; }

        [RNonServiceProperty]
        public IBankOperation BankOperation { get; private set; }

        [RServiceProperty("p_nOPID")]
        private decimal OPID
        {
            get { return BankOperation.ID; }
        }

        [RServiceProperty("p_nPHID")]
        private decimal PHID
        {
            // Explicit cast to decimal, matching the type of the other three parameter properties.
            get { return (decimal)BankOperation.CurrentPhaseNumber; }
        }

        [RServiceProperty("p_OBID")]
        private decimal OBID
        {
            get { return Card.ID; }
        }

        [RServiceProperty("p_DCTP")]
        private decimal DCTP
        {
            get { return NewDocumentType.ID; }
        }
    }
}
