/*
 * Forms the base of a composable text expression. GetText asks the subclass for its own text
 * through VirtGetText and, when that text is not blank, surrounds it with the rendered text of
 * optional left and right union expressions. The union expressions are rendered recursively with
 * the same query, parameters and flag. The union strings are a shortcut that wraps plain text in
 * RStringExpression. Empty is a lazily created shared instance whose text is always empty.
 */
namespace QUARATOR.Collection.Builder
{
    using QUARATOR.Core;
    using System;
    using System.Text;

    public class RExpression : IExpression
    {
        private static RExpression m_EmptyExpression;

        internal RExpression()
        {
        }

        /// <summary>
        /// Both arguments must be non-null, and any union expressions must derive from RExpression
        /// or the casts below throw.
        /// </summary>
        internal string GetText(CydaLixQuery sqlQuery, CydaLixParameterCollection parameters, bool forExec)
        {
            if (sqlQuery == null)
            {
                throw new ArgumentNullException("sqlQuery");
            }
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }
            StringBuilder builder = new StringBuilder(100);
            string text = VirtGetText(sqlQuery, parameters, forExec);
            // Unions attach only to non-blank text. With Text "x = 1" and LeftUnionString " AND "
            // the result is " AND x = 1", but with blank Text the result is "" even though unions
            // are set.
            if (!string.IsNullOrWhiteSpace(text))
            {
                RExpression leftUnionExpression = (RExpression) LeftUnionExpression;
                if (leftUnionExpression != null)
                {
                    string leftText = leftUnionExpression.GetText(sqlQuery, parameters, forExec);
                    builder.Append(leftText);
                }
                builder.Append(text);
                RExpression rightUnionExpression = (RExpression) RightUnionExpression;
                if (rightUnionExpression != null)
                {
                    string rightText = rightUnionExpression.GetText(sqlQuery, parameters, forExec);
                    builder.Append(rightText);
                }
            }
            return builder.ToString();
        }

        public string Name { get; set; }

        public IExpression LeftUnionExpression { get; set; }

        public string LeftUnionString
        {
            get
            {
                string leftUnionString = null;
                // Reads back text only when the union is a string expression; any other expression
                // kind, or none, yields null.
                IStringExpression leftUnionExpression = this.LeftUnionExpression as IStringExpression;
                if (leftUnionExpression != null)
                {
                    leftUnionString = leftUnionExpression.Text;
                }
                return leftUnionString;
            }
            set
            {
                // Assigning null or an empty string clears the union rather than storing an empty
                // expression.
                LeftUnionExpression = null;
                if (!string.IsNullOrEmpty(value))
                {
                    LeftUnionExpression = new RStringExpression(value);
                }
            }
        }

        public static RExpression Empty
        {
            get
            {
                if (m_EmptyExpression == null)
                {
                    // The second null check inside the lock keeps racing threads from creating
                    // more than one instance.
                    lock (typeof(RExpression))
                    {
                        if (m_EmptyExpression == null)
                        {
                            m_EmptyExpression = new RExpression();
                        }
                    }
                }
                return m_EmptyExpression;
            }
        }

        public IExpression RightUnionExpression { get; set; }

        public string RightUnionString
        {
            get
            {
                string rightUnionString = null;
                IStringExpression rightUnionExpression = this.RightUnionExpression as IStringExpression;
                if (rightUnionExpression != null)
                {
                    rightUnionString = rightUnionExpression.Text;
                }
                return rightUnionString;
            }
            set
            {
                RightUnionExpression = null;
                if (!string.IsNullOrEmpty(value))
                {
                    RightUnionExpression = new RStringExpression(value);
                }
            }
        }

        public override string ToString()
        {
            return string.Format("{0} Name={1} ", base.ToString(), this.Name);
        }

        /// <summary>
        /// Subclasses override this to supply their own text; the base returns empty, so a plain
        /// RExpression renders nothing.
        /// </summary>
        protected virtual string VirtGetText(CydaLixQuery sqlQuery, CydaLixParameterCollection parameters, bool forExec)
        {
            return string.Empty;
        }
    }
}
