/*
 * Exposes the two content controls named in its XAML as First and Second, so code outside the view
 * can set the content of each.
 */
using System.Windows;
using System.Windows.Controls;
using QUARATOR.View.Core;
using QUARATOR.Core;
using QUARATOR.Business.Core;
using QUARATOR.Common;
using QUARATOR.Collection;
using QUARATOR.Interfaces.View;
using System.Windows.Markup;

namespace QUARATOR.TypeManager.OperationInXML
{
    /// <summary>
    /// Interaction logic for CompareObjectView.xaml
    /// </summary>
    public partial class RTwoObjectView : RContentControl
    {
        public ContentControl First
        {
            get { return Cont1; }
        }

        public ContentControl Second
        {
            get { return Cont2; }
        }

        public RTwoObjectView()
        {
            InitializeComponent();
        }
    }
}
