/*
 * A dialog that collects the fields of a new message format, checks them and hands the filled
 * StructContMessage to the parent MessageFile's Add together with the stored connection and mode.
 * Init can prefill the algorithm and in-format name from a chosen message. Double-clicking the
 * query text, or its context menu item, opens or activates a FieldsRedactForm for the selected
 * text. The caller reads flagOk after closing to learn whether the message was added.
 */
using System;
using QUARATOR.Controls;
using System.Windows.Forms;

namespace TreeProject {
	/// <summary>
	/// Summary description for MessageAddForm.
	/// </summary>
	public class MessageAddForm : RForm {

		#region vars
		private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// ОК было нажато или нет.
		/// </summary>
		public bool flagOk;
		/// <summary>
		/// Режим работы с формой:<br />
		/// <b>true</b> - доведёный до конца пользователь;<br />
		/// <b>false</b> - учебный режим.
		/// </summary>
		protected bool operationMode;
		/// <summary>
		/// Подключение к реляционной базе данных.
		/// </summary>
		protected QUARATOR.CYDALIX.CYDALIXConnection oracleCon1;
		/// <summary>
		/// Добавляемый формат сообщения.
		/// </summary>
		protected StructContMessage conMes;
		/// <summary>
		/// Список сообщений, для которых нужно добавление.
		/// </summary>
		protected MessageFile newMes;
		protected Button button2;
		/// <summary>
		/// Its selected text is used as the field identifier when opening the field editor.
		/// </summary>
		protected RichTextBox TBQuery;
		protected Label label10;
		protected Label label8;
		protected TextBox TBCode;
		protected TextBox TBFuncCode;
		protected TextBox TBIdenCode;
		protected Label label7;
		protected Label label5;
		protected Label label4;
		protected Label label3;
		protected Label label2;
		protected Label label1;
		protected TextBox TBName;
		protected TextBox TBNameInF;
		protected TextBox TBAlgForm;
		/// <summary>
		/// DropDownList style plus the four items added in the constructors means only those values
		/// can be picked; an untouched box yields an empty Text.
		/// </summary>
		protected ComboBox CBTypeCPr;
		protected Button button1;
		#endregion

		#region свойства
		/// <summary>
		/// Режим работы с формой:<br />
		/// <b>true</b> - доведёный до конца пользователь;<br />
		/// <b>false</b> - учебный режим.
		/// </summary>
		public bool OperationMode {
			get { return operationMode; }
			set { operationMode = value; }
		}
		/// <summary>
		/// Добавляемый формат сообщения.
		/// </summary>
		public StructContMessage ConMes {
			get { return conMes; }
			set { conMes = value; }
		}
		#endregion

