/*
 * Lets the user drag the preview image with the left mouse button. Pressing captures the mouse and
 * records the start point and the current offset. Moving shifts the image's TranslateTransform by
 * the distance travelled, and releasing ends the capture.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace QUARATOR.LegalPersonCheckSign.RWS.Applications.Views
{
  public partial class PreviewLegalSignView : QUARATOR.View.Core.RContentControl
  {

    Point origin;
    Point start; 

    public PreviewLegalSignView()
    {
      InitializeComponent();

      this.image.MouseLeftButtonDown += new MouseButtonEventHandler(image_MouseLeftButtonDown);
      this.image.MouseLeftButtonUp += new MouseButtonEventHandler(image_MouseLeftButtonUp);
      this.image.MouseMove += new MouseEventHandler(image_MouseMove);

    }

    private void image_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
      this.image.ReleaseMouseCapture();
      this.image.Cursor = this.Cursor;


    }

    private void image_MouseMove(object sender, MouseEventArgs e)
    {
      if (!this.image.IsMouseCaptured)
        return;
      // The image's RenderTransform must be a TransformGroup holding a TranslateTransform;
      // otherwise the cast or First throws.
      TranslateTransform tt = (TranslateTransform)((TransformGroup)this.image.RenderTransform).Children.First(tr => tr is TranslateTransform);
      // Positions are relative to the border. Pressing at (100, 50) with offset (0, 0) and moving
      // to (130, 40) gives v = (-30, 10) and a new offset of (30, -10).
      Vector v = start - e.GetPosition(this.border);
      tt.X = origin.X - v.X;
      tt.Y = origin.Y - v.Y;
    }

    private void image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      image.CaptureMouse();
      this.image.Cursor = Cursors.ScrollAll;

      TranslateTransform tt = (TranslateTransform)((TransformGroup)this.image.RenderTransform).Children.First(tr => tr is TranslateTransform);
      start = e.GetPosition(this.border);
      origin = new Point(tt.X, tt.Y);
    }

  }
}
