using QUARATOR.View.Core;

namespace QUARATOR.Agree.DALDAVEL.Application.Presentations
{
    /// <summary>
    /// View of a link of an object by its typical link
    /// </summary>
    public partial class ObjectLinkView : RContentControl
    {
        public ObjectLinkView()
        {
            InitializeComponent();
        }
    }
}