		#region методы
		/// <summary>
		/// Стандартный конструктор. Ставится в зависимости от поставленной задачи.
		/// </summary>
		public MessageAddForm() {
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			//ContextMenu for RichTextBox
			TBQuery.ContextMenu = new ContextMenu();
			// Item 0 of this menu runs the same lookup as a double-click on the query box.
			TBQuery.ContextMenu.MenuItems.Add("К форме редактирования полей");
			TBQuery.ContextMenu.MenuItems[0].Click += new EventHandler(MessageEditForm_MouseDoubleClick1);
			//формирование структуры
			conMes = new StructContMessage();
			//подсказка для поля TBTypeCPr
			CBTypeCPr.Items.Add("**");
			CBTypeCPr.Items.Add("***");
			CBTypeCPr.Items.Add("****");
			CBTypeCPr.Items.Add("ECRD");
			//настройка
			flagOk = false;
		}
		/// <summary>
		/// Конструктор, задающий подключение и режим работы.
		/// </summary>
		/// <param name="oracleCon">Подключение к реляционной базе данных.</param>
		/// <param name="opMode">Проводимая операция.</param>
		/// <param name="newMes1">Родительский список сообщений.</param>
		public MessageAddForm(QUARATOR.CYDALIX.CYDALIXConnection oracleCon, bool opMode, MessageFile newMes1) {
			oracleCon1 = oracleCon;
			newMes = newMes1;
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			//ContextMenu for RichTextBox
			TBQuery.ContextMenu = new ContextMenu();
			TBQuery.ContextMenu.MenuItems.Add("К форме редактирования полей");
			TBQuery.ContextMenu.MenuItems[0].Click += new EventHandler(MessageEditForm_MouseDoubleClick1);

			TBQuery.MouseDoubleClick += new MouseEventHandler(MessageEditForm_MouseDoubleClick);
			//формирование структуры
			conMes = new StructContMessage();
			//подсказка для поля TBTypeCPr
			CBTypeCPr.Items.Add("**");
			CBTypeCPr.Items.Add("***");
			CBTypeCPr.Items.Add("****");
			CBTypeCPr.Items.Add("ECRD");
			//настройка
			operationMode = opMode;
			flagOk = false;
		}
		/// <summary>
		/// Инициализация формы.
		/// </summary>
		/// <param name="message1">Выбранный формат сообщения для упрощения.</param>
		public virtual void Init(StructContMessage message1) {
			// Only the algorithm and in-format name are copied; both boxes take one character, and
			// the other boxes stay empty.
			TBAlgForm.Text = message1.Aform;
			TBNameInF.Text = message1.Ftype;
		}
		/// <summary>
		/// Every check runs and shows its own message, so several errors can appear at once; flag
		/// stays true only if all pass, and only then is the message added and the form closed.
		/// </summary>
		protected virtual void button2_Click(object sender, EventArgs e) {
			bool flag = true;
			int number = 0;
			conMes.Aform = TBAlgForm.Text;
			conMes.Ftype = TBNameInF.Text;
			conMes.Name = TBName.Text;
			conMes.Query = TBQuery.Text;
			// The trailing else belongs to the outer emptiness test: an empty box marks the value
			// null, "12" stores 12, and "1a" shows the error and clears flag.
			if (!TBIdenCode.Text.Equals("")) if (!int.TryParse(TBIdenCode.Text, out number)) {
					MessageBox.Show("Поле идентификационного кода заполнено неверно.");
					flag = false;
				} else {
					conMes.Identif = int.Parse(TBIdenCode.Text);
				} else conMes.IdentifS.IsNull = true;
			// Same pattern as the identifying code; the box holds at most two characters.
			if (!TBFuncCode.Text.Equals("")) if (!int.TryParse(TBFuncCode.Text, out number)) {
					MessageBox.Show("Поле Функционального кода заполнено неверно.");
					flag = false;
				} else {
					conMes.FuncCode = int.Parse(TBFuncCode.Text);
				} else conMes.FuncCodeS.IsNull = true;
			conMes.Code = TBCode.Text;
			conMes.TypeCPr = CBTypeCPr.Text;
			// A first character whose code is below 192 marks a system message, allowed only when
			// operationMode is true; for example "A" (65) is rejected in training mode, while a
			// Cyrillic letter (code 1040 or more) passes. The empty check first keeps Aform[0]
			// from being read on an empty string.
			if (conMes.Aform != "" && ((UInt32)conMes.Aform[0]) < 192 && !operationMode) {
				MessageBox.Show("Недостаточно прав для создания системных сообщений");
				flag = false;
			}
			if (conMes.Aform == "") {
				MessageBox.Show("Поле алгоритма формирования не заполнено.");
				flag = false;
			}
			if (conMes.Ftype == "") {
				MessageBox.Show("Поле наименования внутри формата не заполнено.");
				flag = false;
			}
			// conMes itself is passed to Add; flagOk becomes true only on this path.
			if (flag) {
				newMes.Add(conMes, oracleCon1, operationMode);
				flagOk = true;
				Close();
			}
		}
		/// <summary>
		/// The loop stops at the first open FieldsRedactForm whose old algorithm and identifier
		/// match; if none does, i equals OpenForms.Count and a new editor is built from the record
		/// read by FieldMessageC.Read and shown as a child of this form's MDI parent.
		/// </summary>
		private void MessageEditForm_MouseDoubleClick(object sender, MouseEventArgs e) {
			string algform = TBAlgForm.Text;
			string idenField = TBQuery.SelectedText;
			int i;
			for(i = 0; i < Application.OpenForms.Count; i++) {
				if(Application.OpenForms[i].Name == "FieldsRedactForm") {
					if(algform.Equals(((FieldsRedactForm)Application.OpenForms[i]).OldFields.AlgForm) && ((FieldsRedactForm)Application.OpenForms[i]).OldFields.IdenField == idenField) {
						Application.OpenForms[i].Activate();
						break;
					}
				}
			}
			if(i == Application.OpenForms.Count) {
				StrFields old = new StrFields();
				FieldMessageC fm = new FieldMessageC();
				old = fm.Read(algform, idenField, oracleCon1);
				FieldsRedactForm MF = new FieldsRedactForm(oracleCon1, operationMode, newMes);
				MF.MdiParent = this.MdiParent;
				MF.Init(old);
				MF.ShowForm();
			}
		}
		/// <summary>
		/// Menu-click variant of the double-click lookup, taking plain EventArgs so it can serve as
		/// a menu item handler.
		/// </summary>
		private void MessageEditForm_MouseDoubleClick1(object sender, EventArgs e) {
			string algform = TBAlgForm.Text;
			string idenField = TBQuery.SelectedText;
			int i;
			for(i = 0; i < Application.OpenForms.Count; i++) {
				if(Application.OpenForms[i].Name == "FieldsRedactForm") {
					if(algform.Equals(((FieldsRedactForm)Application.OpenForms[i]).OldFields.AlgForm) && ((FieldsRedactForm)Application.OpenForms[i]).OldFields.IdenField == idenField) {
						Application.OpenForms[i].Activate();
						break;
					}
				}
			}
			if(i == Application.OpenForms.Count) {
				StrFields old = new StrFields();
				FieldMessageC fm = new FieldMessageC();
				old = fm.Read(algform, idenField, oracleCon1);
				FieldsRedactForm MF = new FieldsRedactForm(oracleCon1, operationMode, newMes);
				MF.MdiParent = this.MdiParent;
				MF.Init(old);
				MF.ShowForm();
			}
		}
		/// <summary>
		/// Cancel closes without adding, leaving flagOk false.
		/// </summary>
		private void button1_Click(object sender, EventArgs e) {
			Close();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if(disposing) {
				if(components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.button2 = new System.Windows.Forms.Button();
			this.TBQuery = new System.Windows.Forms.RichTextBox();
			this.label10 = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.TBCode = new System.Windows.Forms.TextBox();
			this.TBFuncCode = new System.Windows.Forms.TextBox();
			this.TBIdenCode = new System.Windows.Forms.TextBox();
			this.label7 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.TBName = new System.Windows.Forms.TextBox();
			this.TBNameInF = new System.Windows.Forms.TextBox();
			this.TBAlgForm = new System.Windows.Forms.TextBox();
			this.CBTypeCPr = new System.Windows.Forms.ComboBox();
			this.button1 = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// button2
			// 
			this.button2.Location = new System.Drawing.Point(215, 263);
			this.button2.Name = "button2";
			this.button2.Size = new System.Drawing.Size(103, 23);
			this.button2.TabIndex = 57;
			this.button2.Text = "ОК";
			this.button2.UseVisualStyleBackColor = true;
			this.button2.Click += new System.EventHandler(this.button2_Click);
			// 
			// TBQuery
			// 
			this.TBQuery.Location = new System.Drawing.Point(12, 134);
			this.TBQuery.Name = "TBQuery";
			this.TBQuery.Size = new System.Drawing.Size(704, 108);
			this.TBQuery.TabIndex = 49;
			this.TBQuery.Text = "";
			this.TBQuery.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.MessageEditForm_MouseDoubleClick);
			// 
			// label10
			// 
			this.label10.AutoSize = true;
			this.label10.Location = new System.Drawing.Point(353, 69);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(178, 13);
			this.label10.TabIndex = 48;
			this.label10.Text = "Функциональный код сообщения";
			// 
			// label8
			// 
			this.label8.AutoSize = true;
			this.label8.Location = new System.Drawing.Point(14, 118);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(174, 13);
			this.label8.TabIndex = 47;
			this.label8.Text = "Общий список полей сообщений";
			// 
			// TBCode
			// 
			this.TBCode.Location = new System.Drawing.Point(537, 92);
			this.TBCode.MaxLength = 2;
			this.TBCode.Name = "TBCode";
			this.TBCode.Size = new System.Drawing.Size(179, 20);
			this.TBCode.TabIndex = 46;
			// 
			// TBFuncCode
			// 
			this.TBFuncCode.Location = new System.Drawing.Point(537, 66);
			this.TBFuncCode.MaxLength = 2;
			this.TBFuncCode.Name = "TBFuncCode";
			this.TBFuncCode.Size = new System.Drawing.Size(179, 20);
			this.TBFuncCode.TabIndex = 45;
			// 
			// TBIdenCode
			// 
			this.TBIdenCode.Location = new System.Drawing.Point(215, 92);
			this.TBIdenCode.Name = "TBIdenCode";
			this.TBIdenCode.Size = new System.Drawing.Size(121, 20);
			this.TBIdenCode.TabIndex = 44;
			// 
			// label7
			// 
			this.label7.AutoSize = true;
			this.label7.Location = new System.Drawing.Point(397, 95);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(134, 13);
			this.label7.TabIndex = 43;
			this.label7.Text = "Код формата сообщения";
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(14, 15);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(117, 13);
			this.label5.TabIndex = 41;
			this.label5.Text = "Название сообщения";
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(388, 41);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(143, 13);
			this.label4.TabIndex = 40;
			this.label4.Text = "Тип карточной программы";
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(14, 95);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(195, 13);
			this.label3.TabIndex = 39;
			this.label3.Text = "Идентификационный код сообщения";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(14, 41);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(162, 13);
			this.label2.TabIndex = 38;
			this.label2.Text = "Тип алгоритма формирования";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(14, 69);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(189, 13);
			this.label1.TabIndex = 37;
			this.label1.Text = "Название файла в рамках формата";
			// 
			// TBName
			// 
			this.TBName.Location = new System.Drawing.Point(137, 12);
			this.TBName.Name = "TBName";
			this.TBName.Size = new System.Drawing.Size(579, 20);
			this.TBName.TabIndex = 35;
			// 
			// TBNameInF
			// 
			this.TBNameInF.Location = new System.Drawing.Point(215, 66);
			this.TBNameInF.MaxLength = 1;
			this.TBNameInF.Name = "TBNameInF";
			this.TBNameInF.Size = new System.Drawing.Size(31, 20);
			this.TBNameInF.TabIndex = 34;
			// 
			// TBAlgForm
			// 
			this.TBAlgForm.Location = new System.Drawing.Point(215, 38);
			this.TBAlgForm.MaxLength = 1;
			this.TBAlgForm.Name = "TBAlgForm";
			this.TBAlgForm.Size = new System.Drawing.Size(31, 20);
			this.TBAlgForm.TabIndex = 33;
			// 
			// CBTypeCPr
			// 
			this.CBTypeCPr.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.CBTypeCPr.FormattingEnabled = true;
			this.CBTypeCPr.Location = new System.Drawing.Point(537, 38);
			this.CBTypeCPr.Name = "CBTypeCPr";
			this.CBTypeCPr.Size = new System.Drawing.Size(179, 21);
			this.CBTypeCPr.TabIndex = 32;
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(428, 263);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(103, 23);
			this.button1.TabIndex = 58;
			this.button1.Text = "Отмена";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// MessageAddForm
			// 
			this.AcceptButton = this.button2;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(737, 298);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.button2);
			this.Controls.Add(this.TBQuery);
			this.Controls.Add(this.label10);
			this.Controls.Add(this.label8);
			this.Controls.Add(this.TBCode);
			this.Controls.Add(this.TBFuncCode);
			this.Controls.Add(this.TBIdenCode);
			this.Controls.Add(this.label7);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.TBName);
			this.Controls.Add(this.TBNameInF);
			this.Controls.Add(this.TBAlgForm);
			this.Controls.Add(this.CBTypeCPr);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.Name = "MessageAddForm";
			this.Text = "Форма добавления сообщения";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
		#endregion
	}
}
