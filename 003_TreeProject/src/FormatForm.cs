/*
 * Shows a fixed dialog where the user enters a format name and ticks up to four type attributes,
 * then stores the result through a FormatDataExchange. FormatForm turns the ticked boxes into a
 * type string and creates a new format on OK. FormatEditForm reuses the same controls to load an
 * existing format by number and save changes to it. Both classes share the fields that hold the
 * exchange object, the connection, the operation mode and the resulting curFormat, and both report
 * success only through flagOk. The exchange and connection must be passed to the constructor
 * before OK can store anything.
 */
using System;
using System.Windows.Forms;
using QUARATOR.Controls;
using QUARATOR.CYDALIX;

namespace TreeProject
{
	/// <summary>
	/// Summary description for FormatForm.
	/// </summary>
	internal class FormatForm : RForm
	{
		/// <summary>
		/// Holds the index returned by format1.Add after the last successful OK; the same value is
		/// copied into curFormat.Index.
		/// </summary>
		protected int recentFormatAdd;
		protected bool operationMode;
		/// <summary>
		/// Starts false and is set true only after a save in an OK handler, so it stays false after
		/// Cancel or a failed validation.
		/// </summary>
		public bool flagOk;
		protected StructFormatsOfFile curFormat;
		protected FormatDataExchange format1;
		protected CYDALIXConnection oracleCon1;
		#region Properties
		public bool OperationMode
		{
			get { return operationMode; }
			set { operationMode = value; }
		}

		public StructFormatsOfFile CurFormat
		{
			get { return curFormat; }
			set { curFormat = value; }
		}
		#endregion


		public int RecentFormatAdd
		{
			get { return recentFormatAdd; }
			set { recentFormatAdd = value; }
		}


		protected Button button1;
		protected Button OKButton;
		protected TextBox TBNumberFormat;
		protected Label LNFormat;
		protected Label LType1;

		protected Label LType2;
		protected Label LType3;
		protected Label LType4;
		/// <summary>
		/// The four boxes map, in order, to the type letters A, B, C and P used by both OK handlers
		/// and by EFormInit.
		/// </summary>
		protected CheckBox RBT1;
		protected CheckBox RBT2;
		protected CheckBox RBT3;
		protected CheckBox RBT4;
        protected RadioButton RBUser;
        protected RadioButton RBAdmin;

        public TextBox GetTBNumberFormat()
        {
            return TBNumberFormat;
        }

        public CheckBox GetRBT1()
        {
            return RBT1;
        }

        public CheckBox GetRBT2()
        {
            return RBT2;
        }
        public CheckBox GetRBT3()
        {
            return RBT3;
        }
        public CheckBox GetRBT4()
        {
            return RBT4; 
        }

