/*
 * A model holding three identification text strings, each stored in a backing field whose setter
 * then raises a property-changed notification through the base class. The three-argument
 * constructor assigns through the properties rather than the fields, so building an instance with
 * values raises three notifications, one for each text, after the base constructor has run.
 */
using QUARATOR.Business.Card;
using QUARATOR.Common;

namespace QUARATOR.Card.Model.Implementation
{
    public class RCardIdentText : RBaseObject, ICardIdentText
    {
        #region ICardIdentText Members

        public RCardIdentText()
            : base()
        {
        }
        public RCardIdentText(string identText1, string identText2, string identText3)
            : this()
        {
            IdentText1 = identText1;
            IdentText2 = identText2;
            IdentText3 = identText3;
        }
        
        private string identText1;
        public string IdentText1
        {
            get
            {
                return identText1;
            }
            set
            {
                identText1 = value;
                // The property is named by a lambda instead of a string literal, so renaming the
                // property keeps the notification in step.
                RaisePropertyChanged(() => IdentText1);
            }
        }

        private string identText2;
        public string IdentText2
        {
            get
            {
                return identText2;
            }
            set
            {
                identText2 = value;
                RaisePropertyChanged(() => IdentText2);
            }
        }

        private string identText3;
        public string IdentText3
        {
            get
            {
                return identText3;
            }
            set
            {
                identText3 = value;
                RaisePropertyChanged(() => IdentText3);
            }
        }

        #endregion
    }
}
