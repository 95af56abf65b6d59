/*
 * Code-behind for ObjectGroupView; it only loads the markup, and any behaviour lives in the XAML
 * and its bindings.
 */
using QUARATOR.Business.Core;
using QUARATOR.Controls.Xaml;
using QUARATOR.View.Core;

namespace QUARATOR.Documents.DALDAVEL.Presentation
{
    /// <summary>
    /// Логика взаимодействия для ObjectGroupView.xaml
    /// </summary>
    public partial class ObjectGroupView : RContentControl
    {
        public ObjectGroupView()
        {
            InitializeComponent();
        }
    }
}
