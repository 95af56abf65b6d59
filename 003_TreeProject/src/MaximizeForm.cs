/*
 * Shows a string in a multiline text box with a vertical scroll bar for viewing or editing, and
 * Text1 follows every edit through TextChanged. Double-clicking the box or the form sets
 * DialogResult to OK and hides the form, which keeps the instance and Text1 readable afterwards.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace TreeProject
{
	public class MaximizeForm : QUARATOR.Controls.RForm
	{
		private System.Windows.Forms.TextBox TBText;
		private string text1;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#region Component Designer generated code
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.TBText = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// TBText
			// 
			this.TBText.Cursor = System.Windows.Forms.Cursors.Arrow;
			this.TBText.Location = new System.Drawing.Point(5, 4);
			this.TBText.Multiline = true;
			this.TBText.Name = "TBText";
			this.TBText.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.TBText.Size = new System.Drawing.Size(610, 216);
			this.TBText.TabIndex = 0;
			this.TBText.DoubleClick += new System.EventHandler(this.button1_Click);
			this.TBText.TextChanged += new System.EventHandler(this.TBText_TextChange);
			// 
			// MaximizeForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(620, 227);
			this.Controls.Add(this.TBText);
			this.Cursor = System.Windows.Forms.Cursors.Default;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Location = new System.Drawing.Point(300, 100);
			this.Name = "MaximizeForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.DoubleClick += new System.EventHandler(this.button1_Click);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		public MaximizeForm():base()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Text1 is set first, but assigning TBText.Text raises TextChanged when the text differs,
		/// which stores the same value again.
		/// </summary>
		public void Init(string text)
		{
			Text1 = text;
			TBText.Text = text;
		}


		protected void TBText_TextChange(object sender, System.EventArgs e)
		{
			this.text1=TBText.Text;
		}

		private void button1_Click(object sender, System.EventArgs e)
		{
			this.DialogResult=DialogResult.OK;
			this.Hide();
		}

		private void button2_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		public string Text1
		{
			get { return text1; }
			set { text1 = value; }
		}
	}
}
