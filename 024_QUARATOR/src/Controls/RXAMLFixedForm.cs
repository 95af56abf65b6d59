/*
 * Makes a subclass of the resizable form whose constructor sets a fixed single-line border and a
 * 395 by 83 client area.
 */
using System.Windows;
using System.Windows.Forms;
using System.Drawing;
namespace QUARATOR.Controls
{
    public class RXAMLFixedForm : RXAMLResizeableForm
    {
        public RXAMLFixedForm()
        {
            this.InitializeComponent();              
        }
        private void InitializeComponent()
        { 
            this.SuspendLayout();
            // 
            // RXAMLFixedForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ClientSize = new System.Drawing.Size(395, 83);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "RXAMLFixedForm";
            this.ResumeLayout(false);
        }
    }
}
