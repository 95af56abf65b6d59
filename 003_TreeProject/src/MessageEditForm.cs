/*
 * Edits an existing message with the controls of the add form it derives from. Init loads the
 * stored message by its Rowid and locks TBAlgForm and TBNameInF. button2_Click checks the two
 * numeric codes, saves through newMes.Redact and copies the saved values back into conMes. A
 * context-menu item on TBQuery opens a field-editing form for the selected query text, or brings
 * forward one that is already open for the same pair.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace TreeProject
{
	public class MessageEditForm : TreeProject.MessageAddForm
	{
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

        private void InitializeComponent()
        {
            this.SuspendLayout();
            //
            // MessageEditForm
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(730, 303);
            this.Location = new System.Drawing.Point(0, 0);
            this.MaximizeBox = false;
            this.Name = "MessageEditForm";
            this.Text = "Форма изменения сообщения";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

		#region Component Designer generated code
		private System.ComponentModel.IContainer components = null;
		#endregion

		/// <summary>
		/// opMode is kept as operationMode and passed to Redact and to the field form; flagOk
		/// starts false and becomes true only after a successful save.
		/// </summary>
		public  MessageEditForm(QUARATOR.CYDALIX.CYDALIXConnection oracleCon, bool opMode, MessageFile newMes1) : base()
		{
            this.InitializeComponent();
			newMes=newMes1;
			oracleCon1 =oracleCon;
			this.TBQuery.ContextMenu= new ContextMenu();
			this.TBQuery.ContextMenu.MenuItems.Add("К форме редактирования полей");
			this.TBQuery.ContextMenu.MenuItems[0].Click += new System.EventHandler(this.MessageEditForm_MouseDoubleClick2);
			operationMode=opMode;
			flagOk=false;
		}
		
		
		/// <summary>
		/// Only messy.Rowid is used, because the values shown come from what newMes.GetByRowid
		/// returns for it. The two codes are written only when not null, so a null code leaves its
		/// box as it was.
		/// </summary>
		public override void Init(StructContMessage messy)
		{
			conMes=new StructContMessage();
			conMes=newMes.GetByRowid(messy.Rowid);
			TBAlgForm.Text = conMes.Aform;
			TBAlgForm.Enabled=false;
			TBCode.Text = conMes.Code;
			if (!conMes.FuncCodeS.IsNull)
				TBFuncCode.Text = conMes.FuncCode.ToString();
			if (!conMes.IdentifS.IsNull)
				TBIdenCode.Text = conMes.Identif.ToString();
			TBName.Text = conMes.Name;
			TBNameInF.Text = conMes.Ftype;
			TBNameInF.Enabled=false;
			TBQuery.Text = conMes.Query;
			this.CBTypeCPr.Text = conMes.TypeCPr;
		}

		

		/// <summary>
		/// Both codes are checked before anything is saved. An empty box means a null code, and a
		/// box that does not parse as an int, such as "12a", shows a message and blocks the save.
		/// Both messages can appear in turn, and the form then stays open.
		/// </summary>
		protected override void button2_Click(object sender, System.EventArgs e)
		{
			bool redined = true;int parsedCode=0;
			StructContMessage editedMessage=new StructContMessage();
			editedMessage.Aform = TBAlgForm.Text;
			editedMessage.Ftype = TBNameInF.Text;
			editedMessage.Name = TBName.Text;
			editedMessage.Query = TBQuery.Text;
			editedMessage.Rowid= conMes.Rowid;
			if (!TBIdenCode.Text.Equals(""))
				if (!int.TryParse(TBIdenCode.Text,out parsedCode))
				{
					MessageBox.Show("Поле идентификационного кода заполнено неверно.");
					redined=false;
				}
				else
					editedMessage.Identif = int.Parse(TBIdenCode.Text);
			else
				editedMessage.IdentifS.IsNull = true;
			if (!TBFuncCode.Text.Equals(""))
				if (!int.TryParse(TBFuncCode.Text,out parsedCode))
				{
					MessageBox.Show("Поле Функционального кода заполнено неверно.");
					redined=false;
				}
				else
					editedMessage.FuncCode = int.Parse(TBFuncCode.Text);
			else
				editedMessage.FuncCodeS.IsNull = true;
			editedMessage.Code = TBCode.Text;
			editedMessage.TypeCPr=CBTypeCPr.Text;
			if (redined)
			{
				// If Redact throws, the lines below are skipped, conMes keeps its old values and
				// the form stays open.
				newMes.Redact(editedMessage,oracleCon1,operationMode);
				conMes.Aform = editedMessage.Aform;
				conMes.Code = editedMessage.Code;
				conMes.Ftype = editedMessage.Ftype;
				conMes.FuncCodeS = editedMessage.FuncCodeS;
				conMes.IdentifS = editedMessage.IdentifS;
				conMes.Name = editedMessage.Name;
				conMes.Query = editedMessage.Query;
				conMes.TypeCPr = editedMessage.TypeCPr;
				this.flagOk = true;
				this.Close();
			}

		}

		private void MessageEditForm_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			string algForm=TBAlgForm.Text;
			string identifF=TBQuery.SelectedText;
			int i = 0;
			while (i < Application.OpenForms.Count)
			{
				if (Application.OpenForms[i].Name == "FieldsRedactForm" && algForm.Equals(((TreeProject.FieldsRedactForm)Application.OpenForms[i]).OldFields.AlgForm) && ((TreeProject.FieldsRedactForm)Application.OpenForms[i]).OldFields.IdenField==identifF)
				{
					Application.OpenForms[i].Activate();
					break;
				}
				i++;
			}
			if (i == Application.OpenForms.Count)
			{
				TreeProject.StrFields fields=new StrFields();
				TreeProject.FieldMessageC newField=new TreeProject.FieldMessageC();
				fields= newField.Read(algForm,identifF,oracleCon1);

				TreeProject.FieldsRedactForm formR=new FieldsRedactForm(oracleCon1,operationMode,this.newMes);
				formR.MdiParent = this.MdiParent;
				formR.Init(fields);
				formR.ShowForm();
			}
		}

		/// <summary>
		/// Searches the open forms for a FieldsRedactForm whose OldFields match this form's
		/// TBAlgForm text and the selected query text; the casts run only after the name check
		/// passes. When the loop ends with i equal to the count, no match was found, so the fields
		/// are read from the database and a new form opens under this form's MDI parent.
		/// </summary>
		private void MessageEditForm_MouseDoubleClick2(object sender, System.EventArgs e)
		{
			string algForm=TBAlgForm.Text;
			string identifF=TBQuery.SelectedText;
			int i = 0;
			while (i < Application.OpenForms.Count)
			{
				if (Application.OpenForms[i].Name == "FieldsRedactForm" && algForm.Equals(((TreeProject.FieldsRedactForm)Application.OpenForms[i]).OldFields.AlgForm) && ((TreeProject.FieldsRedactForm)Application.OpenForms[i]).OldFields.IdenField==identifF)
				{
					Application.OpenForms[i].Activate();
					break;
				}
				i++;
			}
			if (i == Application.OpenForms.Count)
			{
				TreeProject.StrFields fields=new StrFields();
				TreeProject.FieldMessageC newField=new TreeProject.FieldMessageC();
				fields= newField.Read(algForm,identifF,oracleCon1);

				TreeProject.FieldsRedactForm formR=new FieldsRedactForm(oracleCon1,operationMode,this.newMes);
				formR.MdiParent = this.MdiParent;
				formR.Init(fields);
				formR.ShowForm();
			}
		}
	}
}
