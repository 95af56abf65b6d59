/*
 * Renders text that can contain conditional blocks and named tokens. If the text contained "#" at
 * construction, it is first passed through RIfElseConditionBlockExpression. Then each token name
 * is replaced, through ReplaceNotCommented, by the rendered text of that token's expression.
 * Tokens are applied in collection order.
 */
namespace QUARATOR.Collection.Builder
{
    using System;
    using System.Runtime.CompilerServices;

    public class RTokenExpression : RStringExpression, ITokenExpression, IStringExpression
    {
        private bool m_IsContainsConditionCompilation;
        private readonly RTokenCollection m_Tokens;

        public RTokenExpression(string text) : base(text)
        {
            this.m_Tokens = new RTokenCollection();
            // The flag is computed once from the constructor's text; the parameterless constructor
            // leaves it false, and later Text changes do not update it.
            IsContainsConditionCompilation = Text.Contains("#");
        }

        public RTokenExpression()
        {
            this.m_Tokens = new RTokenCollection();
        }

        ITokenCollection ITokenExpression.Tokens
        {
            get
            {
                return Tokens;
            }
        }

        protected bool IsContainsConditionCompilation
        {
            get
            {
                return this.m_IsContainsConditionCompilation;
            }
            private set
            {
                this.m_IsContainsConditionCompilation = value;
            }
        }

        public RTokenCollection Tokens
        {
            get
            {
                return this.m_Tokens;
            }
        }

        protected override string VirtGetText(CydaLixQuery sqlQuery, CydaLixParameterCollection parameters, bool forExec)
        {
            string result = Text;
            if (IsContainsConditionCompilation)
            {
                RIfElseConditionBlockExpression expression = RIfElseConditionBlockExpression.Made(Text);
                result = expression.GetText(sqlQuery, parameters, forExec);
            }
            // Each replacement works on the previous result, so if a token's output contains a
            // later token's name, that name is replaced as well.
            foreach (RToken token in Tokens)
            {
                string text = token.Expression.GetText(sqlQuery, parameters, forExec);
                result = result.ReplaceNotCommented(token.Name, text);
            }
            return result;
        }
    }
}
