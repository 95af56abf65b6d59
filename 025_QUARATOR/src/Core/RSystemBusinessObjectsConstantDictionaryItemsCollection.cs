/*
 * Typed collection of constant dictionary items, read through the service procedure named in
 * RReadCollection and filtered by a type code passed as a parameter.
 */
using System;
using System.Data;

using QUARATOR.Common;

namespace QUARATOR.Core
{
	/// <summary>
	/// Collection RSystemBusinessObjectsConstantDictionaryItem objects
	/// </summary>
	[RReadCollection("SERV.GetSetOfStandardItem", ThisOnly = true)]
	public class RSystemBusinessObjectsConstantDictionaryItemsCollection
		: RBaseObjectCollection<RSystemBusinessObjectsConstantDictionaryItem>
	{
        private decimal m_CodeType;
        private RSystemBusinessObjectsConstantDictionaryItem m_TypeOfStandartCollection;

		public RSystemBusinessObjectsConstantDictionaryItemsCollection()
		{
            m_CodeType = -1;
		}

        public RSystemBusinessObjectsConstantDictionaryItemsCollection(decimal codeType)
        {
            m_CodeType = codeType;
        }

        /// <summary>
        /// The attribute binds CodeType to the input parameter p_nT80CTYP, which is sent as a
        /// double.
        /// </summary>
        [RServiceProperty("p_nT80CTYP", Direction=ParameterDirection.Input, OutDbType = DbParameterType.Double)]
        public decimal CodeType
        {
            get { return m_CodeType; }
            set { m_CodeType = value; }
        }
	}
}