        private void InitializeComponent()
        {
            this.button1 = new System.Windows.Forms.Button();
            this.OKButton = new System.Windows.Forms.Button();
            this.TBNumberFormat = new System.Windows.Forms.TextBox();
            this.LNFormat = new System.Windows.Forms.Label();
            this.LType1 = new System.Windows.Forms.Label();
            this.LType2 = new System.Windows.Forms.Label();
            this.LType3 = new System.Windows.Forms.Label();
            this.LType4 = new System.Windows.Forms.Label();
            this.RBT1 = new System.Windows.Forms.CheckBox();
            this.RBT2 = new System.Windows.Forms.CheckBox();
            this.RBT3 = new System.Windows.Forms.CheckBox();
            this.RBT4 = new System.Windows.Forms.CheckBox();
            this.RBUser = new System.Windows.Forms.RadioButton();
            this.RBAdmin = new System.Windows.Forms.RadioButton();
            this.SuspendLayout();
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(298, 220);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(103, 23);
            this.button1.TabIndex = 11;
            this.button1.Text = "Отмена";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // OKButton
            // 
            this.OKButton.Location = new System.Drawing.Point(170, 220);
            this.OKButton.Name = "OKButton";
            this.OKButton.Size = new System.Drawing.Size(103, 23);
            this.OKButton.TabIndex = 12;
            this.OKButton.Text = "ОК";
            this.OKButton.Click += new System.EventHandler(this.OKButton_Click);
            // 
            // TBNumberFormat
            // 
            this.TBNumberFormat.Location = new System.Drawing.Point(200, 30);
            this.TBNumberFormat.Name = "TBNumberFormat";
            this.TBNumberFormat.Size = new System.Drawing.Size(320, 20);
            this.TBNumberFormat.TabIndex = 13;
            // 
            // LNFormat
            // 
            this.LNFormat.Location = new System.Drawing.Point(20, 35);
            this.LNFormat.Name = "LNFormat";
            this.LNFormat.Size = new System.Drawing.Size(170, 20);
            this.LNFormat.TabIndex = 14;
            this.LNFormat.Text = "Название формата:";
            // 
            // LType1
            // 
            this.LType1.Location = new System.Drawing.Point(20, 85);
            this.LType1.Name = "LType1";
            this.LType1.Size = new System.Drawing.Size(170, 20);
            this.LType1.TabIndex = 15;
            this.LType1.Text = "Авторизационный формат ";
            // 
            // LType2
            // 
            this.LType2.Location = new System.Drawing.Point(20, 115);
            this.LType2.Name = "LType2";
            this.LType2.Size = new System.Drawing.Size(170, 20);
            this.LType2.TabIndex = 16;
            this.LType2.Text = "Внутрибанковский формат ";
            // 
            // LType3
            // 
            this.LType3.Location = new System.Drawing.Point(20, 145);
            this.LType3.Name = "LType3";
            this.LType3.Size = new System.Drawing.Size(170, 20);
            this.LType3.TabIndex = 17;
            this.LType3.Text = "Клиринговый формат ";
            // 
            // LType4
            // 
            this.LType4.Location = new System.Drawing.Point(20, 175);
            this.LType4.Name = "LType4";
            this.LType4.Size = new System.Drawing.Size(170, 20);
            this.LType4.TabIndex = 18;
            this.LType4.Text = "Персонализационный формат ";
            // 
            // RBT1
            // 
            this.RBT1.Location = new System.Drawing.Point(200, 80);
            this.RBT1.Name = "RBT1";
            this.RBT1.Size = new System.Drawing.Size(104, 24);
            this.RBT1.TabIndex = 19;
            // 
            // RBT2
            // 
            this.RBT2.Location = new System.Drawing.Point(200, 110);
            this.RBT2.Name = "RBT2";
            this.RBT2.Size = new System.Drawing.Size(104, 24);
            this.RBT2.TabIndex = 20;
            // 
            // RBT3
            // 
            this.RBT3.Location = new System.Drawing.Point(200, 140);
            this.RBT3.Name = "RBT3";
            this.RBT3.Size = new System.Drawing.Size(104, 24);
            this.RBT3.TabIndex = 21;
            // 
            // RBT4
            // 
            this.RBT4.Location = new System.Drawing.Point(200, 170);
            this.RBT4.Name = "RBT4";
            this.RBT4.Size = new System.Drawing.Size(104, 24);
            this.RBT4.TabIndex = 22;
            // 
            // RBUser
            // 
            this.RBUser.AutoSize = true;
            this.RBUser.Location = new System.Drawing.Point(356, 83);
            this.RBUser.Name = "RBUser";
            this.RBUser.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.RBUser.Size = new System.Drawing.Size(164, 17);
            this.RBUser.TabIndex = 23;
            this.RBUser.TabStop = true;
            this.RBUser.Text = "Пользовательский формат";
            this.RBUser.UseVisualStyleBackColor = true;
            // 
            // RBAdmin
            // 
            this.RBAdmin.AutoSize = true;
            this.RBAdmin.Location = new System.Drawing.Point(395, 113);
            this.RBAdmin.Name = "RBAdmin";
            this.RBAdmin.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.RBAdmin.Size = new System.Drawing.Size(125, 17);
            this.RBAdmin.TabIndex = 24;
            this.RBAdmin.TabStop = true;
            this.RBAdmin.Text = "Системный формат";
            this.RBAdmin.UseVisualStyleBackColor = true;
            // 
            // FormatForm
            // 
            this.AcceptButton = this.OKButton;
            this.ClientSize = new System.Drawing.Size(542, 266);
            this.Controls.Add(this.RBAdmin);
            this.Controls.Add(this.RBUser);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.OKButton);
            this.Controls.Add(this.TBNumberFormat);
            this.Controls.Add(this.LNFormat);
            this.Controls.Add(this.LType1);
            this.Controls.Add(this.LType2);
            this.Controls.Add(this.LType3);
            this.Controls.Add(this.LType4);
            this.Controls.Add(this.RBT1);
            this.Controls.Add(this.RBT2);
            this.Controls.Add(this.RBT3);
            this.Controls.Add(this.RBT4);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "FormatForm";
            this.Text = "Введите имя формата и выберите функциональные атрибуты.";
            this.ResumeLayout(false);
            this.PerformLayout();

		}

