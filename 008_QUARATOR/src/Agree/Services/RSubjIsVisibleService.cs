/*
 * Asks INITSUBJ.isVisible whether an object is visible in a given direction and exposes the Int32
 * return value as a bool. The constructor stores the object ID and the direction and then calls
 * the inherited Execute straight away. A new instance has therefore already made the call, and
 * Value can be read at once.
 */
using System;
using QUARATOR.Common;
using System.Data;
using QUARATOR.Business.Agree;

namespace QUARATOR.Agree.Services
{
    /// <summary>
    /// Проверка видимости субъекта в заданном направлении
    /// </summary>
    [RServiceName("INITSUBJ.isVisible", AutoAddErrorParam = false)]
    public class RSubjIsVisibleService : RExecServiceAdapter
    {   
        #region Fields 
        private int m_nValue;
        private decimal m_nObjectID;
        private decimal m_nDirection;
        #endregion

        #region .ctor
        public RSubjIsVisibleService(decimal objectID,decimal direction)
        {
            m_nObjectID = objectID;
            m_nDirection = direction;
            Execute();
        }
        #endregion

        #region Service Params
     
        [RServiceProperty("owid")]
        private decimal ObjectID
        {
            get { return m_nObjectID; }
        }

        [RServiceProperty("odir")]
        private decimal Direction
        {
            get { return m_nDirection; }
        }

        [RServiceProperty(Direction = ParameterDirection.ReturnValue, OutDbType = DbParameterType.Int32)]
        private int InternalValue
        {
            get { return m_nValue; }
            set { m_nValue = value; }
        }
        #endregion
        #region public
        [RNonServiceProperty]
        public bool Value
        {
            // Any non-zero return counts as true, so 1 and -1 both give true and only 0 gives
            // false.
            get { return !(InternalValue == 0); }
        }
        #endregion
    }
}
