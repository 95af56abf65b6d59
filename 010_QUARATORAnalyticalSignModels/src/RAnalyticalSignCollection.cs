/*
 * Reads the analytical signs that match a set of filters through
 * ANALYTICAL_SIGN.GetAnalyticalSignByGroup, using F92ASID as the row identifier. Each filter
 * property is bound by RServiceProperty to an input parameter of that procedure, and the
 * constructor starts every filter at 0. RAnalyticalSignGroup sets IdGroup to its own ID before
 * loading, which is how a group gets its signs.
 */
using System;
using QUARATOR.Core.Collections;
using QUARATOR.Common;
using System.Data;
using QUARATOR.Core;

namespace QUARATOR.AnalyticalSign.Models
{
    [RReadCollection("ANALYTICAL_SIGN.GetAnalyticalSignByGroup", ThisOnly = true, ColID = "F92ASID")]
    public class RAnalyticalSignCollection : RObjectCollection<RAnalyticalSign>
    {
        private decimal m_GroupId;
        private decimal m_TypeId;
        private decimal m_ObjectId;
        private byte m_EmptyOnly;

        private static RAnalyticalSignCollection colAllSigns;

        public RAnalyticalSignCollection() : base()
        {
            m_GroupId = 0;
            m_EmptyOnly = 0;
            m_TypeId = 0;
            m_ObjectId = 0;
        }

        [RServiceProperty("p_F92AGID", OutDbType = DbParameterType.Decimal, Direction = ParameterDirection.Input)]
        public decimal IdGroup
        {
            get
            {
                return m_GroupId;
            }
            set
            {
                m_GroupId = value;
            }
        }

        /// <summary>
        /// This filter is passed as a byte, so it holds values from 0 to 255. The constructor
        /// leaves it at 0.
        /// </summary>
        [RServiceProperty("p_EMPTY", OutDbType = DbParameterType.Byte, Direction = ParameterDirection.Input)]
        public byte EmptyOnly
        {
            get
            {
                return m_EmptyOnly;
            }
            set
            {
                m_EmptyOnly = value;
            }
        }

        /// <summary>
        /// This is a plain decimal filter bound to p_F92TYPE, the same column that RAnalyticalSign
        /// stores through IntType.
        /// </summary>
        [RServiceProperty("p_F92TYPE", OutDbType = DbParameterType.Decimal, Direction = ParameterDirection.Input)]
        public decimal Type
        {
            get
            {
                return m_TypeId;
            }
            set
            {
                m_TypeId = value;
            }
        }

        [RServiceProperty("p_F92PRTP", OutDbType = DbParameterType.Decimal, Direction = ParameterDirection.Input)]
        public decimal ObjectId
        {
            get
            {
                return m_ObjectId;
            }
            set
            {
                m_ObjectId = value;
            }
        }
    }
}
