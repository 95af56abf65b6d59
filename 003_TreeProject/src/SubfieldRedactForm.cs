/*
 * Edits one subfield of a form algorithm through a Subfields object instead of a direct procedure
 * call. Init fills the boxes and keeps the original; each button runs ReadBoxes, checks the
 * result, calls Add, Redact or Delete, sets isChange and closes. The caller calls Init before
 * showing the form and reads IsChange and STRNEW afterwards.
 */
using System;
using System.Windows.Forms;
using QUARATOR.Controls;
using QUARATOR.CYDALIX;

namespace TreeProject
{
	/// <summary>
	/// Dialog for adding, changing or deleting one subfield of a form algorithm. The caller reads
	/// IsChange and STRNEW after it closes: 0 means nothing was saved, 1 an add, 2 an update and 3
	/// a delete.
	/// </summary>
	public class SubfieldRedactForm : RForm
	{
		protected bool operationMode;
		protected CYDALIXConnection oracleCon1;
		protected MessageFile mesList;
		protected StrSubFields oldFields;
		/// <summary>
		/// Rebuilt on every ReadBoxes call; after a refused press it holds the partly read values.
		/// </summary>
		protected StrSubFields StrNew;
		private int isChange;

		private TextBox TBAlgForm;
		private TextBox TBCode;
		private TextBox TBVersion;
		private TextBox TBName;
		private TextBox TBFields;
		private Button BAdd;
		private Button BUpdate;
		private Button BDelete;

		public SubfieldRedactForm(CYDALIXConnection oracleCon, bool opMode, MessageFile mesList1)
		{
			oracleCon1 = oracleCon;
			operationMode = opMode;
			mesList = mesList1;
			oldFields = new StrSubFields();
			InitializeComponent();
		}

		public StrSubFields STRNEW
		{
			get { return StrNew; }
			set { StrNew = value; }
		}

		public StrSubFields OldFields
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
		/// Fills the boxes from the subfield and keeps it as the key that BUpdate may not change.
		/// </summary>
		public void Init(StrSubFields subfield)
		{
			isChange = 0;
			oldFields = subfield;
			TBAlgForm.Text = subfield.AlgForm;
			TBCode.Text = subfield.Code;
			// A null version is shown as an empty box.
			TBVersion.Text = subfield.VersionS.IsNull ? "" : subfield.Version.ToString();
			TBName.Text = subfield.Name;
			TBFields.Text = subfield.FieldList;
		}

		/// <summary>
		/// Reads the boxes into StrNew; an empty version is null, a version that is not a number
		/// or an empty algorithm or code is refused.
		/// </summary>
		private bool ReadBoxes()
		{
			bool flag = true;
			int version;
			StrNew = new StrSubFields();
			StrNew.AlgForm = TBAlgForm.Text;
			StrNew.Code = TBCode.Text;
			StrNew.Name = TBName.Text;
			StrNew.FieldList = TBFields.Text;
			// Three cases: "" sets null, "3" gives 3, "v3" shows an error. Errors from all checks
			// add up, so one press can show up to three messages.
			if (TBVersion.Text.Equals(""))
				StrNew.VersionS.IsNull = true;
			else if (int.TryParse(TBVersion.Text, out version))
				StrNew.Version = version;
			else
			{
				MessageBox.Show("Поле версии заполнено неверно.");
				flag = false;
			}
			if (StrNew.AlgForm.Equals(""))
			{
				MessageBox.Show("Введите алгоритм формирования.");
				flag = false;
			}
			if (StrNew.Code.Equals(""))
			{
				MessageBox.Show("Введите код подполя.");
				flag = false;
			}
			return flag;
		}

		private void BAdd_Click(object sender, EventArgs e)
		{
			if (!ReadBoxes())
				return;
			Subfields subfields = new Subfields();
			// Reads by algorithm, code and version (0 when null), then refuses if any row read has
			// the same Code; CountField is the count scanned.
			subfields.Read(StrNew.AlgForm, StrNew.Code, StrNew.VersionS.IsNull ? 0 : StrNew.Version, oracleCon1);
			for (int i = 0; i < subfields.CountField; i++)
				if (subfields.GetByIndex(i).Code == StrNew.Code)
				{
					MessageBox.Show("Измените алгоритм формирования и/или код и/или версию.");
					return;
				}
			// Reached only when no row with the same code was found.
			subfields.Add(StrNew, oracleCon1, operationMode);
			isChange = 1;
			Close();
		}

		private void BUpdate_Click(object sender, EventArgs e)
		{
			if (!ReadBoxes())
				return;
			// Only the algorithm and code are fixed; the version may change here. Only those two
			// boxes are reset on refusal.
			if (!StrNew.AlgForm.Equals(oldFields.AlgForm) || !StrNew.Code.Equals(oldFields.Code))
			{
				MessageBox.Show("Поля 'Алгоритм формирования' и 'Код' недоступны для изменения.");
				TBAlgForm.Text = oldFields.AlgForm;
				TBCode.Text = oldFields.Code;
				return;
			}
			// A fresh Subfields object is made for each update or delete, because the dialog keeps
			// no collection between presses.
			new Subfields().Redact(StrNew, oracleCon1, operationMode);
			isChange = 2;
			Close();
		}

		private void BDelete_Click(object sender, EventArgs e)
		{
			if (!ReadBoxes())
				return;
			// The subfield passed is the one read from the boxes, not oldFields.
			new Subfields().Delete(StrNew, oracleCon1, operationMode);
			isChange = 3;
			Close();
		}

		/// <summary>
		/// Same layout as the other dialogs: the 100-high field list box is taller than 20, so it
		/// becomes multiline.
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
			TBCode = AddBox("Код подполя", 38, 20);
			TBVersion = AddBox("Версия", 64, 20);
			TBName = AddBox("Наименование", 90, 20);
			TBFields = AddBox("Список полей", 116, 100);
			BAdd = AddButton("Добавить", 40, new EventHandler(BAdd_Click));
			BUpdate = AddButton("Изменить", 185, new EventHandler(BUpdate_Click));
			BDelete = AddButton("Удалить", 330, new EventHandler(BDelete_Click));
			ClientSize = new System.Drawing.Size(475, 265);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			Name = "SubfieldRedactForm";
			Text = "Подполе";
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
