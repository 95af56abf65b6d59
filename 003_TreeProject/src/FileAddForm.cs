/*
 * Collects the settings for one new file type of a file-exchange format across five tabs and, on
 * OK, stores it through TOFs.Add together with the numbered queries linked to it. While the form
 * is open, bound query numbers are kept in CBNumbersOfQuery, and masStrQuery holds each one's text
 * at the same index. The numbers to insert and to delete are queued in masNewQuery and
 * masDelQuery. Nothing reaches the database until button1_Click has validated the fields and
 * checked the mode and format index. Only then does it run the queued query writes and add the
 * file type. Callers build the form with the collections and connection, call Init with a format
 * index, show it, and read flagOk and the recent* properties afterwards.
 */
using System;
using System.Drawing;

using QUARATOR.Controls;
using QUARATOR.Controls.MaskedControl;
using QUARATOR.RBase;
using QUARATOR.CYDALIX;

using System.Windows.Forms;


namespace TreeProject
{
	/// <summary>
	/// Summary description for FileAddForm.
	/// </summary>
	public class FileAddForm : QUARATOR.Controls.RForm
	{

        //===========================================================
        //Идентификаторы компонентов формы
        protected System.Windows.Forms.TabPage tabPage5;
        protected System.Windows.Forms.GroupBox groupBox1;
        protected System.Windows.Forms.Button BCancelAddMask;
        protected System.Windows.Forms.Button BAddToMask;
        protected System.Windows.Forms.Label label22;
        protected System.Windows.Forms.TextBox TBMaskNFile;
        protected System.Windows.Forms.Label label21;
        protected System.Windows.Forms.TextBox TBMaskLDate;
        protected System.Windows.Forms.Label label20;
        protected System.Windows.Forms.TextBox TBMaskFDate;
        protected System.Windows.Forms.Label label19;
        protected System.Windows.Forms.TextBox TBMaskConst;
        protected System.Windows.Forms.Label label17;
        protected System.Windows.Forms.TextBox TBDiplacement;
        protected System.Windows.Forms.Label label11;
        protected System.Windows.Forms.TextBox TBMaxNCliringP;
        protected System.Windows.Forms.TabPage tabPage3;
        protected System.Windows.Forms.GroupBox groupBox2;
        protected System.Windows.Forms.CheckBox CHBSaveRowBack;
        protected System.Windows.Forms.CheckBox CHBDeleteRowBack;
        protected System.Windows.Forms.CheckBox CHBPackTr;
        protected System.Windows.Forms.CheckBox CHBAddLine;
        protected System.Windows.Forms.CheckBox CHBF1File;
        protected System.Windows.Forms.CheckBox CHBCheckRowPut;
        protected System.Windows.Forms.ComboBox CBTypeCounter;
        protected System.Windows.Forms.Label label12;
        protected System.Windows.Forms.ComboBox CBLengthIM;
        protected System.Windows.Forms.Label label13;
        protected System.Windows.Forms.CheckBox CHBHeader;
        protected System.Windows.Forms.ComboBox CBCoding;
        protected System.Windows.Forms.Label label14;
        protected System.Windows.Forms.CheckBox CHBUseConvCash;
        protected System.Windows.Forms.CheckBox CHBTrailer;
        protected System.Windows.Forms.RadioButton RBBorder2;
        protected System.Windows.Forms.RadioButton RBBorder1;
        protected System.Windows.Forms.TabPage tabPage2;
        protected System.Windows.Forms.Label label27;
        protected System.Windows.Forms.GroupBox groupBox3;
        protected System.Windows.Forms.Button BCancel1;
        protected System.Windows.Forms.Button BAddNumbeQuery;
        protected System.Windows.Forms.TextBox TBQueryRecoilF;
        protected System.Windows.Forms.Label label5;
        protected System.Windows.Forms.TextBox TBCheckWMess;
        protected System.Windows.Forms.Label label6;
        protected System.Windows.Forms.TextBox TBQueryRecoilR;
        protected System.Windows.Forms.Label label7;
        protected System.Windows.Forms.TextBox TBQueryProcR;
        protected System.Windows.Forms.Label label8;
        protected System.Windows.Forms.ComboBox CBNumbersOfQuery;
        protected System.Windows.Forms.Label label4;
        protected System.Windows.Forms.TextBox TBQueryFForm;
        protected System.Windows.Forms.TabPage tabPage1;
        protected System.Windows.Forms.Label label26;
        protected System.Windows.Forms.TextBox TBAlgForm;
        protected System.Windows.Forms.TextBox TBNameInFormat;
        protected System.Windows.Forms.Label label3;
        protected System.Windows.Forms.Label label2;
        protected System.Windows.Forms.ComboBox CBClassFunc;
        protected System.Windows.Forms.Label label1;
        protected System.Windows.Forms.TextBox TBNameTFile;
        protected System.Windows.Forms.Label label9;
        protected System.Windows.Forms.ComboBox CBCodePutMes;
        protected System.Windows.Forms.TabControl tabControl1;
        protected System.Windows.Forms.Button button4;
        protected System.Windows.Forms.Label label10;
        protected System.Windows.Forms.Label label24;
        protected System.Windows.Forms.TextBox TBMaskEnd;
        protected System.Windows.Forms.TextBox TBFinalQuery;
        protected System.Windows.Forms.Label label25;
        protected System.Windows.Forms.ComboBox CBDirOut;
        protected System.Windows.Forms.Label label18;
        protected System.Windows.Forms.CheckBox CHBExc2;
        protected System.Windows.Forms.CheckBox CHBExc3;
        protected System.Windows.Forms.CheckBox CHBExc1;
        protected System.Windows.Forms.Label label16;
        protected System.Windows.Forms.ComboBox CBWayFormFields;
        protected System.Windows.Forms.Label label29;
        protected System.Windows.Forms.Label label28;
        protected System.Windows.Forms.TextBox TBLAdressee;
        protected System.Windows.Forms.TextBox TBLCodeSender;
        protected System.Windows.Forms.Button BViewFinQuery;
        protected System.Windows.Forms.Button BGenerate;
        protected System.Windows.Forms.Label LCodeR;
        protected System.Windows.Forms.TextBox TBCodeR;
        protected System.Windows.Forms.Button button3;
        protected System.Windows.Forms.Button button2;
        protected System.Windows.Forms.Button button1;
        protected System.Windows.Forms.Button button5;
        protected System.Windows.Forms.Button button8;
        protected System.Windows.Forms.Button button7;
        protected System.Windows.Forms.Button button6;
        protected System.Windows.Forms.ComboBox CBFormat;
        protected System.Windows.Forms.TabPage tabPage4;
        protected System.Windows.Forms.Label label23;
        protected System.Windows.Forms.TextBox TBNConvertorF;
        protected System.Windows.Forms.GroupBox groupBox4;
        protected System.Windows.Forms.CheckBox CHBFileNameF;
        protected System.Windows.Forms.CheckBox CHBHandleF;
        protected System.Windows.Forms.CheckBox CHBCodeF;
        private System.Windows.Forms.Button button11;
        private System.Windows.Forms.Button button10;
        protected System.Windows.Forms.TextBox TBNConvertorI;
        protected System.Windows.Forms.Label label30;
        protected System.Windows.Forms.GroupBox groupBox5;
        protected System.Windows.Forms.CheckBox CHBFileNameI;
        protected System.Windows.Forms.CheckBox CHBHandleI;
        protected System.Windows.Forms.CheckBox CHBCodeI;
        protected System.Windows.Forms.CheckBox CHBStateMesP;
        /// <summary>
        /// Checkbox names begin with a Cyrillic letter here, so code that refers to this control
        /// must spell it the same way.
        /// </summary>
        protected System.Windows.Forms.CheckBox СHBStateMesF;
        protected System.Windows.Forms.Button Bmini6;
        protected System.Windows.Forms.Button Bmini5;
        protected System.Windows.Forms.Button Bmini4;
        protected System.Windows.Forms.Button Bmini2;
        protected System.Windows.Forms.Button Bmini3;
        protected System.Windows.Forms.Button Bmini1;
        protected System.Windows.Forms.CheckBox CHBExc4;
        private Button BDelCancel;
        /// <summary>
        /// Stays null in the code shown, so Dispose only passes disposal on to the base form.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        //===============================================================
        
        //структура, о добавляемом типе файле 
        protected StructTypeOfFile pFiles1;
		// вторая структура
		protected StructAddTypeOfFile pFiles2;
		//флаг завершения работы формы
		public bool flagOk;
		/// <summary>
		/// Not read or written by any method in this class.
		/// </summary>
		protected StructConvertorProperties convP1;
		protected bool operationMode; // если операционный, то false, если тестовый - то - true

		//множество типов файлов
		protected TypeOfFiles TOFs;
		//множество форматов файлового обмена
		protected FormatDataExchange FormatsF;
        /// <summary>
        /// Single connection passed to every AlgFormationFiles call and to TOFs.Add, for both reads
        /// and writes.
        /// </summary>
        protected CYDALIXConnection oracleCon1;
		/// <summary>
		/// Highest query number considered already taken. OnBAddNumberQuery_Click treats a number
		/// above it as brand new, and it is seeded from Generate in the constructor.
		/// </summary>
		protected int maxUserNumber;
		//множество, содержащее идентификаторы форматов, соответствующие объектам комбо бокса
		protected int[] masIndFormat;
		//множество строк запросов для добавления
		protected string[] masStrQuery;
		//множество номеров запросов, данные запросы для которых необходимо добавить 
		protected int[] masNewQuery;

        //множество номеров запросов, данные запросы для которых необходимо удалить
        protected int[] masDelQuery;
        /// <summary>
        /// Next free slot in masDelQuery. Slots after it stay zero, and saveQueries stops at the
        /// first zero entry.
        /// </summary>
        protected int countNewDelQuery;

		/// <summary>
		/// Next free slot in masNewQuery. With 100 slots, a 101st queued number would fall outside
		/// the array.
		/// </summary>
		protected int countNewQuery;

		/// <summary>
		/// The recent* fields are filled only after a successful add, with the in-format name,
		/// algorithm and format index of the new type. Callers read them through the matching
		/// properties.
		/// </summary>
		protected string recentNumber;
		protected string recentAlg;
		protected int recentFormat;
		protected string recentMask;
		protected string recentTextForQuery;



