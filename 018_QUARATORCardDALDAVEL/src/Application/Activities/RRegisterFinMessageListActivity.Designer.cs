using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using QUARATOR.Activity.Core;
using QUARATOR.Card.DALDAVEL.Application.ViewModels;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.CoreActivities.DataGrid;
using QUARATOR.ViewModel.Core;
using System.Linq;
using QUARATOR.Core.Helpers;
using QUARATOR.Activity.DataGrid;
using System.Data;
using QUARATOR.Common.Utils;
using QUARATOR.Common;
using QUARATOR.Common.Helpers;
using QUARATOR.Controls.SQL;
using QUARATOR.DB.SQL;
using QUARATOR.Business.Helpers;
using QUARATOR.Business.BankOperation;

namespace QUARATOR.Card.DALDAVEL.Application.Activities
{
    public class RRegisterFinMessageListActivity : DataGridActivity
    {
        #region Свойства

        /// <summary>
        /// Режим работы
        /// </summary>
        [ActivityParameter(AlternativeName = "Режим")]
        public NumberWrapper NMode
        {
            get
            {
                return this._nmode;
            }
            set
            {
                this._nmode = value;

                NotifyPropertyChanged(() => this.NMode);
                NotifyPropertyChanged(() => this.Mode);
            }
        }
        private NumberWrapper _nmode;

        /// <summary>
        /// Текущий режим работы этапа
        /// </summary>
        public RegisterWorkingMode Mode
        {
            get
            {
                if (this.NMode == null || this.NMode.Value == null)
                    return RegisterWorkingMode.Reference;

                return (RegisterWorkingMode)(int)this.NMode.Value.Value;
            }
        }

        /// <summary>
        /// Идентификатор операции
        /// </summary>
        public decimal? Opid { get; set; }

        #endregion Свойства

        #region Конструкторы

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="scriptState">Состояние выполнения скрипта операции</param>
        public RRegisterFinMessageListActivity(IScriptState scriptState)
            : base(scriptState)
        {
            this.ReportName = new StringWrapper("tblRegisterList");
        }

        #endregion Конструкторы

        #region Методы

        protected override IViewModel OnGetViewModel()
        {
            try
            {
                this.SetReportAndCollection();
            }
            catch (Exception ex)
            {
                if (!(ex is RTerminateActivityException))
                    this.ScriptState.AddError("ERROR_PARAMS", ex.Message);

                this.Terminate();

                return null;
            }

            if (this.dataGridViewModel == null)
                this.dataGridViewModel = new RRegisterFinMessageListViewModel(this, this.SqlCollection, this.Report, this.Mode);

            if (this.PhaseWindowHeader != null && !this.PhaseWindowHeader.IsNull && this.dataGridViewModel != null && !String.IsNullOrWhiteSpace(this.PhaseWindowHeader.Value))
                this.dataGridViewModel.Title = this.PhaseWindowHeader.Value;

            if (this.SetDefaultSettingOnStart != null && !this.SetDefaultSettingOnStart.IsNull)
                this.dataGridViewModel.SetDefaultSettingOnStart = this.SetDefaultSettingOnStart.Value.Value;

            return this.dataGridViewModel;
        }

        protected override QUARATOR.View.Core.IView OnGetView()
        {
            return base.OnGetView();
        }

        protected override void OnStarting(IActivityParameters parameters)
        {
            this.Report_Parameters = this.SetReportParams(this.ScriptState);
            this.Select_Object = this.Mode == RegisterWorkingMode.SelectTransactions;

            if (this.PhaseWindowHeader == null || this.PhaseWindowHeader.IsNull)
                this.PhaseWindowHeader = new StringWrapper("Ввод реестров слипов");

            base.OnStarting(parameters);
        }

        protected virtual string SetReportParams(IScriptState scriptState)
        {
            string retval = String.Empty;

            #region Установка режима просмотра

            // Если заполнен параметр Mode, то устанавливаем режим работы этапа в зависимости от него.
            if (this.NMode != null && !this.NMode.IsNull && this.NMode.Value != null)
            {
                switch ((int)NMode.Value.Value)
                {
                    case -2: NMode.Value = 2; break;
                    case 4: NMode.Value = 1; break;
                    default: NMode.Value = 0; break;
                }
                retval = "NMODE=" + NMode.Value.Value;
            }

            // Если параметр Mode не заполнен, то режим работы этапа берется из параметра операции, а также формируется where условие
            else
            {
                var tblMode = scriptState.BankOperation.Parameters.FirstOrDefault(p => p.Name == "tblmode");

                //формируем where условие
                retval = tblMode != null ? "NMODE=" + tblMode.Value : String.Format("NMODE={0}", 0);

                Decimal parseVal;
                //устанавливаем режим работы этапа
                this.NMode = tblMode != null && Decimal.TryParse(tblMode.Value, out parseVal) ? new NumberWrapper(parseVal) : new NumberWrapper(0);
            }

            // В режиме обработки идентификатор операции берется из текущей операции
            if (this.Mode == RegisterWorkingMode.Processing)
                this.Opid = this.ScriptState.PRID > 0 ? this.ScriptState.PRID : this.ScriptState.OPID;

            #endregion Установка режима просмотра

            if (scriptState.BankOperation.Parameters.Any(p => !p.Name.Contains("tblmode")))
            {
                var refreshInfo = scriptState.BankOperation.Parameters.Where(p => !p.Name.Contains("tblmode"));
                foreach (var item in refreshInfo)
                {
                    string name = item.Name;
                    string value = item.Value;
                    bool exactValue = false;

                    if (value.StartsWith("~"))
                    {
                        value = value.Remove(0, 1);
                        exactValue = true;
                    }

                    switch (name)
                    {
                        case "btchlist": retval += String.Format(!exactValue ? ";C14MBNM={0}" : ";C14MBNM^R={0}", value); break;
                        case "opidlist":
                            if (!this.Opid.HasValue && !scriptState.BankOperation.Parameters.Any(p => p.Name.Contains("parentOPID")))
                            {
                                try
                                {
                                    this.Opid = Convert.ToDecimal(value);
                                }
                                catch (FormatException)
                                {
                                    this.Opid = null;
                                }
                            }
                            break;
                    }
                }
                this.FilterBehavior = new NumberWrapper(0);
            }
            else
            {
                if (scriptState.OperationDocuments.Any())
                {
                    var operationDocument = scriptState.OperationDocuments[0];

                    if (operationDocument.PrimaryObjectID > 0)
                    {
                        retval += ";C14MBNM=" + operationDocument.PrimaryObjectID;
                        this.FilterBehavior = new NumberWrapper(0);
                    }
                    else
                        this.FilterBehavior = this.Mode == RegisterWorkingMode.Processing ? new NumberWrapper(0) : new NumberWrapper(1);
                }
                else
                    this.FilterBehavior = this.Mode == RegisterWorkingMode.Processing ? new NumberWrapper(0) : new NumberWrapper(1);
            }

            return retval;
        }

        #endregion Методы
    }
}
