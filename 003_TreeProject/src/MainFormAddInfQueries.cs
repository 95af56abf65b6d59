/*
 * Lists rows of table x01 for one algorithm, optionally narrowed to one identifier, in a read-only
 * grid, and opens editor windows for them. Double-click or the "Редактировать" menu item builds a
 * record from the selected row, and "Добавить" builds a blank one. Either way, an already open
 * incQueryAddInfRedactForm for the same key is activated, and if there is none a new MDI child is
 * opened. When that editor closes, dataGridView1_DoubleClick3 reads its IsChange code and patches
 * the local DataTable so the grid matches the database without reloading it. Init must run before
 * any handler, because it creates the DataSet and binds the grid.
 */
#region
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using QUARATOR.Controls;
using QUARATOR.CYDALIX;

#endregion

//Работа с дополнительной информацией по SQL-выражениям
namespace TreeProject
{
	/// <summary>
	/// Summary description for MainFormAddInfQueries.
	/// </summary>
	public class MainFormAddInfQueries : RForm
	{
		#region Properties
		protected bool operationMode;

		public bool OperationMode
		{
			get { return operationMode; }
			set { operationMode = value; }
		}
		#endregion
		protected CYDALIXConnection oracleCon1;
		/// <summary>
		/// Created anew by each Init call; it is only used to fill the table once.
		/// </summary>
		private RDataAdapter oraAd;
		protected string ownerName;
		/// <summary>
		/// Holds the algorithm (and, for the first Init overload, the identifier) this window was
		/// opened for; DoubleClick3 compares edited records against its AlgForm.
		/// </summary>
		protected StrIncQueryAddIExp queryVar;

		protected MessageFile mesList;
	    public string OwnerName
	    {
	        get { return ownerName; }
	        set { ownerName = value; }
	    }
	    public StrIncQueryAddIExp QueryVar
	    {
	        get { return queryVar; }
	        set { queryVar = value; }
	    }
	    private DataSet DataS1;
		private DataGridView dataGridView1;
		private ContextMenuStrip contextMenuStrip1;
		private ToolStripMenuItem изменитьToolStripMenuItem;
		private ToolStripMenuItem добавитьToolStripMenuItem;

		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Конструктор для формы отслеживания базы данных соответствия инициализируются переменные,
		/// формируется скелет формы.
		/// </summary>
		/// <param name="oracleCon">Активное соединение с базой данных.</param>
		/// <param name="opMode"></param>
		/// <param name="mesList1"></param>
		public MainFormAddInfQueries(CYDALIXConnection oracleCon,bool opMode,MessageFile mesList1)
		{
			InitializeComponent();
			mesList=mesList1;
			operationMode=opMode;
			queryVar = new StrIncQueryAddIExp();
		}


		/// <summary>
		/// Метод для инициализации формы
		/// </summary>
		/// <param name="algForm">Наименование алгоритма.</param>
		/// <param name="iden1">Идентификатор.</param>
		/// <param name="oracleCon">Активное соединение с БД.</param>
		/// <param name="oName"></param>
		public void Init(string algForm, string iden1, CYDALIXConnection oracleCon, string oName)
		{
			queryVar.AlgForm = algForm;
			queryVar.Identif = iden1;
			ownerName = oName;
			oracleCon1 = oracleCon;
			// Values are bound as parameters rather than put into the SQL text.
			oraAd = new RDataAdapter("select * from x01 where x01toft=:algForm and x01mtid=:iden1", oracleCon);
			oraAd.DataAdapter.SelectCommand.Parameters.Add("algForm", algForm);
			oraAd.DataAdapter.SelectCommand.Parameters.Add("iden1", iden1);
			// Sets how much data of LONG columns the provider fetches with the initial query, so
			// long values come back with the rows.
			oraAd.DataAdapter.SelectCommand.InitialLONGFetchSize = 65535;
			DataS1 = new DataSet();
			DataS1.Tables.Add("X01");
			oraAd.DataAdapter.Fill(DataS1.Tables["X01"]);
			dataGridView1.DataSource = DataS1.Tables["X01"];
			dataGridView1.Dock = DockStyle.Fill;
			// Headers are set by position, so they rely on select * returning code, query number,
			// algorithm, format code and identifier in that order; the same order is used by the
			// Rows.Add call and the cell indexes elsewhere in this class.
			dataGridView1.Columns[0].HeaderText = "Функциональный код сообщения";
			dataGridView1.Columns[1].HeaderText = "Номер SQL-выражения";
			dataGridView1.Columns[2].HeaderText = "Алгоритм";
			dataGridView1.Columns[3].HeaderText = "Код формата сообщения";
			dataGridView1.Columns[4].HeaderText = "Идентификационный код сообщения";
			dataGridView1.AutoResizeRows();
			dataGridView1.AutoResizeColumns();
			dataGridView1.Columns[1].MinimumWidth = 150;
			dataGridView1.Columns[2].MinimumWidth = 5;
			ClientSize = new Size(Width, Height);
			dataGridView1.ReadOnly = true;
		}

