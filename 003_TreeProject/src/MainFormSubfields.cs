using System;
using System.Collections.Generic;
using QUARATOR.Controls;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.Runtime.Remoting;
using System.Data.OleDb;

namespace TreeProject {
	/// <summary>
	/// Summary description for MainForm.
	/// </summary>
	public class MainFormSubfields : RForm {
		private DataGridView dataGridView1;
		private ContextMenuStrip contextMenuStrip1;
		private ToolStripMenuItem редактироватьToolStripMenuItem;
		private ToolStripMenuItem добавитьToolStripMenuItem;
		#region vars
		/// <summary>
		/// Необходимые для Designer компоненты.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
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
		private QUARATOR.CYDALIX.RDataAdapter oraAd;
		/// <summary>
		/// Владелец файлов.
		/// </summary>
		protected string ownerName;
		/// <summary>
		/// Выводимое подполе.
		/// </summary>
		protected StrSubFields subfieldVar;
		/// <summary>
		/// Используемый список сообщений.
		/// </summary>
		protected MessageFile mesList;
		private DataSet DataS1;
		private Dictionary<SubfieldRedactForm, DataRow> editedRows = new Dictionary<SubfieldRedactForm, DataRow>();
		#endregion
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (components != null) {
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
			this.components = new System.ComponentModel.Container();
			this.dataGridView1 = new System.Windows.Forms.DataGridView();
			this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.редактироватьToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.добавитьToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
			this.contextMenuStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// dataGridView1
			// 
			this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridView1.ContextMenuStrip = this.contextMenuStrip1;
			this.dataGridView1.Location = new System.Drawing.Point(-2, -2);
			this.dataGridView1.Name = "dataGridView1";
			this.dataGridView1.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.dataGridView1.Size = new System.Drawing.Size(541, 479);
			this.dataGridView1.TabIndex = 0;
			this.dataGridView1.DoubleClick += new System.EventHandler(this.dataGridView1_DoubleClick);
			// 
			// contextMenuStrip1
			// 
			this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.редактироватьToolStripMenuItem,
            this.добавитьToolStripMenuItem});
			this.contextMenuStrip1.Name = "contextMenuStrip1";
			this.contextMenuStrip1.Size = new System.Drawing.Size(165, 48);
			// 
			// редактироватьToolStripMenuItem
			// 
			this.редактироватьToolStripMenuItem.Name = "редактироватьToolStripMenuItem";
			this.редактироватьToolStripMenuItem.Size = new System.Drawing.Size(164, 22);
			this.редактироватьToolStripMenuItem.Text = "Редактировать";
			this.редактироватьToolStripMenuItem.Click += new System.EventHandler(this.dataGridView1_DoubleClick);
			// 
			// добавитьToolStripMenuItem
			// 
			this.добавитьToolStripMenuItem.Name = "добавитьToolStripMenuItem";
			this.добавитьToolStripMenuItem.Size = new System.Drawing.Size(164, 22);
			this.добавитьToolStripMenuItem.Text = "Добавить";
			this.добавитьToolStripMenuItem.Click += new System.EventHandler(this.dataGridView1_DoubleClick2);
			// 
			// MainFormSubfields
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(537, 474);
			this.Controls.Add(this.dataGridView1);
			this.Name = "MainFormSubfields";
			this.Text = "Список подполей с указанным алгоритмом формирования";
			((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
			this.contextMenuStrip1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
		#region свойства
		/// <summary>
		/// Режим работы с формой:<br />
		/// <b>true</b> - доведёный до конца пользователь;<br />
		/// <b>false</b> - учебный режим.
		/// </summary>
		public bool OperationMode {
			get {
				return operationMode;
			}
			set {
				operationMode = value;
			}
		}
		/// <summary>
		/// Владелец файлов.
		/// </summary>
		public string OwnerName {
			get {
				return ownerName;
			}
			set {
				ownerName = value;
			}
		}
		/// <summary>
		/// Выводимое подполе.
		/// </summary>
		public StrSubFields SubfieldVar {
			get {
				return subfieldVar;
			}
			set {
				subfieldVar = value;
			}
		}
		#endregion

		#region методы
		/// <summary>
		/// Конструктор на основе окна, в котором работает пользователь и режима работы.
		/// </summary>
		/// <param name="oracleCon">Подключение к реляционной базе данных.</param>
		/// <param name="opMode">Режим работы с формой.</param>
		/// <param name="mesList1">Используемый список сообщений.</param>
		public MainFormSubfields(QUARATOR.CYDALIX.CYDALIXConnection oracleCon, bool opMode, MessageFile mesList1) {
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			mesList = mesList1;
			operationMode = opMode;
			subfieldVar = new StrSubFields();
		}
		/// <summary>
		/// Настройка окна.
		/// </summary>
		/// <param name="algForm">Алгоритм формирования.</param>
		/// <param name="oracleCon">Подключение к реляционной базе данных.</param>
		/// <param name="oName">Владелец файлов.</param>
		public void Init(string algForm,QUARATOR.CYDALIX.CYDALIXConnection oracleCon,string oName) {
			subfieldVar.AlgForm = algForm;
			ownerName = oName;
			oracleCon1 = oracleCon;
			//создание запроса
			oraAd = new QUARATOR.CYDALIX.RDataAdapter("select x05.*,rowid from x05 where x05toft=:algForm", oracleCon);
			oraAd.DataAdapter.SelectCommand.Parameters.Add("algForm", algForm);
			// LONG values are fetched with each row up to this size.
			oraAd.DataAdapter.SelectCommand.InitialLONGFetchSize = 65535;
			DataS1 = new DataSet();
			//Создание таблицы
			DataS1.Tables.Add("X05");
			//Заполнение
			oraAd.DataAdapter.Fill((DataTable)DataS1.Tables["X05"]);
			//просмотр
			dataGridView1.DataSource = DataS1.Tables["X05"];
			dataGridView1.Dock = DockStyle.Fill;
			dataGridView1.AutoResizeColumns();
			dataGridView1.AutoResizeRows();
			dataGridView1.Columns[0].HeaderText = "Код формата сообщения";
			dataGridView1.Columns[1].HeaderText = "Номер версии";
			dataGridView1.Columns[2].HeaderText = "Описание полей, входящих в формат";
			dataGridView1.Columns[3].HeaderText = "Алгоритм формирования";
			dataGridView1.Columns[4].HeaderText = "Наименование подполя";
			dataGridView1.Columns[5].HeaderText = "rowid";
			dataGridView1.Columns[5].Visible = false;
			dataGridView1.Columns[2].AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
			this.ClientSize = new System.Drawing.Size(this.Width, this.Height);
			// The grid is read-only because rows change only through SubfieldRedactForm, and its
			// result is copied back in the FormClosing handler.
			dataGridView1.ReadOnly = true;
		}

		/// <summary>
		/// Открытие формы для редактирования выбранной строки по двойному щелчку.
		/// </summary>
		private void dataGridView1_DoubleClick(object sender, EventArgs e) {
			// This needs a selected row. A null version cell gives an empty string from ToString,
			// so it maps to VersionS.IsNull instead of going to int.Parse.
			if (dataGridView1.SelectedRows.Count == 0) return;
			StrSubFields subfield = new StrSubFields();
			subfield.AlgForm = dataGridView1.SelectedRows[0].Cells[3].Value.ToString();
			if(!dataGridView1.SelectedRows[0].Cells[1].Value.ToString().Equals("")) subfield.Version = int.Parse(dataGridView1.SelectedRows[0].Cells[1].Value.ToString()); else subfield.VersionS.IsNull = true;
			subfield.Code = dataGridView1.SelectedRows[0].Cells[0].Value.ToString();
			subfield.Name = dataGridView1.SelectedRows[0].Cells[4].Value.ToString();
			subfield.FieldList = dataGridView1.SelectedRows[0].Cells[2].Value.ToString();

			string algForm = subfield.AlgForm;
			int i;
			// Editors are matched by algorithm only, so any row with an algorithm that is already
			// open activates that editor and does not open a second one.
			for (i = 0; i < Application.OpenForms.Count; i++) {
				if (Application.OpenForms[i].Name == "SubfieldRedactForm") {
					if (algForm.Equals(((SubfieldRedactForm)Application.OpenForms[i]).OldFields.AlgForm)) {
						Application.OpenForms[i].Activate();
						break;
					}
				}
			}
			if (i == Application.OpenForms.Count) {
				SubfieldRedactForm SFR = new SubfieldRedactForm(oracleCon1, operationMode,mesList);
				SFR.MdiParent = this.MdiParent;
				SFR.Init(subfield);
				editedRows[SFR] = ((DataRowView)dataGridView1.SelectedRows[0].DataBoundItem).Row;
				SFR.FormClosed += delegate { editedRows.Remove(SFR); };
				// When the editor closes, the grid is updated from its result without re-querying
				// the database.
				SFR.FormClosing += new FormClosingEventHandler(this.dataGridView1_DoubleClick3);
				SFR.ShowForm();
			}
		}

		/// <summary>
		/// This starts a blank record. An editor already open with an empty algorithm is treated as
		/// the pending addition and is reused.
		/// </summary>
		private void dataGridView1_DoubleClick2(object sender, EventArgs e) {
			StrSubFields subfield = new StrSubFields();
			subfield.AlgForm = "";
			subfield.VersionS.IsNull = true;
			subfield.Code = "";
			subfield.Name = "";
			subfield.FieldList = "";

			int i;
			for (i = 0; i < Application.OpenForms.Count; i++) {
				if (Application.OpenForms[i].Name == "SubfieldRedactForm") {
					if ("".Equals(((SubfieldRedactForm)Application.OpenForms[i]).OldFields.AlgForm)) {
						Application.OpenForms[i].Activate();
						break;
					}
				}
			}
			if (i == Application.OpenForms.Count) {
				SubfieldRedactForm SFR = new SubfieldRedactForm(oracleCon1, operationMode, mesList);
				SFR.MdiParent = this.MdiParent;
				SFR.Init(subfield);
				SFR.FormClosing += new FormClosingEventHandler(this.dataGridView1_DoubleClick3);
				SFR.ShowForm();
			}
		}

		/// <summary>
		/// Действие после закрытия общего окна редактирования, в зависимости от поставленной ранее задачи.
		/// </summary>
		private void dataGridView1_DoubleClick3(object sender, EventArgs e) {
			// sender is always the SubfieldRedactForm hooked above. IsChange selects the grid
			// update, and any other value leaves the grid untouched.
			SubfieldRedactForm SFR = (SubfieldRedactForm) sender;
			StrSubFields old = SFR.OldFields;
			switch(SFR.IsChange) {
				case 1: {//добавление новой строки
						// A new row is shown only if it belongs to the algorithm listed here. Its
						// rowid cell stays empty because the array has only five values.
						if(SFR.STRNEW.AlgForm.Equals(subfieldVar.AlgForm)) {
							object version;
							if(SFR.STRNEW.VersionS.IsNull) version = DBNull.Value; else version = SFR.STRNEW.Version;
							dataGridView1.AllowUserToAddRows = true;
							DataS1.Tables["X05"].Rows.Add(new object[] { SFR.STRNEW.Code, version, SFR.STRNEW.FieldList, SFR.STRNEW.AlgForm,SFR.STRNEW.Name });
						}
						break;
					}
				case 2: {//возможное обновление измененной строки
						// The update goes to the row that was opened in this editor. A row
						// moved to another algorithm is dropped from this list.
						DataRow row = EditedRow(SFR);
						if(SFR.STRNEW.AlgForm.Equals(subfieldVar.AlgForm)) {
							row[3] = SFR.STRNEW.AlgForm;
							// A null version is written back as DBNull so that a later edit reads
							// it again as IsNull.
							if(!SFR.STRNEW.VersionS.IsNull) row[1] = SFR.STRNEW.Version;
							else row[1] = DBNull.Value;
							row[0] = SFR.STRNEW.Code;
							row[2] = SFR.STRNEW.FieldList;
							row[4] = SFR.STRNEW.Name;
						}
						else row.Delete();
						break;
					}
				case 3: {//возможное удаление измененной строки
						if(SFR.STRNEW.AlgForm.Equals(old.AlgForm)&&SFR.STRNEW.Code.Equals(old.Code)&&SFR.STRNEW.Version.Equals(old.Version))
							EditedRow(SFR).Delete();
						break;
					}
			}
		}

		private DataRow EditedRow(SubfieldRedactForm SFR) {
			DataRow row;
			if (editedRows.TryGetValue(SFR, out row)) return row;
			return ((DataRowView)dataGridView1.SelectedRows[0].DataBoundItem).Row;
		}
		#endregion
	}
}
