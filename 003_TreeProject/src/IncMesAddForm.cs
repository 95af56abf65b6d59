/*
 * Dialog for entering a received-message type. OK copies the algorithm code, in-format name,
 * identifier, name, field list and query-number list into conMes, validates them, and hands them
 * to newMes.Add over oracleCon1. flagOk becomes true only after a successful add, so the caller
 * reads it once the dialog has closed. Double-clicks and context-menu items on the query-number
 * and field boxes either activate an already open linked form that matches the current algorithm
 * code and selection, or open a new one in the same MDI parent. The edit form derives from this
 * class and reuses these controls and handlers.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using QUARATOR.CYDALIX;
using QUARATOR.Controls;

namespace TreeProject
{
	public class IncMesAddForm : RForm
	{
		protected TextBox TBName;
		protected TextBox TBIdentif;
		protected TextBox TBAlgForm;
		protected TextBox TBNameF;
		protected Label label1;
		protected Label label2;
		protected Label label3;
		protected Label label4;
		protected RichTextBox TBFields;
		protected Label label5;
		protected Label label6;
		protected Button BCancel;
		protected Button BAdd;
		protected RichTextBox TBNumbersQuery;
		/// <summary>
		/// Passed on to every linked form and to newMes.Add. When it is false, BAdd_Click refuses
		/// an algorithm code whose first character code is below 192.
		/// </summary>
		protected bool operationMode;
		protected CYDALIXConnection oracleCon1;
		/// <summary>
		/// Record that BAdd_Click fills from the boxes and passes to newMes.Add.
		/// </summary>
		protected StructIncMOfFile conMes;
		protected IncTypeMessage newMes;
		protected MessageFile mesList;
		/// <summary>
		/// Set true only after a record passes every check and is saved. It stays false on cancel
		/// or close.
		/// </summary>
		public bool flagOk;

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.TBName = new System.Windows.Forms.TextBox();
			this.TBIdentif = new System.Windows.Forms.TextBox();
			this.TBAlgForm = new System.Windows.Forms.TextBox();
			this.TBNameF = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.TBFields = new System.Windows.Forms.RichTextBox();
			this.label5 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.BCancel = new System.Windows.Forms.Button();
			this.BAdd = new System.Windows.Forms.Button();
			this.TBNumbersQuery = new System.Windows.Forms.RichTextBox();
			this.SuspendLayout();
			// 
			// TBName
			// 
			this.TBName.Location = new System.Drawing.Point(248, 12);
			this.TBName.MaxLength = 50;
			this.TBName.Name = "TBName";
			this.TBName.Size = new System.Drawing.Size(412, 20);
			this.TBName.TabIndex = 0;
			// 
			// TBIdentif
			// 
			this.TBIdentif.Location = new System.Drawing.Point(248, 90);
			this.TBIdentif.MaxLength = 20;
			this.TBIdentif.Name = "TBIdentif";
			this.TBIdentif.Size = new System.Drawing.Size(177, 20);
			this.TBIdentif.TabIndex = 1;
			//
			// TBAlgForm
			//
			this.TBAlgForm.Location = new System.Drawing.Point(248, 38);
			this.TBAlgForm.MaxLength = 1;
			this.TBAlgForm.Name = "TBAlgForm";
			this.TBAlgForm.Size = new System.Drawing.Size(47, 20);
			this.TBAlgForm.TabIndex = 3;
			// 
			// TBNameF
			// 
			this.TBNameF.Location = new System.Drawing.Point(248, 64);
			this.TBNameF.MaxLength = 1;
			this.TBNameF.Name = "TBNameF";
			this.TBNameF.Size = new System.Drawing.Size(47, 20);
			this.TBNameF.TabIndex = 4;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(12, 67);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(230, 13);
			this.label1.TabIndex = 5;
			this.label1.Text = "Название файла в рамках формата обмена\r\n";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(12, 12);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(221, 13);
			this.label2.TabIndex = 6;
			this.label2.Text = "Название типа принимаемого сообщения";
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(12, 41);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(162, 13);
			this.label3.TabIndex = 7;
			this.label3.Text = "Тип алгоритма формирования\r\n";
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(12, 97);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(195, 13);
			this.label4.TabIndex = 8;
			this.label4.Text = "Идентификационный код сообщения";
			// 
			// TBFields
			// 
			this.TBFields.Location = new System.Drawing.Point(15, 173);
			this.TBFields.MaxLength = 180;
			this.TBFields.Name = "TBFields";
			this.TBFields.Size = new System.Drawing.Size(641, 83);
			this.TBFields.TabIndex = 9;
			this.TBFields.Text = "";
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(12, 157);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(223, 13);
			this.label5.TabIndex = 10;
			this.label5.Text = "Список полей и подполей типа сообщения\r\n";
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(12, 118);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(457, 13);
			this.label6.TabIndex = 12;
			this.label6.Text = "Список номеров записей SQL - запросов, реализующих прием данного типа сообщений\r\n";
			// 
			// BCancel
			// 
			this.BCancel.Location = new System.Drawing.Point(366, 274);
			this.BCancel.Name = "BCancel";
			this.BCancel.Size = new System.Drawing.Size(103, 23);
			this.BCancel.TabIndex = 14;
			this.BCancel.Text = "Отмена";
			this.BCancel.UseVisualStyleBackColor = true;
			this.BCancel.Click += new System.EventHandler(this.BCancel_Click);
			// 
			// BAdd
			// 
			this.BAdd.Location = new System.Drawing.Point(192, 274);
			this.BAdd.Name = "BAdd";
			this.BAdd.Size = new System.Drawing.Size(103, 23);
			this.BAdd.TabIndex = 13;
			this.BAdd.Text = "OK";
			this.BAdd.UseVisualStyleBackColor = true;
			this.BAdd.Click += new System.EventHandler(this.BAdd_Click);
			// 
			// TBNumbersQuery
			// 
			this.TBNumbersQuery.Location = new System.Drawing.Point(15, 134);
			this.TBNumbersQuery.MaxLength = 70;
			this.TBNumbersQuery.Name = "TBNumbersQuery";
			this.TBNumbersQuery.Size = new System.Drawing.Size(454, 20);
			this.TBNumbersQuery.TabIndex = 15;
			this.TBNumbersQuery.Text = "";
			// 
			// IncMesAddForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(669, 317);
			this.Controls.Add(this.TBNumbersQuery);
			this.Controls.Add(this.BCancel);
			this.Controls.Add(this.BAdd);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.TBFields);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.TBNameF);
			this.Controls.Add(this.TBAlgForm);
			this.Controls.Add(this.TBIdentif);
			this.Controls.Add(this.TBName);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.Name = "IncMesAddForm";
			this.Text = "Форма ввода типа сообщений для приёмки";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		public bool OperationMode
		{
			get { return operationMode; }
			set { operationMode = value; }
		}

		public StructIncMOfFile ConMes
		{
			get { return conMes; }
			set { conMes = value; }
		}
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Builds only the controls and their menus. The connection, rights flag, newMes and
		/// mesList stay unset and conMes stays null, so they must be supplied before OK is pressed.
		/// The edit form runs this constructor implicitly, so the DoubleClick handlers attached
		/// here also serve it.
		/// </summary>
		public IncMesAddForm()
		{
			this.InitializeComponent();
			this.TBNumbersQuery.ContextMenu = new System.Windows.Forms.ContextMenu();
			this.TBNumbersQuery.ContextMenu.MenuItems.Add("К форме редактирования запросов");
			this.TBNumbersQuery.ContextMenu.MenuItems.Add("К форме редактирования допольнительной информации по запросам");
			this.TBNumbersQuery.ContextMenu.MenuItems[0].Click += new System.EventHandler(this.TBNumbersQuery_DoubleClick);
			this.TBNumbersQuery.ContextMenu.MenuItems[1].Click += new System.EventHandler(this.TBNumbersQuery_AddInformation);
			this.TBNumbersQuery.DoubleClick += new EventHandler(this.TBNumbersQuery_DoubleClick);
            this.TBFields.ContextMenu = new System.Windows.Forms.ContextMenu();
			this.TBFields.ContextMenu.MenuItems.Add("К форме редактирования полей");
			this.TBFields.ContextMenu.MenuItems.Add("К списку подполей");
			this.TBFields.ContextMenu.MenuItems[0].Click += new System.EventHandler(this.TBFields_DoubleClick);
			this.TBFields.ContextMenu.MenuItems[1].Click += new System.EventHandler(this.TBSubFields_DoubleClick);
			this.TBFields.DoubleClick += new EventHandler(this.TBFields_DoubleClick);
			this.flagOk = false;
		}

		/// <summary>
		/// Stores the connection, rights flag, message store and message list that the handlers
		/// use, and creates an empty conMes for BAdd_Click to fill.
		/// </summary>
		public IncMesAddForm(CYDALIXConnection oracleCon, bool opMode, IncTypeMessage newMes1, MessageFile mesList1)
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
			this.TBNumbersQuery.DoubleClick += new EventHandler(this.TBNumbersQuery_DoubleClick);
			this.TBFields.ContextMenu = new System.Windows.Forms.ContextMenu();
			this.TBFields.ContextMenu.MenuItems.Add("К форме редактирования полей");
			this.TBFields.ContextMenu.MenuItems.Add("К списку подполей");
			this.TBFields.ContextMenu.MenuItems[0].Click += new System.EventHandler(this.TBFields_DoubleClick);
			this.TBFields.ContextMenu.MenuItems[1].Click += new System.EventHandler(this.TBSubFields_DoubleClick);
			this.TBFields.DoubleClick += new EventHandler(this.TBFields_DoubleClick);
			this.conMes = new StructIncMOfFile();
			this.flagOk = false;
		}

		/// <summary>
		/// Presets only the algorithm code and in-format name from message1, leaving the other
		/// boxes empty for a new entry.
		/// </summary>
		public virtual void Init(StructIncMOfFile message1)
		{
			this.TBAlgForm.Text = message1.Aform;
			this.TBNameF.Text = message1.Ftype;
		}

		/// <summary>
		/// Sets the identifier to "-1" so the empty-identifier check in BAdd_Click passes while
		/// that box is hidden. It then hides the identifier and query-number inputs, enlarges the
		/// field list and moves the buttons down to fit.
		/// </summary>
		public void InitFixEx()
		{
			this.TBIdentif.Text = "-1";
			this.Size = new System.Drawing.Size(675, 547);
			this.TBFields.Size = new System.Drawing.Size(641, 301);
			this.BAdd.Location = new System.Drawing.Point(192, 480);
			this.BCancel.Location = new System.Drawing.Point(366, 480);
			this.TBNumbersQuery.Hide();
			this.label6.Hide();
			this.TBIdentif.Hide();
			this.label4.Hide();
		}

		/// <summary>
		/// Every check runs in turn, so one click can show several warnings. The duplicate lookup
		/// on algorithm code, in-format name and identifier runs only if all basic checks passed,
		/// and the record is saved only if that lookup finds nothing.
		/// </summary>
		protected virtual void BAdd_Click(object sender, EventArgs e)
		{
			bool flag = true;
			this.conMes.Aform = this.TBAlgForm.Text;
			this.conMes.Ftype = this.TBNameF.Text;
			this.conMes.Name = this.TBName.Text;
			this.conMes.Query = this.TBFields.Text;
			this.conMes.Iden = this.TBIdentif.Text;
			this.conMes.Numbquery = this.TBNumbersQuery.Text;
			// The non-empty test comes first so Aform[0] is never read on an empty string.
			if (this.conMes.Aform != "" && this.conMes.Aform[0] < 192 && !this.operationMode)
			{
				MessageBox.Show("Недостаточно прав для создания системных сообщений");
				flag = false;
			}
			if (this.conMes.Aform == "")
			{
				MessageBox.Show("Поле алгоритма формирования не заполнено.");
				flag = false;
			}
			if (this.conMes.Ftype == "")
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
				if (this.newMes.isExisted(this.conMes.Aform, this.conMes.Ftype, this.conMes.Iden))
				{
					flag = false;
					MessageBox.Show("Измените алгоритм формирования и/или наименование внутри формата и/или идентификационный код сообщения.");
				}
			}
			if (flag)
			{
				// flagOk is set only after Add returns, so an exception from Add leaves it false
				// and the form open.
				this.newMes.Add(this.conMes, this.oracleCon1, this.operationMode);
				this.flagOk = true;
				this.Close();
			}
		}
		
		/// <summary>
		/// The selection is parsed as a number, e.g. "12" gives 12. An open MainFormQueries is
		/// reused only if both its algorithm code and its Identif match. A selection that is not a
		/// number never matches, so a new form is opened.
		/// </summary>
		protected void TBNumbersQuery_DoubleClick(object sender, EventArgs e)
		{
			string algForm = this.TBAlgForm.Text;
			string text = this.TBNumbersQuery.SelectedText;
			int number;
			bool isNumber = int.TryParse(text, out number);
			int i = 0;
			while (i < Application.OpenForms.Count)
			{
				// The Name test runs first and && stops evaluation there, so the cast is tried
				// only on forms with that name.
				if (Application.OpenForms[i].Name == "MainFormQueries" && algForm.Equals(((MainFormQueries)Application.OpenForms[i]).QueryVar.AlgForm) && isNumber && ((MainFormQueries)Application.OpenForms[i]).QueryVar.Identif == number)
				{
					Application.OpenForms[i].Activate();
					break;
				}
				i++;
			}
            // i reaches Count only when the loop ended without a break, meaning no match was
            // found.
            if (i == Application.OpenForms.Count)
			{
				MainFormQueries mainFormQueries = new MainFormQueries(this.oracleCon1, this.operationMode, this.mesList);
				mainFormQueries.MdiParent = this.MdiParent;
				mainFormQueries.Init(algForm, this.oracleCon1, this.Name);
				mainFormQueries.ShowForm();
			}
		}
		
		/// <summary>
		/// Identif is compared as a string with the raw selection, so an empty selection matches
		/// only an empty Identif.
		/// </summary>
		protected void TBNumbersQuery_AddInformation(object sender, EventArgs e)
		{
			string algForm = this.TBAlgForm.Text;
			string text = this.TBNumbersQuery.SelectedText;
			int i = 0;
			while (i < Application.OpenForms.Count)
			{
				if (Application.OpenForms[i].Name == "MainFormAddInfQueries" && algForm.Equals(((MainFormAddInfQueries)Application.OpenForms[i]).QueryVar.AlgForm) && ((MainFormAddInfQueries)Application.OpenForms[i]).QueryVar.Identif == text.ToString())
				{
					Application.OpenForms[i].Activate();
					break;
				}
				i++;
			}
            if (i == Application.OpenForms.Count)
			{
				MainFormAddInfQueries mainFormAddInfQueries = new MainFormAddInfQueries(this.oracleCon1, this.operationMode, this.mesList);
				mainFormAddInfQueries.MdiParent = this.MdiParent;
				mainFormAddInfQueries.Init(this.TBAlgForm.Text, this.oracleCon1, this.Name);
				mainFormAddInfQueries.ShowForm();
			}
		}

		/// <summary>
		/// Reuses an open FieldsRedactForm whose algorithm code and field identifier match the
		/// selection. Otherwise it reads that field through FieldMessageC.Read and opens a new
		/// editor preloaded with the result.
		/// </summary>
		protected void TBFields_DoubleClick(object sender, EventArgs e)
		{
			string algForm = this.TBAlgForm.Text;
			string text = this.TBFields.SelectedText;
			int i = 0;
			while (i < Application.OpenForms.Count)
			{
				if (Application.OpenForms[i].Name == "FieldsRedactForm" && algForm.Equals(((FieldsRedactForm)Application.OpenForms[i]).OldFields.AlgForm) && ((FieldsRedactForm)Application.OpenForms[i]).OldFields.IdenField == text)
				{
					Application.OpenForms[i].Activate();
					break;
				}
				i++;
			}
			if (i == Application.OpenForms.Count)
			{
				StrFields strFields = new StrFields();
				FieldMessageC fieldMessageC = new FieldMessageC();
				strFields = fieldMessageC.Read(this.TBAlgForm.Text, this.TBFields.SelectedText, this.oracleCon1);
				FieldsRedactForm fieldsRedactForm = new FieldsRedactForm(this.oracleCon1, this.operationMode, this.mesList);
				fieldsRedactForm.MdiParent = this.MdiParent;
				fieldsRedactForm.Init(strFields);
				fieldsRedactForm.ShowForm();
			}
		}
		
		/// <summary>
		/// Matches on the algorithm code alone, so the selection plays no part in the search.
		/// </summary>
		protected void TBSubFields_DoubleClick(object sender, EventArgs e)
		{
			string algForm = this.TBAlgForm.Text;
			int i = 0;
			while (i < Application.OpenForms.Count)
			{
				if (Application.OpenForms[i].Name == "MainFormSubfields" && algForm.Equals(((MainFormSubfields)Application.OpenForms[i]).SubfieldVar.AlgForm))
				{
					Application.OpenForms[i].Activate();
					break;
				}
				i++;
			}
			if (i == Application.OpenForms.Count)
			{
				MainFormSubfields mainFormSubfields = new MainFormSubfields(this.oracleCon1, this.operationMode, this.mesList);
				mainFormSubfields.MdiParent = this.MdiParent;
				mainFormSubfields.Init(this.TBAlgForm.Text, this.oracleCon1, this.Name);
				mainFormSubfields.ShowForm();
			}
		}

		/// <summary>
		/// Closes without saving, which leaves flagOk false.
		/// </summary>
		protected void BCancel_Click(object sender, EventArgs e)
		{
			this.Close();
		}
	}
}