		/// <summary>
		/// Метод инициализации формы
		/// </summary>
		/// <param name="algForm">Имя алгоритма.</param>
		/// <param name="oracleCon">Активное соединение с БД.</param>
		/// <param name="oName"></param>
		public void Init(string algForm, CYDALIXConnection oracleCon, string oName)
		{
			queryVar.AlgForm = algForm;
			ownerName = oName;
			oracleCon1 = oracleCon;
			oraAd = new RDataAdapter("select * from x01 where x01toft=:algForm", oracleCon);
			oraAd.DataAdapter.SelectCommand.Parameters.Add("algForm", algForm);
			oraAd.DataAdapter.SelectCommand.InitialLONGFetchSize = 65535;
			DataS1 = new DataSet();
			DataS1.Tables.Add("X01");
			oraAd.DataAdapter.Fill(DataS1.Tables["X01"]);
			dataGridView1.DataSource = DataS1.Tables["X01"];
			dataGridView1.Dock = DockStyle.Fill;
			dataGridView1.Columns[0].HeaderText = "Функциональный код сообщения";
			dataGridView1.Columns[1].HeaderText = "Номер SQL-выражения";
			dataGridView1.Columns[2].HeaderText = "Алгоритм";
			dataGridView1.Columns[3].HeaderText = "Код формата сообщения";
			dataGridView1.Columns[4].HeaderText = "Идентификационный код сообщения";
			dataGridView1.AutoResizeRows();
			dataGridView1.AutoResizeColumns();
			dataGridView1.Columns[1].MinimumWidth = 150;
			dataGridView1.Columns[2].MinimumWidth = 5;
			ClientSize = new Size(Width, Height);
			dataGridView1.ReadOnly = true;
		}

		/// <summary>
		/// Метод запускает форму редактирования дополнительной информации о SQL-выражении.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void dataGridView1_DoubleClick(object sender, EventArgs e)
		{
			// The grid uses full-row selection, so a double-click on a cell normally leaves one
			// selected row; without one, nothing happens.
			if (dataGridView1.SelectedRows.Count == 0)
				return;
			StrIncQueryAddIExp queryVariable=new StrIncQueryAddIExp();
			queryVariable.AlgForm=dataGridView1.SelectedRows[0].Cells[2].Value.ToString();
			// An empty cell, which a DBNull value becomes after ToString, is recorded as a null
			// function code instead of being parsed.
			if(!dataGridView1.SelectedRows[0].Cells[0].Value.ToString().Equals(""))
				queryVariable.FuncCode=int.Parse(dataGridView1.SelectedRows[0].Cells[0].Value.ToString());
			else
				queryVariable.FuncCodeS.IsNull=true;
			queryVariable.NumbQuery=dataGridView1.SelectedRows[0].Cells[1].Value.ToString();
			queryVariable.Code=dataGridView1.SelectedRows[0].Cells[3].Value.ToString();
			queryVariable.Identif = dataGridView1.SelectedRows[0].Cells[4].Value.ToString();
			

			//Проверка: открыта ли дочерняя форма для этой записи
			int i = 0;
			// The query number is not part of the match, so two rows that differ only in it share
			// one editor window.
			for (i=0; i<Application.OpenForms.Count; i++)
			{
				if ((Application.OpenForms[i].Name == "incQueryAddInfRedactForm")&&
					(queryVariable.AlgForm.Equals(((incQueryAddInfRedactForm)Application.OpenForms[i]).OldFields.AlgForm))&&
					(queryVariable.FuncCode.Equals(((incQueryAddInfRedactForm)Application.OpenForms[i]).OldFields.FuncCode))&&
					(queryVariable.Code.Equals(((incQueryAddInfRedactForm)Application.OpenForms[i]).OldFields.Code))&&
					(queryVariable.Identif.Equals(((incQueryAddInfRedactForm)Application.OpenForms[i]).OldFields.Identif)))
				{
					Application.OpenForms[i].Activate();
					break;
				}
			}

			// The index reaches the count only when the loop ends without a break, that is, when
			// no matching editor is open.
			if (i == Application.OpenForms.Count)
			{
				var incQueryAddInfRedactFormVar = new incQueryAddInfRedactForm(oracleCon1, operationMode ,mesList);
				incQueryAddInfRedactFormVar.MdiParent = MdiParent;
				incQueryAddInfRedactFormVar.Init(queryVariable);
				// The closing handler is what copies the editor's outcome back into this grid.
				incQueryAddInfRedactFormVar.FormClosing += dataGridView1_DoubleClick3;
				incQueryAddInfRedactFormVar.ShowForm();
			}
		}

