/*
 * Edits one incoming query expression, keyed by form algorithm and identifier, through a stored
 * procedure. Init fills the boxes and keeps the original as oldFields. Each button runs ReadBoxes,
 * checks the result, calls Change with an operation code, sets isChange and closes. The caller
 * calls Init before showing the form and reads IsChange and STRNEW afterwards.
 */
using System;
using System.Data;
using Oracle.DataAccess.Client;
using System.Windows.Forms;
using QUARATOR.Controls;
using QUARATOR.CYDALIX;

namespace TreeProject
{
	/// <summary>
	/// Dialog for adding, changing or deleting one SQL expression of the incoming queries of an
	/// algorithm. The caller reads IsChange and STRNEW after it closes: 0 means nothing was saved,
	/// 1 an add, 2 an update and 3 a delete.
	/// </summary>
	public class IncQueriesRedactForm : RForm
	{
		/// <summary>
		/// Sent to the procedure as p_v_Mode.
		/// </summary>
		protected bool operationMode;
		protected CYDALIXConnection oracleCon1;
		protected MessageFile mesList;
		/// <summary>
		/// Holds the expression given to Init; BUpdate compares the key boxes against it.
		/// </summary>
		protected StrIncQueryExp oldFields;
		/// <summary>
		/// Rebuilt on every ReadBoxes call, so after a refused press it holds the partly read
		/// values.
		/// </summary>
		protected StrIncQueryExp StrNew;
		/// <summary>
		/// Stays 0 unless a save finishes; if Change throws, the code is not set and the dialog
		/// stays open.
		/// </summary>
		private int isChange;

		private TextBox TBAlgForm;
		private TextBox TBIdentif;
		private TextBox TBType;
		private TextBox TBQuery;
		private Button BAdd;
		private Button BUpdate;
		private Button BDelete;

		public IncQueriesRedactForm(CYDALIXConnection oracleCon, bool opMode, MessageFile mesList1)
		{
			oracleCon1 = oracleCon;
			operationMode = opMode;
			mesList = mesList1;
			oldFields = new StrIncQueryExp();
			InitializeComponent();
		}

		public StrIncQueryExp STRNEW
		{
			get { return StrNew; }
			set { StrNew = value; }
		}

		public StrIncQueryExp OldFields
		{
			get { return oldFields; }
			set { oldFields = value; }
		}

		public int IsChange
		{
			get { return isChange; }
			set { isChange = value; }
		}

		/// <summary>
		/// Fills the boxes from the expression and keeps it as the key that BUpdate may not change.
		/// </summary>
		public void Init(StrIncQueryExp query)
		{
			isChange = 0;
			oldFields = query;
			TBAlgForm.Text = query.AlgForm;
			// A null identifier is shown as an empty box.
			TBIdentif.Text = query.IdentifS.IsNull ? "" : query.Identif.ToString();
			TBType.Text = query.Type;
			TBQuery.Text = query.Query;
		}

		/// <summary>
		/// Reads the boxes into StrNew; the algorithm and a numeric identifier must be given.
		/// </summary>
		private bool ReadBoxes()
		{
			// Errors are collected instead of returning at the first one, so one press can show
			// two messages, for example for a bad identifier and an empty algorithm.
			bool flag = true;
			int identif;
			StrNew = new StrIncQueryExp();
			StrNew.AlgForm = TBAlgForm.Text;
			StrNew.Type = TBType.Text;
			StrNew.Query = TBQuery.Text;
			// "12" gives 12; "", "1.5" or "abc" fail, and the identifier is then marked null.
			if (int.TryParse(TBIdentif.Text, out identif))
				StrNew.Identif = identif;
			else
			{
				StrNew.IdentifS.IsNull = true;
				MessageBox.Show("Поле идентификатора SQL-выражения заполнено неверно.");
				flag = false;
			}
			if (StrNew.AlgForm.Equals(""))
			{
				MessageBox.Show("Введите алгоритм формирования.");
				flag = false;
			}
			return flag;
		}

		private bool IsExisted(StrIncQueryExp query)
		{
			// A parameterized select on x04 by algorithm and identifier; any matching row counts
			// as existing. It runs only after ReadBoxes succeeded, so Identif is set.
			using (RDataAdapter oraAd = new RDataAdapter("select * from x04 where x04toft=:algForm and x04sidn=:iden", oracleCon1))
			{
				oraAd.DataAdapter.SelectCommand.Parameters.Add("algForm", query.AlgForm);
				oraAd.DataAdapter.SelectCommand.Parameters.Add("iden", query.Identif);
				DataTable table = new DataTable();
				oraAd.DataAdapter.Fill(table);
				return table.Rows.Count != 0;
			}
		}

