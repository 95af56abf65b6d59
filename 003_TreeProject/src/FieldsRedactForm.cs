/*
 * A dialog for viewing, adding, changing or deleting one message-field record, keyed by the pair
 * of algorithm value (TBAlgForm) and field identifier (TBIdentif). The caller builds it with a
 * CYDALIXConnection, an operation-mode flag and a MessageFile, then calls Init with an existing
 * StrFields. Init fills the boxes, keeps a separate copy in oldFields, and lists every message
 * whose Query names this field, together with its file type and format. The buttons build StrNew
 * from the boxes, check it, call FieldMessageC Add, Redact or Delete, record the outcome in
 * IsChange and close the form.
 */
namespace TreeProject
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using QUARATOR.Controls;
    using QUARATOR.CYDALIX;

    public class FieldsRedactForm : RForm
    {
        /// <summary>
        /// Copy of the values given to Init, created there; BUpdate_Click compares the key pair
        /// against it to refuse changes to AlgForm or IdenField.
        /// </summary>
        protected StrFields oldFields;
        protected bool operationMode;
        protected CYDALIXConnection oracleCon1;
        /// <summary>
        /// Kept in step with TBPlaces.Items: slot n holds the Rowid of the message shown in list
        /// row n, so the double-click handler can map SelectedIndex to a message. It has 1000 fixed
        /// slots.
        /// </summary>
        public string[] masRowidMessage;
        /// <summary>
        /// Outcome code: 0 after Init, 1 after a successful add, 2 after an update, 3 after a
        /// delete.
        /// </summary>
        private int isChange;
        protected MessageFile mesList;
        protected StrFields StrNew;
        private IContainer components;
        public TextBox TBAlgForm;
        public TextBox TBLength;
        public TextBox TBIdentif;
        public TextBox TBMlength;
        public TextBox TBName;
        private Label label1;
        private Label label2;
        private Label label3;
        private Label label4;
        private Label label5;
        private Label label6;
        private Label label7;
        public TextBox TBProperty;
        public TextBox TBDtype;
        private Label label8;
        private Label label9;
        private Button BAdd;
        private Button BUpdate;
        private Button BDelete;
        private ListBox TBPlaces;
        private ComboBox CBDformat;

        /// <summary>
        /// The dependencies are stored before InitializeComponent runs. The list's double-click
        /// handler is attached here, while the button handlers are attached inside
        /// InitializeComponent.
        /// </summary>
        public FieldsRedactForm(CYDALIXConnection oracleCon, bool opMode, MessageFile mesList1)
        {
            this.mesList = mesList1;
            this.oracleCon1 = oracleCon;
            this.operationMode = opMode;

            this.InitializeComponent();

            this.TBPlaces.MouseDoubleClick += new MouseEventHandler(this.TBPlaces_DoubleClick);
        }

        public StrFields STRNEW
        {
            get
            {
                return this.StrNew;
            }
            set
            {
                this.StrNew = value;
            }
        }

        public StrFields OldFields
        {
            get
            {
                return this.oldFields;
            }
            set
            {
                this.oldFields = value;
            }
        }

        public bool OperationMode
        {
            get
            {
                return this.operationMode;
            }
            set
            {
                this.operationMode = value;
            }
        }

        public int IsChange
        {
            get
            {
                return this.isChange;
            }
            set
            {
                this.isChange = value;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        public void Init(StrFields sFields1)
        {
            // A new object is filled field by field, so oldFields is a separate instance from
            // sFields1 and keeps its own values.
            this.oldFields = new StrFields();
            this.isChange = 0;
            this.TBDtype.Text = sFields1.DataType;
            this.CBDformat.Text = sFields1.Tformat;
            // A length box is filled only when its nullable companion (BlengthS, MinlengthS) is
            // not null. Otherwise the box keeps whatever text it already had.
            if (!sFields1.BlengthS.IsNull)
                this.TBLength.Text = sFields1.Blength.ToString();
            if (!sFields1.MinlengthS.IsNull)
                this.TBMlength.Text = sFields1.Minlength.ToString();
            this.TBAlgForm.Text = sFields1.AlgForm;
            this.TBName.Text = sFields1.Description;
            this.TBIdentif.Text = sFields1.IdenField;
            this.TBProperty.Text = sFields1.Property;
            this.oldFields.DataType = sFields1.DataType;
            this.oldFields.Tformat = sFields1.Tformat;
            this.oldFields.Blength = sFields1.Blength;
            this.oldFields.Minlength = sFields1.Minlength;
            this.oldFields.AlgForm = sFields1.AlgForm;
            this.oldFields.Description = sFields1.Description;
            this.oldFields.IdenField = sFields1.IdenField;
            this.oldFields.Property = sFields1.Property;

            MessageFile messList = this.mesList;
            // A null AlgForm becomes "" on the caller's own object before the message list is read
            // for it. The oldFields copy made above still holds null.
            if (sFields1.AlgForm == null)
                sFields1.AlgForm = "";
            messList.Read(sFields1.AlgForm, this.oracleCon1);

            // Positions of matching messages in messList. A -1 marks an unused slot, and the later
            // loop stops at the first -1, so matches fill the array from slot 0 without gaps.
            int[] index = new int[1000];
            this.masRowidMessage = new string[1000];

            for (int g = 0; g < index.Length; g++)
                index[g] = -1;
            int countMes = 0;

            // For each message, Query is split on commas and the part before the first dot of each
            // piece is kept. For example, "A1.X,B2.Y" gives the tokens "A1" and "B2". A message
            // matches when a token equals TBIdentif.Text and its Aform equals TBAlgForm.Text. The
            // break records each message at most once.
            for (int i = 0; i < messList.CountMessage; i++)
            {
                string[] mesFields = new string[1000];
                int put = 1;
                int k = 0;
                StructContMessage tempCont = messList.GetByIndex(i);

                if (tempCont.Query != null)
                {
                    string tempStr = tempCont.Query;
                    foreach (string strtemp in tempStr.Split(new char[] { ',' }))
                        mesFields[k++] = strtemp.Split(new char[] { '.' })[0];
                }

                // mesFields[0] is null only when Query was null, because Split always returns at
                // least one element. Messages whose first token is "" never match.
                if (mesFields[0] != null)
                {
                    put = 0;
                    while (mesFields[put] != null)
                    {
                        if (!mesFields[0].Equals("") &&
                            mesFields[put].Equals(this.TBIdentif.Text) &&
                            messList.GetByIndex(i).Aform.Equals(this.TBAlgForm.Text))
                        {
                            index[countMes++] = i;
                            break;
                        }
                        put++;
                    }
                }
            }

            // The file-type and format tables are read only when at least one message matched.
            if (index[0] != -1)
            {
                int putInMasRowidMessage = 0;
                TypeOfFiles tempTeT = new TypeOfFiles();
                tempTeT.Read(this.oracleCon1);
                FormatDataExchange tempTeF = new FormatDataExchange(this.oracleCon1);
                tempTeF.Read(this.oracleCon1);
                // Each TypeOfFiles entry whose TypeForm equals the message's Aform and whose
                // NameInFormat equals its Ftype adds one row. A message can therefore produce
                // several rows or none. Each row's Rowid is appended in the same step so both
                // lists stay aligned.
                for (int j = 0; index[j] != -1; j++)
                {
                    for (int k = 0; k < tempTeT.Count; k++)
                        if (messList.GetByIndex(index[j]).Aform.Equals(tempTeT.GetByIndex(k).TypeForm) &&
                            messList.GetByIndex(index[j]).Ftype.Equals(tempTeT.GetByIndex(k).NameInFormat))
                        {
                            this.TBPlaces.Items.Add((object)
                                (this.TBPlaces.Text + "Формат: " + tempTeF.GetFormat(tempTeT.GetByIndex(k).Index).Name +
                                 "***EFTP= " + tempTeT.GetByIndex(k).Index.ToString() +
                                 " ---------Файл: " + tempTeT.GetByIndex(k).Name + "***FLTP= " +
                                 tempTeT.GetByIndex(k).NameInFormat + " ----------Сообщение: " +
                                 messList.GetByIndex(index[j]).Name + "***TOFT= " + messList.GetByIndex(index[j]).Aform));
                            this.masRowidMessage[putInMasRowidMessage++] = messList.GetByIndex(index[j]).Rowid;
                        }
                }
            }

            // The drop-down items come from FieldMessageC's format list for the current operation
            // mode, loaded after CBDformat.Text was set above.
            FieldMessageC temp = new FieldMessageC();
            temp.ReadFormatOfField(this.oracleCon1, this.operationMode);
            for (int i = 0; i < temp.CountFFormat; i++)
            {
                this.CBDformat.Items.Add((object)temp.GetFField(i).ToString());
            }
        }

        /// <summary>
        /// Opens the message behind the selected row. Its Rowid comes from masRowidMessage at the
        /// same index.
        /// </summary>
        private void TBPlaces_DoubleClick(object sender, EventArgs e)
        {
            if (this.TBPlaces.SelectedIndex < 0)
                return;

            StructContMessage structCont = new StructContMessage();
            structCont.Rowid = this.masRowidMessage[this.TBPlaces.SelectedIndex];

            int i = 0;
            // If an open MessageEditForm already shows this Rowid, it is brought forward instead
            // of opening a second editor.
            while (i < Application.OpenForms.Count)
            {
                if ((Application.OpenForms[i].Name == "MessageEditForm") &&
                    (structCont.Rowid.Equals(((MessageEditForm)Application.OpenForms[i]).ConMes.Rowid)))
                {
                    Application.OpenForms[i].Activate();
                    break;
                }
                i++;
            }
            // i reaches OpenForms.Count only when the loop finished without a break, meaning no
            // editor matched. The new editor becomes a child of this form's MDI parent and
            // receives a StructContMessage carrying only the Rowid.
            if (i == Application.OpenForms.Count)
            {
                MessageEditForm mesEditF = new MessageEditForm(this.oracleCon1, this.operationMode, this.mesList);
                mesEditF.MdiParent = this.MdiParent;
                mesEditF.Init(structCont);
                mesEditF.ShowForm();
            }
        }

        /// <summary>
        /// Every check below runs even after an earlier one fails, so the user can see several
        /// message boxes in one click. Nothing is saved unless flag stays true.
        /// </summary>
        private void BAdd_Click(object sender, EventArgs e)
        {
            bool flag = true;
            int tempInt = 0;
            this.StrNew = new StrFields();
            FieldMessageC vField = new FieldMessageC();

            this.StrNew.AlgForm = this.TBAlgForm.Text;
            // An empty box means no value: BlengthS is marked null instead of storing 0. Text that
            // is not an integer, such as "12a", fails the check.
            if (!this.TBLength.Text.Equals(""))
            {
                if (!int.TryParse(this.TBLength.Text, out tempInt))
                {
                    MessageBox.Show("Поле длины поля в байтах заполнено неверно.");
                    flag = false;
                }
                else
                    this.StrNew.Blength = int.Parse(this.TBLength.Text);
            }
            else
                this.StrNew.BlengthS.IsNull = true;
            this.StrNew.DataType = this.TBDtype.Text;
            this.StrNew.Description = this.TBName.Text;
            this.StrNew.IdenField = this.TBIdentif.Text;
            if (!this.TBMlength.Text.Equals(""))
            {
                if (!int.TryParse(this.TBMlength.Text, out tempInt))
                {
                    MessageBox.Show("Поле минимальной длины поля в байтах заполнено неверно.");
                    flag = false;
                }
                else
                    this.StrNew.Minlength = int.Parse(this.TBMlength.Text);
            }
            else
                this.StrNew.MinlengthS.IsNull = true;
            this.StrNew.Property = this.TBProperty.Text;
            this.StrNew.Tformat = this.CBDformat.Text;

            if (this.StrNew.AlgForm.Equals(""))
            {
                MessageBox.Show("Введите алгоритм формирования.");
                flag = false;
            }
            if (this.StrNew.IdenField.Equals(""))
            {
                MessageBox.Show("Введите идентификатор поля сообщения.");
                flag = false;
            }

            // Uniqueness check: the database is queried only after the input checks pass. Any
            // existing record with the same AlgForm and IdenField (CountField != 0) blocks the
            // add.
            if (flag)
            {
                vField.Read(this.StrNew.AlgForm, this.StrNew.IdenField, this.oracleCon1);
                if (vField.CountField != 0)
                {
                    flag = false;
                    MessageBox.Show("Измените алгоритм формирования и/или идентификатор.");
                }
            }
            if (flag)
            {
                vField.Add(this.StrNew, this.oracleCon1, this.operationMode);
                this.isChange = 1;
                this.Close();
            }
        }

        /// <summary>
        /// Parses and checks the boxes exactly as BAdd_Click does. Instead of a uniqueness check,
        /// it requires the key pair to equal the values loaded by Init.
        /// </summary>
        private void BUpdate_Click(object sender, EventArgs e)
        {
            bool flag = true;
            int tempInt = 0;
            this.StrNew = new StrFields();
            FieldMessageC vField = new FieldMessageC();

            this.StrNew.AlgForm = this.TBAlgForm.Text;
            if (!this.TBLength.Text.Equals(""))
            {
                if (!int.TryParse(this.TBLength.Text, out tempInt))
                {
                    MessageBox.Show("Поле длины поля в байтах заполнено неверно.");
                    flag = false;
                }
                else
                    this.StrNew.Blength = int.Parse(this.TBLength.Text);
            }
            else
                this.StrNew.BlengthS.IsNull = true;
            this.StrNew.DataType = this.TBDtype.Text;
            this.StrNew.Description = this.TBName.Text;
            this.StrNew.IdenField = this.TBIdentif.Text;
            if (!this.TBMlength.Text.Equals(""))
            {
                if (!int.TryParse(this.TBMlength.Text, out tempInt))
                {
                    MessageBox.Show("Поле минимальной длины поля в байтах заполнено неверно.");
                    flag = false;
                }
                else
                    this.StrNew.Minlength = int.Parse(this.TBMlength.Text);
            }
            else
                this.StrNew.MinlengthS.IsNull = true;
            this.StrNew.Property = this.TBProperty.Text;
            this.StrNew.Tformat = this.CBDformat.Text;

            if (this.StrNew.AlgForm.Equals(""))
            {
                MessageBox.Show("Введите алгоритм формирования.");
                flag = false;
            }
            if (this.StrNew.IdenField.Equals(""))
            {
                MessageBox.Show("Введите идентификатор поля сообщения.");
                flag = false;
            }
            // If either key box differs from oldFields, nothing is saved and both boxes are put
            // back. For example, if the loaded AlgForm was "1" and the user typed "2", the box
            // returns to "1".
            if ((!this.StrNew.AlgForm.Equals(this.oldFields.AlgForm)) ||
                (!this.StrNew.IdenField.Equals(this.oldFields.IdenField)))
            {
                MessageBox.Show("Поля 'Алгоритм формирования' и 'Идентификатор поля' недоступны для изменения.");
                flag = false;
                this.TBAlgForm.Text = this.oldFields.AlgForm;
                this.TBIdentif.Text = this.oldFields.IdenField;
            }
            if (flag)
            {
                // Redact receives the full StrNew. The record it changes is the one with the
                // unchanged key pair checked above.
                vField.Redact(this.StrNew, this.oracleCon1, this.operationMode);
                this.isChange = 2;
                this.Close();
            }
        }

        /// <summary>
        /// Builds StrNew without the length fields. Only the two key boxes must be non-empty for
        /// the delete to run.
        /// </summary>
        private void BDelete_Click(object sender, EventArgs e)
        {
            FieldMessageC vField = new FieldMessageC();
            this.StrNew = new StrFields();

            this.StrNew.AlgForm = this.TBAlgForm.Text;
            this.StrNew.DataType = this.TBDtype.Text;
            this.StrNew.Description = this.TBName.Text;
            this.StrNew.IdenField = this.TBIdentif.Text;
            this.StrNew.Property = this.TBProperty.Text;
            this.StrNew.Tformat = this.CBDformat.Text;

            if (this.StrNew.AlgForm.Equals(""))
                MessageBox.Show("Введите алгоритм формирования.");
            if (this.StrNew.IdenField.Equals(""))
                MessageBox.Show("Введите идентификатор поля сообщения.");

            if (!this.StrNew.AlgForm.Equals("") && !this.StrNew.IdenField.Equals(""))
            {
                vField.Delete(this.StrNew, this.oracleCon1, this.operationMode);
                this.isChange = 3;
                this.Close();
            }
        }

        /// <summary>
        /// Layout of the controls. MaxLength limits typed input: algorithm 1 character, identifier
        /// 5, data type 4, properties 10, name 250, format 20. Text set from code, as in Init, is
        /// not limited this way.
        /// </summary>
        private void InitializeComponent()
        {
            this.TBAlgForm = new TextBox();
            this.TBLength = new TextBox();
            this.TBIdentif = new TextBox();
            this.TBMlength = new TextBox();
            this.TBName = new TextBox();
            this.label1 = new Label();
            this.label2 = new Label();
            this.label3 = new Label();
            this.label4 = new Label();
            this.label5 = new Label();
            this.label6 = new Label();
            this.label7 = new Label();
            this.TBProperty = new TextBox();
            this.TBDtype = new TextBox();
            this.label8 = new Label();
            this.label9 = new Label();
            this.BAdd = new Button();
            this.BUpdate = new Button();
            this.BDelete = new Button();
            this.TBPlaces = new ListBox();
            this.CBDformat = new ComboBox();
            this.SuspendLayout();
            this.TBAlgForm.Location = new Point(0x1fa, 0x26);
            this.TBAlgForm.MaxLength = 1;
            this.TBAlgForm.Name = "TBAlgForm";
            this.TBAlgForm.Size = new Size(100, 20);
            this.TBAlgForm.TabIndex = 0;
            this.TBLength.Location = new Point(0x83, 0x40);
            this.TBLength.Name = "TBLength";
            this.TBLength.Size = new Size(100, 20);
            this.TBLength.TabIndex = 2;
            this.TBIdentif.Location = new Point(0x83, 0x26);
            this.TBIdentif.MaxLength = 5;
            this.TBIdentif.Name = "TBIdentif";
            this.TBIdentif.Size = new Size(100, 20);
            this.TBIdentif.TabIndex = 3;
            this.TBMlength.Location = new Point(0x1fa, 0x40);
            this.TBMlength.Name = "TBMlength";
            this.TBMlength.Size = new Size(100, 20);
            this.TBMlength.TabIndex = 4;
            this.TBName.Location = new Point(0x83, 12);
            this.TBName.MaxLength = 250;
            this.TBName.Name = "TBName";
            this.TBName.Size = new Size(0x1db, 20);
            this.TBName.TabIndex = 5;
            this.label1.AutoSize = true;
            this.label1.Location = new Point(0x159, 0x5d);
            this.label1.Name = "label1";
            this.label1.Size = new Size(0x59, 13);
            this.label1.TabIndex = 6;
            this.label1.Text = "Формат данных";
            this.label2.AutoSize = true;
            this.label2.Location = new Point(0x137, 0x43);
            this.label2.Name = "label2";
            this.label2.Size = new Size(0xb8, 13);
            this.label2.TabIndex = 7;
            this.label2.Text = "Минимальная длина поля в байтах";
            this.label3.AutoSize = true;
            this.label3.Location = new Point(12, 15);
            this.label3.Name = "label3";
            this.label3.Size = new Size(0x54, 13);
            this.label3.TabIndex = 8;
            this.label3.Text = "Название поля";
            this.label4.AutoSize = true;
            this.label4.Location = new Point(360, 0x29);
            this.label4.Name = "label4";
            this.label4.Size = new Size(0x87, 13);
            this.label4.TabIndex = 9;
            this.label4.Text = "Алгоритм формирования";
            this.label5.AutoSize = true;
            this.label5.Location = new Point(12, 0x29);
            this.label5.Name = "label5";
            this.label5.Size = new Size(0x72, 13);
            this.label5.TabIndex = 10;
            this.label5.Text = "Идентификатор поля";
            this.label6.AutoSize = true;
            this.label6.Location = new Point(0x3b, 0x5d);
            this.label6.Name = "label6";
            this.label6.Size = new Size(0x42, 13);
            this.label6.TabIndex = 11;
            this.label6.Text = "Тип данных";
            this.label7.AutoSize = true;
            this.label7.Location = new Point(12, 0x43);
            this.label7.Name = "label7";
            this.label7.Size = new Size(0x71, 13);
            this.label7.TabIndex = 12;
            this.label7.Text = "Длина поля в байтах";
            this.TBProperty.Location = new Point(0x83, 0x74);
            this.TBProperty.MaxLength = 10;
            this.TBProperty.Name = "TBProperty";
            this.TBProperty.Size = new Size(100, 20);
            this.TBProperty.TabIndex = 13;
            this.TBDtype.Location = new Point(0x83, 0x5a);
            this.TBDtype.MaxLength = 4;
            this.TBDtype.Name = "TBDtype";
            this.TBDtype.Size = new Size(100, 20);
            this.TBDtype.TabIndex = 14;
            this.label8.AutoSize = true;
            this.label8.Location = new Point(12, 0x77);
            this.label8.Name = "label8";
            this.label8.Size = new Size(0x52, 13);
            this.label8.TabIndex = 15;
            this.label8.Text = "Свойства поля";
            this.label9.AutoSize = true;
            this.label9.Location = new Point(12, 0x90);
            this.label9.Name = "label9";
            this.label9.Size = new Size(0x93, 13);
            this.label9.TabIndex = 0x11;
            this.label9.Text = "Места использования поля";
            this.BAdd.Location = new Point(12, 0x193);
            this.BAdd.Name = "BAdd";
            this.BAdd.Size = new Size(0xbc, 0x17);
            this.BAdd.TabIndex = 0x12;
            this.BAdd.Text = "Добавить";
            this.BAdd.UseVisualStyleBackColor = true;
            this.BAdd.Click += new EventHandler(this.BAdd_Click);
            this.BUpdate.Location = new Point(0xce, 0x193);
            this.BUpdate.Name = "BUpdate";
            this.BUpdate.Size = new Size(0xc2, 0x17);
            this.BUpdate.TabIndex = 0x13;
            this.BUpdate.Text = "Изменить";
            this.BUpdate.UseVisualStyleBackColor = true;
            this.BUpdate.Click += new EventHandler(this.BUpdate_Click);
            this.BDelete.Location = new Point(0x196, 0x193);
            this.BDelete.Name = "BDelete";
            this.BDelete.Size = new Size(200, 0x17);
            this.BDelete.TabIndex = 20;
            this.BDelete.Text = "Удалить";
            this.BDelete.UseVisualStyleBackColor = true;
            this.BDelete.Click += new EventHandler(this.BDelete_Click);
            this.TBPlaces.FormattingEnabled = true;
            this.TBPlaces.HorizontalScrollbar = true;
            this.TBPlaces.Location = new Point(12, 160);
            this.TBPlaces.Name = "TBPlaces";
            this.TBPlaces.Size = new Size(0x252, 0xee);
            this.TBPlaces.TabIndex = 0x16;
            this.CBDformat.FormattingEnabled = true;
            this.CBDformat.Location = new Point(440, 90);
            this.CBDformat.MaxLength = 20;
            this.CBDformat.Name = "CBDformat";
            this.CBDformat.Size = new Size(0xa6, 0x15);
            this.CBDformat.TabIndex = 0x17;
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(0x26d, 0x1b7);
            this.Controls.Add(this.CBDformat);
            this.Controls.Add(this.TBPlaces);
            this.Controls.Add(this.BDelete);
            this.Controls.Add(this.BUpdate);
            this.Controls.Add(this.BAdd);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.TBDtype);
            this.Controls.Add(this.TBProperty);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.TBName);
            this.Controls.Add(this.TBMlength);
            this.Controls.Add(this.TBIdentif);
            this.Controls.Add(this.TBLength);
            this.Controls.Add(this.TBAlgForm);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "FieldsRedactForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Форма операций с полями сообщений";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
