/*
 * Edits one link through a fixed-layout WinForms dialog. Init loads the link and keeps it as the
 * old key. Each button first runs ReadBoxes to rebuild StrNew from the text boxes, then calls the
 * matching incQueryAddInf operation with the shared connection and operationMode, sets IsChange
 * and closes. If a check fails, a message is shown and the dialog stays open with IsChange
 * unchanged.
 */
using System;
using System.Windows.Forms;
using QUARATOR.Controls;
using QUARATOR.CYDALIX;

namespace TreeProject
{
	/// <summary>
	/// Dialog for adding, changing or deleting one link of an algorithm's identification code with
	/// a query and a processing function. The caller reads IsChange and STRNEW after it closes: 0
	/// means nothing was saved, 1 an add, 2 an update and 3 a delete.
	/// </summary>
	public class incQueryAddInfRedactForm : RForm
	{
		protected bool operationMode;
		protected CYDALIXConnection oracleCon1;
		protected MessageFile mesList;
		protected StrIncQueryAddIExp oldFields;
		protected StrIncQueryAddIExp StrNew;
		private int isChange;

		private TextBox TBAlgForm;
		private TextBox TBIdentif;
		private TextBox TBCode;
		private TextBox TBFuncCode;
		private TextBox TBNumbQuery;
		private Button BAdd;
		private Button BUpdate;
		private Button BDelete;

		public incQueryAddInfRedactForm(CYDALIXConnection oracleCon, bool opMode, MessageFile mesList1)
		{
			oracleCon1 = oracleCon;
			operationMode = opMode;
			mesList = mesList1;
			oldFields = new StrIncQueryAddIExp();
			InitializeComponent();
		}

		public StrIncQueryAddIExp STRNEW
		{
			get { return StrNew; }
			set { StrNew = value; }
		}

		public StrIncQueryAddIExp OldFields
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
		/// Fills the boxes from the link and keeps it as the key that BUpdate may not change.
		/// </summary>
		public void Init(StrIncQueryAddIExp query)
		{
			// Resets the result, so a reused dialog reports 0 unless a button later succeeds.
			isChange = 0;
			oldFields = query;
			TBAlgForm.Text = query.AlgForm;
			TBIdentif.Text = query.Identif;
			TBCode.Text = query.Code;
			// A null function code shows as an empty box, and ReadBoxes turns an empty box back
			// into null, so an untouched value keeps its null.
			TBFuncCode.Text = query.FuncCodeS.IsNull ? "" : query.FuncCode.ToString();
			TBNumbQuery.Text = query.NumbQuery;
		}

		/// <summary>
		/// Reads the boxes into StrNew; an empty function code is null, one that is not a number
		/// or an empty algorithm or identification code is refused.
		/// </summary>
		private bool ReadBoxes()
		{
			bool flag = true;
			int funcCode;
			StrNew = new StrIncQueryAddIExp();
			StrNew.AlgForm = TBAlgForm.Text;
			StrNew.Identif = TBIdentif.Text;
			StrNew.Code = TBCode.Text;
			StrNew.NumbQuery = TBNumbQuery.Text;
			// All three checks run even after one fails. For example, '12a' as the function code
			// with an empty algorithm shows two messages.
			if (TBFuncCode.Text.Equals(""))
				StrNew.FuncCodeS.IsNull = true;
			else if (int.TryParse(TBFuncCode.Text, out funcCode))
				StrNew.FuncCode = funcCode;
			else
			{
				MessageBox.Show("Поле функционального кода заполнено неверно.");
				flag = false;
			}
			if (StrNew.AlgForm.Equals(""))
			{
				MessageBox.Show("Введите алгоритм формирования.");
				flag = false;
			}
			if (StrNew.Identif.Equals(""))
			{
				MessageBox.Show("Введите идентификационный код.");
				flag = false;
			}
			return flag;
		}

		private void BAdd_Click(object sender, EventArgs e)
		{
			if (!ReadBoxes())
				return;
			incQueryAddInf queries = new incQueryAddInf();
			// A null function code is searched as 0. Any existing link with the same algorithm,
			// identification code, format code and function code blocks the add.
			queries.Read(StrNew.AlgForm, StrNew.Identif, StrNew.Code, StrNew.FuncCodeS.IsNull ? 0 : StrNew.FuncCode, oracleCon1);
			if (queries.CountField != 0)
			{
				MessageBox.Show("Измените алгоритм формирования и/или идентификационный код и/или код формата.");
				return;
			}
			queries.Add(StrNew, oracleCon1, operationMode);
			isChange = 1;
			Close();
		}

		private void BUpdate_Click(object sender, EventArgs e)
		{
			if (!ReadBoxes())
				return;
			// Only the two key fields are compared, so format code, function code and query number
			// may change. On a mismatch the boxes are restored, and pressing again passes this
			// check.
			if (!StrNew.AlgForm.Equals(oldFields.AlgForm) || !StrNew.Identif.Equals(oldFields.Identif))
			{
				MessageBox.Show("Поля 'Алгоритм формирования' и 'Идентификационный код' недоступны для изменения.");
				TBAlgForm.Text = oldFields.AlgForm;
				TBIdentif.Text = oldFields.Identif;
				return;
			}
			new incQueryAddInf().Redact(StrNew, oracleCon1, operationMode);
			isChange = 2;
			Close();
		}

		private void BDelete_Click(object sender, EventArgs e)
		{
			if (!ReadBoxes())
				return;
			// The link passed here is rebuilt from the boxes, not taken from oldFields, so the
			// boxes' current text decides what is deleted.
			new incQueryAddInf().Delete(StrNew, oracleCon1, operationMode);
			isChange = 3;
			Close();
		}

		private TextBox AddBox(string caption, int top, int height)
		{
			Label label = new Label();
			label.AutoSize = true;
			// Labels sit 3 px below their box tops; the rows are 26 px apart (12, 38, 64, 90,
			// 116).
			label.Location = new System.Drawing.Point(12, top + 3);
			label.Text = caption;
			TextBox box = new TextBox();
			box.Location = new System.Drawing.Point(160, top);
			box.Size = new System.Drawing.Size(300, height);
			// Every call passes height 20, so all boxes are single-line.
			box.Multiline = height > 20;
			Controls.Add(label);
			Controls.Add(box);
			return box;
		}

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
			TBIdentif = AddBox("Идентификационный код", 38, 20);
			TBCode = AddBox("Код формата", 64, 20);
			TBFuncCode = AddBox("Функциональный код", 90, 20);
			TBNumbQuery = AddBox("Номер запроса", 116, 20);
			BAdd = AddButton("Добавить", 40, new EventHandler(BAdd_Click));
			BUpdate = AddButton("Изменить", 185, new EventHandler(BUpdate_Click));
			BDelete = AddButton("Удалить", 330, new EventHandler(BDelete_Click));
			ClientSize = new System.Drawing.Size(475, 265);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			Name = "incQueryAddInfRedactForm";
			Text = "Дополнительная информация по запросу";
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
