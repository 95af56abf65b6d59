/*
 * Concrete block-status extension for a card source document, optionally bound to its owner
 * document; it adds nothing beyond its base type.
 */
using QUARATOR.Business.Card;
using QUARATOR.Common;
using QUARATOR.Collection;

namespace QUARATOR.Business.Card
{
    public class RCardBlockSourceDocExtension : RBaseCardBlockSourceDocExtension
    {
        public RCardBlockSourceDocExtension()
            : base()
        {
        }

        public RCardBlockSourceDocExtension(RBaseCardSourceDoc ownerDocument)
            : base(ownerDocument)
        {
        }
    }
}
