/*
 * Shows rows of table x04 in a read-only grid, selected by an algorithm value and optionally an
 * identifier, and opens IncQueriesRedactForm editors for them. After construction one of the Init
 * overloads has to run: it stores the connection and owner name, loads the rows into a DataSet,
 * binds the grid, and keeps the algorithm in queryVar, which later decides whether edited or added
 * records stay in the grid. A double-click or the edit menu item opens an editor for the selected
 * row, the add item opens one for a blank record, and an editor already open for the same key is
 * brought forward instead. When an editor closes, dataGridView1_DoubleClick3 updates the bound
 * rows according to what it did.
 */
namespace TreeProject
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Windows.Forms;
    using QUARATOR.Controls;
    using QUARATOR.CYDALIX;

    public class MainFormQueries : RForm
    {
        protected bool operationMode; // режим работы системы
        protected CYDALIXConnection oracleCon1; // соединение с Oracle
        private RDataAdapter oraAd; // загружает данные
        protected string ownerName; // имя владельца приложения
        protected StrIncQueryExp queryVar; // вариант исходящего выражения
        protected MessageFile mesList; // список сообщений
        /// <summary>
        /// Holds a single table named X04, filled by Init and changed later by
        /// dataGridView1_DoubleClick3.
        /// </summary>
        private DataSet DataS1; // набор данных

        private System.Windows.Forms.DataGridView dataGridView1;
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1; // контекстное меню
        private System.Windows.Forms.ToolStripMenuItem редактироватьToolStripMenuItem; // пункт контекстного меню - редактировать
        private System.Windows.Forms.ToolStripMenuItem добавитьToolStripMenuItem; // пункт контекстного меню - добавить

        /// <summary>
        /// Получить или установить параметр режима работы системы
        /// Параметр равен true, если режим приложения для разработчика 
        /// </summary>
        public bool OperationMode
        {
            get { return this.operationMode; }
            set { this.operationMode = value; }
        }

        /// <summary>
        /// Получить или установить параметр имени владельца
        /// </summary>
        public string OwnerName
        {
            get { return this.ownerName; }
            set { this.ownerName = value; }
        }

        /// <summary>
        /// Получить или установить параметр запроса, получаемого в таблице
        /// </summary>
        public StrIncQueryExp QueryVar
        {
            get { return this.queryVar; }
            set { this.queryVar = value; }
        }

        /// <summary>
        /// The constructor does not store the connection; Init stores it, so Init must run before
        /// the grid is used or any editor is opened.
        /// </summary>
        public MainFormQueries(CYDALIXConnection oracleCon, bool opMode, MessageFile mesList1)
        {
            this.InitializeComponent();

            this.mesList = mesList1;
            this.operationMode = opMode;
            // queryVar starts empty and gets its algorithm, and in one overload its identifier,
            // from Init.
            this.queryVar = new StrIncQueryExp();
        }

        /// <summary>
        /// Loads the rows that match both one algorithm and one identifier.
        /// </summary>
        public void Init(string algForm, string iden1, CYDALIXConnection oracleCon, string oName)
        { // инициализация, если введен алгоритм и  идентификатор
            this.queryVar.AlgForm = algForm;
            int k;
            // A non-numeric iden1 leaves k at 0, so queryVar.Identif becomes 0 while the query
            // below still binds the original string.
            int.TryParse(iden1, out k);
            this.queryVar.Identif = k;
            this.ownerName = oName;

            this.oracleCon1 = oracleCon;
            this.oraAd = new RDataAdapter("select * from x04 where x04toft=:algForm and x04sidn=:iden", oracleCon);
            // Sets the initial fetch size for LONG column data on this command to 65535.
            this.oraAd.DataAdapter.SelectCommand.InitialLONGFetchSize = 65535;
            // Parameters are added by name to match the :algForm and :iden placeholders in the
            // query text.
            this.oraAd.DataAdapter.SelectCommand.Parameters.Add("algForm", algForm);
            this.oraAd.DataAdapter.SelectCommand.Parameters.Add("iden", iden1);
            
            this.DataS1 = new DataSet();
            this.DataS1.Tables.Add("X04");
            // Fill runs the query at once, so a database error here propagates out of Init and the
            // grid is left unbound.
            this.oraAd.DataAdapter.Fill(this.DataS1.Tables["X04"]);

            this.dataGridView1.DataSource = this.DataS1.Tables["X04"];
            this.dataGridView1.Dock = System.Windows.Forms.DockStyle.Fill;
            // The header and width settings assume x04 returns at least five columns in this
            // order; the event handlers read cells 0, 1, 3 and 4 by the same positions, and column
            // 2 gets a blank header.
            this.dataGridView1.Columns[0].HeaderText = "Идентификатор SQL-выражения";
            this.dataGridView1.Columns[1].HeaderText = "Текст выражения";
            this.dataGridView1.Columns[2].HeaderText = " ";
            this.dataGridView1.Columns[3].HeaderText = "Тип выражения";
            this.dataGridView1.Columns[4].HeaderText = "Алгоритм";

            // подгонка размеров
            this.dataGridView1.AutoResizeRows();
            this.dataGridView1.AutoResizeColumns();
            this.dataGridView1.Columns[1].MinimumWidth = 450;
            this.dataGridView1.Columns[2].MinimumWidth = 5;
            // Sets the client area to the current outer size, so the window grows by its border
            // and caption.
            this.ClientSize = new System.Drawing.Size(this.Width, this.Height);
            this.dataGridView1.ReadOnly = true;
        }

        /// <summary>
        /// Loads every row for one algorithm; queryVar.Identif is left as the constructor created
        /// it.
        /// </summary>
        public void Init(string algForm, CYDALIXConnection oracleCon, string oName)
        { // инициализация, если введен только алгоритм

             // запись переменных
            this.queryVar.AlgForm = algForm;
            this.ownerName = oName; 
           this.oracleCon1 = oracleCon;

            // выполнение запроса к таблице
            this.oraAd = new RDataAdapter("select * from x04 where x04toft=:algForm", oracleCon);
            this.oraAd.DataAdapter.SelectCommand.InitialLONGFetchSize = 65535;
            this.oraAd.DataAdapter.SelectCommand.Parameters.Add("algForm", algForm);

            this.DataS1 = new DataSet();
            this.DataS1.Tables.Add("X04");
            this.oraAd.DataAdapter.Fill(this.DataS1.Tables["X04"]);

            this.dataGridView1.DataSource = this.DataS1.Tables["X04"];
            this.dataGridView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridView1.Columns[0].HeaderText = "Идентификатор SQL-выражения";
            this.dataGridView1.Columns[1].HeaderText = "Текст выражения";
            this.dataGridView1.Columns[2].HeaderText = " ";
            this.dataGridView1.Columns[3].HeaderText = "Тип выражения";
            this.dataGridView1.Columns[4].HeaderText = "Алгоритм";

            // подгонка размеров
            this.dataGridView1.AutoResizeRows();
            this.dataGridView1.AutoResizeColumns();
            this.dataGridView1.Columns[1].MinimumWidth = 450;
            this.dataGridView1.Columns[2].MinimumWidth = 5;
            this.ClientSize = new System.Drawing.Size(this.Width, this.Height);
            this.dataGridView1.ReadOnly = true;
        }

        /// <summary>
        /// Needs a selected row: SelectedRows[0] throws ArgumentOutOfRangeException when none is
        /// selected.
        /// </summary>
        private void dataGridView1_DoubleClick(object sender, EventArgs e)
        { // двойной щелчок, параметры выбранной строки
            StrIncQueryExp query = new StrIncQueryExp();
            query.AlgForm = dataGridView1.SelectedRows[0].Cells[4].Value.ToString();
            // A DBNull identifier cell converts to an empty string, so a record without an
            // identifier is marked through IdentifS.IsNull instead of being parsed.
            if (!dataGridView1.SelectedRows[0].Cells[0].Value.ToString().Equals(""))
                query.Identif = int.Parse(dataGridView1.SelectedRows[0].Cells[0].Value.ToString());
            else
                query.IdentifS.IsNull = true;

            query.Query = dataGridView1.SelectedRows[0].Cells[1].Value.ToString();
            query.Type = dataGridView1.SelectedRows[0].Cells[3].Value.ToString();            
               
            string algForm = query.AlgForm; // алгоритм выбранной строки
            int identif = query.Identif;
            int i;
            // Looks for an editor already open on this algorithm and identifier; a match is
            // activated and the loop breaks with i below the count. A record with a null
            // identifier never matches, so each double-click on one opens another editor.
            for (i = 0; i < Application.OpenForms.Count; i++)
            {
                if ((Application.OpenForms[i].Name == "IncQueriesRedactForm") && (((IncQueriesRedactForm)Application.OpenForms[i]).OldFields.AlgForm == algForm) && (!((IncQueriesRedactForm)Application.OpenForms[i]).OldFields.IdentifS.IsNull) && (((IncQueriesRedactForm)Application.OpenForms[i]).OldFields.Identif == identif))
                {
                    Application.OpenForms[i].Activate();
                    break;
                }
            }

            // i equals the count only when the loop ended without finding a match.
            if (i == Application.OpenForms.Count)
            {
                IncQueriesRedactForm redactForm = new IncQueriesRedactForm(this.oracleCon1, this.operationMode, mesList); // создание новой формы
                redactForm.MdiParent = this.MdiParent;
                redactForm.Init(query);
                // Subscribing to FormClosing lets this form read the editor's outcome and update
                // its grid before the editor goes away.
                redactForm.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.dataGridView1_DoubleClick3);
                redactForm.ShowForm();
            }
        }

        /// <summary>
        /// Reuses an open editor whose original record is blank, meaning an empty algorithm and a
        /// null identifier, so this path does not open a second blank editor while one is still
        /// open.
        /// </summary>
        private void dataGridView1_DoubleClick2(object sender, EventArgs e)
        { // добавление новой строки через форму редактирования
            StrIncQueryExp query = new StrIncQueryExp();
            query.AlgForm = "";
            query.IdentifS.IsNull = true;
            query.Query = "";
            query.Type = "";
               
            string algForm = query.AlgForm;
            int identif = query.Identif;
            int i;
            for (i = 0; i < Application.OpenForms.Count; i++)
            {
                if ((Application.OpenForms[i].Name == "IncQueriesRedactForm") && (((IncQueriesRedactForm)Application.OpenForms[i]).OldFields.AlgForm == "") && (((IncQueriesRedactForm)Application.OpenForms[i]).OldFields.IdentifS.IsNull))
                {
                    Application.OpenForms[i].Activate();
                    break;
                }
            }

            if (i == Application.OpenForms.Count)
            {
                IncQueriesRedactForm redactForm = new IncQueriesRedactForm(this.oracleCon1, this.operationMode, mesList); // создание новой формы
                redactForm.MdiParent = this.MdiParent;
                redactForm.Init(query);
                redactForm.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.dataGridView1_DoubleClick3);
                redactForm.ShowForm();
            }
        }

        /// <summary>
        /// Runs when an editor closes; sender is that editor. IsChange 1 is add, 2 is edit, 3 is
        /// delete; any other value leaves the grid unchanged. Edit acts on the row of the record
        /// the editor was opened for, delete on the row selected at close time.
        /// </summary>
        private void dataGridView1_DoubleClick3(object sender, EventArgs e)
        { // обновление таблицы после закрытия формы редактирования, в зависимости от проделанной операции
            // The cast relies on the FormClosing subscriptions made when editors are opened from
            // this form.
            IncQueriesRedactForm _file = (IncQueriesRedactForm)sender;
            StrIncQueryExp newFields = _file.STRNEW;

            switch (_file.IsChange)
            {
                case 1: // добавление
                    // An added record is shown only if its algorithm equals the one this form was
                    // loaded with; the identifier used by the four-argument Init is not compared.
                    if (_file.STRNEW.AlgForm.Equals(this.queryVar.AlgForm))
                    {
                        object obj = new object();
                        if (_file.STRNEW.IdentifS.IsNull)
                            obj = DBNull.Value;
                        else
                            obj = _file.STRNEW.Identif;

                        this.dataGridView1.AllowUserToAddRows = true;       
                        // Values go in x04 column order with DBNull for column 2, and the grid
                        // shows the new row through its binding.
                        this.DataS1.Tables["X04"].Rows.Add(new object[] { obj, _file.STRNEW.Query, DBNull.Value, _file.STRNEW.Type, _file.STRNEW.AlgForm });
                    }
                    break;

                case 2: // редактирование
                    // The row updated is the one holding the record the editor was opened for
                    // (its algorithm and identifier cannot change), whatever row is selected now.
                    DataGridViewRow editedRow = null;
                    // The placeholder new row is skipped because it holds no record; the loop does
                    // not stop early, so the last matching row is the one updated.
                    foreach (DataGridViewRow row in this.dataGridView1.Rows)
                        if (!row.IsNewRow && row.Cells[4].Value.ToString().Equals(_file.OldFields.AlgForm) && row.Cells[0].Value.ToString().Equals(_file.OldFields.Identif.ToString()))
                            editedRow = row;
                    if (editedRow == null)
                        break;
                    // If the editor changed the algorithm to another one, the row no longer
                    // belongs to this list and is removed instead of updated.
                    if (_file.STRNEW.AlgForm.Equals(this.queryVar.AlgForm))
                    {
                        editedRow.Cells[4].Value = _file.STRNEW.AlgForm;
                        if (!_file.STRNEW.IdentifS.IsNull)
                            editedRow.Cells[0].Value = _file.STRNEW.Identif;
                        else
                            editedRow.Cells[0].Value = DBNull.Value;
                        editedRow.Cells[1].Value = _file.STRNEW.Query;
                        editedRow.Cells[3].Value = _file.STRNEW.Type;
                    }
                    else
                        this.dataGridView1.Rows.Remove(editedRow);
                    break;

                case 3: // удаление
                    // A null identifier is compared as an empty string, which matches the empty
                    // text of a DBNull cell; e.g. a deleted record with algorithm alg1 and a null
                    // identifier removes the selected row only if its cells read alg1 and empty.
                    if ((this.dataGridView1.SelectedRows[0].Cells[4].Value.ToString().Equals(newFields.AlgForm)) && (this.dataGridView1.SelectedRows[0].Cells[0].Value.ToString().Equals(newFields.IdentifS.IsNull ? "" : newFields.Identif.ToString())))
                        this.dataGridView1.Rows.Remove(this.dataGridView1.SelectedRows[0]);
                    break;
            }
        }

        /// <summary>
        /// components holds the context menu created in InitializeComponent, so disposing it also
        /// releases that menu.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Both the grid's double-click and the Редактировать menu item run
        /// dataGridView1_DoubleClick, while Добавить runs dataGridView1_DoubleClick2.
        /// </summary>
        private void InitializeComponent()
        {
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
            this.dataGridView1.Location = new System.Drawing.Point(-2, -1);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView1.Size = new System.Drawing.Size(673, 491);
            this.dataGridView1.TabIndex = 0;
            this.dataGridView1.DoubleClick += new System.EventHandler(this.dataGridView1_DoubleClick);
            this.dataGridView1.ContextMenuStrip = this.contextMenuStrip1;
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
            // MainFormQueries
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(669, 490);
            this.Controls.Add(this.dataGridView1);
            this.Name = "MainFormQueries";
            this.Text = "Список SQL-выражений с данным алгоритмом и идентификатором";
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}
