using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using QUARATOR.Core;
using QUARATOR.Utility.Patterns;
using QUARATOR.View.Core;
using QUARATOR.Utility;

namespace QUARATOR.Payment.DALDAVEL.Presentation
{
    /// <summary>
    /// Interaction logic for MigomLimitManagerView.xaml
    /// </summary>
    public partial class MigomLimitManagerView : RContentControl
    {
        /// <summary>
        /// сториборд для ожидания
        /// </summary>
        private Storyboard _waitingStoryboard;

        public MigomLimitManagerView()
        {
            // The storyboard is looked up after InitializeComponent, since the resources are
            // loaded from XAML there.
            InitializeComponent();

            //ищем сторибоард
            _waitingStoryboard = FindResource("sbWaiting") as Storyboard;
        }

        /// <summary>
        /// запускаем анимацию для ожидания для соответствующих событий
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ellipseWaiting_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (_waitingStoryboard != null)
            {
                // NewValue carries the new IsVisible value; the spinner animates only while the
                // ellipse is visible and is stopped otherwise. Begin and Stop both use this
                // control as the owner so Stop reaches the same running clock.
                if (e.NewValue != null && (bool)e.NewValue)
                {
                    _waitingStoryboard.Begin(this);

                }
                else
                {
                    _waitingStoryboard.Stop(this);
                }
            }
        }
    }
}