		/// <summary>
		/// Opens an editor for a new record; an open editor whose original fields are all blank is
		/// reused, so only one add window exists at a time.
		/// </summary>
		private void dataGridView1_DoubleClick_2(object sender, EventArgs e)
		{
			var queryVariable = new StrIncQueryAddIExp();
			queryVariable.AlgForm = "";
			queryVariable.FuncCodeS.IsNull = true;
			queryVariable.NumbQuery = "";
			queryVariable.Code = "";
			queryVariable.Identif = "";


			//Проверка: открыта ли дочерняя форма для этой записи
			int i = 0;
			for (i = 0; i < Application.OpenForms.Count; i++)
			{
				if (
					(Application.OpenForms[i].Name == "incQueryAddInfRedactForm")
					&& (((incQueryAddInfRedactForm) Application.OpenForms[i]).OldFields.AlgForm == "")
					&& (((incQueryAddInfRedactForm) Application.OpenForms[i]).OldFields.FuncCodeS.IsNull)
					&& (((incQueryAddInfRedactForm) Application.OpenForms[i]).OldFields.Code == "")
					&& (((incQueryAddInfRedactForm) Application.OpenForms[i]).OldFields.Identif == "")
					)
				{
					Application.OpenForms[i].Activate();
					break;
				}
			}

			if (i == Application.OpenForms.Count)
			{
				var incQueryAddInfRedactFormVar = new incQueryAddInfRedactForm(oracleCon1, operationMode, mesList);
				incQueryAddInfRedactFormVar.MdiParent = MdiParent;
				incQueryAddInfRedactFormVar.Init(queryVariable);
				incQueryAddInfRedactFormVar.FormClosing += dataGridView1_DoubleClick3;
				incQueryAddInfRedactFormVar.ShowForm();
			}
		}

		/// <summary>
		/// формы редактирования по имени алгоритма,
		/// номеру функционального кода, коду формата сообщения и идентификационному коду формата сообщения.
		/// После выхода из дочерней формы актуализируется содержимое dataGridView с содержимым
		/// базы данных
		/// </summary>
		/// <param name="sender">Объект дочерней формы.</param>
		/// <param name="e"></param>
		private void dataGridView1_DoubleClick3(object sender, EventArgs e)
		{
			var childForm = (incQueryAddInfRedactForm) sender;
			// oldVariables holds the record as it was when the editor opened, so the comparison
			// in case 3 compares STRNEW with that record.
			StrIncQueryAddIExp oldVariables = childForm.OldFields;
			// IsChange 1 means added, 2 edited and 3 deleted; any other value leaves the grid
			// unchanged.
			switch (childForm.IsChange)
			{
				//Была добавлена одна из связей между параметрами формата
				//и какими-либо правилами (условиями) или функциями обработки
				case 1:
					// A new record is shown only if it belongs to this window's algorithm; a null
					// function code becomes DBNull so the cell stays empty.
					if (childForm.STRNEW.AlgForm.Equals(queryVar.AlgForm))
					{
						object funcCode;
						if (childForm.STRNEW.FuncCodeS.IsNull)
							funcCode = DBNull.Value;
						else funcCode = childForm.STRNEW.FuncCode;
						//Первоначальные настройки для добавления
						dataGridView1.AllowUserToAddRows = true;
						// Values are passed in column order 0 to 4, matching the layout assumed by
						// the header setup in Init.
						DataS1.Tables["X01"].Rows.Add(funcCode, childForm.STRNEW.NumbQuery,
							childForm.STRNEW.AlgForm, childForm.STRNEW.Code, childForm.STRNEW.Identif);
					}


					break;
				//Была изменена одна из связей между параметрами формата
				//и какими-либо правилами (условиями) или функциями обработки
				case 2:
					// The row is looked up by the record's original key, because the key fields
					// may have changed in the editor.
					DataGridViewRow editedRow = FindRecordRow(oldVariables);
					if (editedRow == null)
						break;
					if (childForm.STRNEW.AlgForm.Equals(queryVar.AlgForm))
					{
						// These updates go to the row holding the record the editor was opened for.
						editedRow.Cells[2].Value = childForm.STRNEW.AlgForm;
						if (!childForm.STRNEW.FuncCodeS.IsNull)
							editedRow.Cells[0].Value = childForm.STRNEW.FuncCode;
						else editedRow.Cells[0].Value = DBNull.Value;
						editedRow.Cells[1].Value = childForm.STRNEW.NumbQuery;
						editedRow.Cells[3].Value = childForm.STRNEW.Code;
						editedRow.Cells[4].Value = childForm.STRNEW.Identif;
					}

					else dataGridView1.Rows.Remove(editedRow);
					break;
				case 3:
				{
					// The row is removed only if the editor's final key still equals the original
					// key, so a record whose key was changed before deletion is left in place.
					DataGridViewRow deletedRow = FindRecordRow(oldVariables);
					if ((deletedRow != null)
						&& (childForm.STRNEW.AlgForm.Equals(oldVariables.AlgForm))
						&& (childForm.STRNEW.Identif.Equals(oldVariables.Identif))
						&& (childForm.STRNEW.Code.Equals(oldVariables.Code))
						&& (childForm.STRNEW.FuncCode.Equals(oldVariables.FuncCode)))
					dataGridView1.Rows.Remove(deletedRow);
				}
					break;
			}
			
		}

