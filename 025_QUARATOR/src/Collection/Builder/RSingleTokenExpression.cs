/*
 * Renders a text template that contains one token name. The name is replaced, through
 * ReplaceNotCommented, by the rendered token expression padded with spaces. If no parameter in the
 * collection is enabled, or the token renders blank, the whole template renders as an empty
 * string.
 */
using System;
using QUARATOR.Core;
using QUARATOR.Core.Security;

namespace QUARATOR.Collection.Builder
{
    public class RSingleTokenExpression : RStringExpression
    {
        private RToken m_Token;

        public RSingleTokenExpression(IToken token, string text)
            : base(text)
        {
            if (token == null)
            {
                throw new ArgumentNullException("token");
            }
            // The token must be an RToken. Any other IToken implementation makes this cast throw
            // InvalidCastException.
            m_Token = (RToken)token;
        }

        public IToken Token
        {
            get
            {
                return m_Token;
            }
        }

        protected override string VirtGetText(CydaLixQuery sqlQuery, CydaLixParameterCollection parameters, bool forExec)
        {
            string rez = string.Empty;
            bool tempRezEnabled = false;
            string tokenText;
            // This only checks whether any parameter is enabled. The token expression is not
            // rendered at all when none is.
            foreach (var param in parameters)
            {
                if (param.IsEnabled)
                {
                    tempRezEnabled = true;
                    break;
                }
            }
            if (tempRezEnabled)
                tokenText = ((RToken)Token).Expression.GetText(sqlQuery, parameters, forExec);
            else tokenText = string.Empty;
          
            if (!string.IsNullOrWhiteSpace(tokenText))
            {
                rez = this.Text;
                rez = rez.ReplaceNotCommented(Token.Name, ' '+tokenText+' ');
            }
            return rez;
        }
    }
}
