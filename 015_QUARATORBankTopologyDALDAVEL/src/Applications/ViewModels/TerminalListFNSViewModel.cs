/*
 * Gathers who signs a list of terminals for FNS and passes it to the activity. The constructor
 * titles the form from the current operation, turns on confirmation for OK and pre-fills from the
 * script user. Setting SingUser copies that user's first job and splits the user's name into
 * surname, first name and patronymic. The editable fields are then checked per property in
 * VirtCheckValue, and OK is enabled only while Validate returns no entry with IsError. On OK the
 * values are copied as wrappers into a TerminalListFSNActivity and the errors are cleared. Cancel
 * leaves a USER_CANCEL error instead. Two getters supply an employee-selection operation and its
 * fixed parameters.
 */
using System;
using System.Linq;

using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.ViewModel.Core;
using QUARATOR.ViewModel.Forms.Columns;
using System.Linq.Expressions;
using QUARATOR.Business.BankTopology;
using QUARATOR.BankTopology.DALDAVEL.Applications.Activities;

namespace QUARATOR.BankTopology.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Формирование перечень УУ для ФНС
    /// </summary>
    public class TerminalListFNSViewModel : RBaseEditablePhaseViewModel
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="activity"></param>
        public TerminalListFNSViewModel(QUARATOR.Activity.Core.IActivity activity)
            : base(activity)
        {
            // ScriptState.BankOperation and its TypicalOperation must be set, or the constructor
            // throws here.
            this.Title = this.ScriptState.BankOperation.TypicalOperation.Name;
            // The error list is cleared at the start so the form opens with no errors.
            this.ErrorCollection.Clear();
            this.UseStandardUserConfirmFramework = true;
            this.ConfirmQuestionOnOk = true;
            this.QuestionTitleOnOk = @"Сформировать перечень автоматических устройств для расчетов для ФНС?";

            if (this.ScriptState.User != null)
            {
                // The value is assigned through the property rather than the field, so its setter
                // fills Job and the name fields.
                this.SingUser = this.ScriptState.User;
            }
        }

        private IUser _singUser;

        /// <summary>
        /// Пользователь для подписи
        /// </summary>
        public IUser SingUser
        {
            get { return _singUser; }
            set
            {
                // Setting null only clears the user; Job and the name fields keep their previous
                // values, as they also do when the user has no jobs or fewer name parts.
                _singUser = value;
                NotifyPropertyChanged(() => this.SingUser);
                if (_singUser != null)
                {
                    if (_singUser.Jobs != null && _singUser.Jobs.Count > 0)
                    {
                        this.Job = _singUser.Jobs[0].Name;
                    }

                    if (!string.IsNullOrEmpty(_singUser.Name))
                    {
                        // Empty entries are dropped, so "A  B C" with a double space gives Famil
                        // "A", Name "B" and Otch "C"; a fourth part and any later parts are
                        // ignored.
                        string[] arrFIO = _singUser.Name.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        if (arrFIO.Length > 0)
                        {
                            this.Famil = arrFIO[0];
                            if (arrFIO.Length > 1)
                            {
                                this.Name = arrFIO[1];
                                if (arrFIO.Length > 2)
                                {
                                    this.Otch = arrFIO[2];
                                }
                            }
                        }
                    }
                }
            }
        }

        private bool _isRepresentative = false;

        /// <summary>
        /// Список отображается представителем
        /// </summary>
        public bool IsRepresentative
        {
            get { return _isRepresentative; }
            set
            {
                _isRepresentative = value;
                NotifyPropertyChanged(() => this.IsRepresentative);
                // Doc is announced too because its check depends on this flag, so the form
                // re-evaluates Doc when the flag changes.
                NotifyPropertyChanged(() => this.Doc);
            }
        }

        private string _job = string.Empty;

        /// <summary>
        /// Должность представителя
        /// </summary>
        [RValidateProperty]
        public string Job
        {
            get { return _job; }
            set
            {
                _job = value;
                NotifyPropertyChanged(() => this.Job);
            }
        }

        private string _famil = string.Empty;

        /// <summary>
        /// Фамилия в представителя
        /// </summary>
        [RValidateProperty]
        public string Famil
        {
            get { return _famil; }
            set
            {
                _famil = value;
                NotifyPropertyChanged(() => this.Famil);
            }
        }

        private string _name = string.Empty;

        /// <summary>
        /// Имя представителя
        /// </summary>
        [RValidateProperty]
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                NotifyPropertyChanged(() => this.Name);
            }
        }

        private string _otch = string.Empty;

        /// <summary>
        /// Отчество представителя
        /// </summary>
        [RValidateProperty]
        public string Otch
        {
            get { return _otch; }
            set
            {
                _otch = value;
                NotifyPropertyChanged(() => this.Otch);
            }
        }

        private string _doc = string.Empty;

        /// <summary>
        /// Документ подтверждающий полномочия
        /// </summary>
        [RValidateProperty]
        public string Doc
        {
            get { return _doc; }
            set
            {
                _doc = value;
                NotifyPropertyChanged(() => this.Doc);
            }
        }

        /// <summary>
        /// Проверка данных на форме
        /// </summary>
        /// <param name="propName"></param>
        /// <param name="propValue"></param>
        /// <returns></returns>
        protected override IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            // Checks start from the base errors and are matched by property names written as
            // strings, so renaming a property means changing its case label.
            IErrorCollection err = base.VirtCheckValue(propName, propValue);

            switch (propName)
            {
                case "Job":
                    if (string.IsNullOrEmpty(this.Job))
                    {
                        err.Add(new RError("TEXT", "Необходимо задать Должность лица подписывающего документ."));
                    }
                    break;

                case "Famil":
                    if (string.IsNullOrEmpty(this.Famil))
                    {
                        err.Add(new RError("TEXT", "Необходимо задать Фамилию лица подписывающего документ."));
                    }
                    break;

                case "Name":
                    if (string.IsNullOrEmpty(this.Name))
                    {
                        err.Add(new RError("TEXT", "Необходимо задать Имя лица подписывающего документ."));
                    }
                    break;

                case "Otch":
                    if (string.IsNullOrEmpty(this.Otch))
                    {
                        // Unlike the other name fields, a missing patronymic is added as an
                        // RWarning rather than an RError.
                        err.Add(new RWarning("TEXT", "Рекомендуется задать Отчество лица подписывающего документ."));
                    }
                    break;

                case "Doc":
                case "IsRepresentative":
                    // Doc is required only for a representative; the check runs under both
                    // property names so toggling the flag or editing Doc re-checks it.
                    if (string.IsNullOrEmpty(this.Doc) && this.IsRepresentative)
                    {
                        err.Add(new RError("TEXT", "Необходимо задать Наименование документа, подтверждающего полномочия представителя."));
                    }
                    break;
            }

            return err;
        }

        protected override bool OnCanOkCommand()
        {
            bool res = base.OnCanOkCommand();

            IErrorCollection err = this.Validate();
            // Only entries whose IsError is true disable OK; other entries in the collection are
            // ignored here.
            bool hasError = err.Any(delegate(IError e) { return e.IsError; });
            res = res && !hasError;

            return res;
        }

        protected override void OnOkCommand()
        {
            TerminalListFSNActivity activit = this.Activity as TerminalListFSNActivity;
            if (activit != null)
            {
                // The flag is 2 for a representative and 1 otherwise; if Activity is not a
                // TerminalListFSNActivity, nothing is copied but OK still proceeds.
                activit.SignerFlag = new NumberWrapper(this.IsRepresentative ? 2 : 1);
                activit.SignerJob = new StringWrapper(this.Job);
                activit.SignerFamil = new StringWrapper(this.Famil);
                activit.SignerName = new StringWrapper(this.Name);
                activit.SignerOtch = new StringWrapper(this.Otch);
                activit.SignerDoc = new StringWrapper(this.Doc);
            }

            // The errors are cleared before the base OK runs, so a confirmed form ends with an
            // empty collection.
            this.ErrorCollection.Clear();
            base.OnOkCommand();
        }

        protected override void OnClose()
        {
            base.OnClose();
        }

        protected override void OnCloseCommand()
        {
            this.ErrorCollection.Clear();
            // The USER_CANCEL error stays in the collection after closing, which tells cancel
            // apart from OK, whose path clears the collection.
            this.ErrorCollection.Add(new RError("USER_CANCEL"));

            base.OnCloseCommand();
        }

        ITypicalOperation _getSelEmployTypicalOperation;
        public ITypicalOperation GetSelEmployTypicalOperation
        {
            get
            {
                // The operation is looked up again on every read, and the field is overwritten
                // each time.
                _getSelEmployTypicalOperation = RTypicalOperation.GetOperation(TypicalOperationSystemName.SelectEmployeeWithMenu);
                return _getSelEmployTypicalOperation;
            }
        }

        RNamedNullableValueListBase _getSelEmployTypicalOperationParameters;
        public RNamedNullableValueListBase GetSelEmployTypicalOperationParameters
        {
            get
            {
                // A new list is built on each read, so callers never share one; it holds a true
                // flag, the number 1 and the string "0,5", passed as is.
                _getSelEmployTypicalOperationParameters = new RNamedNullableValueList();

                RNamedNullableValue par = new RNamedNullableValue("ВыбиратьОбъект", new BoolWrapper(true));
                _getSelEmployTypicalOperationParameters.Add(par);

                par = new RNamedNullableValue("Состояние", new NumberWrapper(1));
                _getSelEmployTypicalOperationParameters.Add(par);

                par = new RNamedNullableValue("ТипСотрудника", new StringWrapper("0,5"));
                _getSelEmployTypicalOperationParameters.Add(par);

                return _getSelEmployTypicalOperationParameters;
            }
        }

    }

}
