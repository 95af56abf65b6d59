/*
 * Builds a fixed-layout dialog in code, with five numeric fields and an optional date stacked in
 * 28-pixel rows, followed by a test button and a result list. Pressing the test button loads the
 * restriction by its ID through the business object factory and copies the fields into a test
 * object. It then runs the test on a pooled provider held under a lock and adds one list row per
 * result item (code, name, value). A field that does not parse shows a message, and a business
 * error shows the error dialog.
 */
namespace QUARATOR.TypicalLink.Forms
{
    using System;
    using System.Windows.Forms;
    using QUARATOR.Business.Core;
    using QUARATOR.BusinessFactory;
    using QUARATOR.Common;
    using QUARATOR.Controls;

    /// <summary>
    /// Window of the test of a typical restriction: the operation's sums, counts and date are
    /// entered, the check runs in the database and each restriction class's result is listed.
    /// An empty field is sent as no value.
    /// </summary>
    public class RRestrictTestForm : RForm
    {
        private TextBox textBoxSumma;
        private TextBox textBoxCurrentSumma;
        private TextBox textBoxOperationCount;
        private TextBox textBoxCurrentOperationCount;
        private TextBox textBoxOperationSumma;
        private DateTimePicker dateTimePickerOperationDate;
        private Button buttonTest;
        private Button buttonClose;
        private ListView listViewResult;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// The ID is fixed at construction; each test fetches the restriction again through the
        /// factory.
        /// </summary>
        private decimal typicalRestrictID;

        /// <summary>
        /// Идентификатор проверяемого типового ограничения
        /// </summary>
        public decimal TypicalRestrictID
        {
            get { return this.typicalRestrictID; }
        }

        public RRestrictTestForm(decimal typicalRestrictID)
        {
            this.typicalRestrictID = typicalRestrictID;
            this.InitializeComponent();
        }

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
            this.SuspendLayout();
            this.textBoxSumma = this.AddField("Сумма операции", 0);
            this.textBoxCurrentSumma = this.AddField("Сумма за период действия шаблона", 1);
            this.textBoxOperationCount = this.AddField("Количество операций в день", 2);
            this.textBoxCurrentOperationCount = this.AddField("Количество операций за период действия шаблона", 3);
            this.textBoxOperationSumma = this.AddField("Сумма оборотов на текущий день", 4);
            this.AddLabel("Дата операции", 5);
            this.dateTimePickerOperationDate = new DateTimePicker();
            this.dateTimePickerOperationDate.Location = new System.Drawing.Point(300, 12 + 5 * 28);
            this.dateTimePickerOperationDate.Size = new System.Drawing.Size(160, 20);
            this.dateTimePickerOperationDate.ShowCheckBox = true;
            this.dateTimePickerOperationDate.Checked = false;
            this.Controls.Add(this.dateTimePickerOperationDate);
            // 
            // buttonTest
            // 
            this.buttonTest = new Button();
            this.buttonTest.Location = new System.Drawing.Point(300, 12 + 6 * 28);
            this.buttonTest.Size = new System.Drawing.Size(102, 23);
            this.buttonTest.Text = "Проверить";
            this.buttonTest.Click += new EventHandler(this.buttonTest_Click);
            this.Controls.Add(this.buttonTest);
            // 
            // listViewResult
            // 
            this.listViewResult = new ListView();
            this.listViewResult.Location = new System.Drawing.Point(12, 12 + 7 * 28);
            this.listViewResult.Size = new System.Drawing.Size(560, 180);
            this.listViewResult.View = View.Details;
            this.listViewResult.FullRowSelect = true;
            this.listViewResult.Columns.Add("Код", 100);
            this.listViewResult.Columns.Add("Наименование", 260);
            this.listViewResult.Columns.Add("Результат", 180);
            this.Controls.Add(this.listViewResult);
            // 
            // buttonClose
            // 
            this.buttonClose = new Button();
            this.buttonClose.Location = new System.Drawing.Point(470, 400);
            this.buttonClose.Size = new System.Drawing.Size(102, 23);
            this.buttonClose.Text = "Закрыть";
            this.buttonClose.Click += new EventHandler(this.buttonClose_Click);
            this.Controls.Add(this.buttonClose);
            // 
            // RRestrictTestForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(584, 435);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "RRestrictTestForm";
            this.Text = "Проверка типового ограничения";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void AddLabel(string text, int row)
        {
            Label label = new Label();
            label.AutoSize = true;
            // Labels sit 3 pixels lower than their text boxes in the same row. For row 2, the
            // label is at y 71 and the box is at y 68.
            label.Location = new System.Drawing.Point(12, 15 + row * 28);
            label.Text = text;
            this.Controls.Add(label);
        }

        private TextBox AddField(string text, int row)
        {
            this.AddLabel(text, row);
            TextBox textBox = new TextBox();
            textBox.Location = new System.Drawing.Point(300, 12 + row * 28);
            textBox.Size = new System.Drawing.Size(160, 20);
            this.Controls.Add(textBox);
            return textBox;
        }

        private static decimal? ReadNumber(TextBox textBox)
        {
            // Empty or whitespace text gives null, meaning no value. Other text is parsed with the
            // current culture, and text such as 12abc throws a FormatException that
            // buttonTest_Click catches.
            return string.IsNullOrWhiteSpace(textBox.Text) ? (decimal?)null : decimal.Parse(textBox.Text);
        }

        private void buttonTest_Click(object sender, EventArgs e)
        {
            // The list is cleared first, so results of an earlier run never stay after a failed
            // one.
            this.listViewResult.Items.Clear();
            try
            {
                RTypicalRestrictTest test = new RTypicalRestrictTest(RBusinessObjectFactory.Current.GetObject<RTypicalRestrict>(this.typicalRestrictID));
                test.Summa = ReadNumber(this.textBoxSumma);
                test.CurrentSumma = ReadNumber(this.textBoxCurrentSumma);
                test.OperationCount = ReadNumber(this.textBoxOperationCount);
                test.CurrentOperationCount = ReadNumber(this.textBoxCurrentOperationCount);
                test.OperationSumma = ReadNumber(this.textBoxOperationSumma);
                // An unchecked date picker sends null; a checked one sends the date with its time
                // cut off.
                test.OperationDate = this.dateTimePickerOperationDate.Checked ? this.dateTimePickerOperationDate.Value.Date : (DateTime?)null;
                RTypicalRestrictTestResult result;
                using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    // The provider stays locked during the test, so other code that locks on the
                    // same provider object waits.
                    lock (provider)
                    {
                        result = test.Test(provider);
                    }
                }
                foreach (RTypicalRestrictTestResultItem item in result)
                {
                    this.listViewResult.Items.Add(new ListViewItem(new string[] { item.Code, item.Name, item.Value }));
                }
            }
            catch (FormatException)
            {
                // Only parse failures land here; the test has not run and the list stays empty.
                MessageBox.Show(this, "Значение должно быть числом", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (RGeneralException ex)
            {
                this.ShowErrorDialog(ex.ErrorCollection);
            }
        }

        private void buttonClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
