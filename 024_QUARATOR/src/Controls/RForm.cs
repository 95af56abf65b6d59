using System;
using System.Text;
using System.Windows.Forms;
using QUARATOR.Core;

namespace QUARATOR.Controls
{
    /// <summary>
    /// Base Windows Forms window of the client: a form that edits an object in one of the
    /// <see cref="RFormEditingMode"/> modes.
    /// </summary>
    public class RForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// True while the forms are embedded in the MDI host program.
        /// </summary>
        public static bool WorkInGupta { get; set; }

        /// <summary>
        /// Raised when the object failed validation or could not be saved.
        /// </summary>
        public event EventHandler ValidateFailed;

        /// <summary>
        /// Raised when the form closes, so that the settings of the elements it hosts are saved.
        /// </summary>
        public event EventHandler SaveSettingEvent;

        /// <summary>Режим редактирования</summary>
        public RFormEditingMode EditingMode { get; set; }

        /// <summary>Редактируемый объект</summary>
        public object EditingObject { get; set; }

        /// <summary>
        /// Whether the form becomes visible when it is first shown; a form that is not stays hidden
        /// until its Visible is set.
        /// </summary>
        public bool InitialVisibility
        {
            get { return m_InitialVisibility; }
            set { m_InitialVisibility = value; }
        }
        private bool m_InitialVisibility = true;
        private bool m_FirstShown;

        protected override void SetVisibleCore(bool value)
        {
            if (value && !m_FirstShown)
            {
                m_FirstShown = true;
                if (!InitialVisibility)
                {
                    if (!IsHandleCreated)
                        CreateHandle();
                    value = false;
                }
            }
            base.SetVisibleCore(value);
        }

        /// <summary>
        /// Checks the edited object before it is saved.
        /// </summary>
        protected virtual void OnFormValidating()
        {
        }

        /// <summary>
        /// Standard end of a save or delete: the form closes with OK.
        /// </summary>
        protected virtual void SaveOrDeleteObject()
        {
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Shows the errors, one a line.
        /// </summary>
        protected virtual void ShowErrorDialog(IErrorCollection errors)
        {
            StringBuilder sb = new StringBuilder();
            foreach (IError error in errors)
                sb.AppendLine(error.Text);
            MessageBox.Show(this, sb.ToString(), Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Shows the form without blocking its caller, as a child of its MDI parent when one is set.
        /// </summary>
        public void ShowForm()
        {
            Show();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            EventHandler handler = SaveSettingEvent;
            if (!e.Cancel && handler != null)
                handler(this, EventArgs.Empty);
        }

        protected void RaiseValidateFailed()
        {
            EventHandler handler = ValidateFailed;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }
}
