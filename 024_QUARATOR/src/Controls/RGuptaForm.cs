using System;
using System.Text;
using System.Windows.Forms;
using QUARATOR.Core;

namespace QUARATOR.Controls
{
    /// <summary>
    /// A form that the MDI host program shows in a window of its own: a container control (not a
    /// top-level Form) that edits an object in one of the <see cref="RFormEditingMode"/> modes and
    /// reports its closing through FormClosed.
    /// </summary>
    public class RGuptaForm : ContainerControl
    {
        private bool m_Closed;

        /// <summary>
        /// Raised once when the form closes.
        /// </summary>
        public event FormClosedEventHandler FormClosed;

        /// <summary>
        /// Raised when the object failed validation or could not be saved.
        /// </summary>
        public event EventHandler ValidateFailed;

        /// <summary>Режим редактирования</summary>
        public RFormEditingMode EditingMode { get; set; }

        /// <summary>Редактируемый объект</summary>
        public object EditingObject { get; set; }

        /// <summary>
        /// Closes the form: it is hidden, FormClosed is raised and the control is disposed.
        /// </summary>
        public void Close()
        {
            if (m_Closed)
                return;
            m_Closed = true;
            Hide();
            OnFormClosed(new FormClosedEventArgs(CloseReason.UserClosing));
            Dispose();
        }

        protected virtual void OnFormClosed(FormClosedEventArgs e)
        {
            FormClosedEventHandler handler = FormClosed;
            if (handler != null)
                handler(this, e);
        }

        /// <summary>
        /// Checks the edited object before it is saved.
        /// </summary>
        protected virtual void OnFormValidating()
        {
        }

        /// <summary>
        /// Standard end of a save or delete: the form closes.
        /// </summary>
        protected virtual void SaveOrDeleteObject()
        {
            Close();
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

        protected void RaiseValidateFailed()
        {
            EventHandler handler = ValidateFailed;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }
}
