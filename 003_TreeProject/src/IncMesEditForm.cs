/*
 * Edit dialog for a stored received-message type, reusing the add dialog's controls and handlers.
 * Init loads a record by row id, and the algorithm code, in-format name and identifier stay
 * read-only. On OK the other values are saved through newMes.Redact. Init must run before OK,
 * because BAdd_Click reads the row id from conMes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using QUARATOR.CYDALIX;
using QUARATOR.Controls;

namespace TreeProject
{
	public class IncMesEditForm : IncMesAddForm
	{
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		
		/// <summary>
		/// Only renames and retitles the form. The controls come from the base class's
		/// parameterless constructor, which runs before this class's constructor body.
		/// </summary>
		void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// IncMesEditForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(669, 317);
			this.Name = "IncMesEditForm";
			this.Text = "Форма изменения типа сообщений для приёмки";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		private System.ComponentModel.IContainer components = null;
		
		/// <summary>
		/// The implicit base constructor has already built the controls and attached the
		/// DoubleClick handlers. Here both context menus are replaced by new ones with the same
		/// items and handlers. conMes is not created here; Init sets it.
		/// </summary>
		public IncMesEditForm(CYDALIXConnection oracleCon, bool opMode, IncTypeMessage newMes1, MessageFile mesList1)
		{
			this.InitializeComponent();
			this.mesList = mesList1;
			this.oracleCon1 = oracleCon;
			this.operationMode = opMode;
			this.newMes = newMes1;
			this.TBNumbersQuery.ContextMenu = new System.Windows.Forms.ContextMenu();
			this.TBNumbersQuery.ContextMenu.MenuItems.Add("К форме редактирования запросов");
			this.TBNumbersQuery.ContextMenu.MenuItems.Add("К форме редактирования допольнительной информации по запросам");
			this.TBNumbersQuery.ContextMenu.MenuItems[0].Click += new System.EventHandler(this.TBNumbersQuery_DoubleClick);
			this.TBNumbersQuery.ContextMenu.MenuItems[1].Click += new System.EventHandler(this.TBNumbersQuery_AddInformation);
			this.TBFields.ContextMenu = new System.Windows.Forms.ContextMenu();
			this.TBFields.ContextMenu.MenuItems.Add("К форме редактирования полей");
			this.TBFields.ContextMenu.MenuItems.Add("К списку подполей");
			this.TBFields.ContextMenu.MenuItems[0].Click += new System.EventHandler(this.TBFields_DoubleClick);
			this.TBFields.ContextMenu.MenuItems[1].Click += new System.EventHandler(this.TBSubFields_DoubleClick);
			this.TBAlgForm.Enabled = false;
			this.TBNameF.Enabled = false;
			this.TBIdentif.Enabled = false;
			this.flagOk = false;
		}
		
		/// <summary>
		/// The boxes are filled from the record that newMes.GetByRowid returns, not from message1,
		/// so only message1.Rowid matters.
		/// </summary>
		public override void Init(StructIncMOfFile message1)
		{
			this.conMes = this.newMes.GetByRowid(message1.Rowid);
			this.TBAlgForm.Text = this.conMes.Aform;
			this.TBNameF.Text = this.conMes.Ftype;
			this.TBFields.Text = this.conMes.Query;
			this.TBIdentif.Text = this.conMes.Iden;
			this.TBName.Text = this.conMes.Name;
			this.TBNumbersQuery.Text = this.conMes.Numbquery;
			this.TBAlgForm.Enabled = false;
			this.TBNameF.Enabled = false;
			this.TBIdentif.Enabled = false;
		}
		
		/// <summary>
		/// Builds a fresh record carrying the loaded Rowid so that Redact updates that row. No
		/// duplicate lookup runs, since the key boxes are disabled and keep their loaded values.
		/// conMes is updated only after Redact returns, so it mirrors what was saved.
		/// </summary>
		protected override void BAdd_Click(object sender, EventArgs e)
		{
			bool flag=true;
			StructIncMOfFile structIncMOfFile=new StructIncMOfFile();
			structIncMOfFile.Rowid = this.conMes.Rowid;
			structIncMOfFile.Aform = this.TBAlgForm.Text;
			structIncMOfFile.Ftype = this.TBNameF.Text;
			structIncMOfFile.Name = this.TBName.Text;
			structIncMOfFile.Query = this.TBFields.Text;
			structIncMOfFile.Iden = this.TBIdentif.Text;
			structIncMOfFile.Numbquery = this.TBNumbersQuery.Text;
			// The emptiness test comes before Aform[0] is read, so an empty code cannot throw.
			// Without operationMode, a first-character code below 192 is refused.
			if (structIncMOfFile.Aform != "" && structIncMOfFile.Aform[0] < 192 && !this.operationMode)
			{
				MessageBox.Show("Недостаточно прав для создания системных сообщений");
				flag = false;
			}
			if (structIncMOfFile.Aform == "")
			{
				MessageBox.Show("Поле алгоритма формирования не заполнено.");
				flag = false;
			}
			if (structIncMOfFile.Ftype == "")
			{
				MessageBox.Show("Поле наименования внутри формата не заполнено.");
				flag = false;
			}
			if (this.conMes.Iden == "")
			{
				MessageBox.Show("Поле идентификационного кода не заполнено.");
				flag = false;
			}
			if (flag)
			{
				this.newMes.Redact(structIncMOfFile, this.oracleCon1, this.operationMode);
				this.conMes.Aform = this.TBAlgForm.Text;
				this.conMes.Ftype = this.TBNameF.Text;
				this.conMes.Name = this.TBName.Text;
				this.conMes.Query = this.TBFields.Text;
				this.conMes.Iden = this.TBIdentif.Text;
				this.conMes.Numbquery = this.TBNumbersQuery.Text;
				this.flagOk = true;
				this.Close();
			}
		}
	}
}
