/*
 * Dialog that collects the attributes of a new message type and saves it through MessageType.Add.
 * TBQuery holds one composite string of three '^'-separated parts: the data-selection query, a
 * comma-separated list of field names, and the query that records the unload. TBGetQData and
 * TBQFix rewrite their own part on every change. BAddField_Click and BCancelAdd_Click edit the
 * middle part and mirror it in CBFields. Callers construct the form, call Init, show it, then read
 * flagOk and Messy1; button2_Click validates, saves, sets flagOk and closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using QUARATOR.CYDALIX;
using QUARATOR.Controls;

namespace TreeProject
{
    ///<summary>
    ///Форма добавления/изменения нового типа сообщения 
    ///(пример формы с использованет компонентов QUARATOR.RBase)
    ///</summary>
    public class MessageTypeAddForm : RForm
    {
        /*--Компоненты формы--*/
        protected System.Windows.Forms.Button BAddField;
        protected System.Windows.Forms.ComboBox CBTypeQuery;
        protected System.Windows.Forms.TextBox TBAlgForm;
        protected System.Windows.Forms.TextBox TBNameInF;
        protected System.Windows.Forms.TextBox TBName;
        protected System.Windows.Forms.TextBox TBComment;
        protected System.Windows.Forms.Label label1;
        protected System.Windows.Forms.Label label2;
        protected System.Windows.Forms.Label label3;
        protected System.Windows.Forms.Label label4;
        protected System.Windows.Forms.Label label5;
        protected System.Windows.Forms.Label label6;
        protected System.Windows.Forms.Label label7;
        protected System.Windows.Forms.TextBox TBIdenCode;
        protected System.Windows.Forms.TextBox TBFuncCode;
        protected System.Windows.Forms.TextBox TBCode;
        protected System.Windows.Forms.Label label8;
        protected System.Windows.Forms.Label label10;
        protected System.Windows.Forms.RichTextBox TBQuery;
        protected System.Windows.Forms.RichTextBox TBGetQData;
        protected System.Windows.Forms.Label label9;
        protected System.Windows.Forms.RichTextBox TBQFix;
        protected System.Windows.Forms.Label label11;
        protected System.Windows.Forms.ComboBox CBFields;
        protected System.Windows.Forms.Label label12;
        protected System.Windows.Forms.TextBox TBNewFields;
        protected System.Windows.Forms.Button button2;
        protected System.Windows.Forms.Button BCancelAdd;
        protected System.Windows.Forms.Button button1; 
        /*------------------------------------------------------------*/

        public bool flagOk;
        
        protected bool operationMode;   //Режим оперирования: true - администратор

        /// <summary>
        /// Connection passed to MessageType.Add; only the three-argument constructor sets it.
        /// </summary>
        protected CYDALIXConnection oracleCon1;

        protected StructMessageOfFile messy1;   //Входная структура с данными
        /// <summary>
        /// Only WayFormFields is used here: Init stores wayF in it, and -1 switches the form to a
        /// mode without field editing.
        /// </summary>
        protected StructAddTypeOfFile addmessy1;  //Структура с преобразованными значениями типов
        
        /// <summary>
        /// Object that performs the database write in button2_Click; only the three-argument
        /// constructor sets it.
        /// </summary>
        protected MessageType messType;

        ///<summary>Освобождение ресурсов</summary>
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

        ///<summary> Разработанный компонентами VS код формы</summary>
        private void InitializeComponent() {
            this.button1 = new System.Windows.Forms.Button();
            this.BAddField = new System.Windows.Forms.Button();
            this.CBTypeQuery = new System.Windows.Forms.ComboBox();
            this.TBAlgForm = new System.Windows.Forms.TextBox();
            this.TBNameInF = new System.Windows.Forms.TextBox();
            this.TBName = new System.Windows.Forms.TextBox();
            this.TBComment = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.TBIdenCode = new System.Windows.Forms.TextBox();
            this.TBFuncCode = new System.Windows.Forms.TextBox();
            this.TBCode = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.TBQuery = new System.Windows.Forms.RichTextBox();
            this.TBGetQData = new System.Windows.Forms.RichTextBox();
            this.label9 = new System.Windows.Forms.Label();
            this.TBQFix = new System.Windows.Forms.RichTextBox();
            this.label11 = new System.Windows.Forms.Label();
            this.CBFields = new System.Windows.Forms.ComboBox();
            this.label12 = new System.Windows.Forms.Label();
            this.TBNewFields = new System.Windows.Forms.TextBox();
            this.button2 = new System.Windows.Forms.Button();
            this.BCancelAdd = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(406, 462);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(103, 23);
            this.button1.TabIndex = 31;
            this.button1.Text = "Отмена";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // BAddField
            // 
            this.BAddField.Location = new System.Drawing.Point(171, 137);
            this.BAddField.Name = "BAddField";
            this.BAddField.Size = new System.Drawing.Size(164, 23);
            this.BAddField.TabIndex = 0;
            this.BAddField.Text = "Добавить поля ";
            this.BAddField.UseVisualStyleBackColor = true;
            this.BAddField.Click += new System.EventHandler(this.BAddField_Click);
            // 
            // CBTypeQuery
            // 
            this.CBTypeQuery.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.CBTypeQuery.FormattingEnabled = true;
            this.CBTypeQuery.Location = new System.Drawing.Point(392, 33);
            this.CBTypeQuery.Name = "CBTypeQuery";
            this.CBTypeQuery.Size = new System.Drawing.Size(324, 21);
            this.CBTypeQuery.TabIndex = 1;
            // 
            // TBAlgForm
            // 
            this.TBAlgForm.Location = new System.Drawing.Point(214, 33);
            this.TBAlgForm.MaxLength = 1;
            this.TBAlgForm.Name = "TBAlgForm";
            this.TBAlgForm.Size = new System.Drawing.Size(31, 20);
            this.TBAlgForm.TabIndex = 3;
            // 
            // TBNameInF
            // 
            this.TBNameInF.Location = new System.Drawing.Point(214, 60);
            this.TBNameInF.MaxLength = 1;
            this.TBNameInF.Name = "TBNameInF";
            this.TBNameInF.Size = new System.Drawing.Size(31, 20);
            this.TBNameInF.TabIndex = 4;
            // 
            // TBName
            // 
            this.TBName.Location = new System.Drawing.Point(166, 7);
            this.TBName.Name = "TBName";
            this.TBName.Size = new System.Drawing.Size(550, 20);
            this.TBName.TabIndex = 5;
            // 
            // TBComment
            // 
            this.TBComment.Location = new System.Drawing.Point(461, 60);
            this.TBComment.Name = "TBComment";
            this.TBComment.Size = new System.Drawing.Size(255, 20);
            this.TBComment.TabIndex = 6;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(14, 64);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(189, 13);
            this.label1.TabIndex = 7;
            this.label1.Text = "Название файла в рамках формата";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(14, 36);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(162, 13);
            this.label2.TabIndex = 8;
            this.label2.Text = "Тип алгоритма формирования";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(14, 90);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(195, 13);
            this.label3.TabIndex = 9;
            this.label3.Text = "Идентификационный код сообщения";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(292, 36);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(73, 13);
            this.label4.TabIndex = 10;
            this.label4.Text = "Тип выборки";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(14, 10);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(143, 13);
            this.label5.TabIndex = 11;
            this.label5.Text = "Название типа сообщения";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(292, 64);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(139, 13);
            this.label6.TabIndex = 12;
            this.label6.Text = "Комментарий к запросам";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(14, 116);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(134, 13);
            this.label7.TabIndex = 13;
            this.label7.Text = "Код формата сообщения";
            // 
            // TBIdenCode
            // 
            this.TBIdenCode.Location = new System.Drawing.Point(214, 87);
            this.TBIdenCode.Name = "TBIdenCode";
            this.TBIdenCode.Size = new System.Drawing.Size(121, 20);
            this.TBIdenCode.TabIndex = 14;
            // 
            // TBFuncCode
            // 
            this.TBFuncCode.Location = new System.Drawing.Point(537, 87);
            this.TBFuncCode.MaxLength = 3;
            this.TBFuncCode.Name = "TBFuncCode";
            this.TBFuncCode.Size = new System.Drawing.Size(179, 20);
            this.TBFuncCode.TabIndex = 15;
            // 
            // TBCode
            // 
            this.TBCode.Location = new System.Drawing.Point(154, 113);
            this.TBCode.MaxLength = 2;
            this.TBCode.Name = "TBCode";
            this.TBCode.Size = new System.Drawing.Size(121, 20);
            this.TBCode.TabIndex = 16;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(14, 332);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(329, 13);
            this.label8.TabIndex = 18;
            this.label8.Text = "Общее описание выборки на формирование сообщений файла";
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(353, 90);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(178, 13);
            this.label10.TabIndex = 20;
            this.label10.Text = "Функциональный код сообщения";
            // 
            // TBQuery
            // 
            this.TBQuery.Location = new System.Drawing.Point(12, 348);
            this.TBQuery.Name = "TBQuery";
            this.TBQuery.Size = new System.Drawing.Size(704, 108);
            this.TBQuery.TabIndex = 21;
            this.TBQuery.Text = "";
            // 
            // TBGetQData
            // 
            this.TBGetQData.Location = new System.Drawing.Point(12, 185);
            this.TBGetQData.Name = "TBGetQData";
            this.TBGetQData.Size = new System.Drawing.Size(704, 63);
            this.TBGetQData.TabIndex = 22;
            this.TBGetQData.Text = "";
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(14, 169);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(183, 13);
            this.label9.TabIndex = 23;
            this.label9.Text = "Запрос на выборку данных в файл";
            // 
            // TBQFix
            // 
            this.TBQFix.Location = new System.Drawing.Point(12, 267);
            this.TBQFix.Name = "TBQFix";
            this.TBQFix.Size = new System.Drawing.Size(704, 62);
            this.TBQFix.TabIndex = 24;
            this.TBQFix.Text = "";
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(9, 251);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(199, 13);
            this.label11.TabIndex = 25;
            this.label11.Text = "Запрос на фиксацию факта выгрузки";
            // 
            // CBFields
            // 
            this.CBFields.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.CBFields.FormattingEnabled = true;
            this.CBFields.Location = new System.Drawing.Point(482, 110);
            this.CBFields.Name = "CBFields";
            this.CBFields.Size = new System.Drawing.Size(234, 21);
            this.CBFields.TabIndex = 26;
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(330, 116);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(146, 13);
            this.label12.TabIndex = 27;
            this.label12.Text = "Имена заполняемых полей";
            // 
            // TBNewFields
            // 
            this.TBNewFields.Location = new System.Drawing.Point(338, 139);
            this.TBNewFields.Name = "TBNewFields";
            this.TBNewFields.Size = new System.Drawing.Size(378, 20);
            this.TBNewFields.TabIndex = 28;
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(232, 461);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(103, 23);
            this.button2.TabIndex = 29;
            this.button2.Text = "ОК";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // BCancelAdd
            // 
            this.BCancelAdd.Location = new System.Drawing.Point(17, 137);
            this.BCancelAdd.Name = "BCancelAdd";
            this.BCancelAdd.Size = new System.Drawing.Size(145, 23);
            this.BCancelAdd.TabIndex = 30;
            this.BCancelAdd.Text = "Убрать поля";
            this.BCancelAdd.UseVisualStyleBackColor = true;
            this.BCancelAdd.Click += new System.EventHandler(this.BCancelAdd_Click);
            // 
            // MessageTypeAddForm
            // 
            this.AcceptButton = this.button2;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(728, 496);
            this.Controls.Add(this.BCancelAdd);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.TBNewFields);
            this.Controls.Add(this.label12);
            this.Controls.Add(this.CBFields);
            this.Controls.Add(this.label11);
            this.Controls.Add(this.TBQFix);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.TBGetQData);
            this.Controls.Add(this.TBQuery);
            this.Controls.Add(this.label10);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.TBCode);
            this.Controls.Add(this.TBFuncCode);
            this.Controls.Add(this.TBIdenCode);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.TBComment);
            this.Controls.Add(this.TBName);
            this.Controls.Add(this.TBNameInF);
            this.Controls.Add(this.TBAlgForm);
            this.Controls.Add(this.CBTypeQuery);
            this.Controls.Add(this.BAddField);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "MessageTypeAddForm";
            this.Text = "Форма добавления нового типа сообщения";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// On/Off:
        public bool OperationMode
        {
            get { return operationMode; }
            set { operationMode = value; }
        }
        private System.ComponentModel.IContainer components = null;

        public StructMessageOfFile Messy1
        {
            get { return messy1; }
            set { messy1 = value; }
        }

        /// <summary>Конструктор</summary> 
        public MessageTypeAddForm ()
        {
            //
            // Требуется для поддержки конструктора Windows.Forms
            //
            InitializeComponent();

            // Item order matters: button2_Click maps SelectedIndex 0 to 3 onto the type codes P,
            // B, M and F in this order.
            this.CBTypeQuery.Items.Add("Сообщение в рамках пакета с возможностью модификации");
            this.CBTypeQuery.Items.Add("Сообщение в рамках пакета");
            this.CBTypeQuery.Items.Add("Единичное сообщение");
            this.CBTypeQuery.Items.Add("Заголовок файла");

            TBGetQData.TextChanged += new EventHandler(TBGetQData_TextChanged);
            TBQFix.TextChanged += new EventHandler(TBQFix_TextChanged);

            // Starts the composite query as three empty parts, so Split('^')[1] and [2] exist for
            // the field handlers.
            this.TBQuery.Text = "^^"; 

            addmessy1 = new StructAddTypeOfFile();
            flagOk = false;
        }

        /// <summary>Конструктор 1</summary> 
        public MessageTypeAddForm(QUARATOR.CYDALIX.CYDALIXConnection oracleCon, bool opMode, MessageType mesType1)
        {
            //
            // Требуется для поддержки конструктора Windows.Forms
            //
            InitializeComponent();
            // Same setup as the parameterless constructor, plus the connection, the admin flag and
            // the MessageType object that button2_Click needs to save.
            messType = mesType1;

            this.CBTypeQuery.Items.Add("Сообщение в рамках пакета с возможностью модификации");
            this.CBTypeQuery.Items.Add("Сообщение в рамках пакета");
            this.CBTypeQuery.Items.Add("Единичное сообщение");
            this.CBTypeQuery.Items.Add("Заголовок файла");

            TBGetQData.TextChanged += new EventHandler(TBGetQData_TextChanged);
            TBQFix.TextChanged += new EventHandler(TBQFix_TextChanged);

            this.TBQuery.Text = "^^";

            operationMode = opMode;
            oracleCon1 = oracleCon;

            addmessy1 = new StructAddTypeOfFile();
            flagOk = false;
        }


        /// <summary>Функция инициализации формы</summary>
        public virtual void Init(StructMessageOfFile messy, int wayF)//wayF - с полями/без нет/назви полей
        {
            addmessy1.WayFormFields = wayF;
            // Only the algorithm and in-format name are prefilled from messy; every other box
            // starts empty.
            TBAlgForm.Text = messy.Aform;
            TBNameInF.Text = messy.Ftype;
            // With wayF == -1 the handlers that rewrite TBQuery are detached and the field
            // controls disabled, so TBQuery keeps its text. Removing a newly created delegate
            // works because delegates to the same method and target compare equal.
            if (addmessy1.WayFormFields == -1)//без полей
            {
                this.TBGetQData.TextChanged -= new EventHandler(TBGetQData_TextChanged);
                this.TBQFix.TextChanged -= new EventHandler(TBQFix_TextChanged);
                this.BCancelAdd.Click -= new EventHandler(BCancelAdd_Click);
                this.BAddField.Click -= new EventHandler(BAddField_Click);

                this.TBNewFields.Enabled = false;
                this.TBGetQData.Enabled = false;
                this.TBQFix.Enabled = false;
                this.CBFields.Enabled = false;
            }
        }
        
        //Добавление новиых полей в драг имя - фиксированная процедура
        protected void BAddField_Click(object sender, System.EventArgs e)
        {
            int i = 0;
            string namesStr = this.TBNewFields.Text;
            string[] names;

            // Names are added to CBFields up to the first empty entry, so "A,,B" adds only A, and
            // an empty TBNewFields adds nothing.
            names = namesStr.Split(',');
            while (i < names.Length && !names[i].Equals("")) this.CBFields.Items.Add(names[i++]);

            // If TBQuery has fewer than two '^', index [2] throws and the empty catch swallows it.
            // TBQuery and TBNewFields then stay as they were, while CBFields has already been
            // extended.
            try
            {
                // Only the middle part is rewritten, and any parts after the third are dropped.
                // With TBQuery "SEL^^FIX" and TBNewFields "A,B" the result is "SEL^A,B^FIX";
                // adding "C" next gives "SEL^A,B,C^FIX".
                if (this.TBQuery.Text.Split('^')[1] == "" )//Если не добавлялись еще поля
                {
                    this.TBQuery.Text = this.TBQuery.Text.Split('^')[0] + "^"+this.TBQuery.Text.Split('^')[1]+
                                        this.TBNewFields.Text + "^" + this.TBQuery.Text.Split('^')[2];
                }
                else
                {
                    this.TBQuery.Text = this.TBQuery.Text.Split('^')[0] + "^" + this.TBQuery.Text.Split('^')[1] +
                                        "," + this.TBNewFields.Text + "^" + this.TBQuery.Text.Split('^')[2];
                }
                //Список добавленых полей очищается
                TBNewFields.Text = "";

            }
            catch { }
        }

        //Удаление полей из списка и из строки запроса
        protected void BCancelAdd_Click(object sender, System.EventArgs e)
        {
            string namesStr = this.TBNewFields.Text;
            string[] names;
            int i, j;
            string strNux;
            string[] strNuxS;

            // Every comma-separated name in TBNewFields is removed from CBFields by exact,
            // case-sensitive match.
            names = namesStr.Split(',');
            i = 0;
            while (i < names.Length)
            {
                j = 0; 
                while (j < this.CBFields.Items.Count )
                {
                  if (names[i].Equals(CBFields.Items[j].ToString())) CBFields.Items.RemoveAt(j);
                  j++;
                }
                i++;
            }

            try
            {
                strNux = this.TBQuery.Text.Split('^')[1];
                // Names that match in the middle part are blanked first, then the remaining ones
                // are rejoined below.
                strNuxS = strNux.Split(',');
                //Удаление полей в строке запроса
                i = 0;
                while (i < names.Length)
                {
                    j = 0;
                    while (j < strNuxS.Length) 
                    {
                       if(names[i].Equals(strNuxS[j])) {strNuxS[j] = "";}
                       j++;
                    }
                    i++;
                }
                //Формирование новой строки
                strNux = "";
                i = 0;
                // Example: "A,B,C" minus B gives [A,"",C]; this loop builds "A," and the last
                // element yields "A,C". Minus C gives "A,B," plus "", and the next check cuts the
                // trailing comma, giving "A,B".
                while (i < strNuxS.Length-1)
                {
                    if (strNuxS[i] != "") strNux = strNux + strNuxS[i] + ",";
                    i++;
                }

                 // The last element is appended even when blank, which is why a trailing comma may
                 // need stripping.
                 strNux = strNux + strNuxS[strNuxS.Length-1];
                 if (strNuxS[strNuxS.Length - 1] == "" && strNux.Length > 0) strNux = strNux.Substring(0, strNux.Length - 1);

                // As in BAddField_Click, a TBQuery with fewer than three parts throws and the
                // catch leaves it unchanged; CBFields is updated either way.
                this.TBQuery.Text = this.TBQuery.Text.Split('^')[0] + "^" + strNux+ "^" +
                                    this.TBQuery.Text.Split('^')[2];
 
            }
            catch { }
        }

        /// <summary>Кнопочка ОК/Проверка данных</summary>
        protected virtual void button2_Click(object sender, System.EventArgs e)
        {
            bool flag;
            int nux = 0;

            flag = true;
            // A fresh struct on every click, so after a rejected attempt Messy1 holds that
            // attempt's values.
            messy1 = new StructMessageOfFile();

            //Проверка входных данных
            messy1.Name = this.TBName.Text;
            messy1.Aform = this.TBAlgForm.Text;
            messy1.Code = this.TBCode.Text;
            messy1.Ftype = this.TBNameInF.Text;
            messy1.Description = this.TBComment.Text;

            // A first character whose code is below 192 marks a system type, per the message; only
            // admin mode (operationMode true) may create one.
            if (messy1.Aform != "" && messy1.Aform[0] < 192 && !operationMode)//создаем новый системный тип
            {
                System.Windows.Forms.MessageBox.Show("Недостаточно прав для создания системных типов сообщений"); flag = false;
            }

            //Проверка идентиф кода
            if (!TBIdenCode.Text.Equals(""))// Если не обязательно!
                if (!int.TryParse(this.TBIdenCode.Text, out nux))
                { System.Windows.Forms.MessageBox.Show("Поле идентификационного кода заполнено неверно."); flag = false; }
                else messy1.Identif = int.Parse(this.TBIdenCode.Text);
            else messy1.IdentifS.IsNull = true;

            // Optional codes follow one rule: empty text sets the null marker, non-integer text is
            // rejected, and anything else is parsed and stored. Every check runs, so one click can
            // show several messages.
            if (!TBFuncCode.Text.Equals(""))// Если не обязательно!
                if (!int.TryParse(this.TBFuncCode.Text, out nux))
                { System.Windows.Forms.MessageBox.Show("Поле функционального кода заполнено неверно."); flag = false; }
                else messy1.FuncCode = int.Parse(this.TBFuncCode.Text);
            else messy1.FuncCodeS.IsNull = true;

            if (messy1.Aform == "")
            {
                System.Windows.Forms.MessageBox.Show("Поле алгоритма формирования не заполнено."); flag = false;
            }
            
            if (messy1.Ftype == "")
            {
                System.Windows.Forms.MessageBox.Show("Поле наименования внутри формата не заполнено."); flag = false;
            }


            // SelectedIndex -1 (nothing chosen) falls to default and stores the combo's text as
            // the type.
            switch (this.CBTypeQuery.SelectedIndex)
            {
                case 0: messy1.Type = "P"; break;
                case 1: messy1.Type = "B"; break;
                case 2: messy1.Type = "M"; break;
                case 3: messy1.Type = "F"; break;
                default: messy1.Type = this.CBTypeQuery.Text; break;
            }
            
            // The whole composite string, all three parts, is saved as the query.
            messy1.Query = this.TBQuery.Text;

            // The record is written only when every check passed; flagOk then tells the caller the
            // save happened before Close.
            if (flag)
            {
                messType.Add(messy1, oracleCon1, operationMode);
                flagOk = true;
                this.Close();
            }            
        }


       /// <summary>
       /// Replaces everything before the first '^' with TBGetQData's text and keeps the rest, so
       /// "OLD^A^FIX" with "NEW" becomes "NEW^A^FIX". If TBQuery has no '^', its whole text is
       /// replaced.
       /// </summary>
       protected void TBGetQData_TextChanged(object sender, EventArgs e)
        {
            int i = 0;
            string strTemp;
            while (i < TBQuery.Text.Length && !TBQuery.Text[i].Equals('^')) i++;

            strTemp = TBGetQData.Text;
            while (i < TBQuery.Text.Length) strTemp += TBQuery.Text[i++];
            TBQuery.Text = strTemp;
        }

        protected void TBQFix_TextChanged(object sender, EventArgs e)
        {
            string strTemp;
            // Replaces only the third part. If TBQuery has no '^', its text becomes the first
            // part and the second part is empty.
            strTemp = (TBQuery.Text + "^").Split('^')[0] + "^" + 
                      (TBQuery.Text + "^").Split('^')[1] + "^" + TBQFix.Text.ToString();
            // Setting TBQuery.Text does not trigger these handlers again, because they listen to
            // TBGetQData and TBQFix only.
            TBQuery.Text = strTemp;
        }

    
        /// <summary>
        /// Cancel closes without touching flagOk, so it stays false.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
