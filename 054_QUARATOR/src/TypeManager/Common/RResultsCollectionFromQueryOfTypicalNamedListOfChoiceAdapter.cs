/*
 * Reads results from a typical named list through TREE.GetResultsFromTNLOfChoice with the RService
 * read method. Its single parameter is the id given to the constructor, tagged as
 * p_IdTypicalNamedListOfChoice with direction InputOutput rather than Input.
 */
using System;
using QUARATOR.Common;
using System.Data;
using System.Xml.Serialization;
using QUARATOR.Business.Core;

namespace QUARATOR.TypeManager.Common
{
    [RReadCollection("TREE.GetResultsFromTNLOfChoice", Method = RReadMethod.RService)]
    public class RResultsCollectionFromQueryOfTypicalNamedListOfChoiceAdapter : RBaseCollectionServiceAdapter
    {
        public RResultsCollectionFromQueryOfTypicalNamedListOfChoiceAdapter(decimal IdTypicalNamedListOfChoice)
            : base()
        {
            m_IdTypicalNamedListOfChoice = IdTypicalNamedListOfChoice;
        }

        /// <summary>
        /// A plain decimal, so the id cannot be null.
        /// </summary>
        private decimal m_IdTypicalNamedListOfChoice;
        [RServiceProperty("p_IdTypicalNamedListOfChoice", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Decimal)]
        public decimal IdTypicalNamedListOfChoice
        {
            get { return m_IdTypicalNamedListOfChoice; }
            set { m_IdTypicalNamedListOfChoice = value; }
        }

       
    }
}