		/// <summary>
		/// Stores the expression through the change procedure of the incoming queries: operation 2
		/// adds, 3 edits and 4 deletes; p_v_Mode is 1 in operation mode.
		/// </summary>
		private void Change(StrIncQueryExp query, int operation)
		{
			// Parameters are bound by name, and the number parameters are typed Decimal. The using
			// block disposes the command after it runs, and a database error propagates to the
			// button handler.
			CYDALIXCommand oracleCom = new CYDALIXCommand("RFILE_MANAGER.TestedProcIncQueriesCh", oracleCon1);
			oracleCom.CommandType = CommandType.StoredProcedure;
			oracleCom.Parameters.Add(new OracleParameter("p_algForm", query.AlgForm));
			OracleParameter param = new OracleParameter("p_identif", OracleDbType.Decimal);
			param.Value = query.Identif;
			oracleCom.Parameters.Add(param);
			oracleCom.Parameters.Add(new OracleParameter("p_query", query.Query));
			oracleCom.Parameters.Add(new OracleParameter("p_type", query.Type));
			param = new OracleParameter("p_operation", OracleDbType.Decimal);
			param.Value = operation;
			oracleCom.Parameters.Add(param);
			param = new OracleParameter("p_v_Mode", OracleDbType.Decimal);
			param.Value = operationMode ? 1 : 0;
			oracleCom.Parameters.Add(param);
			oracleCom.InitialLONGFetchSize = 65535;
			using (oracleCom)
			{
				oracleCom.ExecuteNonQuery();
			}
		}

		private void BAdd_Click(object sender, EventArgs e)
		{
			if (!ReadBoxes())
				return;
			// The duplicate check runs before the insert, so an existing key is refused without
			// calling the procedure.
			if (IsExisted(StrNew))
			{
				MessageBox.Show("Измените алгоритм формирования и/или идентификатор.");
				return;
			}
			Change(StrNew, 2);
			isChange = 1;
			Close();
		}

		private void BUpdate_Click(object sender, EventArgs e)
		{
			if (!ReadBoxes())
				return;
			// Refuses when the algorithm or identifier differs from the original, and also when
			// the original identifier was null. Only the two key boxes are reset, so other edits
			// stay in place.
			if (!StrNew.AlgForm.Equals(oldFields.AlgForm) || oldFields.IdentifS.IsNull || StrNew.Identif != oldFields.Identif)
			{
				MessageBox.Show("Поля 'Алгоритм формирования' и 'Идентификатор' недоступны для изменения.");
				TBAlgForm.Text = oldFields.AlgForm;
				TBIdentif.Text = oldFields.IdentifS.IsNull ? "" : oldFields.Identif.ToString();
				return;
			}
			Change(StrNew, 3);
			isChange = 2;
			Close();
		}

		private void BDelete_Click(object sender, EventArgs e)
		{
			if (!ReadBoxes())
				return;
			// The expression passed comes from the boxes, not from oldFields.
			Change(StrNew, 4);
			isChange = 3;
			Close();
		}

		/// <summary>
		/// The label sits at x 12 and the box at x 160 on the same row; a height over 20 makes the
		/// box multiline, as the 126-high query box is.
		/// </summary>
		private TextBox AddBox(string caption, int top, int height)
		{
			Label label = new Label();
			label.AutoSize = true;
			label.Location = new System.Drawing.Point(12, top + 3);
			label.Text = caption;
			TextBox box = new TextBox();
			box.Location = new System.Drawing.Point(160, top);
			box.Size = new System.Drawing.Size(300, height);
			box.Multiline = height > 20;
			Controls.Add(label);
			Controls.Add(box);
			return box;
		}

		/// <summary>
		/// All buttons share the row at y 230 and differ only in their left edge.
		/// </summary>
		private Button AddButton(string caption, int left, EventHandler click)
		{
			Button button = new Button();
			button.Location = new System.Drawing.Point(left, 230);
			button.Size = new System.Drawing.Size(103, 23);
			button.Text = caption;
			button.Click += click;
			Controls.Add(button);
			return button;
		}

		private void InitializeComponent()
		{
			SuspendLayout();
			TBAlgForm = AddBox("Алгоритм формирования", 12, 20);
			TBIdentif = AddBox("Идентификатор", 38, 20);
			TBType = AddBox("Тип выражения", 64, 20);
			TBQuery = AddBox("Текст выражения", 90, 126);
			BAdd = AddButton("Добавить", 40, new EventHandler(BAdd_Click));
			BUpdate = AddButton("Изменить", 185, new EventHandler(BUpdate_Click));
			BDelete = AddButton("Удалить", 330, new EventHandler(BDelete_Click));
			ClientSize = new System.Drawing.Size(475, 265);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			Name = "IncQueriesRedactForm";
			Text = "SQL-выражение";
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
