using System;
using System.Windows.Forms;

using QUARATOR.View.Core;

using QUARATOR.Common;

namespace QUARATOR.Controls
{
    /// <summary>
    /// Класс формы с подключением к SQL-серверу.
    /// Реализует автоматическое создание, сохранение
    /// типобезопасный доступ к соединению IConnection
    /// Этот класс не требуется для генерируемых форм
    /// Класс нужен для ручного создания форм с поддержкой SQL-сохранения
    /// </summary>
    public class CYDALIXGuptaForm : RGuptaForm
    {
        /// <summary>
        /// Lazily obtained from the shared save-provider pool; null means no provider is held, so
        /// nothing needs returning to the pool.
        /// </summary>
        IRSaveProvider m_pConnection;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// конструктор
        /// </summary>
        public CYDALIXGuptaForm()
        {
            InitializeComponent();
            m_pConnection = null;
        }
        /// <summary>
        /// Подключение к SQL-Серверу
        /// при использовании соединения 
        /// нужно использовать свойство Connection
        /// а не FormConnection
        /// </summary>
        public IRSaveProvider Connection
        {
            get
            {
                // The first access takes a provider from the pool and keeps it until the handle is
                // destroyed or the form is disposed, so every later use in this form works on the
                // same provider.
                if (m_pConnection == null)
                    m_pConnection = REnvironment.Current.SaveProviderPool.GetProvider();

                return m_pConnection;
            }
        }
        /// <summary>
        /// Освобождаем соединение при закрытии формы
        /// </summary>
        /// <param name="e"></param>
        protected override void OnHandleDestroyed(EventArgs e)
        {
            if (m_pConnection != null)
            {
                // Returning the provider and nulling the field keeps the later Dispose from
                // releasing it a second time; a Connection access after this takes a fresh one.
                REnvironment.Current.SaveProviderPool.ReleaseProvider(m_pConnection);
                m_pConnection = null;
            }
            base.OnHandleDestroyed(e);
        }
        /// <summary>
        /// в случае переопределения нужно вызвать
        /// метод базового класса
        /// </summary>
        protected override void OnFormValidating()
        {
        }
        /// <summary>
        /// cохранение объекта в базу данных
        /// </summary>
        protected override void SaveOrDeleteObject()
        {
            RErrorCollection errors = new RErrorCollection();
            //Если есть ошибки (предварительно)
            lock (Connection)
            {
                // The lock is on the provider itself, so another thread using the same provider
                // cannot interleave its own transaction with this save or delete.
                Connection.BeginTransaction(null);
                //пробуем сделать сохранение
                try
                {
                    // Delete and Save failures of type RDBSavedException are collected rather than
                    // rethrown, so the single commit-or-rollback decision below sees them.
                    if (EditingMode == RFormEditingMode.Delete)
                    {
                        try
                        {
                            ((RBaseObject)EditingObject).Delete(Connection);
                        }
                        catch (RDBSavedException ex)
                        {
                            errors.AddRange(ex.ErrorCollection.GetOnlyErrorsCollection);
                            //добавляем и идём дальше искать
                        }
                    }
                    else
                    {
                        try
                        {
                            ((RBaseObject)EditingObject).Save(Connection);
                        }
                        catch (RDBSavedException ex)
                        {
                            errors.AddRange(ex.ErrorCollection.GetOnlyErrorsCollection);
                            //добавляем тоже 
                        }
                    }
                    // The commit happens only when no errors were gathered; any collected error
                    // rolls back the whole transaction.
                    if (errors.IsEmpty)
                        Connection.Commit();
                    else
                        Connection.Rollback();

                }
                catch (RGeneralException mex) //ошибки работы с сервером
                {
                    // Any other server error raised inside the transaction becomes one SQL_ERROR
                    // entry and is rolled back the same way.
                    errors.Add(new RError("SQL_ERROR", mex.Message));
                    Connection.Rollback();
                }
            }
            // On failure, the error dialog is shown and validation is reported as failed, and the
            // base save step is skipped, so it runs only after a commit.
            if ((errors.Count > 0))
            {
                ShowErrorDialog(errors);
                RaiseValidateFailed();
                return;
            }
            //стандартный алгоритм
            base.SaveOrDeleteObject();
        }
        /// <summary>
        /// Освобождаем ресурсы управляемого объекта
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            // This runs whether disposing is true or false, and it does nothing if
            // OnHandleDestroyed has already given the provider back.
            if (m_pConnection != null)
            {
                REnvironment.Current.SaveProviderPool.ReleaseProvider(m_pConnection);
                m_pConnection = null;
            }
            base.Dispose(disposing);
        }
        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // CYDALIXGuptaForm
            // 
            this.Name = "CYDALIXGuptaForm";
            this.Text = "FormWithConnection";
            this.ResumeLayout(false);

        }

        #endregion
    }
}
