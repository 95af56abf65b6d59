using System;
using System.Collections.Generic;

using QUARATOR.Common;
using QUARATOR.Collection.Builder;

namespace QUARATOR.Collection.Builder
{
    /// <summary>
    /// Токен
    /// </summary>
    public class RToken : IToken
    {
        /// <summary>
        /// Имя токена
        /// </summary>
        private String m_sName;

        /// <summary>
        /// Выражение, представляющее токен
        /// </summary>
        private RExpression m_Expression;

        /// <summary>
        /// Создать токен
        /// </summary>
        public RToken()
        {
            // A new token always has a non-null name and expression.
            this.Name = String.Empty;
            this.Expression = RExpression.Empty;
        }

        /// <summary>
        /// Создать токен с именем
        /// </summary>
        public RToken(string name)
            : this()
        {
            this.Name = name;
        }

        #region IToken Members
        /// <summary>
        /// The interface view returns the same object as the typed Expression property.
        /// </summary>
        IExpression IToken.Expression
        {
            get
            {
                return Expression;
            }
        }


        /// <summary>
        /// Имя токена
        /// </summary>
        public string Name
        {
            get { return m_sName; }
            // Null is stored as an empty string, so Name never returns null.
            set { m_sName = value == null ? String.Empty : value; }
        }

        /// <summary>
        /// Выражение, представляющее токен
        /// </summary>
        public RExpression Expression
        {
            get { return m_Expression; }
            set
            {
                // Null is refused; RExpression.Empty stands for a token without an expression.
                if (value == null)
                    throw new ArgumentNullException();

                m_Expression = value;
            }
        }
        #endregion
    }

    /// <summary>
    /// Коллекция токенов
    /// </summary>
    public class RTokenCollection : List<IToken>,ITokenCollection
    {
        /// <summary>
        /// Создать коллекцию токенов
        /// </summary>
        public RTokenCollection()
        {
        }
    }
}
