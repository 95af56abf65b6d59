/*
 * Holds a command's SQL text, a special-type flag and a parameter collection that is created only
 * when first needed. Both constructors run Initialize first, so SQL starts empty and SpecialType
 * starts as None, and the string constructor then replaces SQL with its argument.
 */
using System;

namespace QUARATOR.Common
{
    public class RBaseCommand
    {
        RDynamicPropertyCollection m_Parameters;
        string m_sSQL;
        RCommandSpecialType m_CommandSpecialType;

        public RBaseCommand()
        {
            Initialize();            
        }
        
        /// <summary>
        /// Chaining to this() runs Initialize before the assignment, so the passed text is kept; a
        /// null argument leaves SQL null rather than empty.
        /// </summary>
        public RBaseCommand(String sSQL) : this()
        {
            m_sSQL = sSQL;
        }

        void Initialize()
        {            
            SQL = string.Empty;
            SpecialType = RCommandSpecialType.None;
        }

        /// <summary>
        /// Параметры запроса
        /// </summary>
        public RDynamicPropertyCollection Parameters
        {
            get
            {
                RDynamicPropertyCollection oParams = m_Parameters;
                // Creating the collection on first read means Parameters never returns null, and
                // later reads return the same instance.
                if (oParams == null)
                {
                    oParams = new RDynamicPropertyCollection();
                    m_Parameters = oParams;
                }
                return oParams;
            }            
        }

        /// <summary>
        /// Текст SQL запроса
        /// </summary>
        public String SQL
        {
            get
            {
                return m_sSQL;
            }
            set
            {
                m_sSQL = value;
            }
        }

        /// <summary>
        /// Особенности запроса (для NoSql)
        /// </summary>
        public RCommandSpecialType SpecialType
        {
            get
            {
                return m_CommandSpecialType;
            }
            set
            {
                m_CommandSpecialType = value;
            }
        }
    }
}
