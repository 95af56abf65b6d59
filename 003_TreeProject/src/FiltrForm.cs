/*
 * Lets the user pick a file format and a file type from two combo boxes, each list starting with a
 * blank entry, and once OK is pressed exposes the chosen entries' Index values and a file type
 * name. The two check boxes decide which combo drives the other: with checkBox1 ticked, choosing a
 * format narrows the type list to entries with the same Index, and with checkBox2 ticked the
 * chosen type narrows the format list. masIndFormat and masIndFile map each combo position back to
 * an Index and are rebuilt whenever a list is refilled. The constructor must run first, since it
 * reads Files over the connection and fills both lists before any handler is attached.
 */
namespace TreeProject
{
    using System;
    using System.Windows.Forms;
    using QUARATOR.Controls;
    using QUARATOR.CYDALIX;

    /// <summary>
    /// Callers read CurForNumberFormat, CurForNumberFile and CurForTypeFile after the dialog
    /// closes; button1_Click is the step that turns the final combo selections into those values.
    /// </summary>
    public class FiltrForm : RForm
    {
        // Переменные Форм
        private ComboBox comboBox1;
        private ComboBox comboBox2;
        private Label label1;
        private Label label2;
        private CheckBox checkBox1;
        private Button button1;
        private CheckBox checkBox2;
        // Переменные, относящиеся к соединению и данным
        protected CYDALIXConnection oracleCon1;// Объект подключения к БД
        private string curForStritFormat;   // Строка с названием выбранного формата 
        private string curForStritFile;     // Строка с названием выбранного типа файла
        private string curForTypeFile;      // Строка с названием вида файла
        private int curForNumberFormat;     // Номер формата 
        private int curForNumberFile;       // Номер типа файла
        /// <summary>
        /// Slot k holds the Index of the entry shown at combo position k; slot 0 belongs to the
        /// blank entry and is never written, so it stays 0, and with 1000 slots a list can hold at
        /// most 999 real entries.
        /// </summary>
        private int[] masIndFormat;       // Массив с номерами формата
        private int[] masIndFile;         // Массив с номерами типа файла
        private TypeOfFiles Files;          // Класс со списком типов файлов
        private FormatDataExchange FormatsF;// Класс со списком форматов
        private System.ComponentModel.IContainer components = null;
         
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Инициализация компонент формы
        /// </summary>
        private void InitializeComponent()
        {
            this.comboBox1 = new System.Windows.Forms.ComboBox();
            this.comboBox2 = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.button1 = new System.Windows.Forms.Button();
            this.checkBox2 = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // comboBox1
            // 
            this.comboBox1.FormattingEnabled = true;
            this.comboBox1.Location = new System.Drawing.Point(158, 12);
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.Size = new System.Drawing.Size(432, 21);
            this.comboBox1.TabIndex = 0;
            // 
            // comboBox2
            // 
            this.comboBox2.FormattingEnabled = true;
            this.comboBox2.Location = new System.Drawing.Point(158, 53);
            this.comboBox2.Name = "comboBox2";
            this.comboBox2.Size = new System.Drawing.Size(432, 21);
            this.comboBox2.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(23, 15);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(98, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Форматы файлов";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(23, 56);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(75, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "Типы файлов";
            // 
            // checkBox1
            // 
            this.checkBox1.AutoSize = true;
            this.checkBox1.Location = new System.Drawing.Point(137, 16);
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.Size = new System.Drawing.Size(15, 14);
            this.checkBox1.TabIndex = 4;
            this.checkBox1.UseVisualStyleBackColor = true;
            this.checkBox1.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(316, 89);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(102, 23);
            this.button1.TabIndex = 5;
            this.button1.Text = "ОК";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // checkBox2
            // 
            this.checkBox2.AutoSize = true;
            this.checkBox2.Location = new System.Drawing.Point(137, 56);
            this.checkBox2.Name = "checkBox2";
            this.checkBox2.Size = new System.Drawing.Size(15, 14);
            this.checkBox2.TabIndex = 6;
            this.checkBox2.UseVisualStyleBackColor = true;
            this.checkBox2.CheckedChanged += new System.EventHandler(this.checkBox2_CheckedChanged_1);
            // 
            // FiltrForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(622, 121);
            this.Controls.Add(this.checkBox2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.checkBox1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.comboBox2);
            this.Controls.Add(this.comboBox1);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "FiltrForm";
            this.Text = "Введите условие выборки";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Номер выбранного формата
        /// </summary>
        public int CurForNumberFormat
        {
            // Holds the format's Index taken from masIndFormat, not its combo position; choosing
            // the blank entry gives 0.
            get { return this.curForNumberFormat; }
        }

        /// <summary>
        /// Номер выбранного вида файла
        /// </summary>
        public int CurForNumberFile
        {
            // Normally an Index from masIndFile; newMethodFile briefly stores a combo position
            // here while it filters.
            get { return this.curForNumberFile; }
        }

        /// <summary>
        /// Тип файла
        /// </summary>
        public string CurForTypeFile
        {
            // Stays null until OK is pressed with a type selected, since only button1_Click
            // assigns it.
            get { return this.curForTypeFile; }
        }

        /// <summary>
        /// Инициализация переменных класса
        /// newFormat1 - класс со списком форматов
        /// newTypeOfFile1 - класс со списком типов файлов
        /// </summary>
        /// <param name="newFormat1"></param>
        /// <param name="newTypeOfFile1"></param>
        /// <param name="oracleCon"></param>
        public FiltrForm(FormatDataExchange newFormat1, TypeOfFiles newTypeOfFile1, CYDALIXConnection oracleCon)
        {
            this.oracleCon1 = oracleCon;
            // Инициализируем форму
            this.InitializeComponent(); 
            Files = newTypeOfFile1;
            FormatsF = newFormat1;
            // Only the type list is loaded here; FormatsF is used with whatever entries the caller
            // already put in it.
            Files.Read(this.oracleCon1);
    
            // Position 0 of each combo is a blank entry meaning no filter, so real entries start
            // at position 1 and the loops below write map slot i+1 (or i when counting from 1).
            comboBox1.Items.Add("");
            comboBox2.Items.Add("");
            masIndFile = new int[1000];
            masIndFormat = new int[1000];

            // Example: if the second file type has Index 12, it is shown at position 2 and
            // masIndFile[2] becomes 12.
            for (int i = 0; i < Files.Count; i++)
            {
                StructTypeOfFile stty = new StructTypeOfFile();
                stty = Files.GetByIndex(i);
                masIndFile[i + 1] = Files.GetByIndex(i).Index;
                comboBox2.Items.Insert(i + 1, stty.Name.ToString());
            }
            for (int i = 1; i <= FormatsF.Count; i++)
            {
                StructFormatsOfFile stfr = new StructFormatsOfFile();
                stfr = FormatsF.GetByIndex(i - 1);
                masIndFormat[i] = stfr.Index;
                comboBox1.Items.Insert(i, stfr.Name.ToString());
            }
            
            // The handlers are attached only after both lists and both maps are filled, so the
            // first time they run every visible entry already has its map slot set.
            this.comboBox1.TextChanged += new System.EventHandler(this.newMethodFormat);
            this.comboBox2.TextChanged += new System.EventHandler(this.newMethodFile);
        }  

        /// <summary>
        /// Обработка действий в комбо боксе "Форматы файлов"
        /// </summary>
        private void newMethodFormat(object sender, EventArgs e)
        {
            // With checkBox1 ticked the format combo drives the type combo; otherwise only the
            // chosen format's Index and text are recorded.
            if (checkBox1.Checked == true)
            {
                int[] heh = new int[1000];
                int count = 1;
                curForStritFormat = this.comboBox1.Text;
                // Choosing the blank entry at position 0 gives Index 0 from the unwritten slot 0
                // and empty text, so the else branch below restores the full type list.
                if (this.comboBox1.SelectedIndex != -1)
                    curForNumberFormat = masIndFormat[this.comboBox1.SelectedIndex];

                // Typed text that matches no entry leaves SelectedIndex at -1; the text is then
                // treated as empty so the type list is reset instead of filtered.
                if (this.comboBox1.SelectedIndex == -1) 
                     curForStritFormat = "";

                if (curForStritFormat != "")
                {
                    comboBox2.Items.Clear();
                    comboBox2.Items.Insert(0, "") ;
                    for (int i = 0; i < Files.Count; i++)
                    {
                        // A type entry is kept when its Index equals the chosen format's Index;
                        // e.g. a format with Index 7 keeps every type with Index 7, and their
                        // Indexes go into heh[1], heh[2] and so on in list order.
                        if (Files.GetByIndex(i).Index.Equals(masIndFormat[this.comboBox1.SelectedIndex]))
                        {
                            StructTypeOfFile stty = new StructTypeOfFile();
                            stty = Files.GetByIndex(i);
                            comboBox2.Items.Add(stty.Name.ToString());
                            heh[count++] = Files.GetByIndex(i).Index;
                        }
                    }
                    // The new array replaces the map as a whole, so slots past the last filtered
                    // entry read 0.
                    masIndFile = heh;
                }
                else
                {
                    comboBox2.Items.Clear();
                    comboBox2.Items.Insert(0, "");
                    // Refills the full list into the current map array, overwriting slots 1 to
                    // Files.Count in place.
                    for (int i = 0; i < Files.Count; i++)
                    {
                        StructTypeOfFile stty = new StructTypeOfFile();
                        stty = Files.GetByIndex(i);
                        masIndFile[i + 1] = Files.GetByIndex(i).Index;
                        comboBox2.Items.Insert(i + 1, stty.Name.ToString());
                    }
                }
            }
            else
            {
                if (this.comboBox1.SelectedIndex != -1)
                {
                    curForNumberFormat = masIndFormat[this.comboBox1.SelectedIndex];
                    curForStritFormat = this.comboBox1.Text;
                }
            }
 
        }

        /// <summary>
        /// Обработка действий в комбо боксе "Типы файлов"
        /// </summary>
        private void newMethodFile(object sender, EventArgs e)
        {
            // Mirror of newMethodFormat for checkBox2: the chosen type narrows the format combo.
            if (checkBox2.Checked == true)
            {
                curForStritFile = this.comboBox2.Text;
                // At this point curForNumberFile holds the combo position, not an Index; the
                // filtering branch turns it into an Index at its end, while the empty-text branch
                // leaves the position in place.
                curForNumberFile = this.comboBox2.SelectedIndex;

                if (this.comboBox2.SelectedIndex == -1)
                     curForStritFile = "";

                if (curForStritFile != "")
                {
                    int[] heh = new int[1000];
                    int count = 1;
                    comboBox1.Items.Clear();
                    comboBox1.Items.Insert(0, "");
                    for (int i = 0; i < FormatsF.Count; i++)
                    {
                        // Each pass puts comboBox2's selection back to the saved position before
                        // that selection is used to index masIndFile.
                        comboBox2.SelectedIndex = this.curForNumberFile;
                        // A format is kept when its Index equals the Index of the chosen type.
                        if (FormatsF.GetByIndex(i).Index.Equals(masIndFile[comboBox2.SelectedIndex]))
                        {
                            StructFormatsOfFile stfr = new StructFormatsOfFile();
                            stfr = FormatsF.GetByIndex(i);
                            comboBox1.Items.Add(stfr.Name.ToString());
                            heh[count++] = FormatsF.GetByIndex(i).Index;
                        }
                    }
                    // Converts the saved position into the type's Index, e.g. position 2 with
                    // masIndFile[2] = 12 gives 12.
                    curForNumberFile = masIndFile[comboBox2.SelectedIndex];
                    masIndFormat = heh;
                }
                else
                {
                    comboBox1.Items.Clear();
                    comboBox1.Items.Insert(0, "");
                    for (int i = 1; i <= FormatsF.Count; i++)
                    {
                        StructFormatsOfFile stfr = new StructFormatsOfFile();
                        stfr = FormatsF.GetByIndex(i - 1);
                        masIndFormat[i] = stfr.Index;
                        comboBox1.Items.Insert(i, stfr.Name.ToString());
                    }
                }
            }
            else
            {
                if (this.comboBox2.SelectedIndex != -1)
                {
                    curForNumberFile = masIndFile[comboBox2.SelectedIndex];
                    curForStritFile = this.comboBox2.Text;
                }
            }
        }

        /// <summary>
        /// Обработка события для checkbox1
        /// </summary>
        private void checkBox1_CheckedChanged(object sender, EventArgs e)
        {
            // Focused tells a change made by the user on this box apart from one made in code by
            // the other box's handler, so the boxes do not keep flipping each other; when the
            // user's change leaves both boxes equal, the other one is flipped, e.g. unticking
            // checkBox1 while checkBox2 is unticked ticks checkBox2. That flip runs checkBox2's
            // handler at once, before the lines below, and that handler rebuilds comboBox1's
            // items.
            if ((checkBox1.Focused == true) && (checkBox1.Checked == checkBox2.Checked))
            {
                checkBox2.Checked = !(checkBox2.Checked);
                if (this.comboBox1.SelectedIndex != -1)
                {
                    curForNumberFormat = masIndFormat[this.comboBox1.SelectedIndex];
                    curForStritFormat = this.comboBox1.Text;
                }
            }

            // Ticking the box resets the format list to every entry, then narrows the type list by
            // the last recorded format, if there is one.
            if (checkBox1.Checked == true)
            {
                comboBox1.Items.Clear();
                comboBox1.Items.Insert(0, "");

                // Here position i holds format i-1.
                for (int i = 1; i <= FormatsF.Count; i++)
                {
                    StructFormatsOfFile stfr = new StructFormatsOfFile();
                    stfr = FormatsF.GetByIndex(i - 1);
                    masIndFormat[i] = stfr.Index;
                    comboBox1.Items.Insert(i, stfr.Name.ToString());
                }

                if (!string.IsNullOrEmpty(curForStritFormat))
                {
                    int[] heh = new int[1000];
                    int count = 1;
                    comboBox2.Items.Clear();
                    comboBox2.Items.Insert(0, "");

                    for (int i = 0; i < Files.Count; i++)
                    {
                        // Filters by the stored curForNumberFormat instead of the current
                        // selection, because comboBox1 was just cleared and refilled.
                        if (Files.GetByIndex(i).Index.Equals(curForNumberFormat))
                        {
                            StructTypeOfFile stty = new StructTypeOfFile();
                            stty = Files.GetByIndex(i);
                            comboBox2.Items.Add(stty.Name.ToString());
                            heh[count++] = Files.GetByIndex(i).Index;
                        }
                    }
                    masIndFile = heh;
                }
                else
                {
                    comboBox2.Items.Clear();
                    comboBox2.Items.Insert(0, "");

                    for (int i = 0; i < Files.Count; i++)
                    {
                        StructTypeOfFile stty = new StructTypeOfFile();
                        stty = Files.GetByIndex(i);
                        masIndFile[i + 1] = Files.GetByIndex(i).Index;
                        comboBox2.Items.Insert(i + 1, stty.Name.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Обработка события для checkbox2
        /// </summary>
        private void checkBox2_CheckedChanged_1(object sender, EventArgs e)
        {
            // Same pairing rule as in checkBox1_CheckedChanged, seen from checkBox2.
            if ((checkBox2.Focused == true) && (checkBox2.Checked == checkBox1.Checked))
            {
                checkBox1.Checked = !(checkBox1.Checked);
                if (this.comboBox2.SelectedIndex != -1)
                {
                    curForNumberFile = masIndFile[comboBox2.SelectedIndex];
                    curForStritFile = this.comboBox2.Text;
                }
            }

            // Ticking the box restores the full type list and its map.
            if (checkBox2.Checked == true)
            {
                comboBox2.Items.Clear();
                comboBox2.Items.Insert(0, "");

                for (int i = 0; i < Files.Count; i++)
                {
                    StructTypeOfFile stty = new StructTypeOfFile();
                    stty = Files.GetByIndex(i);
                    masIndFile[i + 1] = Files.GetByIndex(i).Index;
                    comboBox2.Items.Insert(i + 1, stty.Name.ToString());
                }
            }

            // This step runs whether the box was ticked or unticked: with a recorded type text,
            // the format list is narrowed to entries whose Index equals curForNumberFile;
            // otherwise every format is listed again.
            if (!string.IsNullOrEmpty(curForStritFile))
            {
                int[] heh = new int[1000];
                int count = 1;
                comboBox1.Items.Clear();
                comboBox1.Items.Insert(0, "");

                for (int i = 0; i < FormatsF.Count; i++)
                {
                    if (FormatsF.GetByIndex(i).Index.Equals(curForNumberFile))
                    {
                        StructFormatsOfFile stfr = new StructFormatsOfFile();
                        stfr = FormatsF.GetByIndex(i);
                        comboBox1.Items.Add(stfr.Name.ToString());
                        heh[count++] = FormatsF.GetByIndex(i).Index;
                    }
                }
                masIndFormat = heh; 
            }
            else
            {
                comboBox1.Items.Clear();
                comboBox1.Items.Insert(0, "");

                for (int i = 1; i <= FormatsF.Count; i++)
                {
                    StructFormatsOfFile stfr = new StructFormatsOfFile();
                    stfr = FormatsF.GetByIndex(i - 1);
                    masIndFormat[i] = stfr.Index;
                    comboBox1.Items.Insert(i, stfr.Name.ToString());
                } 
            }
        }

        /// <summary>
        /// Закрытие формы, переносятся значения выбранного типа файла и формата
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            // Final selections are converted from combo positions to Index values through the
            // maps, so picking the blank entry yields 0; with nothing selected, the value last
            // recorded by the handlers is kept.
            if (this.comboBox1.SelectedIndex != -1)
            {
                curForNumberFormat = masIndFormat[this.comboBox1.SelectedIndex];
            }

            if (this.comboBox2.SelectedIndex != -1)
            {
                curForNumberFile = masIndFile[this.comboBox2.SelectedIndex];
                // The name is looked up by the chosen type's Index together with curForStritFile,
                // the type text last recorded by newMethodFile or checkBox2_CheckedChanged_1,
                // which is still null if neither recorded one.
                curForTypeFile = Files.GetFileType(curForNumberFile, curForStritFile).NameInFormat;
            }
            // The chosen values stay readable through the public properties after the form closes.
            this.Close();
        }

    }
}
