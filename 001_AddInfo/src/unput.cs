/*
 * Lets the user view or edit a text in a multiline box and hands the result back in TEXT, which
 * stays empty unless a save happens on close. Typing sets chanded; closing then copies the text
 * when Save is set or, if it is not, after the user confirms with OK. Сохранить sets Save and
 * closes, while Отмена clears chanded so that nothing is copied.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace AddInfo
{
    public class unput : Form
    {
        private TextBox textBox1;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem сохранитьToolStripMenuItem;
        private ToolStripMenuItem отменаToolStripMenuItem;
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.сохранитьToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.отменаToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.menuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // textBox1
            // 
            this.textBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBox1.Location = new System.Drawing.Point(0, 24);
            this.textBox1.Multiline = true;
            this.textBox1.Name = "textBox1";
            this.textBox1.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.textBox1.Size = new System.Drawing.Size(1188, 439);
            this.textBox1.TabIndex = 1;
            this.textBox1.TextChanged += new System.EventHandler(this.textBox1_TextChanged);
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.сохранитьToolStripMenuItem,
            this.отменаToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(1188, 24);
            this.menuStrip1.TabIndex = 2;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // сохранитьToolStripMenuItem
            // 
            this.сохранитьToolStripMenuItem.Name = "сохранитьToolStripMenuItem";
            this.сохранитьToolStripMenuItem.Size = new System.Drawing.Size(74, 20);
            this.сохранитьToolStripMenuItem.Text = "Сохранить";
            this.сохранитьToolStripMenuItem.Click += new System.EventHandler(this.сохранитьToolStripMenuItem_Click);
            // 
            // отменаToolStripMenuItem
            // 
            this.отменаToolStripMenuItem.Name = "отменаToolStripMenuItem";
            this.отменаToolStripMenuItem.Size = new System.Drawing.Size(57, 20);
            this.отменаToolStripMenuItem.Text = "Отмена";
            this.отменаToolStripMenuItem.Click += new System.EventHandler(this.отменаToolStripMenuItem_Click);
            // 
            // unput
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1188, 463);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.menuStrip1);
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "unput";
            this.Text = "unput";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.unput_FormClosing);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.ComponentModel.IContainer components = null;


       public String TEXT ="";
       public Boolean Save = false;
       public bool chanded = false;

       public unput(String text)
        {
            InitializeComponent();
            textBox1.Text = text;
            // Setting textBox1.Text raises TextChanged, so the flag is cleared here to count only
            // the user's edits.
            chanded = false;
        }
       public unput(String header, String text, Boolean enable)
        {
            InitializeComponent();
            this.Text = header;
            textBox1.Text = text;
            textBox1.Enabled = enable;
            if (!enable) chanded = false;
            // With enable true, Save is already set, so any change is copied without asking,
            // however the form is closed.
            this.Save = enable;
            menuStrip1.Visible = enable;
        }

        private void SAVE()
        {
            TEXT = textBox1.Text;
        }

        private void unput_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (chanded)
                if (Save) { SAVE(); }
                else
                {
                    DialogResult ans = MessageBox.Show("Cохранить изменения!", "", MessageBoxButtons.OKCancel);
                    if (ans == DialogResult.OK)
                    { SAVE(); }
                }
        }

        private void сохранитьToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Save = true;
            Close();
        }

        private void отменаToolStripMenuItem_Click(object sender, EventArgs e)
        {
            chanded = false;
            Close();
        }

        private void textBox1_TextChanged(object sender, EventArgs e)
        {
            chanded = true;
        }
    }
}