		/// <summary>
		/// Returns the first grid row whose algorithm, function code, format code and identifier
		/// equal the record's, or null if there is none.
		/// </summary>
		private DataGridViewRow FindRecordRow(StrIncQueryAddIExp record)
		{
			// A null function code is compared as "", which is what Convert.ToString gives for a
			// DBNull cell; a code of 5 is compared as "5".
			string funcCode = record.FuncCodeS.IsNull ? "" : record.FuncCode.ToString();
			foreach (DataGridViewRow row in dataGridView1.Rows)
			{
				// The placeholder row for new entries is skipped; it can exist once case 1 has
				// turned on AllowUserToAddRows.
				if (!row.IsNewRow
					&& Convert.ToString(row.Cells[2].Value) == record.AlgForm
					&& Convert.ToString(row.Cells[0].Value) == funcCode
					&& Convert.ToString(row.Cells[3].Value) == record.Code
					&& Convert.ToString(row.Cells[4].Value) == record.Identif)
					return row;
			}
			return null;
		}

		protected override void Dispose(bool disposing)
		{
			// Only the designer container is disposed here; the base form handles the rest.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Both the grid double-click and the "Редактировать" menu item go to the same edit
		/// handler, while "Добавить" goes to the add handler.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            this.dataGridView1 = new DataGridView();
            this.contextMenuStrip1 = new ContextMenuStrip(this.components);
            this.изменитьToolStripMenuItem = new ToolStripMenuItem();
            this.добавитьToolStripMenuItem = new ToolStripMenuItem();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // dataGridView1
            // 
            this.dataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.ContextMenuStrip = this.contextMenuStrip1;
            this.dataGridView1.Location = new System.Drawing.Point(-1, -1);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView1.Size = new System.Drawing.Size(604, 445);
            this.dataGridView1.TabIndex = 0;
            this.dataGridView1.DoubleClick += new System.EventHandler(this.dataGridView1_DoubleClick);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new ToolStripItem[] {
            this.изменитьToolStripMenuItem,
            this.добавитьToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(165, 48);
            // 
            // изменитьToolStripMenuItem
            // 
            this.изменитьToolStripMenuItem.Name = "изменитьToolStripMenuItem";
            this.изменитьToolStripMenuItem.Size = new System.Drawing.Size(164, 22);
            this.изменитьToolStripMenuItem.Text = "Редактировать";
            this.изменитьToolStripMenuItem.Click += new System.EventHandler(this.dataGridView1_DoubleClick);
            // 
            // добавитьToolStripMenuItem
            // 
            this.добавитьToolStripMenuItem.Name = "добавитьToolStripMenuItem";
            this.добавитьToolStripMenuItem.Size = new System.Drawing.Size(164, 22);
            this.добавитьToolStripMenuItem.Text = "Добавить";
            this.добавитьToolStripMenuItem.Click += new System.EventHandler(this.dataGridView1_DoubleClick_2);
            // 
            // MainFormAddInfQueries
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(603, 442);
            this.Controls.Add(this.dataGridView1);
            this.Name = "MainFormAddInfQueries";
            this.Text = "Дополнительная информация по SQL-выражениям";
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);

		}
	}
}
