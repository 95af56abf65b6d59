/*
 * Edit dialog for an existing message type. Init loads the record by Rowid through
 * MessageType.GetByRowid, fills the inherited controls and splits the stored query into its three
 * '^'-separated parts. button2_Click sends the changes through MessageType.Redact. Controls, combo
 * items and TBQuery handlers come from the parameterless base constructor, which runs first; this
 * form's own InitializeComponent only retitles and resizes it. After a save the edited values are
 * copied back into messy1, which callers read through Messy1 once flagOk is true.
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
    public class MessageTypeEditForm : MessageTypeAddForm
    {
        /// <summary>
        /// This form's own container, separate from the private one in the base form; it is never
        /// assigned here.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>Конструктор</summary> 
        public MessageTypeEditForm(QUARATOR.CYDALIX.CYDALIXConnection oracleCon, bool opMode, MessageType mesType1)
        {
            // The implicit base() call has already built the controls, added the combo items and
            // attached the handlers; this call only sets size, name and title.
            this.InitializeComponent();

            messType = mesType1;

            oracleCon1 = oracleCon;
            operationMode = opMode;

            addmessy1 = new StructAddTypeOfFile();
            flagOk = false;
        }


        /// <summary>Функция инициализации формы</summary>
        public override void Init(StructMessageOfFile messy, int wayF)//wayF - с полями/без нет/назви полей
        {
            int i;
            string[] arrName;

       addmessy1.WayFormFields = wayF;
            // With wayF == -1 the same lockdown as the base Init applies. The handlers stay
            // detached, because the later block only runs for wayF >= 0.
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

            //Работа с основным запросом
            messy1 = messType.GetByRowid(messy.Rowid);

            //Общая часть

            TBAlgForm.Text = messy1.Aform;
            // The algorithm and in-format name are shown but locked, so button2_Click does not
            // recheck them or the system-type rights.
            TBAlgForm.Enabled = false;
            
            TBName.Text = messy1.Name;
            TBNameInF.Text = messy1.Ftype; TBNameInF.Enabled = false;
            TBQuery.Text = messy1.Query;
            TBComment.Text = messy1.Description;
            
            // Codes are shown only when their null markers are clear, so an empty box becomes null
            // again in button2_Click.
            if (!messy1.FuncCodeS.IsNull) TBFuncCode.Text = messy1.FuncCode.ToString();
            if (!messy1.IdentifS.IsNull) TBIdenCode.Text = messy1.Identif.ToString();
            
            TBCode.Text = messy1.Code;
            TBQuery.Text = messy1.Query;

            // Maps stored type codes back to the combo items added by the base constructor; an
            // unknown code sets empty text.
            switch (messy1.Type)
            {
                case "P":
                    CBTypeQuery.Text = "Сообщение в рамках пакета с возможностью модификации";
                    break;
                case "B":
                    CBTypeQuery.Text = "Сообщение в рамках пакета"; break;
                case "M":
                    CBTypeQuery.Text = "Единичное сообщение";
                    break;
                case "F":
                    CBTypeQuery.Text = "Заголовок файла";
                    break;
                default:
                    CBTypeQuery.Text = "";
                    break;
            }

            //Входная информация в структуре добавления формата типов сообщения определяем
            if (!(addmessy1.WayFormFields < 0))
            {
                // Handlers are detached while the parts load, so filling TBGetQData and TBQFix
                // does not rewrite TBQuery, then they are reattached. The base constructor
                // attached them once, so each keeps a single subscription.
                this.TBGetQData.TextChanged -= new EventHandler(TBGetQData_TextChanged);
                this.TBQFix.TextChanged -= new EventHandler(TBQFix_TextChanged);

                i = 0;
                // Example: "SEL^F1,F2^FIX" gives TBGetQData "SEL", CBFields F1 and F2, and TBQFix
                // "FIX". A query without '^' fills only TBGetQData.
                TBGetQData.Text = messy1.Query.Split('^')[0];

                if (messy1.Query.Split('^').Length > 1)
                {
                    arrName = messy1.Query.Split('^')[1].Split(',');
                    while (!(arrName.Length == i)) CBFields.Items.Add(arrName[i++]);
                }

                if (messy1.Query.Split('^').Length > 2 )
                {
                    TBQFix.Text = messy1.Query.Split('^')[2]; }

                this.TBGetQData.TextChanged += new EventHandler(TBGetQData_TextChanged);
                this.TBQFix.TextChanged += new EventHandler(TBQFix_TextChanged);
            }
           
        }
        
        
        /// <summary>Кнопочка ОК/Проверка данных</summary>
        protected override void button2_Click(object sender, System.EventArgs e)
        {
            bool flag;
            int nux = 0;

            StructMessageOfFile messyU;

            flag = true;
            messyU = new StructMessageOfFile();  

            // The Rowid of the loaded record identifies the row that Redact changes.
            messyU.Rowid = messy1.Rowid;
            messyU.Name = this.TBName.Text;
            messyU.Aform = this.TBAlgForm.Text;
            messyU.Code = this.TBCode.Text;
            messyU.Ftype = this.TBNameInF.Text;
            messyU.Description = this.TBComment.Text;

            if (!TBIdenCode.Text.Equals(""))// Если не обязательно!
                if (!int.TryParse(this.TBIdenCode.Text, out nux))
                { System.Windows.Forms.MessageBox.Show("Поле идентификационного кода заполнено неверно."); flag = false; }
                else messyU.Identif = int.Parse(this.TBIdenCode.Text);
            else messyU.IdentifS.IsNull = true;

            if (!TBFuncCode.Text.Equals(""))// Если не обязательно!
                if (!int.TryParse(this.TBFuncCode.Text, out nux))
                { System.Windows.Forms.MessageBox.Show("Поле Функционального кода заполнено неверно."); flag = false; }
                else messyU.FuncCode = int.Parse(this.TBFuncCode.Text);
            else messyU.FuncCodeS.IsNull = true;


            
            // Same index-to-code mapping as the base form; index -1 stores the combo's text.
            switch (this.CBTypeQuery.SelectedIndex)
            {
                case 0: messyU.Type = "P"; break;
                case 1: messyU.Type = "B"; break;
                case 2: messyU.Type = "M"; break;
                case 3: messyU.Type = "F"; break;
                default: messyU.Type = this.CBTypeQuery.Text; break;
            }
            

            messyU.Query = this.TBQuery.Text;

            //Если корректные данные - вызов процедуры редактирования.
            if (flag)
            {
                //Вызов соотв. процедурі объекта для обращения в БД - редактирование записи
                messType.Redact(messyU, oracleCon1, operationMode);
                //Перенос измененнимх полей в рабочую структуру
                messy1.Aform = messyU.Aform; messy1.Code = messyU.Code;
                messy1.Description = messyU.Description;
                messy1.Ftype = messyU.Ftype;
                // The S members carrying the null markers are copied across; Rowid is not touched
                // and keeps the loaded value.
                messy1.FuncCodeS = messyU.FuncCodeS;
                messy1.IdentifS = messyU.IdentifS;
                messy1.Name = messyU.Name;
                messy1.Query = messyU.Query;
                messy1.Type = messyU.Type;

                flagOk = true;
                this.Close();        
            }            
        }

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
            this.SuspendLayout();
            // 
            // MessageTypeEditForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(728, 496);
            this.MaximizeBox = false;
            this.Name = "MessageTypeEditForm";
            this.Text = "Форма изменения типа сообщения ";
            this.ResumeLayout(false);
            this.PerformLayout();

        }


    }
}
