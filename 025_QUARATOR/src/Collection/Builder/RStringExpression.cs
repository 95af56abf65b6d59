/*
 * Renders a fixed piece of text, optionally joined to union strings on either side. Text is never
 * null because the setter turns null into an empty string. A null or empty union argument leaves
 * that side without a union.
 */
namespace QUARATOR.Collection.Builder
{
    public class RStringExpression : RExpression, IStringExpression
    {
        private string m_sText;

        public RStringExpression()
        {
            Text = string.Empty;
        }

        public RStringExpression(string text) : this()
        {
            Text = text;
        }

        public RStringExpression(string text, string leftUnion, string rightUnion) : this()
        {
            Text = text;
            // The union setters run after Text is set; null or empty arguments clear the union
            // instead of adding empty text.
            LeftUnionString = leftUnion;
            RightUnionString = rightUnion;
        }

        public string Text
        {
            get
            {
                return this.m_sText;
            }
            set
            {
                this.m_sText = value ?? string.Empty;
            }
        }

        protected override string VirtGetText(CydaLixQuery sqlQuery, CydaLixParameterCollection parameters, bool forExec)
        {
            return Text;
        }
    }
}
