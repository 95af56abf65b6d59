/*
 * Code-behind for the message view, whose constructor only loads its XAML markup.
 */
using System.CodeDom.Compiler;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.View.Core
{
    /// <summary>
    /// Логика взаимодействия для MessageView.xaml
    /// </summary>
    internal partial class MessageView : RContentControl
    {
        public MessageView()
        {
            InitializeComponent();
        }
    }
}
