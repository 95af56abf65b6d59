/*
 * Holds a script expression together with the language it is written in, as a mutable value behind
 * IExecutingExpression. Every constructor assigns both properties: the one-argument form takes the
 * text and assumes C#, and the parameterless form gives an empty expression marked as plain Text.
 */
using System;

namespace QUARATOR.Business.TypeManager
{
    public class RExecutingExpression : IExecutingExpression
    {
        private LanguagesOfScript m_Language;
        private string m_Expression;

        public RExecutingExpression(LanguagesOfScript language, string expression)
        {
            Expression = expression;
            Language = language;
        }

        public RExecutingExpression(string expression)
        {
            Expression = expression;
            Language = LanguagesOfScript.CSharp;
        }

        public RExecutingExpression()
        {
            Expression = string.Empty;
            Language = LanguagesOfScript.Text;
        }

        public LanguagesOfScript Language
        {
            get
            {
                return m_Language;
            }
            set
            {
                m_Language = value;
            }
        }

        public string Expression
        {
            get
            {
                return m_Expression;
            }
            set
            {
                m_Expression = value;
            }
        }

        public string GetExpressionForObject(object val)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// No constructor sets this flag, so it stays false until a caller assigns it.
        /// </summary>
        public bool IsNeedValueForEvaluate
        {
            get;
            set;
        }
    }
}
