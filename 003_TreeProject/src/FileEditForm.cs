/*
 * Edits an existing file type by reusing the controls of the add form it inherits from. The
 * constructor fills the combo boxes and wires handlers. InitForm must then be called with a format
 * number and a name-in-format: it loads the main and additional records through TOFs and decodes
 * their packed query string, feature characters and bit flags into the controls. The OK handler
 * button1_Click encodes the controls back into those same layouts and checks the numeric fields
 * and name uniqueness. Only when the save is allowed does it write the pending query inserts,
 * edits and deletes, call TOFs.Redact and close with flagOk set.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using QUARATOR.RBase;

namespace TreeProject
{
  /// <summary>
  /// Form for change the type file
  /// </summary>
  public class FileEditForm : TreeProject.FileAddForm
  {
    /// <summary>
    /// Designer container. It is disposed with the form, and only when Dispose runs with disposing
    /// true.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Method for release memory
    /// </summary>
    /// <param name="disposing"></param>
    protected override void Dispose( bool disposing )
    {
      // Owned components are released only on an explicit dispose, not from a finalizer. The base
      // form is always disposed afterwards.
      if( disposing )
      {
        if( components != null )
        {
          components.Dispose();
        }
      }
      base.Dispose( disposing );
    }

    /// <summary>
    /// Required method for Designer support - do not change
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.tabPage5.SuspendLayout();
        this.groupBox1.SuspendLayout();
        this.tabPage3.SuspendLayout();
        this.groupBox2.SuspendLayout();
        this.tabPage2.SuspendLayout();
        this.groupBox3.SuspendLayout();
        this.tabPage1.SuspendLayout();
        this.tabControl1.SuspendLayout();
        this.SuspendLayout();
        // 
        // FileEditForm
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(748, 285);
        this.MaximizeBox = false;
        this.Name = "FileEditForm";
        this.Text = "Форма изменения типа файла";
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
        this.ResumeLayout(false);

    }
      

    /// <summary>
    /// Sets up an edit form before any record is loaded. flagOk starts false, so a form closed
    /// without a successful save reports no change. opMode becomes operationMode, which in
    /// button1_Click lifts two limits: the rule that only query numbers of 500 and up are written,
    /// and the rule that only formats with Index above 80 may be changed.
    /// </summary>
    public FileEditForm(TypeOfFiles typesOfFiles, FormatDataExchange FormatF, QUARATOR.CYDALIX.CYDALIXConnection oracleCon,bool opMode)
    {
            flagOk = false;
            maxUserNumber = 0;
            operationMode = opMode;
            this.Text = "Форма изменения типа файла";
            TOFs = typesOfFiles;
            FormatsF = FormatF;
            oracleCon1 = oracleCon;
            // Заполняем ComboBox классификации файлов
            CBClassFunc.Items.Add("Авторизационный");
            // The order of these items must match the letter switches: position 0 to 4 maps to A,
            // B, C, K and P in button1_Click. InitForm sets them back by text, and the item at
            // position 3 is the one that enables the converter fields.
            CBClassFunc.Items.Add("Внутрибанковский");
            CBClassFunc.Items.Add("Клиринговый");
            CBClassFunc.Items.Add("Конвертор");
            CBClassFunc.Items.Add("Персонализационный");
            // Заполняем ComboBox графу код состояние при выводе	
            CBCodePutMes.Items.Add("");
            // The blank item is at position 0. On save, position 0 stores 0 as a real value, while
            // no selection at all stores null.
            CBCodePutMes.Items.Add("1");
            CBCodePutMes.Items.Add("2");

            // masIndFormat maps a CBFormat position to a format Index. Slot 0 belongs to the blank
            // item and stays 0, which leaves room for 999 formats. masStrQuery holds the query
            // text for each CBNumbersOfQuery position. masNewQuery is a zero-terminated list of
            // newly added query numbers that the save step reads.
            masIndFormat = new int[1000];
            masStrQuery = new string[100];
            masNewQuery = new int[100];
            countNewQuery = 0;
            
            // Заполняем ComboBox форматов
            CBFormat.Items.Insert(0, "");
            // Example: for two formats with Index 5 and 12, the items become "", name of 5 and
            // name of 12, with masIndFormat[1] = 5 and masIndFormat[2] = 12. button1_Click reads
            // masIndFormat[CBFormat.SelectedIndex] to get the Index back.
            for (int i = 0; i < FormatsF.Count; i++)
            {
                StructFormatsOfFile tempFormats = new StructFormatsOfFile();
                tempFormats = FormatsF.GetByIndex(i);
                masIndFormat[i + 1] = tempFormats.Index;
                CBFormat.Items.Insert(i + 1, tempFormats.Name.ToString());
            }
            
            //Анализ событий для Выходного файла
            
            this.BAddNumbeQuery.Click += new System.EventHandler(this.OnBAddNumberQuery_Click);

            this.TBQueryFForm.TextChanged += new EventHandler(TBQueryFForm_TextChanged);
            this.CBNumbersOfQuery.SelectedIndexChanged += new EventHandler(this.CBNumbersOfQuery_SelectedIndexChanged);
            this.CBNumbersOfQuery.TextChanged += new EventHandler(this.CBNumbersOfQuery_TextChanged);
            
                        

            // Stored as one character: position 0 to 4 is written as '1', '9', '2', '3' or '5'.
            // InitForm maps '1', '9', '2' and '3' explicitly and sends any other character, '5'
            // included, to the last item.
            CBTypeCounter.Items.Add("Ежедневно сбрасывающийся");
            CBTypeCounter.Items.Add("Циклический счётчик 1-9");
            CBTypeCounter.Items.Add("Циклический счётчик 1-99");
            CBTypeCounter.Items.Add("Циклический счётчик 1-599");
            CBTypeCounter.Items.Add("Циклический счётчик 1-999");
            
            // Only single digits are offered, so the length always takes exactly one character in
            // the feature string.
            CBLengthIM.Items.Add("1");
            CBLengthIM.Items.Add("2");
            CBLengthIM.Items.Add("3");
            CBLengthIM.Items.Add("4");
            CBLengthIM.Items.Add("5");
            CBLengthIM.Items.Add("6");
            CBLengthIM.Items.Add("7");
            CBLengthIM.Items.Add("8");
            CBLengthIM.Items.Add("9");
            
            // The order matches the save codes 'A', 'O' and 'E' for positions 0, 1 and 2.
            CBCoding.Items.Add("ANSI");
            CBCoding.Items.Add("OEM");
            CBCoding.Items.Add("EBCDIC");
            
            // Defaults for a new entry. InitForm clears both groups before decoding, so a loaded
            // record decides them alone.
            RBBorder1.Checked=true;
            CHBSaveRowBack.Checked=true;

            CHBDeleteRowBack.CheckedChanged+=new EventHandler(ChangeCheck1);
            CHBSaveRowBack.CheckedChanged+=new EventHandler(ChangeCheck2);
                       
            //Анализ событий для входного файла
            
            CBWayFormFields.Items.Add("Формирование процедурой");            
            // Positions 0 to 6 are saved as the codes -1, 0, 1, 9, 32, 59 and 94, and InitForm
            // maps the codes back to the same positions. The last four are the character codes of
            // tab, space, ';' and '^'. The value -1 (first item) also makes the save leave the
            // feature string empty.
            CBWayFormFields.Items.Add("Позиционно");
            CBWayFormFields.Items.Add("По битовой маске");
            CBWayFormFields.Items.Add("Поля разделяются разделителем с кодом 9");
            CBWayFormFields.Items.Add("Поля разделяются разделителем с кодом 32");
            CBWayFormFields.Items.Add("Поля разделяются разделителем ;");
            CBWayFormFields.Items.Add("Поля разделяются разделителем ^");           
            // Проверка событий для Конвертора 
            //Добавляем поле Директории
            CBDirOut.Items.Add("DirEXTSYS");
            // Whatever text the combo holds is stored as the directory, so a typed value not in
            // this list is saved as typed.
            CBDirOut.Items.Add("DirJPID");
            CBDirOut.Items.Add("DirMAIL");
            CBDirOut.Items.Add("DirMAILBANK");
            CBDirOut.Items.Add("DirMAIL_SOURCE");
            CBDirOut.Items.Add("DirPAY_IN");
            CBDirOut.Items.Add("DirPAY_OUT");
                        
            //Проверка событий для Кнопок

            this.BAddToMask.Click+=new System.EventHandler(BAddToMask_Click);
                  
            
            //Проверка событий для других полей
            this.CBWayFormFields.TextChanged += new System.EventHandler(this.CBWayFormFields_TextChanged);
            // TBCodeR is used only when CBWayFormFields is empty. Its integer is then stored as
            // the field formation code.
            this.TBCodeR.TextChanged += new System.EventHandler(this.TBCodeR_TextChanged);
            this.TBCodeR.Visible=true;
            this.LCodeR.Visible=true;
            this.CBClassFunc.SelectedIndexChanged+=new System.EventHandler(this.CBClassFunc_SelectedIndexChanged);
             
            // The converter name boxes and option boxes start disabled. InitForm fills them only
            // for the converter class.
            this.TBNConvertorF.Enabled=false;this.CHBFileNameF.Enabled=false;this.CHBCodeF.Enabled=false;this.CHBHandleF.Enabled=false;
            this.TBNConvertorI.Enabled=false;this.CHBFileNameI.Enabled=false;this.CHBCodeI.Enabled=false;this.CHBHandleI.Enabled=false;

            // Скрываем Дополнительно
            tabPage4.Hide();

            maxUserNumber=Generate(oracleCon)-1;
            // These placeholders are replaced by the loaded records at the end of InitForm and
            // rebuilt from scratch in button1_Click.
            pFiles1=new StructTypeOfFile();
            pFiles2=new StructAddTypeOfFile();
            // masDelQuery is zero-terminated like masNewQuery. The save step deletes every number
            // before the first 0.
            countNewDelQuery=0;
            masDelQuery=new int[100];
            
            


    }

    /// <summary>
    /// Loads one file type into the controls. TOFs.Read fetches the additional record over the
    /// connection, and GetFileTypeT returns the main record. Format, name-in-format and algorithm
    /// are shown but locked, because the duplicate check on save treats the entry with the same
    /// Index and NameInFormat as the one being edited.
    /// </summary>
    public void InitForm(int numberFormat,string nameInFormat)
        {
            StructAddTypeOfFile stAdd=new StructAddTypeOfFile();
            stAdd=TOFs.Read(numberFormat,nameInFormat,oracleCon1);
            StructTypeOfFile st=new StructTypeOfFile();
            st=TOFs.GetFileTypeT(numberFormat,nameInFormat);

            TBNameTFile.Text=st.Name;
            int i=0;
            // Reverses the constructor's map by scanning every slot for the record's format Index.
            // If several slots match, the last match sets the text.
            for(i=0;i<masIndFormat.Length;i++)
                if (masIndFormat[i]==st.Index)
                    CBFormat.Text=CBFormat.Items[i].ToString();
            CBFormat.Enabled=false;
            TBNameInFormat.Text=st.NameInFormat.ToString();
            TBNameInFormat.Enabled=false;TBAlgForm.Enabled=false;
            TBAlgForm.Text=st.TypeForm.ToString();
            
            CBDirOut.Text=stAdd.Directory.ToString();
                        
            
            // A type letter outside A, B, C, K and P leaves the classification text unchanged.
            switch (st.Type)
            {
                case "A":CBClassFunc.Text="Авторизационный";break;
                case "B":CBClassFunc.Text="Внутрибанковский";break;
                case "C":CBClassFunc.Text="Клиринговый";break;
                case "K":CBClassFunc.Text="Конвертор";break;
                case "P":CBClassFunc.Text="Персонализационный";break;
            }

            int index;
            // The S-suffixed companion carries the null flag. A null code leaves the combo as it
            // is.
            if (!(stAdd.CodeStateMesS.IsNull)) CBCodePutMes.Text=stAdd.CodeStateMes.ToString();
            
            // set the field in Входной method formation

            switch (stAdd.WayFormFields)
            {
                // Inverse of the save mapping. An unknown code clears the text, which on save
                // sends the form to the TBCodeR branch.
                case -1:CBWayFormFields.Text= CBWayFormFields.Items[0].ToString();break;
                case 0 :CBWayFormFields.Text= CBWayFormFields.Items[1].ToString();break;
                case 1 :CBWayFormFields.Text= CBWayFormFields.Items[2].ToString();break;
                case 9:CBWayFormFields.Text= CBWayFormFields.Items[3].ToString();break;
                case 32:CBWayFormFields.Text= CBWayFormFields.Items[4].ToString();break;
                case 59:CBWayFormFields.Text= CBWayFormFields.Items[5].ToString();break;
                case 94:CBWayFormFields.Text= CBWayFormFields.Items[6].ToString();break;
                default: CBWayFormFields.Text="";break;
            }
            
            //Set the field in Query
            
            
            string elem="";
            AlgFormationFiles AFF = new AlgFormationFiles();
            // The query string has the layout "numbers^s1^s2^s3^s4", and the numbers are
            // comma-separated integers. Example: "12,501^RF^^RR^PR" adds items "12" and "501", and
            // each one's text is fetched through GetQuery into masStrQuery at that item's
            // position. The inner loop stops at ',' or '^'. On ',' the for step skips the comma,
            // and on '^' the loop breaks with i still on the '^'. An empty number list ("^...")
            // ends the loop at once with i at 0.
            for (i = 0; i < st.Query.Length && !(st.Query[i].Equals('^')); i++)
            { 
                elem = "";
                while ((!st.Query[i].Equals(',')) && (!st.Query[i].Equals('^')) && (i < st.Query.Length))
                    elem += st.Query[i++].ToString();
                CBNumbersOfQuery.Items.Add(elem);
                masStrQuery[this.CBNumbersOfQuery.Items.Count - 1] = AFF.GetQuery(int.Parse(elem), oracleCon1).Query;
                if (st.Query[i].Equals('^')) break;
            }
            // Skips the '^' after the numbers. Each following section runs to the next '^' or the
            // end of the string. In the example "12,501^RF^^RR^PR", this fills TBQueryRecoilF with
            // "RF", TBCheckWMess with "", TBQueryRecoilR with "RR" and TBQueryProcR with "PR". An
            // empty section still moves past its separator, so later sections stay in place.
            i++;
            elem = "";
            while ( (i < st.Query.Length) && !(st.Query[i].Equals('^')) )
            {
                 elem += st.Query[i++].ToString();
            }
            this.TBQueryRecoilF.Text = elem;

            i++;
            elem = "";
            while ((i < st.Query.Length) && !(st.Query[i].Equals('^')))
            {
                elem += st.Query[i++].ToString();
            }
            this.TBCheckWMess.Text = elem;

            i++;
                elem = "";
                while ((i < st.Query.Length) && !(st.Query[i].Equals('^')))
                    {
                        elem += st.Query[i++].ToString();
                    }
                this.TBQueryRecoilR.Text=elem;

            i++;
                elem = "";
                while ((i < st.Query.Length) && !(st.Query[i].Equals('^')))
                {
                    elem += st.Query[i++].ToString();
                }
                // The fifth section has no closing '^' in the saved form, so it ends at the end of
                // the string.
                this.TBQueryProcR.Text = elem;

                // Shows the whole packed string as stored, unsplit.
                this.TBFinalQuery.Text = st.Query;

            i = 0;
            // set the check box Дополнительно "Добавить одну строку для ..."
            if (((stAdd.FeaturesFFile.Length) > 0) && stAdd.FeaturesFFile[i++].Equals('1'))
                 this.CHBF1File.Checked = true;
            if (((stAdd.FeaturesFFile.Length) > 1) && stAdd.FeaturesFFile[i++].Equals('1'))
                 this.CHBAddLine.Checked = true;
            if (stAdd.FeaturesFFile.Length > 2)
            switch (stAdd.FeaturesFFile[i++])
            {
                // '5', which the save writes for the last item, reaches the default branch and so
                // still selects the last item.
                case '1': this.CBTypeCounter.Text = this.CBTypeCounter.Items[0].ToString(); break;
                case '9': this.CBTypeCounter.Text = this.CBTypeCounter.Items[1].ToString(); break;
                case '2': this.CBTypeCounter.Text = this.CBTypeCounter.Items[2].ToString(); break;
                case '3': this.CBTypeCounter.Text = this.CBTypeCounter.Items[3].ToString(); break;
                default: this.CBTypeCounter.Text = this.CBTypeCounter.Items[4].ToString(); break;
            }
            // A blank length character leaves the length unset; i moves past it either way, so the
            // header flag is read from the next position.
            if (((stAdd.FeaturesFFile.Length) > 3) && (!(stAdd.FeaturesFFile[i++].Equals(' '))))
                this.CBLengthIM.Text = stAdd.FeaturesFFile[i - 1].ToString();
            if (((stAdd.FeaturesFFile.Length) > 4) && (stAdd.FeaturesFFile[i++].Equals('1')))
                this.CHBHeader.Checked = true;
            if (((stAdd.FeaturesFFile.Length) > 5) && (stAdd.FeaturesFFile[i++].Equals('1')))
                this.CHBTrailer.Checked = true;
            if (((stAdd.FeaturesFFile.Length) > 6) && (stAdd.FeaturesFFile[i++].Equals('1')))
                this.CHBPackTr.Checked = true;
            if (((stAdd.FeaturesFFile.Length) > 7) && (stAdd.FeaturesFFile[i++].Equals('1')))
                this.CHBCheckRowPut.Checked = true;
            if (stAdd.FeaturesFFile.Length > 8)
            switch (stAdd.FeaturesFFile[i++])
            {
                case 'A': this.CBCoding.Text = "ANSI"; break;   
                case 'O': this.CBCoding.Text = "OEM"; break;
                case 'E': this.CBCoding.Text = "EBCDIC"; break;
                default: this.CBCoding.Text = "";break;
            }
            // Clearing both buttons first means a ' ' at this position leaves neither checked.
            // Both tests read the same character: the first does not advance i and the second
            // does.
            this.RBBorder1.Checked = false;
            this.RBBorder2.Checked = false;
            if (((stAdd.FeaturesFFile.Length) > 9) && (stAdd.FeaturesFFile[i].Equals('1')))
                this.RBBorder1.Checked = true;
            if (((stAdd.FeaturesFFile.Length) > 9) && (stAdd.FeaturesFFile[i++].Equals('0')))
                this.RBBorder2.Checked = true;
            // The same single-character rule as the border: '1' ticks save, '0' ticks delete, and
            // anything else leaves both clear. Only the second test advances i.
            this.CHBSaveRowBack.Checked = false;
            this.CHBDeleteRowBack.Checked = false;
            if (stAdd.FeaturesFFile.Length > 10)
            {
                if (stAdd.FeaturesFFile[i].Equals('1'))
                    this.CHBSaveRowBack.Checked = true;
                if (stAdd.FeaturesFFile[i++].Equals('0'))
                {
                    this.CHBDeleteRowBack.Checked = true;
                }
            }
            if ( ( (stAdd.FeaturesFFile.Length) > 11 ) && ( stAdd.FeaturesFFile[i++].Equals('1') ) )
                this.CHBUseConvCash.Checked = true;

            // set the field CHBExc.Checked
            i = 0;
            // Splits the four exclusion flags from a sum of 8, 4, 2 and 1. Example: 13 ticks boxes
            // 1 (leaving 5), 2 (leaving 1) and 4, and skips box 3 because 1 - 2 is negative.
            index = stAdd.CondPClMes;
            if (!((index - 8) < 0))
            {
                this.CHBExc1.Checked = true;
                index = index - 8;
            }
            if (!((index - 4) < 0))
            {
                this.CHBExc2.Checked = true;
                index = index - 4;
            }
            if (!((index - 2) < 0))
            {
                this.CHBExc3.Checked = true;
                index = index - 2;
            }
            if (!((index - 1) < 0))
            {
                this.CHBExc4.Checked = true;
                index = index - 1;
            }

            // Nullable numbers are shown only when their S-suffixed flag is not null, so the text
            // boxes stay empty otherwise. An empty text box is saved back as null.
            if (!(stAdd.SizeShiftMS.IsNull)) this.TBDiplacement.Text = stAdd.SizeShiftM.ToString();
            if (!(stAdd.MaxNClearingPS.IsNull))  this.TBMaxNCliringP.Text = stAdd.MaxNClearingP.ToString();
            // SignUse is a two-bit value: 1 ticks the first box and 2 ticks the second, so 3 ticks
            // both. Values outside 0 to 3 leave the boxes untouched.
            if (!(stAdd.SignUseS.IsNull))
            {
                index = stAdd.SignUse;
                switch (index)
                {
                    case 0: this.СHBStateMesF.Checked = false; this.CHBStateMesP.Checked = false; break;
                    case 1: this.СHBStateMesF.Checked = true; this.CHBStateMesP.Checked = false; break;
                    case 2: this.СHBStateMesF.Checked = false; this.CHBStateMesP.Checked = true; break;
                    case 3: this.СHBStateMesF.Checked = true; this.CHBStateMesP.Checked = true; break;
                }
            }
            // An empty mask keeps whatever the box already holds.
            if (stAdd.MaskFNFile != "")
                    this.TBMaskEnd.Text = stAdd.MaskFNFile;
            convP1=new StructConvertorProperties();
            // Set the field Command

            if (this.CBClassFunc.SelectedIndex == 3)
            {
                // Runs only when the class is the fourth item (letter K). The save writes options
                // like "@CONFIG@ @MBID@ @WND@". Splitting on '@' gives "", "CONFIG", " ", "MBID",
                // " ", "WND" and "", so only exact tokens tick their boxes and the space and empty
                // pieces are ignored.
                this.TBNConvertorF.Text = stAdd.ConvProperty.NameF;
                string saw = stAdd.ConvProperty.PropertiesF;
                string[] ss = saw.Split('@');
                for (i = 0; i < ss.Length; i++)
                {         
                    if (ss[i].Equals("CONFIG")) this.CHBFileNameF.Checked = true;
                    if (ss[i].Equals("MBID")) CHBCodeF.Checked = true;
                    if (ss[i].Equals("WND")) CHBHandleF.Checked = true;
                }
                this.TBNConvertorI.Text = stAdd.ConvProperty.NameI;
                string pain = stAdd.ConvProperty.PropertiesI;
                ss = pain.Split('@');
                for (i = 0; i < ss.Length; i++)
                {                    
                    if (ss[i].Equals("CONFIG")) this.CHBFileNameI.Checked = true;
                    if (ss[i].Equals("MBID")) this.CHBCodeI.Checked = true;
                    if (ss[i].Equals("WND")) this.CHBHandleI.Checked = true;
                }
            }
            else
            {
                // For every other class, the converter name boxes stay disabled and the option
                // boxes are marked not accessible.
                TBNConvertorF.Enabled = false;
                this.CHBFileNameF.IsAccessible = false; 
                this.CHBHandleF.IsAccessible = false;
                this.CHBCodeF.IsAccessible = false;
                TBNConvertorI.Enabled = false;
                this.CHBFileNameI.IsAccessible = false;
                this.CHBHandleI.IsAccessible = false;
                this.CHBCodeI.IsAccessible = false;
            }



            
            // Keeps the loaded records. button1_Click later replaces them with fresh ones built
            // from the controls.
            this.pFiles1 = st;
            this.pFiles2 = stAdd;
        }

        /// <summary>
        /// Builds new main and additional records from the controls and validates them. buf records
        /// failure: each failed check shows its own message and clears buf, but the later checks
        /// still run, so several messages can appear. Nothing is written unless buf stays true and
        /// the format Index is above 80 or operationMode is set. When that fails, the form stays
        /// open and the pending query lists are kept.
        /// </summary>
        protected override void button1_Click(object sender,EventArgs e)
        {
            pFiles1=new StructTypeOfFile();
            pFiles2=new StructAddTypeOfFile();
    
            bool buf=true;            
            int index=0;
            
            // The query changes are written only once the checks below pass and the save is
            // allowed, right before the file type itself.
            MethodInvoker saveQueries = delegate
            {
            // Запись в базу новых запросов
            AlgFormationFiles AFF=new AlgFormationFiles();
            int i = 0;
    
            // Walks the zero-terminated list of new numbers. Each number must still be among the
            // CBNumbersOfQuery items, because its text is taken from masStrQuery at the matching
            // item position. A number no longer in the list finds no match and is not inserted.
            // Numbers below 500 are written only in operationMode.
            while ((masNewQuery[i] != 0) && (masNewQuery.Length > i))
            {
                for (int j=0;j<this.CBNumbersOfQuery.Items.Count; j++)
                {
                    if(this.CBNumbersOfQuery.Items[j].ToString().Equals(masNewQuery[i].ToString()))
                    {
                        if ((masNewQuery[i] >= 500)||(this.operationMode))
                        {
                            AFF.AddQuery(masNewQuery[i], masStrQuery[j], oracleCon1);
                        }
                    }
                }
                i++;
            }


            // Запись в базу изменённых запросов
            for (int queryIndex = 0; (queryIndex < this.CBNumbersOfQuery.Items.Count); queryIndex++)
            {
                if (this.CBNumbersOfQuery.Items.Count > 0)
                {
                    // Every listed query is then written through EditQuery, including ones just
                    // inserted, under the same 500 rule.
                    if ((int.Parse(this.CBNumbersOfQuery.Items[queryIndex].ToString()) >= 500) || (this.operationMode))
                        AFF.EditQuery(int.Parse(this.CBNumbersOfQuery.Items[queryIndex].ToString()), masStrQuery[queryIndex], oracleCon1);
                }
            }
            
            int countDelBd=0;
            // Deletions follow the same zero-terminated list, and the 500 rule is not applied to
            // them.
            while(masDelQuery[countDelBd]!=0)
            {
                AFF.DeleteQuery(masDelQuery[countDelBd],oracleCon1);
                countDelBd++;
            }
            // Once written, the lists are emptied, so another OK does not repeat the inserts and
            // deletes.
            masNewQuery = new int[100];
            countNewQuery = 0;
            masDelQuery = new int[100];
            countNewDelQuery = 0;
            };
            
            // NameInFormat comes from a locked box, so it still names the entry being edited. The
            // duplicate check and Redact both depend on that.
            pFiles1.Name=TBNameTFile.Text;
            pFiles1.NameInFormat=TBNameInFormat.Text;

            // No selection gives an empty type. That never equals "K", so the converter options
            // are then not saved.
            switch(CBClassFunc.SelectedIndex)
            {
                case 0: pFiles1.Type="A";break;
                case 1: pFiles1.Type="B";break;
                case 2: pFiles1.Type ="C";break;
                case 3: pFiles1.Type ="K";break;
                case 4: pFiles1.Type ="P"; break;
                default: pFiles1.Type = "";break;
            }

            pFiles1.TypeForm=TBAlgForm.Text;
            // CBFormat is locked, so its position is the one InitForm selected, and the map turns
            // that position back into the record's format Index.
            pFiles1.Index=masIndFormat[CBFormat.SelectedIndex];

            // Rebuilds the same "numbers^sections" layout that InitForm parses. Empty sections keep
            // their separator, so later sections stay in place when read back.
            for (int queryIndex = 0; queryIndex < this.CBNumbersOfQuery.Items.Count; queryIndex++)
            {
                // Example: items "12" and "501" with sections "RF", "", "RR" and "PR" build
                // "12,501^RF^^RR^PR". The number list gets commas only between items, and the
                // final section gets no trailing '^'.
                pFiles1.Query = pFiles1.Query + this.CBNumbersOfQuery.Items[queryIndex].ToString();
                if (queryIndex == this.CBNumbersOfQuery.Items.Count-1) break;
                pFiles1.Query = pFiles1.Query + ",";
            }
            pFiles1.Query=pFiles1.Query+"^";
            if (TBQueryRecoilF.Text!="")pFiles1.Query = pFiles1.Query + TBQueryRecoilF.Text + "^"; else pFiles1.Query = pFiles1.Query + "^";

            if (TBCheckWMess.Text!="")pFiles1.Query = pFiles1.Query + TBCheckWMess.Text + "^"; else pFiles1.Query = pFiles1.Query + "^";

            if (TBQueryRecoilR.Text!="")pFiles1.Query = pFiles1.Query + TBQueryRecoilR.Text + "^"; else pFiles1.Query = pFiles1.Query + "^";

            if (TBQueryProcR.Text!="")pFiles1.Query = pFiles1.Query + TBQueryProcR.Text;
            
            // Заполняем поле Доп. для поля количество сообщений в клиринговом пакете
            if (this.TBMaxNCliringP.Text != "" )
            {
                // The text is parsed twice, once by TryParse to validate it and once more to store
                // it. Empty text marks the value null instead of 0.
                if (!(int.TryParse(this.TBMaxNCliringP.Text, out index)))
                {
                    MessageBox.Show("Поле масимального количества сообщений в клиринговом пакете заполнено неверно.");
                    buf = false;
                }
                else
                    pFiles2.MaxNClearingP = int.Parse(this.TBMaxNCliringP.Text);
            }
            else pFiles2.MaxNClearingPS.IsNull=true;
            
            // Заполняем поле Доп. для входного формирования файла

            if (this.CBWayFormFields.Text != "")
                switch (this.CBWayFormFields.SelectedIndex)
                {
                    // Known positions map to the codes InitForm expects. This is the inverse of
                    // the constructor list order.
                    case 0: pFiles2.WayFormFields = -1; break;
                    case 1: pFiles2.WayFormFields = 0; break;
                    case 2: pFiles2.WayFormFields = 1; break;
                    case 3: pFiles2.WayFormFields = 9; break;
                    case 4: pFiles2.WayFormFields = 32; break;
                    case 5: pFiles2.WayFormFields = 59; break;
                    case 6: pFiles2.WayFormFields = 94; break;
                    // Text typed outside the list has no position, so its first character's code,
                    // cast to a byte, is stored. For example, "|" stores 124.
                    default:pFiles2.WayFormFields=(byte)(this.CBWayFormFields.Text)[0];break;
                }
            else if (!(int.TryParse(this.TBCodeR.Text, out index)))
            {
                // An empty formation combo requires an integer in TBCodeR, which is stored as the
                // code.
                MessageBox.Show("Поле кода заполнено неверно.");
                buf = false;
            }
            else pFiles2.WayFormFields = index;
            
            // Заполняем поле Доп. для условия выбора сообщения

            if (this.CHBExc1.Checked) pFiles2.CondPClMes = pFiles2.CondPClMes + 8;
            // Together with the line above, the four boxes add 8, 4, 2 and 1. For example, the
            // first and last boxes give 9, which InitForm splits back into the same two boxes.
            if (this.CHBExc2.Checked) pFiles2.CondPClMes = pFiles2.CondPClMes + 4;
            if (this.CHBExc3.Checked) pFiles2.CondPClMes = pFiles2.CondPClMes + 2;
            if (this.CHBExc4.Checked) pFiles2.CondPClMes = pFiles2.CondPClMes + 1;
            // No box checked stores null rather than 0.
            if (!(this.CHBExc1.Checked || this.CHBExc2.Checked || this.CHBExc3.Checked || this.CHBExc4.Checked))
                    pFiles2.CondPClMesS.IsNull = true;

            // The first else belongs to the TryParse test and the second to the empty-text test,
            // so empty text marks the shift as null.
            if (this.TBDiplacement.Text!="")
                    if (!(int.TryParse(this.TBDiplacement.Text, out index)))
                    {
                        MessageBox.Show("Поле смещения заполнено неверно.");
                        buf = false;
                    }
                    else
                        pFiles2.SizeShiftM = int.Parse(this.TBDiplacement.Text);
                    else
                        pFiles2.SizeShiftMS.IsNull = true;

            // The first box contributes 1 and the second 2, giving 0 to 3. This matches the switch
            // in InitForm.
            if (this.СHBStateMesF.Checked)
            {
                pFiles2.SignUse =1;
                if(this.CHBStateMesP.Checked)
                    pFiles2.SignUse =3;
            }
            else 
            {
                        pFiles2.SignUse =0;
                        if (this.CHBStateMesP.Checked)
                                pFiles2.SignUse =2;
                     }

                    // Position 0 is the blank item and still stores 0. Only a missing selection
                    // (index -1) sets the null flag.
                    switch (this.CBCodePutMes.SelectedIndex)
                    {
                        case 0: pFiles2.CodeStateMes = 0;break;
                        case 1: pFiles2.CodeStateMes = 1;break;
                        case 2: pFiles2.CodeStateMes = 2;break;
                        default: pFiles2.CodeStateMes = 0;
                            pFiles2.CodeStateMesS.IsNull = true;break;
                    }
                    
                    // The feature string is built only when formation is not by procedure (code
                    // -1). It has one character per position, in the order InitForm reads them.
                    // Example: first file ticked, add line clear, second counter item, length 3,
                    // header and row check ticked, ANSI, first border, save-row-back and no cache
                    // give "1 931001A110".
                    if (!(pFiles2.WayFormFields==-1)) 
                    { 
                        if (this.CHBF1File.Checked)
                            pFiles2.FeaturesFFile += '1'; 
                        else
                            pFiles2.FeaturesFFile += ' ';
                        if (this.CHBAddLine.Checked)
                            pFiles2.FeaturesFFile += '1';
                        else
                            pFiles2.FeaturesFFile += ' ';
                        switch (this.CBTypeCounter.SelectedIndex)
                        {
                            case 0: pFiles2.FeaturesFFile += '1'; break;
                            case 1: pFiles2.FeaturesFFile += '9'; break;
                            case 2: pFiles2.FeaturesFFile += '2'; break;
                            case 3: pFiles2.FeaturesFFile += '3'; break;
                            case 4: pFiles2.FeaturesFFile += '5'; break;
                            default: pFiles2.FeaturesFFile += ' '; break;
                        }
                        // The digit is appended as its decimal text, so the lengths 1 to 9 from
                        // the list each add exactly one character.
                        if (this.CBLengthIM.Text == "") pFiles2.FeaturesFFile += ' '; else
                            pFiles2.FeaturesFFile += int.Parse(this.CBLengthIM.Text);
                        if (this.CHBHeader.Checked)
                            pFiles2.FeaturesFFile += '1';
                        else
                            pFiles2.FeaturesFFile += '0';
                        if (this.CHBTrailer.Checked)
                            pFiles2.FeaturesFFile += '1';
                        else
                            pFiles2.FeaturesFFile += '0';
                        if (this.CHBPackTr.Checked)
                            pFiles2.FeaturesFFile += '1';
                        else
                            pFiles2.FeaturesFFile += '0';
                        if (this.CHBCheckRowPut.Checked)
                            pFiles2.FeaturesFFile += '1';
                        else
                            pFiles2.FeaturesFFile += '0';
                        switch (this.CBCoding.SelectedIndex)
                        {
                            case 0: pFiles2.FeaturesFFile += 'A'; break;
                            case 1: pFiles2.FeaturesFFile += 'O'; break;
                            case 2: pFiles2.FeaturesFFile += 'E'; break;
                            default: pFiles2.FeaturesFFile += ' '; break;
                        }
                        // The border position holds '1' for the first button, '0' for the second
                        // and ' ' for neither. InitForm reads this single character back.
                        if (this.RBBorder1.Checked)
                            pFiles2.FeaturesFFile += '1';
                        if (this.RBBorder2.Checked)
                            pFiles2.FeaturesFFile += '0';
                        if ((!this.RBBorder1.Checked) && (!this.RBBorder2.Checked)) pFiles2.FeaturesFFile += ' '; 
                        // The row-back position uses '0' for delete, '1' for save and ' ' for
                        // neither, mirroring the border encoding.
                        if (this.CHBDeleteRowBack.Checked) 
                            pFiles2.FeaturesFFile += '0';
                        if (this.CHBSaveRowBack.Checked)
                            pFiles2.FeaturesFFile += '1';
                        if ((!this.CHBDeleteRowBack.Checked) && ((!this.CHBSaveRowBack.Checked)))
                            pFiles2.FeaturesFFile += ' ';
                        if (this.CHBUseConvCash.Checked) pFiles2.FeaturesFFile += '1';
                        else 
                            pFiles2.FeaturesFFile += '0';
                    }
                    else pFiles2.FeaturesFFile = "";
                    
                    // The directory text and the mask are stored as typed, including empty
                    // strings.
                    pFiles2.Directory=this.CBDirOut.Text;
                    pFiles2.MaskFNFile=this.TBMaskEnd.Text;
                    
                    pFiles2.MaskFNFile = this.TBMaskEnd.Text;
            
                    // Builds strings like "@CONFIG@ @MBID@ @WND@" for the output and input
                    // converters. InitForm recovers the ticked boxes by splitting on '@'.
                    if ( pFiles1.Type.Equals("K") )
                    {
                        pFiles2.ConvProperty.NameF=TBNConvertorF.Text;
                        if (this.CHBFileNameF.Checked) pFiles2.ConvProperty.PropertiesF = "@CONFIG@";
                        if (this.CHBCodeF.Checked) pFiles2.ConvProperty.PropertiesF += " @MBID@";
                        if (this.CHBHandleF.Checked) pFiles2.ConvProperty.PropertiesF += " @WND@";

                        pFiles2.ConvProperty.NameI=TBNConvertorI.Text;
                        if (this.CHBFileNameI.Checked) pFiles2.ConvProperty.PropertiesI = "@CONFIG@";
                        if (this.CHBCodeI.Checked) pFiles2.ConvProperty.PropertiesI += " @MBID@";
                        if (this.CHBHandleI.Checked) pFiles2.ConvProperty.PropertiesI += " @WND@";
                    }

                    // A name counts as a duplicate when any other entry uses it, in this format or
                    // another, as the add form checks it; the edited entry itself is skipped.
                    for (int typeIndex = 0; typeIndex < TOFs.Count; typeIndex++)
                    {
                        StructTypeOfFile existingType = TOFs.GetByIndex(typeIndex);
                        if (pFiles1.Name.Equals(existingType.Name) && !(pFiles1.Index.Equals(existingType.Index) && pFiles1.NameInFormat.Equals(existingType.NameInFormat)))
                        {
                            buf = false;
                            MessageBox.Show("В рамках данного формата существует тип файла с таким наименованием");
                            break;
                        }
                    }

                    if (buf)
                    {
                        // The pending query writes run before Redact, and only inside this branch.
                        // flagOk and the recent* fields are set after a successful Redact, for the
                        // code that opened the form, just before it closes.
                        if (pFiles1.Index > 80 || (this.operationMode))
                        {
                            saveQueries();
                            TOFs.Redact(pFiles1, pFiles2, oracleCon1);
                            flagOk = true;
                            this.recentAlg = pFiles1.TypeForm;
                            this.recentFormat = pFiles1.Index;
                            this.recentNumber = pFiles1.NameInFormat;
                            this.Close();
                        }
                        else
                        {
                            MessageBox.Show("У вас нет прав на изменение данного типа файлов");
                        }
                    }
                   
    }
    }
}