		/// <summary>
		/// Disposes the designer container, if one exists, before handing the rest of the disposal
		/// to RForm.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		// добавление компонентов
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.tabPage5 = new System.Windows.Forms.TabPage();
            this.CHBExc4 = new System.Windows.Forms.CheckBox();
            this.button8 = new System.Windows.Forms.Button();
            this.button3 = new System.Windows.Forms.Button();
            this.CHBExc2 = new System.Windows.Forms.CheckBox();
            this.CHBExc3 = new System.Windows.Forms.CheckBox();
            this.CHBExc1 = new System.Windows.Forms.CheckBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label29 = new System.Windows.Forms.Label();
            this.label28 = new System.Windows.Forms.Label();
            this.TBLAdressee = new System.Windows.Forms.TextBox();
            this.TBLCodeSender = new System.Windows.Forms.TextBox();
            this.label24 = new System.Windows.Forms.Label();
            this.TBMaskEnd = new System.Windows.Forms.TextBox();
            this.BCancelAddMask = new System.Windows.Forms.Button();
            this.BAddToMask = new System.Windows.Forms.Button();
            this.label22 = new System.Windows.Forms.Label();
            this.TBMaskNFile = new System.Windows.Forms.TextBox();
            this.label21 = new System.Windows.Forms.Label();
            this.TBMaskLDate = new System.Windows.Forms.TextBox();
            this.label20 = new System.Windows.Forms.Label();
            this.TBMaskFDate = new System.Windows.Forms.TextBox();
            this.label19 = new System.Windows.Forms.Label();
            this.TBMaskConst = new System.Windows.Forms.TextBox();
            this.label17 = new System.Windows.Forms.Label();
            this.TBDiplacement = new System.Windows.Forms.TextBox();
            this.label11 = new System.Windows.Forms.Label();
            this.TBMaxNCliringP = new System.Windows.Forms.TextBox();
            this.button4 = new System.Windows.Forms.Button();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.button7 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.CHBSaveRowBack = new System.Windows.Forms.CheckBox();
            this.CHBDeleteRowBack = new System.Windows.Forms.CheckBox();
            this.CHBPackTr = new System.Windows.Forms.CheckBox();
            this.CHBAddLine = new System.Windows.Forms.CheckBox();
            this.CHBF1File = new System.Windows.Forms.CheckBox();
            this.CHBCheckRowPut = new System.Windows.Forms.CheckBox();
            this.CBTypeCounter = new System.Windows.Forms.ComboBox();
            this.label12 = new System.Windows.Forms.Label();
            this.CBLengthIM = new System.Windows.Forms.ComboBox();
            this.label13 = new System.Windows.Forms.Label();
            this.CHBHeader = new System.Windows.Forms.CheckBox();
            this.CBCoding = new System.Windows.Forms.ComboBox();
            this.label14 = new System.Windows.Forms.Label();
            this.CHBUseConvCash = new System.Windows.Forms.CheckBox();
            this.CHBTrailer = new System.Windows.Forms.CheckBox();
            this.RBBorder2 = new System.Windows.Forms.RadioButton();
            this.RBBorder1 = new System.Windows.Forms.RadioButton();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.button6 = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.Bmini6 = new System.Windows.Forms.Button();
            this.Bmini5 = new System.Windows.Forms.Button();
            this.Bmini4 = new System.Windows.Forms.Button();
            this.Bmini2 = new System.Windows.Forms.Button();
            this.Bmini3 = new System.Windows.Forms.Button();
            this.Bmini1 = new System.Windows.Forms.Button();
            this.BGenerate = new System.Windows.Forms.Button();
            this.BViewFinQuery = new System.Windows.Forms.Button();
            this.label25 = new System.Windows.Forms.Label();
            this.TBFinalQuery = new System.Windows.Forms.TextBox();
            this.label27 = new System.Windows.Forms.Label();
            this.TBQueryFForm = new System.Windows.Forms.TextBox();
            this.BCancel1 = new System.Windows.Forms.Button();
            this.BAddNumbeQuery = new System.Windows.Forms.Button();
            this.TBQueryRecoilF = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.TBCheckWMess = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.TBQueryRecoilR = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.TBQueryProcR = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.CBNumbersOfQuery = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.CHBStateMesP = new System.Windows.Forms.CheckBox();
            this.СHBStateMesF = new System.Windows.Forms.CheckBox();
            this.button5 = new System.Windows.Forms.Button();
            this.LCodeR = new System.Windows.Forms.Label();
            this.TBCodeR = new System.Windows.Forms.TextBox();
            this.label16 = new System.Windows.Forms.Label();
            this.CBWayFormFields = new System.Windows.Forms.ComboBox();
            this.CBDirOut = new System.Windows.Forms.ComboBox();
            this.label18 = new System.Windows.Forms.Label();
            this.CBFormat = new System.Windows.Forms.ComboBox();
            this.label10 = new System.Windows.Forms.Label();
            this.label26 = new System.Windows.Forms.Label();
            this.TBAlgForm = new System.Windows.Forms.TextBox();
            this.TBNameInFormat = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.CBClassFunc = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.TBNameTFile = new System.Windows.Forms.TextBox();
            this.label9 = new System.Windows.Forms.Label();
            this.CBCodePutMes = new System.Windows.Forms.ComboBox();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage4 = new System.Windows.Forms.TabPage();
            this.TBNConvertorI = new System.Windows.Forms.TextBox();
            this.label30 = new System.Windows.Forms.Label();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.CHBFileNameI = new System.Windows.Forms.CheckBox();
            this.CHBHandleI = new System.Windows.Forms.CheckBox();
            this.CHBCodeI = new System.Windows.Forms.CheckBox();
            this.button11 = new System.Windows.Forms.Button();
            this.button10 = new System.Windows.Forms.Button();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.CHBFileNameF = new System.Windows.Forms.CheckBox();
            this.CHBHandleF = new System.Windows.Forms.CheckBox();
            this.CHBCodeF = new System.Windows.Forms.CheckBox();
            this.label23 = new System.Windows.Forms.Label();
            this.TBNConvertorF = new System.Windows.Forms.TextBox();
            this.BDelCancel = new System.Windows.Forms.Button();
            this.tabPage5.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.tabPage3.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPage4.SuspendLayout();
            this.groupBox5.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabPage5
            // 
            this.tabPage5.Controls.Add(this.CHBExc4);
            this.tabPage5.Controls.Add(this.button8);
            this.tabPage5.Controls.Add(this.button3);
            this.tabPage5.Controls.Add(this.CHBExc2);
            this.tabPage5.Controls.Add(this.CHBExc3);
            this.tabPage5.Controls.Add(this.CHBExc1);
            this.tabPage5.Controls.Add(this.groupBox1);
            this.tabPage5.Controls.Add(this.label17);
            this.tabPage5.Controls.Add(this.TBDiplacement);
            this.tabPage5.Controls.Add(this.label11);
            this.tabPage5.Controls.Add(this.TBMaxNCliringP);
            this.tabPage5.Location = new System.Drawing.Point(4, 22);
            this.tabPage5.Name = "tabPage5";
            this.tabPage5.Size = new System.Drawing.Size(743, 260);
            this.tabPage5.TabIndex = 4;
            this.tabPage5.Text = "Другие свойства";
            this.tabPage5.UseVisualStyleBackColor = true;
            // 
            // CHBExc4
            // 
            this.CHBExc4.AutoSize = true;
            this.CHBExc4.Location = new System.Drawing.Point(12, 52);
            this.CHBExc4.Name = "CHBExc4";
            this.CHBExc4.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.CHBExc4.Size = new System.Drawing.Size(443, 17);
            this.CHBExc4.TabIndex = 95;
            this.CHBExc4.Text = "Исключение формирования ответов(1530/1532) на исходящие пакеты(1520/1522)";
            this.CHBExc4.UseVisualStyleBackColor = true;
            // 
            // button8
            // 
            this.button8.Location = new System.Drawing.Point(410, 228);
            this.button8.Name = "button8";
            this.button8.Size = new System.Drawing.Size(102, 23);
            this.button8.TabIndex = 94;
            this.button8.Text = "Отмена";
            this.button8.UseVisualStyleBackColor = true;
            this.button8.Click += new System.EventHandler(this.button5_Click);
            // 
            // button3
            // 
            this.button3.Location = new System.Drawing.Point(237, 228);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(102, 23);
            this.button3.TabIndex = 93;
            this.button3.Text = "ОК";
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Click += new System.EventHandler(this.button1_Click);
            // 
            // CHBExc2
            // 
            this.CHBExc2.AutoSize = true;
            this.CHBExc2.Location = new System.Drawing.Point(96, 19);
            this.CHBExc2.Name = "CHBExc2";
            this.CHBExc2.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.CHBExc2.Size = new System.Drawing.Size(359, 17);
            this.CHBExc2.TabIndex = 91;
            this.CHBExc2.Text = "Исключение из входящих пакетов(1542) сообщений c MTID=1442";
            this.CHBExc2.UseVisualStyleBackColor = true;
            // 
            // CHBExc3
            // 
            this.CHBExc3.AutoSize = true;
            this.CHBExc3.Location = new System.Drawing.Point(67, 36);
            this.CHBExc3.Name = "CHBExc3";
            this.CHBExc3.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.CHBExc3.Size = new System.Drawing.Size(388, 17);
            this.CHBExc3.TabIndex = 90;
            this.CHBExc3.Text = "Исключение из входящих пакетов(1542/1540) сообщений с MTID=1740";
            this.CHBExc3.UseVisualStyleBackColor = true;
            // 
            // CHBExc1
            // 
            this.CHBExc1.AutoSize = true;
            this.CHBExc1.Location = new System.Drawing.Point(106, 3);
            this.CHBExc1.Name = "CHBExc1";
            this.CHBExc1.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.CHBExc1.Size = new System.Drawing.Size(349, 17);
            this.CHBExc1.TabIndex = 89;
            this.CHBExc1.Text = "Исключение из критерия пакетирования поля получателя P093";
            this.CHBExc1.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label29);
            this.groupBox1.Controls.Add(this.label28);
            this.groupBox1.Controls.Add(this.TBLAdressee);
            this.groupBox1.Controls.Add(this.TBLCodeSender);
            this.groupBox1.Controls.Add(this.label24);
            this.groupBox1.Controls.Add(this.TBMaskEnd);
            this.groupBox1.Controls.Add(this.BCancelAddMask);
            this.groupBox1.Controls.Add(this.BAddToMask);
            this.groupBox1.Controls.Add(this.label22);
            this.groupBox1.Controls.Add(this.TBMaskNFile);
            this.groupBox1.Controls.Add(this.label21);
            this.groupBox1.Controls.Add(this.TBMaskLDate);
            this.groupBox1.Controls.Add(this.label20);
            this.groupBox1.Controls.Add(this.TBMaskFDate);
            this.groupBox1.Controls.Add(this.label19);
            this.groupBox1.Controls.Add(this.TBMaskConst);
            this.groupBox1.Location = new System.Drawing.Point(9, 101);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(730, 121);
            this.groupBox1.TabIndex = 87;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Маска формирования имени файла обмена (FNAM)";
            // 
            // label29
            // 
            this.label29.AutoSize = true;
            this.label29.Location = new System.Drawing.Point(267, 74);
            this.label29.Name = "label29";
            this.label29.Size = new System.Drawing.Size(189, 13);
            this.label29.TabIndex = 17;
            this.label29.Text = "Общая длина поля кода получателя";
            // 
            // label28
            // 
            this.label28.AutoSize = true;
            this.label28.Location = new System.Drawing.Point(15, 74);
            this.label28.Name = "label28";
            this.label28.Size = new System.Drawing.Size(196, 13);
            this.label28.TabIndex = 16;
            this.label28.Text = "Общая длина поля кода отправителя";
            // 
            // TBLAdressee
            // 
            this.TBLAdressee.Location = new System.Drawing.Point(462, 71);
            this.TBLAdressee.Name = "TBLAdressee";
            this.TBLAdressee.Size = new System.Drawing.Size(33, 20);
            this.TBLAdressee.TabIndex = 15;
            // 
            // TBLCodeSender
            // 
            this.TBLCodeSender.Location = new System.Drawing.Point(217, 71);
            this.TBLCodeSender.Name = "TBLCodeSender";
            this.TBLCodeSender.Size = new System.Drawing.Size(37, 20);
            this.TBLCodeSender.TabIndex = 14;
            // 
            // label24
            // 
            this.label24.AutoSize = true;
            this.label24.Location = new System.Drawing.Point(15, 98);
            this.label24.Name = "label24";
            this.label24.Size = new System.Drawing.Size(90, 13);
            this.label24.TabIndex = 13;
            this.label24.Text = "Итоговая маска";
            // 
            // TBMaskEnd
            // 
            this.TBMaskEnd.Location = new System.Drawing.Point(111, 95);
            this.TBMaskEnd.Name = "TBMaskEnd";
            this.TBMaskEnd.Size = new System.Drawing.Size(603, 20);
            this.TBMaskEnd.TabIndex = 12;
            // 
            // BCancelAddMask
            // 
            this.BCancelAddMask.Location = new System.Drawing.Point(524, 43);
            this.BCancelAddMask.Name = "BCancelAddMask";
            this.BCancelAddMask.Size = new System.Drawing.Size(190, 23);
            this.BCancelAddMask.TabIndex = 11;
            this.BCancelAddMask.Text = "Отмена";
            this.BCancelAddMask.UseVisualStyleBackColor = true;
            this.BCancelAddMask.Click += new System.EventHandler(this.BCancelAddMask_Click);
            // 
            // BAddToMask
            // 
            this.BAddToMask.Location = new System.Drawing.Point(524, 16);
            this.BAddToMask.Name = "BAddToMask";
            this.BAddToMask.Size = new System.Drawing.Size(190, 23);
            this.BAddToMask.TabIndex = 10;
            this.BAddToMask.Text = "Добавить в маску";
            this.BAddToMask.UseVisualStyleBackColor = true;
            // 
            // label22
            // 
            this.label22.AutoSize = true;
            this.label22.Location = new System.Drawing.Point(313, 49);
            this.label22.Name = "label22";
            this.label22.Size = new System.Drawing.Size(143, 13);
            this.label22.TabIndex = 7;
            this.label22.Text = "Длина поля номера файла";
            // 
            // TBMaskNFile
            // 
            this.TBMaskNFile.Location = new System.Drawing.Point(462, 46);
            this.TBMaskNFile.Name = "TBMaskNFile";
            this.TBMaskNFile.Size = new System.Drawing.Size(33, 20);
            this.TBMaskNFile.TabIndex = 6;
            // 
            // label21
            // 
            this.label21.AutoSize = true;
            this.label21.Location = new System.Drawing.Point(116, 48);
            this.label21.Name = "label21";
            this.label21.Size = new System.Drawing.Size(95, 13);
            this.label21.TabIndex = 5;
            this.label21.Text = "Длина поля даты";
            // 
            // TBMaskLDate
            // 
            this.TBMaskLDate.Location = new System.Drawing.Point(217, 45);
            this.TBMaskLDate.Name = "TBMaskLDate";
            this.TBMaskLDate.Size = new System.Drawing.Size(37, 20);
            this.TBMaskLDate.TabIndex = 4;
            // 
            // label20
            // 
            this.label20.AutoSize = true;
            this.label20.Location = new System.Drawing.Point(267, 21);
            this.label20.Name = "label20";
            this.label20.Size = new System.Drawing.Size(77, 13);
            this.label20.TabIndex = 3;
            this.label20.Text = "Формат даты";
            // 
            // TBMaskFDate
            // 
            this.TBMaskFDate.Location = new System.Drawing.Point(349, 18);
            this.TBMaskFDate.Name = "TBMaskFDate";
            this.TBMaskFDate.Size = new System.Drawing.Size(146, 20);
            this.TBMaskFDate.TabIndex = 2;
            // 
            // label19
            // 
            this.label19.AutoSize = true;
            this.label19.Location = new System.Drawing.Point(57, 21);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(103, 13);
            this.label19.TabIndex = 1;
            this.label19.Text = "Константная часть";
            // 
            // TBMaskConst
            // 
            this.TBMaskConst.Location = new System.Drawing.Point(166, 18);
            this.TBMaskConst.Name = "TBMaskConst";
            this.TBMaskConst.Size = new System.Drawing.Size(88, 20);
            this.TBMaskConst.TabIndex = 0;
            // 
            // label17
            // 
            this.label17.AutoSize = true;
            this.label17.Location = new System.Drawing.Point(466, 78);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(168, 13);
            this.label17.TabIndex = 84;
            this.label17.Text = "Смещение в строке сообщения";
            // 
            // TBDiplacement
            // 
            this.TBDiplacement.Location = new System.Drawing.Point(640, 75);
            this.TBDiplacement.MaxLength = 6;
            this.TBDiplacement.Name = "TBDiplacement";
            this.TBDiplacement.Size = new System.Drawing.Size(99, 20);
            this.TBDiplacement.TabIndex = 83;
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(9, 78);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(322, 13);
            this.label11.TabIndex = 77;
            this.label11.Text = "Максимальное количество сообщений в клиринговом пакете";
            // 
            // TBMaxNCliringP
            // 
            this.TBMaxNCliringP.Location = new System.Drawing.Point(337, 75);
            this.TBMaxNCliringP.MaxLength = 5;
            this.TBMaxNCliringP.Name = "TBMaxNCliringP";
            this.TBMaxNCliringP.Size = new System.Drawing.Size(99, 20);
            this.TBMaxNCliringP.TabIndex = 76;
            // 
            // button4
            // 
            this.button4.Location = new System.Drawing.Point(237, 228);
            this.button4.Name = "button4";
            this.button4.Size = new System.Drawing.Size(102, 23);
            this.button4.TabIndex = 88;
            this.button4.Text = "ОК";
            this.button4.UseVisualStyleBackColor = true;
            this.button4.Click += new System.EventHandler(this.button1_Click);
            // 
            // tabPage3
            // 
            this.tabPage3.Controls.Add(this.button7);
            this.tabPage3.Controls.Add(this.button2);
            this.tabPage3.Controls.Add(this.groupBox2);
            this.tabPage3.Location = new System.Drawing.Point(4, 22);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.Size = new System.Drawing.Size(743, 260);
            this.tabPage3.TabIndex = 2;
            this.tabPage3.Text = "Особенности формирования файла";
            this.tabPage3.UseVisualStyleBackColor = true;
            // 
            // button7
            // 
            this.button7.Location = new System.Drawing.Point(410, 228);
            this.button7.Name = "button7";
            this.button7.Size = new System.Drawing.Size(102, 23);
            this.button7.TabIndex = 94;
            this.button7.Text = "Отмена";
            this.button7.UseVisualStyleBackColor = true;
            this.button7.Click += new System.EventHandler(this.button5_Click);
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(237, 228);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(102, 23);
            this.button2.TabIndex = 80;
            this.button2.Text = "ОК";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button1_Click);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.CHBSaveRowBack);
            this.groupBox2.Controls.Add(this.CHBDeleteRowBack);
            this.groupBox2.Controls.Add(this.CHBPackTr);
            this.groupBox2.Controls.Add(this.CHBAddLine);
            this.groupBox2.Controls.Add(this.CHBF1File);
            this.groupBox2.Controls.Add(this.CHBCheckRowPut);
            this.groupBox2.Controls.Add(this.CBTypeCounter);
            this.groupBox2.Controls.Add(this.label12);
            this.groupBox2.Controls.Add(this.CBLengthIM);
            this.groupBox2.Controls.Add(this.label13);
            this.groupBox2.Controls.Add(this.CHBHeader);
            this.groupBox2.Controls.Add(this.CBCoding);
            this.groupBox2.Controls.Add(this.label14);
            this.groupBox2.Controls.Add(this.CHBUseConvCash);
            this.groupBox2.Controls.Add(this.CHBTrailer);
            this.groupBox2.Controls.Add(this.RBBorder2);
            this.groupBox2.Controls.Add(this.RBBorder1);
            this.groupBox2.Location = new System.Drawing.Point(6, 3);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(731, 203);
            this.groupBox2.TabIndex = 76;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Особенности формирования файла данного типа";
            // 
            // CHBSaveRowBack
            // 
            this.CHBSaveRowBack.AutoSize = true;
            this.CHBSaveRowBack.Location = new System.Drawing.Point(418, 170);
            this.CHBSaveRowBack.Name = "CHBSaveRowBack";
            this.CHBSaveRowBack.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.CHBSaveRowBack.Size = new System.Drawing.Size(306, 30);
            this.CHBSaveRowBack.TabIndex = 51;
            this.CHBSaveRowBack.Text = "Сохранение записи о файле при откате формирования\r\n                      (нуме" +
    "рация файлов сквозная)";
            this.CHBSaveRowBack.UseVisualStyleBackColor = true;
            // 
            // CHBDeleteRowBack
            // 
            this.CHBDeleteRowBack.AutoSize = true;
            this.CHBDeleteRowBack.Location = new System.Drawing.Point(40, 177);
            this.CHBDeleteRowBack.Name = "CHBDeleteRowBack";
            this.CHBDeleteRowBack.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.CHBDeleteRowBack.Size = new System.Drawing.Size(296, 17);
            this.CHBDeleteRowBack.TabIndex = 50;
            this.CHBDeleteRowBack.Text = "Удаление записи о файле при откате формирования";
            this.CHBDeleteRowBack.UseVisualStyleBackColor = true;
            // 
            // CHBPackTr
            // 
            this.CHBPackTr.AutoSize = true;
            this.CHBPackTr.Location = new System.Drawing.Point(138, 56);
            this.CHBPackTr.Name = "CHBPackTr";
            this.CHBPackTr.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.CHBPackTr.Size = new System.Drawing.Size(222, 17);
            this.CHBPackTr.TabIndex = 49;
            this.CHBPackTr.Text = "Пакетировать транзакции при приёме";
            this.CHBPackTr.UseVisualStyleBackColor = true;
            // 
            // CHBAddLine
            // 
            this.CHBAddLine.AutoSize = true;
            this.CHBAddLine.Location = new System.Drawing.Point(121, 37);
            this.CHBAddLine.Name = "CHBAddLine";
            this.CHBAddLine.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.CHBAddLine.Size = new System.Drawing.Size(239, 17);
            this.CHBAddLine.TabIndex = 48;
            this.CHBAddLine.Text = "Добавлять записи в существующий файл";
            this.CHBAddLine.UseVisualStyleBackColor = true;
            // 
            // CHBF1File
            // 
            this.CHBF1File.AutoSize = true;
            this.CHBF1File.Location = new System.Drawing.Point(62, 18);
            this.CHBF1File.Name = "CHBF1File";
            this.CHBF1File.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.CHBF1File.Size = new System.Drawing.Size(298, 17);
            this.CHBF1File.TabIndex = 23;
            this.CHBF1File.Text = "Формировать только один файл данного типа в день";
            this.CHBF1File.UseVisualStyleBackColor = true;
            // 
            // CHBCheckRowPut
            // 
            this.CHBCheckRowPut.AutoSize = true;
            this.CHBCheckRowPut.Location = new System.Drawing.Point(73, 73);
            this.CHBCheckRowPut.Name = "CHBCheckRowPut";
            this.CHBCheckRowPut.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.CHBCheckRowPut.Size = new System.Drawing.Size(287, 17);
            this.CHBCheckRowPut.TabIndex = 30;
            this.CHBCheckRowPut.Text = "Проверять на последовательность приёма файлов";
            this.CHBCheckRowPut.UseVisualStyleBackColor = true;
            // 
            // CBTypeCounter
            // 
            this.CBTypeCounter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.CBTypeCounter.FormattingEnabled = true;
            this.CBTypeCounter.Location = new System.Drawing.Point(505, 16);
            this.CBTypeCounter.Name = "CBTypeCounter";
            this.CBTypeCounter.Size = new System.Drawing.Size(219, 21);
            this.CBTypeCounter.TabIndex = 24;
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(384, 19);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(115, 13);
            this.label12.TabIndex = 25;
            this.label12.Text = "Тип счётчика файлов";
            // 
            // CBLengthIM
            // 
            this.CBLengthIM.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.CBLengthIM.FormattingEnabled = true;
            this.CBLengthIM.Location = new System.Drawing.Point(623, 46);
            this.CBLengthIM.Name = "CBLengthIM";
            this.CBLengthIM.Size = new System.Drawing.Size(101, 21);
            this.CBLengthIM.TabIndex = 26;
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(430, 49);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(187, 13);
            this.label13.TabIndex = 27;
            this.label13.Text = "Длина идентификатора сообщения";
            // 
            // CHBHeader
            // 
            this.CHBHeader.AutoSize = true;
            this.CHBHeader.Location = new System.Drawing.Point(171, 92);
            this.CHBHeader.Name = "CHBHeader";
            this.CHBHeader.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.CHBHeader.Size = new System.Drawing.Size(189, 17);
            this.CHBHeader.TabIndex = 28;
            this.CHBHeader.Text = "Формировать заголовок файла";
            this.CHBHeader.UseVisualStyleBackColor = true;
            // 
            // CBCoding
            // 
            this.CBCoding.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.CBCoding.FormattingEnabled = true;
            this.CBCoding.Location = new System.Drawing.Point(623, 74);
            this.CBCoding.Name = "CBCoding";
            this.CBCoding.Size = new System.Drawing.Size(101, 21);
            this.CBCoding.TabIndex = 31;
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(520, 77);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(97, 13);
            this.label14.TabIndex = 32;
            this.label14.Text = "Кодировка файла";
            // 
            // CHBUseConvCash
            // 
            this.CHBUseConvCash.AutoSize = true;
            this.CHBUseConvCash.Location = new System.Drawing.Point(11, 109);
            this.CHBUseConvCash.Name = "CHBUseConvCash";
            this.CHBUseConvCash.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.CHBUseConvCash.Size = new System.Drawing.Size(349, 17);
            this.CHBUseConvCash.TabIndex = 37;
            this.CHBUseConvCash.Text = "Использовать конвертацию валюты в рамках формата обмена";
            this.CHBUseConvCash.UseVisualStyleBackColor = true;
            // 
            // CHBTrailer
            // 
            this.CHBTrailer.AutoSize = true;
            this.CHBTrailer.Location = new System.Drawing.Point(256, 127);
            this.CHBTrailer.Name = "CHBTrailer";
            this.CHBTrailer.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.CHBTrailer.Size = new System.Drawing.Size(104, 17);
            this.CHBTrailer.TabIndex = 29;
            this.CHBTrailer.Text = "Трейлер файла";
            this.CHBTrailer.UseVisualStyleBackColor = true;
            // 
            // RBBorder2
            // 
            this.RBBorder2.AutoSize = true;
            this.RBBorder2.Location = new System.Drawing.Point(353, 150);
            this.RBBorder2.Name = "RBBorder2";
            this.RBBorder2.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.RBBorder2.Size = new System.Drawing.Size(372, 17);
            this.RBBorder2.TabIndex = 34;
            this.RBBorder2.TabStop = true;
            this.RBBorder2.Text = "Счётчик файлов в рамках формата файлового обмена и типа файла";
            this.RBBorder2.UseVisualStyleBackColor = true;
            // 
            // RBBorder1
            // 
            this.RBBorder1.AutoSize = true;
            this.RBBorder1.Location = new System.Drawing.Point(34, 150);
            this.RBBorder1.Name = "RBBorder1";
            this.RBBorder1.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.RBBorder1.Size = new System.Drawing.Size(302, 17);
            this.RBBorder1.TabIndex = 33;
            this.RBBorder1.TabStop = true;
            this.RBBorder1.Text = "Счётчик файлов в рамках формата файлового обмена";
            this.RBBorder1.UseVisualStyleBackColor = true;
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.button6);
            this.tabPage2.Controls.Add(this.button1);
            this.tabPage2.Controls.Add(this.groupBox3);
            this.tabPage2.Location = new System.Drawing.Point(4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(743, 260);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Запросы по файлам";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // button6
            // 
            this.button6.Location = new System.Drawing.Point(410, 228);
            this.button6.Name = "button6";
            this.button6.Size = new System.Drawing.Size(102, 23);
            this.button6.TabIndex = 94;
            this.button6.Text = "Отмена";
            this.button6.UseVisualStyleBackColor = true;
            this.button6.Click += new System.EventHandler(this.button5_Click);
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(237, 228);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(102, 23);
            this.button1.TabIndex = 78;
            this.button1.Text = "ОК";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.BDelCancel);
            this.groupBox3.Controls.Add(this.Bmini6);
            this.groupBox3.Controls.Add(this.Bmini5);
            this.groupBox3.Controls.Add(this.Bmini4);
            this.groupBox3.Controls.Add(this.Bmini2);
            this.groupBox3.Controls.Add(this.Bmini3);
            this.groupBox3.Controls.Add(this.Bmini1);
            this.groupBox3.Controls.Add(this.BGenerate);
            this.groupBox3.Controls.Add(this.BViewFinQuery);
            this.groupBox3.Controls.Add(this.label25);
            this.groupBox3.Controls.Add(this.TBFinalQuery);
            this.groupBox3.Controls.Add(this.label27);
            this.groupBox3.Controls.Add(this.TBQueryFForm);
            this.groupBox3.Controls.Add(this.BCancel1);
            this.groupBox3.Controls.Add(this.BAddNumbeQuery);
            this.groupBox3.Controls.Add(this.TBQueryRecoilF);
            this.groupBox3.Controls.Add(this.label5);
            this.groupBox3.Controls.Add(this.TBCheckWMess);
            this.groupBox3.Controls.Add(this.label6);
            this.groupBox3.Controls.Add(this.TBQueryRecoilR);
            this.groupBox3.Controls.Add(this.label7);
            this.groupBox3.Controls.Add(this.TBQueryProcR);
            this.groupBox3.Controls.Add(this.label8);
            this.groupBox3.Controls.Add(this.CBNumbersOfQuery);
            this.groupBox3.Controls.Add(this.label4);
            this.groupBox3.Location = new System.Drawing.Point(9, 3);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(730, 219);
            this.groupBox3.TabIndex = 77;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Запросы";
            // 
            // Bmini6
            // 
            this.Bmini6.Location = new System.Drawing.Point(700, 176);
            this.Bmini6.Name = "Bmini6";
            this.Bmini6.Size = new System.Drawing.Size(25, 20);
            this.Bmini6.TabIndex = 88;
            this.Bmini6.Text = "...";
            this.Bmini6.UseVisualStyleBackColor = true;
            this.Bmini6.Click += new System.EventHandler(this.Bmini1_Click);
            // 
            // Bmini5
            // 
            this.Bmini5.Location = new System.Drawing.Point(700, 149);
            this.Bmini5.Name = "Bmini5";
            this.Bmini5.Size = new System.Drawing.Size(25, 20);
            this.Bmini5.TabIndex = 87;
            this.Bmini5.Text = "...";
            this.Bmini5.UseVisualStyleBackColor = true;
            this.Bmini5.Click += new System.EventHandler(this.Bmini1_Click);
            // 
            // Bmini4
            // 
            this.Bmini4.Location = new System.Drawing.Point(700, 124);
            this.Bmini4.Name = "Bmini4";
            this.Bmini4.Size = new System.Drawing.Size(25, 20);
            this.Bmini4.TabIndex = 86;
            this.Bmini4.Text = "...";
            this.Bmini4.UseVisualStyleBackColor = true;
            this.Bmini4.Click += new System.EventHandler(this.Bmini1_Click);
            // 
            // Bmini2
            // 
            this.Bmini2.Location = new System.Drawing.Point(700, 71);
            this.Bmini2.Name = "Bmini2";
            this.Bmini2.Size = new System.Drawing.Size(25, 20);
            this.Bmini2.TabIndex = 85;
            this.Bmini2.Text = "...";
            this.Bmini2.UseVisualStyleBackColor = true;
            this.Bmini2.Click += new System.EventHandler(this.Bmini1_Click);
            // 
            // Bmini3
            // 
            this.Bmini3.Location = new System.Drawing.Point(699, 97);
            this.Bmini3.Name = "Bmini3";
            this.Bmini3.Size = new System.Drawing.Size(25, 20);
            this.Bmini3.TabIndex = 84;
            this.Bmini3.Text = "...";
            this.Bmini3.UseVisualStyleBackColor = true;
            this.Bmini3.Click += new System.EventHandler(this.Bmini1_Click);
            // 
            // Bmini1
            // 
            this.Bmini1.Location = new System.Drawing.Point(699, 46);
            this.Bmini1.Name = "Bmini1";
            this.Bmini1.Size = new System.Drawing.Size(25, 20);
            this.Bmini1.TabIndex = 83;
            this.Bmini1.Text = "...";
            this.Bmini1.UseVisualStyleBackColor = true;
            this.Bmini1.Click += new System.EventHandler(this.Bmini1_Click);
            // 
            // BGenerate
            // 
            this.BGenerate.Location = new System.Drawing.Point(6, 43);
            this.BGenerate.Name = "BGenerate";
            this.BGenerate.Size = new System.Drawing.Size(134, 23);
            this.BGenerate.TabIndex = 82;
            this.BGenerate.Text = "Сгенерировать номер";
            this.BGenerate.UseVisualStyleBackColor = true;
            this.BGenerate.Click += new System.EventHandler(this.BGenerate_Click);
            // 
            // BViewFinQuery
            // 
            this.BViewFinQuery.Location = new System.Drawing.Point(114, 173);
            this.BViewFinQuery.Name = "BViewFinQuery";
            this.BViewFinQuery.Size = new System.Drawing.Size(182, 23);
            this.BViewFinQuery.TabIndex = 81;
            this.BViewFinQuery.Text = "Показать итоговый запрос";
            this.BViewFinQuery.UseVisualStyleBackColor = true;
            this.BViewFinQuery.Click += new System.EventHandler(this.BViewFinQuery_Click);
            // 
            // label25
            // 
            this.label25.AutoSize = true;
            this.label25.Location = new System.Drawing.Point(302, 179);
            this.label25.Name = "label25";
            this.label25.Size = new System.Drawing.Size(96, 13);
            this.label25.TabIndex = 80;
            this.label25.Text = "Итоговый запрос";
            // 
            // TBFinalQuery
            // 
            this.TBFinalQuery.Location = new System.Drawing.Point(400, 176);
            this.TBFinalQuery.Multiline = true;
            this.TBFinalQuery.Name = "TBFinalQuery";
            this.TBFinalQuery.ScrollBars = System.Windows.Forms.ScrollBars.Horizontal;
            this.TBFinalQuery.Size = new System.Drawing.Size(302, 20);
            this.TBFinalQuery.TabIndex = 79;
            // 
            // label27
            // 
            this.label27.AutoSize = true;
            this.label27.Location = new System.Drawing.Point(211, 49);
            this.label27.Name = "label27";
            this.label27.Size = new System.Drawing.Size(187, 13);
            this.label27.TabIndex = 78;
            this.label27.Text = "Запросы на формирование файлов";
            // 
            // TBQueryFForm
            // 
            this.TBQueryFForm.Location = new System.Drawing.Point(399, 46);
            this.TBQueryFForm.Multiline = true;
            this.TBQueryFForm.Name = "TBQueryFForm";
            this.TBQueryFForm.ScrollBars = System.Windows.Forms.ScrollBars.Horizontal;
            this.TBQueryFForm.Size = new System.Drawing.Size(303, 20);
            this.TBQueryFForm.TabIndex = 1;
            // 
            // BCancel1
            // 
            this.BCancel1.Location = new System.Drawing.Point(6, 72);
            this.BCancel1.Name = "BCancel1";
            this.BCancel1.Size = new System.Drawing.Size(134, 23);
            this.BCancel1.TabIndex = 18;
            this.BCancel1.Text = "Отмена привязки";
            this.BCancel1.UseVisualStyleBackColor = true;
            this.BCancel1.Click += new System.EventHandler(this.BCancel1_Click);
            // 
            // BAddNumbeQuery
            // 
            this.BAddNumbeQuery.Location = new System.Drawing.Point(6, 14);
            this.BAddNumbeQuery.Name = "BAddNumbeQuery";
            this.BAddNumbeQuery.Size = new System.Drawing.Size(116, 23);
            this.BAddNumbeQuery.TabIndex = 17;
            this.BAddNumbeQuery.Text = "Привязать запрос ";
            this.BAddNumbeQuery.UseVisualStyleBackColor = true;
            // 
            // TBQueryRecoilF
            // 
            this.TBQueryRecoilF.Location = new System.Drawing.Point(400, 72);
            this.TBQueryRecoilF.Multiline = true;
            this.TBQueryRecoilF.Name = "TBQueryRecoilF";
            this.TBQueryRecoilF.ScrollBars = System.Windows.Forms.ScrollBars.Horizontal;
            this.TBQueryRecoilF.Size = new System.Drawing.Size(302, 20);
            this.TBQueryRecoilF.TabIndex = 9;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(147, 75);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(251, 13);
            this.label5.TabIndex = 10;
            this.label5.Text = "Запросы на откат по сформированным файлам";
            // 
            // TBCheckWMess
            // 
            this.TBCheckWMess.Location = new System.Drawing.Point(399, 98);
            this.TBCheckWMess.Multiline = true;
            this.TBCheckWMess.Name = "TBCheckWMess";
            this.TBCheckWMess.ScrollBars = System.Windows.Forms.ScrollBars.Horizontal;
            this.TBCheckWMess.Size = new System.Drawing.Size(303, 20);
            this.TBCheckWMess.TabIndex = 11;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(6, 101);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(392, 13);
            this.label6.TabIndex = 12;
            this.label6.Text = "Запросы на проверку наличия обработанных сообщений в принятом файле\r\n";
            // 
            // TBQueryRecoilR
            // 
            this.TBQueryRecoilR.Location = new System.Drawing.Point(399, 124);
            this.TBQueryRecoilR.Multiline = true;
            this.TBQueryRecoilR.Name = "TBQueryRecoilR";
            this.TBQueryRecoilR.ScrollBars = System.Windows.Forms.ScrollBars.Horizontal;
            this.TBQueryRecoilR.Size = new System.Drawing.Size(303, 20);
            this.TBQueryRecoilR.TabIndex = 13;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(210, 127);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(188, 13);
            this.label7.TabIndex = 14;
            this.label7.Text = "Запросы на откат принятого файла";
            // 
            // TBQueryProcR
            // 
            this.TBQueryProcR.Location = new System.Drawing.Point(400, 150);
            this.TBQueryProcR.Multiline = true;
            this.TBQueryProcR.Name = "TBQueryProcR";
            this.TBQueryProcR.ScrollBars = System.Windows.Forms.ScrollBars.Horizontal;
            this.TBQueryProcR.Size = new System.Drawing.Size(302, 20);
            this.TBQueryProcR.TabIndex = 15;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(111, 153);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(287, 13);
            this.label8.TabIndex = 16;
            this.label8.Text = "Запросы на запуск процедур, необходимых для отката";
            // 
            // CBNumbersOfQuery
            // 
            this.CBNumbersOfQuery.FormattingEnabled = true;
            this.CBNumbersOfQuery.Location = new System.Drawing.Point(400, 16);
            this.CBNumbersOfQuery.Name = "CBNumbersOfQuery";
            this.CBNumbersOfQuery.Size = new System.Drawing.Size(101, 21);
            this.CBNumbersOfQuery.TabIndex = 7;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(128, 19);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(270, 13);
            this.label4.TabIndex = 8;
            this.label4.Text = "Номера запросов на выборку файлов данного типа";
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.CHBStateMesP);
            this.tabPage1.Controls.Add(this.СHBStateMesF);
            this.tabPage1.Controls.Add(this.button5);
            this.tabPage1.Controls.Add(this.button4);
            this.tabPage1.Controls.Add(this.LCodeR);
            this.tabPage1.Controls.Add(this.TBCodeR);
            this.tabPage1.Controls.Add(this.label16);
            this.tabPage1.Controls.Add(this.CBWayFormFields);
            this.tabPage1.Controls.Add(this.CBDirOut);
            this.tabPage1.Controls.Add(this.label18);
            this.tabPage1.Controls.Add(this.CBFormat);
            this.tabPage1.Controls.Add(this.label10);
            this.tabPage1.Controls.Add(this.label26);
            this.tabPage1.Controls.Add(this.TBAlgForm);
            this.tabPage1.Controls.Add(this.TBNameInFormat);
            this.tabPage1.Controls.Add(this.label3);
            this.tabPage1.Controls.Add(this.label2);
            this.tabPage1.Controls.Add(this.CBClassFunc);
            this.tabPage1.Controls.Add(this.label1);
            this.tabPage1.Controls.Add(this.TBNameTFile);
            this.tabPage1.Controls.Add(this.label9);
            this.tabPage1.Controls.Add(this.CBCodePutMes);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(743, 260);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "Основные свойства типа файла";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // CHBStateMesP
            // 
            this.CHBStateMesP.AutoSize = true;
            this.CHBStateMesP.Location = new System.Drawing.Point(531, 113);
            this.CHBStateMesP.Name = "CHBStateMesP";
            this.CHBStateMesP.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.CHBStateMesP.Size = new System.Drawing.Size(202, 17);
            this.CHBStateMesP.TabIndex = 97;
            this.CHBStateMesP.Text = "Использовать при приёме файлов";
            this.CHBStateMesP.UseVisualStyleBackColor = true;
            // 
            // СHBStateMesF
            // 
            this.СHBStateMesF.AutoSize = true;
            this.СHBStateMesF.Location = new System.Drawing.Point(493, 95);
            this.СHBStateMesF.Name = "СHBStateMesF";
            this.СHBStateMesF.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.СHBStateMesF.Size = new System.Drawing.Size(240, 17);
            this.СHBStateMesF.TabIndex = 96;
            this.СHBStateMesF.Text = "Использовать при формировании файлов";
            this.СHBStateMesF.UseVisualStyleBackColor = true;
            // 
            // button5
            // 
            this.button5.Location = new System.Drawing.Point(410, 228);
            this.button5.Name = "button5";
            this.button5.Size = new System.Drawing.Size(102, 23);
            this.button5.TabIndex = 93;
            this.button5.Text = "Отмена";
            this.button5.UseVisualStyleBackColor = true;
            this.button5.Click += new System.EventHandler(this.button5_Click);
            // 
            // LCodeR
            // 
            this.LCodeR.AutoSize = true;
            this.LCodeR.Location = new System.Drawing.Point(536, 195);
            this.LCodeR.Name = "LCodeR";
            this.LCodeR.Size = new System.Drawing.Size(94, 13);
            this.LCodeR.TabIndex = 92;
            this.LCodeR.Text = "Код разделителя";
            this.LCodeR.Visible = false;
            // 
            // TBCodeR
            // 
            this.TBCodeR.Location = new System.Drawing.Point(636, 193);
            this.TBCodeR.Name = "TBCodeR";
            this.TBCodeR.Size = new System.Drawing.Size(97, 20);
            this.TBCodeR.TabIndex = 91;
            this.TBCodeR.Visible = false;
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.Location = new System.Drawing.Point(2, 195);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(257, 13);
            this.label16.TabIndex = 90;
            this.label16.Text = "Способ формирования полей сообщения (MCON)";
            // 
            // CBWayFormFields
            // 
            this.CBWayFormFields.FormattingEnabled = true;
            this.CBWayFormFields.Location = new System.Drawing.Point(261, 192);
            this.CBWayFormFields.Name = "CBWayFormFields";
            this.CBWayFormFields.Size = new System.Drawing.Size(275, 21);
            this.CBWayFormFields.TabIndex = 89;
            // 
            // CBDirOut
            // 
            this.CBDirOut.FormattingEnabled = true;
            this.CBDirOut.Location = new System.Drawing.Point(261, 165);
            this.CBDirOut.Name = "CBDirOut";
            this.CBDirOut.Size = new System.Drawing.Size(275, 21);
            this.CBDirOut.TabIndex = 88;
            // 
            // label18
            // 
            this.label18.AutoSize = true;
            this.label18.Location = new System.Drawing.Point(44, 168);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(215, 13);
            this.label18.TabIndex = 87;
            this.label18.Text = "Директория для выгрузки файла (WDIR)";
            // 
            // CBFormat
            // 
            this.CBFormat.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
            this.CBFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.CBFormat.ForeColor = System.Drawing.SystemColors.WindowText;
            this.CBFormat.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.CBFormat.Location = new System.Drawing.Point(261, 32);
            this.CBFormat.Name = "CBFormat";
            this.CBFormat.Size = new System.Drawing.Size(275, 21);
            this.CBFormat.TabIndex = 80;
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(113, 35);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(146, 13);
            this.label10.TabIndex = 81;
            this.label10.Text = "Формат типа файла (EFTP)";
            // 
            // label26
            // 
            this.label26.AutoSize = true;
            this.label26.Location = new System.Drawing.Point(70, 88);
            this.label26.Name = "label26";
            this.label26.Size = new System.Drawing.Size(189, 13);
            this.label26.TabIndex = 79;
            this.label26.Text = "Название в рамках формата (FLTP)";
            // 
            // TBAlgForm
            // 
            this.TBAlgForm.Location = new System.Drawing.Point(261, 111);
            this.TBAlgForm.MaxLength = 1;
            this.TBAlgForm.Name = "TBAlgForm";
            this.TBAlgForm.Size = new System.Drawing.Size(102, 20);
            this.TBAlgForm.TabIndex = 78;
            // 
            // TBNameInFormat
            // 
            this.TBNameInFormat.Location = new System.Drawing.Point(261, 85);
            this.TBNameInFormat.MaxLength = 1;
            this.TBNameInFormat.Name = "TBNameInFormat";
            this.TBNameInFormat.Size = new System.Drawing.Size(102, 20);
            this.TBNameInFormat.TabIndex = 77;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(25, 114);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(234, 13);
            this.label3.TabIndex = 58;
            this.label3.Text = "Тип алгоритма формирования файла (TOFT)";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(19, 62);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(240, 13);
            this.label2.TabIndex = 56;
            this.label2.Text = "Класс функциональности типа файлов (AOFF)";
            // 
            // CBClassFunc
            // 
            this.CBClassFunc.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.CBClassFunc.FormattingEnabled = true;
            this.CBClassFunc.Location = new System.Drawing.Point(261, 59);
            this.CBClassFunc.Name = "CBClassFunc";
            this.CBClassFunc.Size = new System.Drawing.Size(275, 21);
            this.CBClassFunc.TabIndex = 55;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(65, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(194, 13);
            this.label1.TabIndex = 54;
            this.label1.Text = "Название нового типа файлов (FTIT)";
            // 
            // TBNameTFile
            // 
            this.TBNameTFile.Location = new System.Drawing.Point(261, 6);
            this.TBNameTFile.Name = "TBNameTFile";
            this.TBNameTFile.Size = new System.Drawing.Size(275, 20);
            this.TBNameTFile.TabIndex = 53;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(5, 140);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(254, 13);
            this.label9.TabIndex = 60;
            this.label9.Text = "Код состояния сообщения по умолчанию (SCDE)";
            // 
            // CBCodePutMes
            // 
            this.CBCodePutMes.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.CBCodePutMes.FormattingEnabled = true;
            this.CBCodePutMes.Location = new System.Drawing.Point(261, 137);
            this.CBCodePutMes.Name = "CBCodePutMes";
            this.CBCodePutMes.Size = new System.Drawing.Size(102, 21);
            this.CBCodePutMes.TabIndex = 59;
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Controls.Add(this.tabPage3);
            this.tabControl1.Controls.Add(this.tabPage5);
            this.tabControl1.Controls.Add(this.tabPage4);
            this.tabControl1.Location = new System.Drawing.Point(-1, 1);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(751, 286);
            this.tabControl1.TabIndex = 0;
            // 
            // tabPage4
            // 
            this.tabPage4.Controls.Add(this.TBNConvertorI);
            this.tabPage4.Controls.Add(this.label30);
            this.tabPage4.Controls.Add(this.groupBox5);
            this.tabPage4.Controls.Add(this.button11);
            this.tabPage4.Controls.Add(this.button10);
            this.tabPage4.Controls.Add(this.groupBox4);
            this.tabPage4.Controls.Add(this.label23);
            this.tabPage4.Controls.Add(this.TBNConvertorF);
            this.tabPage4.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.tabPage4.Location = new System.Drawing.Point(4, 22);
            this.tabPage4.Name = "tabPage4";
            this.tabPage4.Size = new System.Drawing.Size(743, 260);
            this.tabPage4.TabIndex = 5;
            this.tabPage4.Text = "Свойства конвертора";
            this.tabPage4.UseVisualStyleBackColor = true;
            // 
            // TBNConvertorI
            // 
            this.TBNConvertorI.Location = new System.Drawing.Point(608, 7);
            this.TBNConvertorI.Name = "TBNConvertorI";
            this.TBNConvertorI.Size = new System.Drawing.Size(126, 20);
            this.TBNConvertorI.TabIndex = 10;
            // 
            // label30
            // 
            this.label30.AutoSize = true;
            this.label30.Location = new System.Drawing.Point(379, 10);
            this.label30.Name = "label30";
            this.label30.Size = new System.Drawing.Size(223, 13);
            this.label30.TabIndex = 9;
            this.label30.Text = "Имя файла конвертора при приёме файла";
            // 
            // groupBox5
            // 
            this.groupBox5.Controls.Add(this.CHBFileNameI);
            this.groupBox5.Controls.Add(this.CHBHandleI);
            this.groupBox5.Controls.Add(this.CHBCodeI);
            this.groupBox5.Location = new System.Drawing.Point(382, 33);
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.Size = new System.Drawing.Size(352, 89);
            this.groupBox5.TabIndex = 8;
            this.groupBox5.TabStop = false;
            this.groupBox5.Text = "Параметры, передаваемые конвертору при приёме файла";
            // 
            // CHBFileNameI
            // 
            this.CHBFileNameI.AutoSize = true;
            this.CHBFileNameI.Location = new System.Drawing.Point(6, 19);
            this.CHBFileNameI.Name = "CHBFileNameI";
            this.CHBFileNameI.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.CHBFileNameI.Size = new System.Drawing.Size(229, 17);
            this.CHBFileNameI.TabIndex = 2;
            this.CHBFileNameI.Text = "Имя конфигурационного файла с путём";
            this.CHBFileNameI.UseVisualStyleBackColor = true;
            // 
            // CHBHandleI
            // 
            this.CHBHandleI.AutoSize = true;
            this.CHBHandleI.Location = new System.Drawing.Point(6, 65);
            this.CHBHandleI.Name = "CHBHandleI";
            this.CHBHandleI.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.CHBHandleI.Size = new System.Drawing.Size(162, 17);
            this.CHBHandleI.TabIndex = 4;
            this.CHBHandleI.Text = "Хэндл запускающего окна";
            this.CHBHandleI.UseVisualStyleBackColor = true;
            // 
            // CHBCodeI
            // 
            this.CHBCodeI.AutoSize = true;
            this.CHBCodeI.Location = new System.Drawing.Point(6, 42);
            this.CHBCodeI.Name = "CHBCodeI";
            this.CHBCodeI.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.CHBCodeI.Size = new System.Drawing.Size(264, 17);
            this.CHBCodeI.TabIndex = 3;
            this.CHBCodeI.Text = "Код участника, от которого принимается файл";
            this.CHBCodeI.UseVisualStyleBackColor = true;
            // 
            // button11
            // 
            this.button11.Location = new System.Drawing.Point(410, 228);
            this.button11.Name = "button11";
            this.button11.Size = new System.Drawing.Size(102, 23);
            this.button11.TabIndex = 7;
            this.button11.Text = "Отмена";
            this.button11.UseVisualStyleBackColor = true;
            this.button11.Click += new System.EventHandler(this.button5_Click);
            // 
            // button10
            // 
            this.button10.Location = new System.Drawing.Point(237, 228);
            this.button10.Name = "button10";
            this.button10.Size = new System.Drawing.Size(102, 23);
            this.button10.TabIndex = 6;
            this.button10.Text = "ОК";
            this.button10.UseVisualStyleBackColor = true;
            this.button10.Click += new System.EventHandler(this.button1_Click);
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.CHBFileNameF);
            this.groupBox4.Controls.Add(this.CHBHandleF);
            this.groupBox4.Controls.Add(this.CHBCodeF);
            this.groupBox4.Location = new System.Drawing.Point(12, 33);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(364, 89);
            this.groupBox4.TabIndex = 5;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "Параметры, передаваемые конвертору при формировании файла";
            // 
            // CHBFileNameF
            // 
            this.CHBFileNameF.AutoSize = true;
            this.CHBFileNameF.Location = new System.Drawing.Point(6, 19);
            this.CHBFileNameF.Name = "CHBFileNameF";
            this.CHBFileNameF.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.CHBFileNameF.Size = new System.Drawing.Size(229, 17);
            this.CHBFileNameF.TabIndex = 2;
            this.CHBFileNameF.Text = "Имя конфигурационного файла с путём";
            this.CHBFileNameF.UseVisualStyleBackColor = true;
            // 
            // CHBHandleF
            // 
            this.CHBHandleF.AutoSize = true;
            this.CHBHandleF.Location = new System.Drawing.Point(6, 65);
            this.CHBHandleF.Name = "CHBHandleF";
            this.CHBHandleF.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.CHBHandleF.Size = new System.Drawing.Size(162, 17);
            this.CHBHandleF.TabIndex = 4;
            this.CHBHandleF.Text = "Хэндл запускающего окна";
            this.CHBHandleF.UseVisualStyleBackColor = true;
            // 
            // CHBCodeF
            // 
            this.CHBCodeF.AutoSize = true;
            this.CHBCodeF.Location = new System.Drawing.Point(6, 42);
            this.CHBCodeF.Name = "CHBCodeF";
            this.CHBCodeF.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.CHBCodeF.Size = new System.Drawing.Size(272, 17);
            this.CHBCodeF.TabIndex = 3;
            this.CHBCodeF.Text = "Код участника, для которого формируется файл";
            this.CHBCodeF.UseVisualStyleBackColor = true;
            // 
            // label23
            // 
            this.label23.AutoSize = true;
            this.label23.Location = new System.Drawing.Point(9, 10);
            this.label23.Name = "label23";
            this.label23.Size = new System.Drawing.Size(261, 13);
            this.label23.TabIndex = 1;
            this.label23.Text = "Имя файла конвертора при формировании файла";
            // 
            // TBNConvertorF
            // 
            this.TBNConvertorF.Location = new System.Drawing.Point(276, 7);
            this.TBNConvertorF.Name = "TBNConvertorF";
            this.TBNConvertorF.Size = new System.Drawing.Size(100, 20);
            this.TBNConvertorF.TabIndex = 0;
            // 
            // BDelCancel
            // 
            this.BDelCancel.Location = new System.Drawing.Point(554, 14);
            this.BDelCancel.Name = "BDelCancel";
            this.BDelCancel.Size = new System.Drawing.Size(171, 23);
            this.BDelCancel.TabIndex = 89;
            this.BDelCancel.Text = "Отмена привязки и удаление";
            this.BDelCancel.UseVisualStyleBackColor = true;
            this.BDelCancel.Click += new System.EventHandler(this.BDelCancel_Click);
            // 
            // FileAddForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(749, 285);
            this.Controls.Add(this.tabControl1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "FileAddForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Форма добавления типа файла";
            this.tabPage5.ResumeLayout(false);
            this.tabPage5.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.tabPage3.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.tabPage2.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            this.tabControl1.ResumeLayout(false);
            this.tabPage4.ResumeLayout(false);
            this.tabPage4.PerformLayout();
            this.groupBox5.ResumeLayout(false);
            this.groupBox5.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.ResumeLayout(false);

		}


		#endregion
		//========================================================================


		public FileAddForm()
		{
			// This constructor sets up only the controls and the query arrays. TOFs, FormatsF,
			// oracleCon1 and masDelQuery stay unset.
			maxUserNumber=0;
			InitializeComponent();
			masIndFormat=new int[1000];
			masStrQuery=new string[100];
			masNewQuery=new int[100];
			countNewQuery=0;
		}

		
		/// <summary>
		/// Main constructor. It fills every combo box in a fixed order that the SelectedIndex
		/// switches in button1_Click depend on. It also wires the handlers that the designer code
		/// does not, and hides the converter settings until the converter class is chosen.
		/// </summary>
		public FileAddForm(TypeOfFiles typesOfFiles, FormatDataExchange FormatF,  QUARATOR.CYDALIX.CYDALIXConnection oracleCon, bool opMode)
		{
			flagOk=false;
			operationMode=opMode;
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			//ориентированные соединения на соответствие базам данных
			oracleCon1= oracleCon;
			
			//инициализация множества типов файлов
			TOFs=typesOfFiles;
			//инициализация множества форматов
			FormatsF=FormatF;

			//добавление классов функционального назначения
			CBClassFunc.Items.Add("Авторизационный");
			// Item order matters: indexes 0 to 4 become type codes A, B, C, K and P in
			// button1_Click, and index 3 also unlocks the converter tab.
			CBClassFunc.Items.Add("Внутрибанковский");
			CBClassFunc.Items.Add("Клиринговый");
			CBClassFunc.Items.Add("Конвертор");
			CBClassFunc.Items.Add("Персонализационный");
			
			//добавление кодов сообщений
			CBCodePutMes.Items.Add("");
			// The blank first item is index 0 and is saved as state code 0, not as null. Null is
			// used only when nothing is selected.
			CBCodePutMes.Items.Add("1");
			CBCodePutMes.Items.Add("2");

			//инициализация множеств 
			masIndFormat=new int[1000];
			masStrQuery=new string[100];
			masNewQuery=new int[100];
			countNewQuery=0;
			
			//инициализация компонент для выбора формата
			CBFormat.Items.Insert(0,"");
			//в цикле по формат 
			for (int i=0; i<FormatsF.Count;i++)
			{
				//выбираем формат
				StructFormatsOfFile formatF= new StructFormatsOfFile();
				// Each combo entry i+1 takes the format at position i. masIndFormat records that
				// format's Index at the same position, so the blank entry 0 maps to index 0.
				formatF=FormatsF.GetByIndex(i);
				
				//добавляем в комбо бокс
				masIndFormat[i+1]=formatF.Index;
				// With 1000 slots in masIndFormat, at most 999 formats fit behind the blank entry.
				CBFormat.Items.Insert(i+1,formatF.Name.ToString());
			}
			//добавление обработчиком событий
			BAddNumbeQuery.Click+= new System.EventHandler(this.OnBAddNumberQuery_Click);
			//изменение запроса
			TBQueryFForm.TextChanged+= new System.EventHandler(this.TBQueryFForm_TextChanged);
			//выбор запроса из множества уже заданных запросов
			CBNumbersOfQuery.SelectedIndexChanged += new System.EventHandler(this.CBNumbersOfQuery_SelectedIndexChanged);
			
			// Wired to an empty handler, so typing a number in the query combo triggers nothing by
			// itself.
			CBNumbersOfQuery.TextChanged += new System.EventHandler(this.CBNumbersOfQuery_TextChanged);
			
			//добавление типов счётчика
			CBTypeCounter.Items.Add("Ежедневно сбрасывающийся");
			// The five counter types are written into FeaturesFFile as the characters 1, 9, 2, 3
			// and 5, in this order.
			CBTypeCounter.Items.Add("Циклический счётчик 1-9");
			CBTypeCounter.Items.Add("Циклический счётчик 1-99");
			CBTypeCounter.Items.Add("Циклический счётчик 1-599");
			CBTypeCounter.Items.Add("Циклический счётчик 1-999");
			
			//длинна идентификатора сообщения
			CBLengthIM.Items.Add("1");
			// The selected text of this list is parsed and appended as one digit to FeaturesFFile.
			CBLengthIM.Items.Add("2");
			CBLengthIM.Items.Add("3");
			CBLengthIM.Items.Add("4");
			CBLengthIM.Items.Add("5");
			CBLengthIM.Items.Add("6");
			CBLengthIM.Items.Add("7");
			CBLengthIM.Items.Add("8");
			CBLengthIM.Items.Add("9");
			
			//кодировка файла
			CBCoding.Items.Add("ANSI");
			// ANSI, OEM and EBCDIC become the letters A, O and E in FeaturesFFile.
			CBCoding.Items.Add("OEM");
			CBCoding.Items.Add("EBCDIC");
			//обработчиком события, изменения одного из checkBox для счётчика файлов
			CHBDeleteRowBack.CheckedChanged += new System.EventHandler(this.ChangeCheck1);
			CHBSaveRowBack.CheckedChanged += new System.EventHandler(this.ChangeCheck2);

			//Способ формирования поля сообщения
			CBWayFormFields.Items.Add("Формирование процедурой");
			// Items 0 to 6 map to WayFormFields values -1, 0, 1, 9, 32, 59 and 94. The last four
			// are the character codes of tab, space, ';' and '^'.
			CBWayFormFields.Items.Add("Позиционно");
			CBWayFormFields.Items.Add("По битовой маске");
			CBWayFormFields.Items.Add("Поля разделяются разделителем с кодом 9");
			CBWayFormFields.Items.Add("Поля разделяются разделителем с кодом 32");
			CBWayFormFields.Items.Add("Поля разделяются разделителем ;");
			CBWayFormFields.Items.Add("Поля разделяются разделителем ^");
			
			//директории
			CBDirOut.Items.Add("DirEXTSYS");
			// The directory combo has the default editable style, so a typed name not in this list
			// is also saved.
			CBDirOut.Items.Add("DirJPID");
			CBDirOut.Items.Add("DirMAIL");
			CBDirOut.Items.Add("DirMAILBANK");
			CBDirOut.Items.Add("DirMAIL_SOURCE");
			CBDirOut.Items.Add("DirPAY_IN");
			CBDirOut.Items.Add("DirPAY_OUT");
			//обработчик кнопки добиления в маску имени файла обмена
			BAddToMask.Click +=new System.EventHandler(this.BAddToMask_Click);
			this.CBWayFormFields.TextChanged +=new System.EventHandler(this.CBWayFormFields_TextChanged);
			this.TBCodeR.TextChanged +=new System.EventHandler(this.TBCodeR_TextChanged);
			// No way is selected at start, so the separator-code box is shown, as the default
			// branch of CBWayFormFields_TextChanged would also do.
			TBCodeR.Visible=true;
			LCodeR.Visible=true;
			// The converter fields stay disabled until CBClassFunc_SelectedIndexChanged sees the
			// converter class.
			TBNConvertorF.Enabled=false;
			CHBFileNameF.Enabled=false;
			CHBCodeF.Enabled=false;
			CHBHandleF.Enabled=false;
			TBNConvertorI.Enabled=false;
			CHBFileNameI.Enabled=false;
			CHBCodeI.Enabled=false;
			CHBHandleI.Enabled=false;
			tabPage4.Hide();
			CBClassFunc.SelectedIndexChanged +=new System.EventHandler(this.CBClassFunc_SelectedIndexChanged);
			// Generate returns the next free number, so subtracting 1 leaves the highest number
			// already in use. If GenerateNewNumber gives 612, Generate returns 613 and
			// maxUserNumber becomes 612.
			maxUserNumber=Generate(oracleCon1)-1;
            // masDelQuery is created only here, after the handlers have been wired.
            countNewDelQuery = 0;
            masDelQuery = new int[100];
		}

		/// <summary>
		/// Setting this after construction changes how later add, edit and delete checks treat
		/// numbers below 500, but does not re-run the number generation done in the constructor.
		/// </summary>
		public bool OperationMode
		{
			set{operationMode=value;}
			get{return operationMode;}
		}
		public string RecentTextForQuery
		{
			get{return recentTextForQuery;}
			set{recentTextForQuery=value;}
		}	

		/// <summary>
		/// Return the OK buttons of the query, file-feature, other-property and main tabs, in that
		/// order. The converter tab's OK button is not exposed.
		/// </summary>
		public System.Windows.Forms.Button OkButton1()
		{
			return button1;
		}
		public System.Windows.Forms.Button OkButton2()
		{
			return button2;
		}
		public System.Windows.Forms.Button OkButton3()
		{
			return button3;
		}
		public System.Windows.Forms.Button OkButton4()
		{
			return button4;
		}
		/// <summary>
		/// Holds the type built by the last OK press, including one that failed validation, because
		/// button1_Click replaces it before checking anything.
		/// </summary>
		public StructTypeOfFile PFiles1
		{
			get{return pFiles1;}
		}
		public string RecentNumber
		{
			get{return recentNumber;}
			set{recentNumber=value;}
		}
		public string RecentAlg
		{
			get{return recentAlg;}
			set{recentAlg=value;}
		}
		public int RecentFormat
		{
			get{return recentFormat;}
			set{recentFormat=value;}
		}

		/// <summary>
		/// Selects the combo entry whose text equals the format's name and prepares fresh
		/// structures. If two formats share a name, the last match wins. button1_Click rebuilds
		/// both structures, so only the combo selection carries over to the save.
		/// </summary>
		public void Init(int numberFormat0)
		{
			string Name;
			Name=FormatsF.GetFormat(numberFormat0).Name;
			//перебор элементов для выбора нужного формата
			for(int h=0; h<CBFormat.Items.Count; h++) 
			    if(CBFormat.Items[h].ToString().Equals(Name))	CBFormat.SelectedIndex=h;
			pFiles1=new StructTypeOfFile();
			pFiles1.Index=numberFormat0;
			pFiles2=new StructAddTypeOfFile();
		}
		/// <summary>
		/// Reacts only when the user types into the box itself. Clearing the way combo makes
		/// button1_Click read the separator code from TBCodeR instead of from the selected item.
		/// </summary>
		protected void TBCodeR_TextChanged(object sender, System.EventArgs e)
		{
			if (TBCodeR.Focused)
			{
				CBWayFormFields.Text="";
			}
		}
		/// <summary>
		/// Keeps the separator box in step with the chosen way. The first three ways use no
		/// separator, so the box is hidden and emptied. The four separator ways show it with their
		/// code filled in. Any other text clears the combo and shows an empty box for a custom
		/// code.
		/// </summary>
		protected void CBWayFormFields_TextChanged(object sender, System.EventArgs e)
		{
			switch (this.CBWayFormFields.SelectedIndex)
			{
				
					//если способ задан пользователем
				case(0):
				{
					//то задаём код разделителя
					this.TBCodeR.Visible=false;
					this.LCodeR.Visible=false;
					this.TBCodeR.Text="";
					break;
				}
					//позиционно
				case(1):
				{
					//то задаём код разделителя
					this.TBCodeR.Visible=false;
					this.LCodeR.Visible=false;
					this.TBCodeR.Text="";
					break;
				}
				case(2):
				{
					//то задаём код разделителя
					this.TBCodeR.Visible=false;
					this.LCodeR.Visible=false;
					this.TBCodeR.Text="";
					break;
				}
				case(3):
				{
					//то задаём код разделителя
					this.TBCodeR.Visible=true;
					this.LCodeR.Visible=true;
					this.TBCodeR.Text="9";
					break;
				}
				case(4):
				{
					//то задаём код разделителя
					this.TBCodeR.Visible=true;
					this.LCodeR.Visible=true;
					this.TBCodeR.Text="32";
					break;
				}
				case(5):
				{
					//то задаём код разделителя
					this.TBCodeR.Visible=true;
					this.LCodeR.Visible=true;
					this.TBCodeR.Text="59";
					break;
				}
				case(6):
				{
					//то задаём код разделителя
					this.TBCodeR.Visible=true;
					this.LCodeR.Visible=true;
					this.TBCodeR.Text="94";
					break;
				}
				default:
				{
					CBWayFormFields.Text="";
					//то задаём код разделителя
					this.TBCodeR.Visible=true;
					this.LCodeR.Visible=true;
					this.TBCodeR.Text="";
					break;
				}
			}
		}

		//нажатие ОК
		protected virtual void button1_Click(object sender, System.EventArgs e)
		{
			// переменная, интересующая нас как флаг
			bool pr_nFalse=true;


			// Shared out value for every TryParse check below. Its content is used only for the
			// separator code.
			int iNumber=0;

			
			// Both structures are rebuilt on every press, so values from an earlier failed attempt
			// do not leak into this one.
			pFiles1=new StructTypeOfFile();
			pFiles2=new StructAddTypeOfFile();
			//объект для выполнения операций добавления, редактирования и удаления по запросам к типу "сообщение"
			AlgFormationFiles QS=new AlgFormationFiles();
			
			//процесс завершения добавления (до нажатия ОК 
			//в цикле по добавляемым запросам

			MethodInvoker saveQueries=delegate
			{
			// Inserts every queued number that is still in the combo list, using the text stored
			// at that number's list index. A number removed from the list after being queued is
			// skipped, because the inner search does not find it.
			int h=0;
			// The scan ends at the first zero slot, so zero can never serve as a queued query
			// number.
			while ((masNewQuery[h]!=0)&(masNewQuery.Length>h))

			{
				//ищем добавляемый запрос в множестве запросов для данного формата 
				for(int c=0; c<CBNumbersOfQuery.Items.Count; c++) 
					//если запрос найден
					if(CBNumbersOfQuery.Items[c].ToString().Equals(masNewQuery[h].ToString()))
				{
					//добавляем запрос (при этом если данный запрос используется глобально в  системе, то запроса не добавится)
					if((masNewQuery[h]>=500)|(operationMode)) QS.AddQuery(masNewQuery[h], masStrQuery[c], oracleCon1);
				}
				// Edits follow the inserts, so a query added just above is also written again with
				// the same text. Numbers below 500 are touched only in operation mode.
				h++;
			}

			//производим редактирование для тех запросов только пользователей.
			for(int c=0; c<CBNumbersOfQuery.Items.Count; c++) 
				//ищем номер запроса во множестве укже привязанных к формату запросов. 
				if((Int32.Parse(CBNumbersOfQuery.Items[c].ToString())>=500)||(operationMode))
				QS.EditQuery(Int32.Parse(CBNumbersOfQuery.Items[c].ToString()), masStrQuery[c], oracleCon1);

            //удаление запросов с идентификаторами из массива 500<
            int gc = 0;
            // Deletes run last, for every number queued by BDelCancel_Click.
            while (masDelQuery[gc] != 0)
            {
                QS.DeleteQuery(masDelQuery[gc], oracleCon1);
                gc++;
            }
            // Once written, the lists are emptied, so another OK does not repeat the inserts and
            // deletes.
            masNewQuery = new int[100];
            countNewQuery = 0;
            masDelQuery = new int[100];
            countNewDelQuery = 0;
			};



			//инициализация для дальнейшего добавления типа файла
			
			//инициализация имени типа файла
			pFiles1.Name=TBNameTFile.Text;
			// TOFT (the algorithm field) and the in-format name are checked for emptiness further
			// down. The full name is only compared against the existing types.
			pFiles1.NameInFormat=TBNameInFormat.Text;
			//выбор панели класса алгоритма формирования для инициализации TOFT
			switch (CBClassFunc.SelectedIndex)
			{
				case 0:
				{
					pFiles1.Type="A";
					break;
				}
				case 1:
				{
					pFiles1.Type="B";
					break;
				}
				case 2:
				{
					pFiles1.Type="C";
					break;
				}
				case 3:
				{
					pFiles1.Type="K";
					break;
				}
				case (4):
				{
					pFiles1.Type="P";
					break;
				}
				default:
				{
					pFiles1.Type="";
					break;
				}
			}
			
			
			//инициализация типа функций формирования
			pFiles1.TypeForm=TBAlgForm.Text;
			
			//инициализация формата файлового обмена
			pFiles1.Index=masIndFormat[CBFormat.SelectedIndex];			

			//инициализация строки запроса к типу файла
			
			//добавление номеров запросов из комбобокса на формирование файлов для данного типа
			int i=0;
			// Builds the combined query string: the linked numbers joined by commas, then '^',
			// then each rollback or check text, empty or not, followed by '^', and the procedure
			// text last with no trailing '^'. For example, 501 and 502 with only a forming-rollback
			// text "R" give "501,502^R^^^", so the edit form reads each text back in its place.
			for(i=0; i<this.CBNumbersOfQuery.Items.Count; i++) 
			{
				// The stored query starts empty or null in the new struct, and string
				// concatenation treats both as empty.
				this.pFiles1.Query=pFiles1.Query+this.CBNumbersOfQuery.Items[i].ToString();
				if (i == this.CBNumbersOfQuery.Items.Count -1 )
				{
					break;
				}
				this.pFiles1.Query=pFiles1.Query+",";
			}
			this.pFiles1.Query=pFiles1.Query+'^';
			this.pFiles1.Query=pFiles1.Query+this.TBQueryRecoilF.Text+'^'; 
			this.pFiles1.Query=pFiles1.Query+TBCheckWMess.Text+'^';
			this.pFiles1.Query=pFiles1.Query+this.TBQueryRecoilR.Text+'^';
			if (this.TBQueryProcR.Text!="") this.pFiles1.Query=pFiles1.Query+this.TBQueryProcR.Text;

			
			//инициализация структуры pFiles2
			if (this.TBMaxNCliringP.Text!="" )
			{
			// An empty field stores null rather than zero. A non-numeric entry shows a message and
			// blocks the save, but the remaining checks still run, so several messages can appear
			// in one press.
			if (!Int32.TryParse(this.TBMaxNCliringP.Text,out iNumber))
			{
			MessageBox.Show("Поле масимального количества сообщений в клиринговом пакете заполнено неверно.");
			pr_nFalse=false;
			}
			else 
				pFiles2.MaxNClearingP=Int32.Parse(this.TBMaxNCliringP.Text);
			}
			else pFiles2.MaxNClearingPS.IsNull=true;
			
			// When the way combo has text, its selected position decides the value. The separator
			// box is read only when the combo is empty.
			if (this.CBWayFormFields.Text!="")
			switch (this.CBWayFormFields.SelectedIndex)
			{
					//если способ задан пользователем
				case(0):
				{
					//то задаём код разделителя
					pFiles2.WayFormFields=-1;
					break;
				}
					//позиционно
				case(1):
				{
					//то задаём код разделителя
					pFiles2.WayFormFields=0;
					break;
				}
				case(2):
				{
					//то задаём код разделителя
					pFiles2.WayFormFields=1;
					break;
				}
					//разделение
				case(3):
				{
					//то задаём код разделителя
					pFiles2.WayFormFields=9;
					break;
				}
				case(4):
				{
					//то задаём код разделителя
					pFiles2.WayFormFields=32;
					break;
				}	
				case(5):
				{
					//то задаём код разделителя
					pFiles2.WayFormFields=59;
					break;
				}	
				case(6):
				{
					//то задаём код разделителя
					pFiles2.WayFormFields=94;
					break;
				}	
				default:
				{
					pFiles2.WayFormFields=(Byte)this.CBWayFormFields.ToString()[0];
					break;
				}
			}
			else if (!this.TBCodeR.Text.Equals(""))
			{
				// With no way chosen, a numeric code typed into TBCodeR is stored as is. For
				// example, 124 becomes WayFormFields 124.
				if (!Int32.TryParse(this.TBCodeR.Text,out iNumber))
				{
					MessageBox.Show("Поле кода разделителя заполнено неверно.");
					pr_nFalse=false;
				}
				else
					pFiles2.WayFormFields=iNumber;
			}
			
			// The four exclusions add up as bit weights 8, 4, 2 and 1. For example, checking Exc1
			// and Exc3 adds 8 + 2 = 10, and none checked stores null.
			if (this.CHBExc1.Checked) pFiles2.CondPClMes=pFiles2.CondPClMes+8;
			if (this.CHBExc2.Checked) pFiles2.CondPClMes=pFiles2.CondPClMes+4;
			if (this.CHBExc3.Checked) pFiles2.CondPClMes=pFiles2.CondPClMes+2;
			if (this.CHBExc4.Checked) pFiles2.CondPClMes=pFiles2.CondPClMes+1;
			if ((!this.CHBExc1.Checked)&&(!this.CHBExc2.Checked)&&(!this.CHBExc3.Checked)&&(!this.CHBExc4.Checked))
				pFiles2.CondPClMesS.IsNull=true;
			
			
          

			// Same pattern as the clearing-packet limit: empty stores null, non-numeric blocks the
			// save.
			if (this.TBDiplacement.Text!="" )
			{
			if (!Int32.TryParse(this.TBDiplacement.Text,out iNumber))
			{
				MessageBox.Show("Поле смещения заполнено неверно.");
				pr_nFalse=false;
			}
			else 
				pFiles2.SizeShiftM=Int32.Parse(this.TBDiplacement.Text);
		


			}
			else pFiles2.SizeShiftMS.IsNull=true;
				
				
			
			

			


			// The two usage checkboxes combine into one code: forming only gives 1, receiving only
			// gives 2, both give 3 and neither gives 0.
			if (this.СHBStateMesF.Checked)
			{
				this.pFiles2.SignUse=1;
				if (this.CHBStateMesP.Checked)
				{
					this.pFiles2.SignUse=3;
				}
			}
			else
			{
				this.pFiles2.SignUse=0;
				if (this.CHBStateMesP.Checked)
				{
					this.pFiles2.SignUse=2;
				}
			}

			// Positions 0 to 2 of the state list save as 0 to 2. Having no selection at all saves
			// null.
			switch (this.CBCodePutMes.SelectedIndex)
			{
				case 0:
				{
					this.pFiles2.CodeStateMes=0;
					break;
				}
				case 1:
				{
					this.pFiles2.CodeStateMes=1;
					break;
				}
				case 2:
				{
					this.pFiles2.CodeStateMes=2;
					break;
				}
				default:
				{
					this.pFiles2.CodeStateMesS.IsNull=true;
					break;
				}
			}



			// FeaturesFFile is a positional string, one character per feature, built only when the
			// way is not the procedure way (-1). For example: nothing checked, counter item 0,
			// length 3, ANSI, RBBorder1 and delete-on-rollback give "  130000A100".
			if (pFiles2.WayFormFields!=-1)
			{
				if (this.CHBF1File.Checked) this.pFiles2.FeaturesFFile=pFiles2.FeaturesFFile+"1";
				else this.pFiles2.FeaturesFFile=pFiles2.FeaturesFFile+" ";
											
				if (this.CHBAddLine.Checked) this.pFiles2.FeaturesFFile=pFiles2.FeaturesFFile+"1";
				else this.pFiles2.FeaturesFFile=pFiles2.FeaturesFFile+" ";
											
				switch (this.CBTypeCounter.SelectedIndex)
				{
					case 0:
					{
						this.pFiles2.FeaturesFFile=pFiles2.FeaturesFFile+"1";
						break;
					}
					case 1:
					{
						this.pFiles2.FeaturesFFile=pFiles2.FeaturesFFile+"9";
						break;
					}
					case 2:
					{
						this.pFiles2.FeaturesFFile=pFiles2.FeaturesFFile+"2";
						break;
					}
					case 3:
					{
						this.pFiles2.FeaturesFFile=pFiles2.FeaturesFFile+"3";
						break;
					}
					case 4:
					{
						this.pFiles2.FeaturesFFile=pFiles2.FeaturesFFile+"5";
						break;
					}
					default:
					{
						this.pFiles2.FeaturesFFile=pFiles2.FeaturesFFile+" ";
						break;
					}
				}
							
				// An empty length adds a space, so later characters keep their positions.
				if (this.CBLengthIM.Text=="") this.pFiles2.FeaturesFFile=pFiles2.FeaturesFFile+" ";
					else this.pFiles2.FeaturesFFile=pFiles2.FeaturesFFile+Int32.Parse(this.CBLengthIM.Text);

				if (this.CHBHeader.Checked) this.pFiles2.FeaturesFFile=pFiles2.FeaturesFFile+"1";
				else this.pFiles2.FeaturesFFile=pFiles2.FeaturesFFile+"0";
							
				if (this.CHBTrailer.Checked) this.pFiles2.FeaturesFFile=pFiles2.FeaturesFFile+"1";
				else this.pFiles2.FeaturesFFile=pFiles2.FeaturesFFile+"0";
							
				if (this.CHBPackTr.Checked) this.pFiles2.FeaturesFFile=pFiles2.FeaturesFFile+"1";
				else this.pFiles2.FeaturesFFile=pFiles2.FeaturesFFile+"0";
							
				if (this.CHBCheckRowPut.Checked) this.pFiles2.FeaturesFFile=pFiles2.FeaturesFFile+"1";
				else this.pFiles2.FeaturesFFile=pFiles2.FeaturesFFile+"0";
							
				switch (this.CBCoding.SelectedIndex)
				{
					case 0:
					{
						this.pFiles2.FeaturesFFile=pFiles2.FeaturesFFile+"A";
						break;
					}
					case 1:
					{
						this.pFiles2.FeaturesFFile=pFiles2.FeaturesFFile+"O";
						break;
					}
					case 2:
					{
						this.pFiles2.FeaturesFFile=pFiles2.FeaturesFFile+"E";
						break;
					}
					default:
					{
						this.pFiles2.FeaturesFFile=pFiles2.FeaturesFFile+" ";
						break;
					}
				}

				// The two counter-scope radio buttons share groupBox2, so at most one of them is
				// checked and this position gets 1, 0 or a space.
				if (this.RBBorder1.Checked)	this.pFiles2.FeaturesFFile=pFiles2.FeaturesFFile+"1";
				if (this.RBBorder2.Checked)	this.pFiles2.FeaturesFFile=pFiles2.FeaturesFFile+"0";
				if ((!this.RBBorder1.Checked)&&(!this.RBBorder2.Checked)) this.pFiles2.FeaturesFFile=pFiles2.FeaturesFFile+" ";

				// ChangeCheck1 and ChangeCheck2 stop both boxes from being checked together
				// through clicks, so this position normally gets exactly one character.
				if (this.CHBDeleteRowBack.Checked) this.pFiles2.FeaturesFFile=pFiles2.FeaturesFFile+"0";
				if (this.CHBSaveRowBack.Checked) this.pFiles2.FeaturesFFile=pFiles2.FeaturesFFile+"1";
				if ((!this.CHBDeleteRowBack.Checked)&&(!this.CHBSaveRowBack.Checked)) this.pFiles2.FeaturesFFile=pFiles2.FeaturesFFile+" ";
							
				if (this.CHBUseConvCash.Checked) this.pFiles2.FeaturesFFile=pFiles2.FeaturesFFile+"1";
				else this.pFiles2.FeaturesFFile=pFiles2.FeaturesFFile+"0";     
			}
			else	this.pFiles2.FeaturesFFile="";

			// The directory is taken from the combo text, so an entry the user typed is saved as
			// well.
			this.pFiles2.Directory=this.CBDirOut.Text;
			this.pFiles2.MaskFNFile=this.TBMaskEnd.Text;

			this.pFiles2.MaskFNFile=this.TBMaskEnd.Text;

			//если тип файла для взаимодействия с конвертором
			if (this.pFiles1.Type.Equals("K")) 
			{
				// Converter settings are written only for type K. Each parameter token is appended
				// to whatever the property already holds, so all three boxes give "@CONFIG@ @MBID@
				// @WND@", while only the participant-code box gives " @MBID@".
				pFiles2.ConvProperty.NameF=this.TBNConvertorF.Text;
				
				if(this.CHBFileNameF.Checked)	pFiles2.ConvProperty.PropertiesF="@CONFIG@"; 
				if(this.CHBCodeF.Checked)	pFiles2.ConvProperty.PropertiesF=pFiles2.ConvProperty.PropertiesF+" @MBID@"; 
				if(this.CHBHandleF.Checked)	pFiles2.ConvProperty.PropertiesF=pFiles2.ConvProperty.PropertiesF+" @WND@"; 
				
				
				pFiles2.ConvProperty.NameI=this.TBNConvertorI.Text;
				if(this.CHBFileNameI.Checked)	pFiles2.ConvProperty.PropertiesI="@CONFIG@"; 
				if(this.CHBCodeI.Checked)	pFiles2.ConvProperty.PropertiesI=pFiles2.ConvProperty.PropertiesI+" @MBID@"; 
				if(this.CHBHandleI.Checked)	pFiles2.ConvProperty.PropertiesI=pFiles2.ConvProperty.PropertiesI+" @WND@"; 
				
			}


			// проверка на то, что не добавлен новый формат
			if (this.pFiles1.TypeForm.Equals(""))
			{
				// These checks run in turn, and the duplicate search runs only when both required
				// fields are filled.
				MessageBox.Show("Заполните поле алгоритма формирования.");
				pr_nFalse=false;
			}
			else
				if (this.pFiles1.NameInFormat.Equals(""))
			{
				MessageBox.Show("Заполните поле названия типа файла в рамках формата.");
				pr_nFalse=false;
			}
				else
			//проверка на то, что пользователь не задал существующий в рамках формата тип файла
			for (int g=0;g<this.TOFs.Count;g++)
			{
				// A clash is either the same full name in any format, or the same in-format name
				// within the same format. The first clash stops the search.
				StructTypeOfFile pFiles=this.TOFs.GetByIndex(g);
				if ((pFiles1.Name.Equals(pFiles.Name))||
					((pFiles1.NameInFormat.Equals(pFiles.NameInFormat))&&
					(pFiles1.Index.Equals(pFiles.Index))))
				{
					pr_nFalse=false;
					MessageBox.Show("В рамках данного формата существует тип файла с таким наименованием");
					break;
				}
			}

			//если пользователь работает в операционном режиме
			//или добавляемый формат имеет пользовательский номер и 
			//пользователь работает в тестовом режиме
			if (pr_nFalse)
			{
				// The save goes ahead in operation mode, or otherwise only for formats with an
				// index above 80. When it is refused, the queued query changes stay in place for
				// another attempt.
				if ((this.pFiles1.Index>80)||(this.operationMode))
				{
					// The queued query inserts, edits and deletes run before the file type itself
					// is added, and only on this path.
					saveQueries();
					//добавляем тип файлов в множества типов файлов
					TOFs.Add(pFiles1, pFiles2, oracleCon1);
					recentAlg=pFiles1.TypeForm;
					recentFormat=pFiles1.Index;
					recentNumber=pFiles1.NameInFormat;
					// Set only here, so a caller that sees flagOk false knows the form was closed
					// without adding anything.
					flagOk=true;
					//и закрываем форму
					this.Close();
				}
				else
				{
					MessageBox.Show("У вас нет прав на добавление данного типа файлов");
				}
			}
		}

		//чек бок, появления/ исчезновения в записи о файле афтефакта 0 - запись осталась, но афтефакт обработки стал 0.
		//или запись удалена
		protected void ChangeCheck1(object sender, System.EventArgs e)
		{
			// The Focused check limits this to user clicks. When the handler sets the other box by
			// code, that box is not focused, so the reply handler does nothing and the two do not
			// trigger each other without end.
			if(CHBDeleteRowBack.Focused)
			{
				// Trace: Save checked and Delete unchecked, the user checks Delete, both become
				// true, so Save is cleared. If the user instead unchecks Delete while Save is
				// clear, Save is checked.
				if (CHBDeleteRowBack.Checked==CHBSaveRowBack.Checked) 
				{
					CHBSaveRowBack.Checked=!CHBDeleteRowBack.Checked;
				}
			}

		}
		//чек бок, появления/ исчезновения в записи о файле афтефакта 0 - запись осталась, но афтефакт обработки стал 0.
		// или запись сохранена
		protected void ChangeCheck2(object sender, System.EventArgs e)
		{
			// Mirror of ChangeCheck1 for the Save box, with the same focus guard.
			if(CHBSaveRowBack.Focused)
			{
				if (CHBDeleteRowBack.Checked==CHBSaveRowBack.Checked) 
				{
					CHBDeleteRowBack.Checked=!CHBSaveRowBack.Checked;
				}
			}
		}

		//добавление в маску формирования имени файла обмена
		protected void BAddToMask_Click(object sender, System.EventArgs e)
		{
			
			// Builds the file-name mask with the markers '@' (date length and format), '#'
			// (file-number length), '~' (sender-code length) and '&' (addressee-code length). Each
			// marker is followed by the typed value.
			bool ProvFalse=true;
			
			int iNumber=0;

			// The mask before this press is kept, so BCancelAddMask_Click can undo only the most
			// recent add.
			this.recentMask=this.TBMaskEnd.Text;
			
			string BufStr="";
			string StrAdd="";
			int iStr=0;
			int iStrFrom=0;

			// The four length fields must be empty or whole numbers. The else-if chain stops at
			// the first bad one.
			if ((this.TBMaskEnd.Text.Equals("")==false))
							
			{
				if ((this.TBMaskLDate.Text!="")&&(!Int32.TryParse(this.TBMaskLDate.Text,out iNumber)))
				{
					ProvFalse=false;
				}
				else
					if ((this.TBMaskNFile.Text!="")&&(!Int32.TryParse(this.TBMaskNFile.Text,out iNumber)))
				{
					ProvFalse=false;
				}
					else
					if ((this.TBLCodeSender.Text!="")&&(!Int32.TryParse(this.TBLCodeSender.Text,out iNumber)))
				{
					ProvFalse=false;
				}		
				else
					if ((this.TBLAdressee.Text!="")&&(!Int32.TryParse(this.TBLAdressee.Text,out iNumber)))
				{
					ProvFalse=false;
				}
				if (ProvFalse)
				{
					// Copies the mask up to its first marker of any kind and inserts the constant
					// part there, ahead of all markers. For example, with mask "PX@4DDMM#3" and
					// constant "Q", the result is "PXQ@4DDMM#3".
					while (true)
					{
						if (iStr>=this.TBMaskEnd.Text.Length) break;
						if	((this.TBMaskEnd.Text[iStr].Equals('@')==true)||
							(this.TBMaskEnd.Text[iStr].Equals('#')==true)||
							(this.TBMaskEnd.Text[iStr].Equals('~')==true)||
							(this.TBMaskEnd.Text[iStr].Equals('&')==true)) break;
						
						StrAdd=StrAdd+this.TBMaskEnd.Text[iStr++];
					}
					// The constant is inserted even when it is empty, which leaves the mask
					// unchanged.
					StrAdd=StrAdd+this.TBMaskConst.Text;
					iStrFrom=iStr;
					while (iStr<this.TBMaskEnd.Text.Length)
					{
						BufStr=BufStr+this.TBMaskEnd.Text[iStr];
						iStr++;
					}

					this.TBMaskEnd.Text=StrAdd+BufStr;

					BufStr="";
					StrAdd="";
					iStr=0;
					// Each later pass rescans the updated mask for one marker and puts the new
					// part just before its first occurrence. Existing parts stay in place, so
					// adding file-number length 2 to "PXQ@4DDMM#3" gives "PXQ@4DDMM#2#3".
					while (iStr<this.TBMaskEnd.Text.Length)
					{
						if	(this.TBMaskEnd.Text[iStr].Equals('@')) break;
						StrAdd=StrAdd+this.TBMaskEnd.Text[iStr];
						iStr++;
					}

					// On a non-empty mask, the date part is added only when the date format is
					// filled. The empty-mask branch instead requires the date length.
					if (!this.TBMaskFDate.Text.Equals(""))
						StrAdd=StrAdd+"@"+this.TBMaskLDate.Text+this.TBMaskFDate.Text;
					iStrFrom=iStr;
					while (iStr<this.TBMaskEnd.Text.Length)
					{
						BufStr=BufStr+this.TBMaskEnd.Text[iStr];
						iStr++;
					}

					this.TBMaskEnd.Text=StrAdd+BufStr;

					BufStr="";
					StrAdd="";
					iStr=0;
					while (iStr<this.TBMaskEnd.Text.Length)
					{
						if	(this.TBMaskEnd.Text[iStr].Equals('#')) break;
						StrAdd=StrAdd+this.TBMaskEnd.Text[iStr];
						iStr++;
					}
					if (!this.TBMaskNFile.Text.Equals(""))
					    StrAdd=StrAdd+"#"+this.TBMaskNFile.Text;
					iStrFrom=iStr;
					while (iStr<this.TBMaskEnd.Text.Length)
					{
						BufStr=BufStr+this.TBMaskEnd.Text[iStr];
						iStr++;
					}

					this.TBMaskEnd.Text=StrAdd+BufStr;

					BufStr="";
					StrAdd="";
					iStr=0;
					while (iStr<this.TBMaskEnd.Text.Length)
					{
						if	(this.TBMaskEnd.Text[iStr].Equals('~')) break;
						StrAdd=StrAdd+this.TBMaskEnd.Text[iStr];
						iStr++;
					}
					if (!this.TBLCodeSender.Text.Equals(""))
						StrAdd=StrAdd+"~"+this.TBLCodeSender.Text;
					iStrFrom=iStr;
					while (iStr<this.TBMaskEnd.Text.Length)
					{
						BufStr=BufStr+this.TBMaskEnd.Text[iStr];
						iStr++;
					}

					this.TBMaskEnd.Text=StrAdd+BufStr;

					BufStr="";
					StrAdd="";
					iStr=0;
					while (iStr<this.TBMaskEnd.Text.Length)
					{
						if	(this.TBMaskEnd.Text[iStr].Equals('&')) break;
						StrAdd=StrAdd+this.TBMaskEnd.Text[iStr];
						iStr++;
					}
					if (!this.TBLAdressee.Text.Equals(""))
						StrAdd=StrAdd+"&"+this.TBLAdressee.Text;
					iStrFrom=iStr;
					while (iStr<this.TBMaskEnd.Text.Length)
					{
						BufStr=BufStr+this.TBMaskEnd.Text[iStr];
						iStr++;
					}

					this.TBMaskEnd.Text=StrAdd+BufStr;
					
					BufStr="";
					StrAdd="";
				}
				else
				{
					MessageBox.Show("Ошибка ввода данных");
					ProvFalse=false;
				}
			}
			else
			{
				if ((this.TBMaskLDate.Text!="")&&(!Int32.TryParse(this.TBMaskLDate.Text,out iNumber)))
				{
					ProvFalse=false;
				}
				else
					if ((this.TBMaskNFile.Text!="")&&(!Int32.TryParse(this.TBMaskNFile.Text,out iNumber)))
				{
					ProvFalse=false;
				}
					else
					if ((this.TBLCodeSender.Text!="")&&(!Int32.TryParse(this.TBLCodeSender.Text,out iNumber)))
				{
					ProvFalse=false;
				}		
				else
					if ((this.TBLAdressee.Text!="")&&(!Int32.TryParse(this.TBLAdressee.Text,out iNumber)))
				{
					ProvFalse=false;
				}
				if (ProvFalse)
				{
					// For an empty mask the parts are simply appended in marker order. For
					// example, constant "PX", length "4", format "DDMM" and file-number length "3"
					// give "PX@4DDMM#3".
					this.TBMaskEnd.Text=this.TBMaskEnd.Text+TBMaskConst.Text;
					if (!this.TBMaskLDate.Text.Equals(""))
						this.TBMaskEnd.Text=this.TBMaskEnd.Text+"@"+this.TBMaskLDate.Text+this.TBMaskFDate.Text;
					if (!this.TBMaskNFile.Text.Equals(""))
						this.TBMaskEnd.Text=this.TBMaskEnd.Text+"#"+this.TBMaskNFile.Text;
					if (!this.TBLCodeSender.Text.Equals(""))
						this.TBMaskEnd.Text=this.TBMaskEnd.Text+"~"+this.TBLCodeSender.Text;
					if (!this.TBLAdressee.Text.Equals(""))
						this.TBMaskEnd.Text=this.TBMaskEnd.Text+"&"+this.TBLAdressee.Text;
					
				}
				else
				{
					MessageBox.Show("Ошибка ввода данных");
					ProvFalse=false;
				}
			}
			// The input fields are cleared only after a successful add, so a rejected entry stays
			// in place to be corrected.
			if (ProvFalse)
			{
				
				this.TBLAdressee.Text="";
				this.TBLCodeSender.Text="";
				this.TBMaskConst.Text="";
				this.TBMaskFDate.Text="";
				this.TBMaskLDate.Text="";
				this.TBMaskNFile.Text="";
		
			}
		}
		//очистка маски формирования имени файла обмена
		protected void BCancelAddMask_Click(object sender, System.EventArgs e)
		{
			// Restores the mask saved at the start of the last BAddToMask_Click. Before any add,
			// recentMask is null, which the text box shows as empty.
			this.TBMaskEnd.Text=this.recentMask;
		}
		//отображение итогового запроса
		protected void BViewFinQuery_Click(object sender, System.EventArgs e)
		{
			// Preview only. Unlike the string saved in button1_Click, it leaves out empty texts
			// and their '^'. For example, 501 with only a procedure text "P" shows "501^P" here
			// but is saved as "501^^^^P".
			this.TBFinalQuery.Text="";
			int i=0;
			for(i=0; i<this.CBNumbersOfQuery.Items.Count; i++) 
			{
				this.TBFinalQuery.Text=this.TBFinalQuery.Text+this.CBNumbersOfQuery.Items[i].ToString();
				if (i == this.CBNumbersOfQuery.Items.Count -1 )
				{
					break;
				}
				this.TBFinalQuery.Text=this.TBFinalQuery.Text+",";
			}
			this.TBFinalQuery.Text=this.TBFinalQuery.Text+'^';
			if (this.TBQueryRecoilF.Text!="")	this.TBFinalQuery.Text=this.TBFinalQuery.Text+this.TBQueryRecoilF.Text+'^'; 
			if (this.TBCheckWMess.Text!="") this.TBFinalQuery.Text=this.TBFinalQuery.Text+TBCheckWMess.Text+'^';
			if (this.TBQueryRecoilR.Text!="") this.TBFinalQuery.Text=this.TBFinalQuery.Text+this.TBQueryRecoilR.Text+'^';
			if (this.TBQueryProcR.Text!="") this.TBFinalQuery.Text=this.TBFinalQuery.Text+this.TBQueryProcR.Text;
		}

		//кнопка генерации
		protected void BGenerate_Click(object sender, System.EventArgs e)
		{
			// Only fills in the number and clears the query text. The number joins the list only
			// when the bind button is pressed.
			int Number=Generate(oracleCon1);
			this.TBQueryFForm.Text="";
			this.CBNumbersOfQuery.Text=Number.ToString();
		}
		//простая генерация
		public int Generate(QUARATOR.CYDALIX.CYDALIXConnection oracleCon)
		{
			//начиная номера запрос с 500
			int iRes=500;
			//обращение к типу запросы
			AlgFormationFiles AFF=new AlgFormationFiles();
			//генерация номера
			iRes=AFF.GenerateNewNumber(oracleCon, operationMode)+1;
			// The start value 500 is always overwritten. The result is one more than what
			// GenerateNewNumber reports for the current mode.
			return iRes;
		}
	
		protected void CBNumbersOfQuery_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Loads the stored text for the chosen number. The box is not focused when this runs,
			// so TBQueryFForm_TextChanged does not write it straight back.
			if (CBNumbersOfQuery.SelectedIndex>=0)
			this.TBQueryFForm.Text=masStrQuery[CBNumbersOfQuery.SelectedIndex];
		}

		protected void CBNumbersOfQuery_TextChanged(object sender, System.EventArgs e)
		{

		}

		//если запрос отредактирован
		protected void TBQueryFForm_TextChanged(object sender, System.EventArgs e)
		{
			//если данный запрос является запросом, заводимым для конкретной системы.
			if (TBQueryFForm.Focused)
			{
				// Typed edits are kept only when a listed number is selected and, outside
				// operation mode, that number is above 500. Text typed for a number not yet in the
				// list is picked up later, when the bind button is pressed.
				if ((CBNumbersOfQuery.SelectedIndex>=0) && ((Int32.Parse(this.CBNumbersOfQuery.Text.ToString())>500)||(operationMode)))
				this.masStrQuery[CBNumbersOfQuery.SelectedIndex]=TBQueryFForm.Text;
			}
		}

		//добавление запроса к форматам
		protected void OnBAddNumberQuery_Click(object sender, System.EventArgs e)
		{
			// Binds the number typed in the combo to this file type, either as a new query to
			// insert on OK or as an existing stored query loaded for reuse.
			AlgFormationFiles AFF=new AlgFormationFiles();
			ConcreteFiles storedQuery=new ConcreteFiles();

			//инициализация возвращаемого запроса
			int iRes=0;
			//если было введено значение в комбобоксе
			if (this.CBNumbersOfQuery.Text!="")
			{
				//проверка на правильность ввода
				if (Int32.TryParse(this.CBNumbersOfQuery.Text,out iRes))
				{
					//перебор множества выбранных ранее запросов (в порядке их размещения в комбобоксе) 
                    int i = 0;
                    // Finds the typed number among the bound ones. If it is not there, i ends
                    // equal to Count.
                    for (i = 0; i < CBNumbersOfQuery.Items.Count; i++)
					//если данный запрос уже выбран
					if (this.CBNumbersOfQuery.Items[i].ToString().Equals(this.CBNumbersOfQuery.Text)) 
					{
						break;
					}
					if (i==CBNumbersOfQuery.Items.Count) 
					{
						//если это первое обращение к данному запросу
						if ((Int32.Parse(CBNumbersOfQuery.Text)>maxUserNumber) && 
							((Int32.Parse(CBNumbersOfQuery.Text)>=500)||(operationMode)) &&
							//и такой запрос не существует в глобальном множестве запросов
							(!AFF.isExist(Int32.Parse(CBNumbersOfQuery.Text), oracleCon1)))
						{
							// New query: it joins the list and the insert queue, and its text goes
							// into masStrQuery at the new last index, which keeps the two in step.
							this.CBNumbersOfQuery.Items.Add(this.CBNumbersOfQuery.Text);
							this.masNewQuery[countNewQuery++]=Int32.Parse(this.CBNumbersOfQuery.Text);
							this.masStrQuery[CBNumbersOfQuery.Items.Count-1]=this.TBQueryFForm.Text;
							//если работа идёт в тестовом режиме и введённое число менее 500 то увеличивать счётчик не надо
							//иначе увеличиваем
							if (((maxUserNumber<=500) && (operationMode))||
								(maxUserNumber>500))
							maxUserNumber++;
						}
						else //если это уже не первое обращение к данному запросу
						{
							// Otherwise the stored text is fetched and the number is bound. If the
							// fetch throws, nothing is added and no message is shown.
							try
							{
								storedQuery=AFF.GetQuery(Int32.Parse(this.CBNumbersOfQuery.Text), oracleCon1);
								this.TBQueryFForm.Text=storedQuery.Query;
								this.CBNumbersOfQuery.Items.Add(this.CBNumbersOfQuery.Text);
								this.masStrQuery[CBNumbersOfQuery.Items.Count-1]=this.TBQueryFForm.Text;
							}
							catch {}
							
						}


					}
					else
						//если данный запрос уже включён в множество запросов (для дальнейшего добавления)
						if ((!AFF.isExist(Int32.Parse(this.CBNumbersOfQuery.Text), oracleCon1))&&
						((Int32.Parse(CBNumbersOfQuery.Text)>=500)||(operationMode)))
					{
						// An already listed number that is still not stored is queued again, and
						// its text is replaced by what the box now holds.
						this.masNewQuery[countNewQuery++]=Int32.Parse(this.CBNumbersOfQuery.Text);
						this.masStrQuery[i]=this.TBQueryFForm.Text;
					}   
				}
				else
					//если запрос введён не верно
					MessageBox.Show("Поле номера запроса заполнено неверно");
			}	
		}
		//отменить выбор запроса
		protected void BCancel1_Click(object sender, System.EventArgs e)
		{
			AlgFormationFiles AFF=new AlgFormationFiles();
			//если работа идёт с запросом который ещё не был создан
			if (this.CBNumbersOfQuery.Text=="")
			{
				// With an empty combo text, the last bound number is unbound. Its masStrQuery slot
				// is left as it is and gets overwritten by the next number added.
				if (CBNumbersOfQuery.Items.Count!=0)
				{
					//удаляем запрос из комбо бокса
					CBNumbersOfQuery.Items.RemoveAt(CBNumbersOfQuery.Items.Count-1);
					//удаляем содержание запроса
					this.TBQueryFForm.Text="";
				}
			}
			else
			{
				//иначе удаляем запрос из комбо бокса и из множества масива строк запрсов
                for ( int i=0; i<CBNumbersOfQuery.Items.Count;i++) 
					if (this.CBNumbersOfQuery.Text.Equals(this.CBNumbersOfQuery.Items[i].ToString()))
                {
                    // Removing a number shifts all later texts down one slot, so masStrQuery
                    // indexes keep matching the combo items. The freed last slot is set to an
                    // empty string.
                    for (int j = i; j < this.masStrQuery.Length - 1; j++)
                    {
                        masStrQuery[j] = masStrQuery[j + 1];
                    }
                    masStrQuery[this.masStrQuery.Length - 1] = "";
                    //удаляем запрос из комбо бокса
                    CBNumbersOfQuery.Items.RemoveAt(i);
                }
                //удаляем содержание запроса
                this.TBQueryFForm.Text=""; 
			}
		}
		
		//предел количества символов в названии типа файла в рамках формата в 1 символ
		protected void TBNameInFormat_TextChange(object sender, System.EventArgs e)
		{
			// Keeps only the first character of a longer entry.
			if (TBNameInFormat.Text.Length>1)
				TBNameInFormat.Text=TBNameInFormat.Text[0].ToString();
		}

		//предел количества символов в названии типа файла в рамках формата в 1 символ
		protected void TBAlgForm_TextChange(object sender, System.EventArgs e)
		{
			// Same one-character limit for the algorithm field.
			if (TBAlgForm.Text.Length>1)
				TBAlgForm.Text=TBAlgForm.Text[0].ToString();
		}
		//закрытие формы
		private void button5_Click(object sender, System.EventArgs e)
		{
			// Closes without saving. flagOk stays false and the queued query changes are dropped
			// with the form.
			this.Close();
		}
		//активация/неактивация частей формы в зависимости от того задаётся ли пользователем конвертор
		protected void CBClassFunc_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			//в случае задания типа функции формирования
			if (CBClassFunc.SelectedIndex==3)
			{
				// Index 3 is the converter class, which button1_Click saves as type K. Only then
				// are the converter names and parameters editable.
				tabPage4.Show();
				TBNConvertorF.Enabled=true;
				CHBFileNameF.Enabled=true;
				CHBHandleF.Enabled=true;
				CHBCodeF.Enabled=true;
				TBNConvertorI.Enabled=true;
				CHBFileNameI.Enabled=true;
				CHBHandleI.Enabled=true;
				CHBCodeI.Enabled=true;
			}
			else
			{
				tabPage4.Hide();
				TBNConvertorF.Enabled=false;
				CHBFileNameF.Enabled=false;
				CHBHandleF.Enabled=false;
				CHBCodeF.Enabled=false;
				TBNConvertorI.Enabled=false;
				CHBFileNameI.Enabled=false;
				CHBHandleI.Enabled=false;
				CHBCodeI.Enabled=false;
			}
		}

		//показать большую форму с запросами
		private void Bmini1_Click(object sender, System.EventArgs e)
		{
			// Shared by the six "..." buttons and told apart by the sender's Name. Each button
			// opens a larger editor placed relative to the button and the form, preloaded with the
			// matching text. The edited text is copied back only when the dialog returns OK.
			MaximizeForm maximizeForm = new MaximizeForm();

			//определяем имя элемента на форме, при нажатии на который мы попали в данный метод
			if (((Button) sender).Name.Equals("Bmini1")) 
			{
				//определим расположение больших форм. Правый верхний угол, рядом с формой для выбора запроса.
				Point LocationForm = new System.Drawing.Point(this.Bmini1.Location.X+this.Location.X-590,
					this.Bmini1.Location.Y+this.Location.Y+75);
				maximizeForm.Location=LocationForm;
				maximizeForm.Text="Запросы на формирование файлов";
				maximizeForm.Init(this.TBQueryFForm.Text);
				//открываем дочернюю форму
				DialogResult result=maximizeForm.ShowDialog();
				//если нажата кнопка ОК, то подгружаем введённый текст
				if (result.Equals(DialogResult.OK)) this.TBQueryFForm.Text=maximizeForm.Text1;
			}

			if (((Button) sender).Name.Equals("Bmini2")) 
			{
				//определим расположение больших форм. Правый верхний угол, рядом с формой для выбора запроса.
				Point LocationForm = new System.Drawing.Point(this.Bmini2.Location.X+this.Location.X-590,
					this.Bmini2.Location.Y+this.Location.Y+75);
				maximizeForm.Location=LocationForm;
				maximizeForm.Text="Запросы на откат по сформированным файлам";
				maximizeForm.Init(this.TBQueryRecoilF.Text);
				//открываем дочернюю форму
				DialogResult result=maximizeForm.ShowDialog();
				//если нажата кнопка ОК, то подгружаем введённый текст
				if (result.Equals(DialogResult.OK)) this.TBQueryRecoilF.Text=maximizeForm.Text1;
			}

			if (((Button) sender).Name.Equals("Bmini3")) 
			{
				//определим расположение больших форм. Правый верхний угол, рядом с формой для выбора запроса.
				Point LocationForm = new System.Drawing.Point(this.Bmini3.Location.X+this.Location.X-590,
					this.Bmini3.Location.Y+this.Location.Y+75);
				maximizeForm.Location=LocationForm;
				maximizeForm.Text="Запросы на проверку наличия обработанных сообщений в принятом файле";
				maximizeForm.Init(this.TBCheckWMess.Text);
				//открываем дочернюю форму
				DialogResult result=maximizeForm.ShowDialog();
				//если нажата кнопка ОК, то подгружаем введённый текст
				if (result.Equals(DialogResult.OK)) this.TBCheckWMess.Text=maximizeForm.Text1;
			}

			if (((Button) sender).Name.Equals("Bmini4")) 
			{
				//определим расположение больших форм. Правый верхний угол, рядом с формой для выбора запроса.
				Point LocationForm = new System.Drawing.Point(this.Bmini4.Location.X+this.Location.X-590,
					this.Bmini4.Location.Y+this.Location.Y+75);
				maximizeForm.Location=LocationForm;
				maximizeForm.Text="Запросы на откат принятого файла";
				maximizeForm.Init(this.TBQueryRecoilR.Text);
				//открываем дочернюю форму
				DialogResult result=maximizeForm.ShowDialog();
				//если нажата кнопка ОК, то подгружаем введённый текст
				if (result.Equals(DialogResult.OK)) this.TBQueryRecoilR.Text=maximizeForm.Text1;
			}

			if (((Button) sender).Name.Equals("Bmini5")) 
			{
				//определим расположение больших форм. Правый верхний угол, рядом с формой для выбора запроса.
				Point LocationForm = new System.Drawing.Point(this.Bmini5.Location.X+this.Location.X-590,
					this.Bmini5.Location.Y+this.Location.Y+75);
				maximizeForm.Location=LocationForm;
				maximizeForm.Text="Запросы на запуск процедур, необходимых для отката";
				maximizeForm.Init(this.TBQueryProcR.Text);
				//открываем дочернюю форму
				DialogResult result=maximizeForm.ShowDialog();
				//если нажата кнопка ОК, то подгружаем введённый текст
				if (result.Equals(DialogResult.OK)) this.TBQueryProcR.Text=maximizeForm.Text1;
			}

			if (((Button) sender).Name.Equals("Bmini6")) 
			{
				//определим расположение больших форм. Правый верхний угол, рядом с формой для выбора запроса.
				Point LocationForm = new System.Drawing.Point(this.Bmini6.Location.X+this.Location.X-590,
					this.Bmini6.Location.Y+this.Location.Y+75);
				maximizeForm.Location=LocationForm;
				maximizeForm.Text="Итоговый запрос";
				maximizeForm.Init(this.TBFinalQuery.Text);
				//открываем дочернюю форму
				DialogResult result=maximizeForm.ShowDialog();
				//если нажата кнопка ОК, то подгружаем введённый текст
				if (result.Equals(DialogResult.OK)) this.TBFinalQuery.Text=maximizeForm.Text1;
			}
		}
        //отменить выбор запроса
        private void BDelCancel_Click(object sender, EventArgs e)
        {
            // Like BCancel1_Click, but also queues the number for deletion on OK when it is 500 or
            // above, or when in operation mode.
            AlgFormationFiles AFF = new AlgFormationFiles();
            //если работа идёт с запросом который ещё не был создан
            if (this.CBNumbersOfQuery.Text == "")
            {
                if (CBNumbersOfQuery.Items.Count != 0)
                {
                    //удаляем запрос из комбо бокса
                    //если у запроса номер больше 500, то удаляем его
                    if ((Int32.Parse(CBNumbersOfQuery.Items[CBNumbersOfQuery.Items.Count-1].ToString()) >= 500) || (operationMode))
                    {
                        // Only queued here. DeleteQuery runs in saveQueries after a successful OK,
                        // so closing with Cancel deletes nothing.
                        masDelQuery[countNewDelQuery++] = Int32.Parse(CBNumbersOfQuery.Items[CBNumbersOfQuery.Items.Count - 1].ToString());
                    }
                    CBNumbersOfQuery.Items.RemoveAt(CBNumbersOfQuery.Items.Count - 1);
                    //удаляем содержание запроса
                    this.TBQueryFForm.Text = "";
                }
            }
            else
            {
                //иначе удаляем запрос из комбо бокса и из множества масива строк запрсов
                int i;
                for (i = 0; i < CBNumbersOfQuery.Items.Count; i++)
                    if (this.CBNumbersOfQuery.Text.Equals(this.CBNumbersOfQuery.Items[i].ToString()))
                    {
                        // The same 500-or-operation-mode rule as for adding decides whether the
                        // removed number is queued for deletion.
                        if ((Int32.Parse(CBNumbersOfQuery.Items[i].ToString()) >= 500) || (operationMode))
                        {
                            masDelQuery[countNewDelQuery++] = Int32.Parse(CBNumbersOfQuery.Items[i].ToString());
                        }
                        // Shifts the later texts down so masStrQuery stays aligned with the
                        // remaining combo items.
                        for (int j = i; j < this.masStrQuery.Length - 1; j++)
                        {
                            masStrQuery[j] = masStrQuery[j + 1];
                        }
                        masStrQuery[this.masStrQuery.Length - 1] = "";
                        CBNumbersOfQuery.Items.RemoveAt(i);
                    }
                //удаляем содержание запроса
                this.TBQueryFForm.Text = "";
            }
        }
	}
}