		public FormatForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// This constructor leaves format1 and oracleCon1 unset; FormatEditForm calls it
			// through base() and assigns them itself.
			curFormat=new StructFormatsOfFile();
		}

		public FormatForm(FormatDataExchange format, CYDALIXConnection oracleCon, bool opMode)
		{
			//
			// Required for Windows Form Designer support
			//
			flagOk=false;
			InitializeComponent();
			operationMode = opMode;
			format1 = format;
			oracleCon1 = oracleCon;
			// The user/system choice only matters in operation mode, so the radio buttons are
			// hidden otherwise and OK then always uses the default owner.
			if  (!operationMode)
			{
				RBAdmin.Visible=false;
				RBUser.Visible=false;
			}
			curFormat=new StructFormatsOfFile();

		}
		protected virtual void OKButton_Click(object sender, EventArgs but)
		{
		   string nameFormat="";
		   string typeFormat="";
		   string T1="";string T2="";string T3="";string T4="";
		   // An empty name shows a prompt but does not return, so the type check below still runs
		   // and can show a second prompt.
		   if(GetTBNumberFormat().Text!="") 
		   {
		       nameFormat=GetTBNumberFormat().Text;
		   }
		   else
		   {
		       MessageBox.Show("Введите имя формата");
		   
		   }
			if(GetRBT1().Checked)  
			{ 
				T1="A"; 
			}
			if(GetRBT2().Checked)
			{
				T2="B";
			}
			if (GetRBT3().Checked)
			{
				T3="C";
			}
			if (GetRBT4().Checked)
			{
                T4 = "P";
			}
			// Letters are always joined in the order A, B, C, P, whatever the click order; ticking
			// the first and third boxes gives "AC".
			typeFormat =T1+T2+T3+T4;
			if(typeFormat=="")
			{
				MessageBox.Show("Введите тип формата");
			}


			// If either value is missing, nothing is saved and the dialog stays open for
			// correction.
			if ((nameFormat!="")&&(typeFormat!=""))// если всё введено
			{
				// If neither radio button is checked in operation mode, the default "t81" is
				// passed.
				string strUser="t81";// по умолчанию пользовательский формат (родитель)
				if (operationMode) // режим управления
				{
					if (RBAdmin.Checked) strUser="t80";
					if (RBUser.Checked) strUser="t81";
				}
				recentFormatAdd = format1.Add(typeFormat, nameFormat, oracleCon1,strUser);
				curFormat.Index = recentFormatAdd;
				curFormat.Name = nameFormat;
				curFormat.Type = typeFormat;
				flagOk=true;
				Close();
			}
		}

		protected virtual void button1_Click(object sender, EventArgs but)
		{
			Close();
		}

	}

	/// <summary>
	/// Edit variant: the radio buttons are hidden, the fields are filled from an existing format,
	/// and OK updates that format instead of adding one.
	/// </summary>
	internal class FormatEditForm : FormatForm
	{
		private int currentNumFormat;

		
		public int CurrentNumFormat
		{
			get { return currentNumFormat; }
			set { currentNumFormat = value; }
		}

		/// <summary>
		/// base() runs FormatForm's own InitializeComponent and creates curFormat; the private
		/// InitializeComponent below then only hides the radio buttons and resizes the form.
		/// </summary>
		public FormatEditForm():base()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			Text = "Введите новое имя формата и выберите функциональные атрибуты.";
			flagOk=false;
		}

		public FormatEditForm(FormatDataExchange format, CYDALIXConnection oracleCon, bool opMode):base()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			format1 = format;
			oracleCon1 = oracleCon;
			operationMode = opMode;
			flagOk=false;
		}

		private void InitializeComponent()
		{
            this.SuspendLayout();
           
            
            this.RBUser.Visible=false;
            this.RBAdmin.Visible=false;
			// 
			// FormatEditForm
			// 
			this.ClientSize = new System.Drawing.Size(540, 264);
			this.MaximizeBox = false;
			this.Name = "FormatEditForm";
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		public void EFormInit(string name, string type)
		{
			TBNumberFormat.Text = name;
			// Boxes are only ever set to checked, never cleared, so calling this twice on one form
			// merges the letters of both calls.
			for (int i = 0; i < type.Length;i++)
			{
				switch (type[i])
				{
					case 'A': GetRBT1().Checked = true;
						break;
					case 'B': GetRBT2().Checked = true;
						break;
					case 'C': GetRBT3().Checked = true;
						break;
					case 'P': GetRBT4().Checked = true;
						break;
					// Any character other than A, B, C or P shows this message once per such
					// character and is otherwise skipped.
					default: MessageBox.Show("Параметры инициализации формы редактирования закончились!");
						break;
				}
			}
		}

		/// <summary>
		/// Needs format1 to be set, so it is meant for the constructor that takes the exchange
		/// object.
		/// </summary>
		public void EFormInit(int number)
		{
			CurrentNumFormat = number;
			var curFormat = new StructFormatsOfFile();
			curFormat = format1.GetFormat(number);
			// The local variable hides the field, so this line is what stores the loaded format on
			// the form.
			this.curFormat = curFormat;
			EFormInit(curFormat.Name, curFormat.Type);
		}


		protected override void OKButton_Click(object sender, EventArgs but)
		{
			string nameFormat = "";
			string typeFormat = "";
			string T1 = ""; string T2 = ""; string T3 = ""; string T4 = "";
			if (GetTBNumberFormat().Text != "")
			{
				nameFormat = GetTBNumberFormat().Text;
			}
			else
			{
				MessageBox.Show("Введите имя формата");
			}
			if (GetRBT1().Checked)
			{
				T1 = "A";
			}
			if (GetRBT2().Checked)
			{
				T2 = "B";
			}
			if (GetRBT3().Checked)
			{
				T3 = "C";
			}
			if (GetRBT4().Checked)
			{
				T4 = "P";
			}
			typeFormat = T1 + T2 + T3 + T4;
			if (typeFormat == "")
			{
				MessageBox.Show("Введите тип формата");
			}


			if ((nameFormat != "") && (typeFormat != "")) // если всё введено
			{
                // A save happens only for format numbers above 80 or in operation mode; otherwise
                // the dialog closes without saving and flagOk stays false.
                if ((currentNumFormat > 80)||(operationMode))
                {
				    format1.Redact(CurrentNumFormat, typeFormat, nameFormat, oracleCon1);
				    curFormat.Index=CurrentNumFormat;
				    curFormat.Name=nameFormat;
				    curFormat.Type=typeFormat;
				    flagOk=true;
                }
				Close();
			}
		}
	}
}
