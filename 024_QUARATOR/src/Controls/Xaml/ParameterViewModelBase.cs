using System;
using System.ComponentModel;
using QUARATOR.Activity.Core;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Common;
using QUARATOR.Collection;
using QUARATOR.Collection.Builder;
using QUARATOR.Core.OperationEngine;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Controls.Xaml
{
    /// <summary>
    /// Модель представления параметров отчёта (фильтра): создаётся без деятельности, деятельность
    /// и коллекция назначаются после создания. Ok и закрытие передаются владельцу событиями
    /// NextEvent и CloseEvent.
    /// </summary>
    public class ParameterViewModelBase : RBaseEditableViewModel
    {
        private CYDALIXCollection m_SqlCollection;
        private CydaLixParameterCollection m_ParameterCollection;
        private CydaLixParameter m_Parameter;

        public ParameterViewModelBase()
            : base(null)
        {
        }

        /// <summary>
        /// Пользователь подтвердил параметры
        /// </summary>
        public event EventHandler NextEvent;

        /// <summary>
        /// Пользователь закрыл форму параметров
        /// </summary>
        public event EventHandler CloseEvent;

        /// <summary>
        /// A model handed to an activity (the grid hands its filter's to each filter it opens) ends
        /// it with Cancel until its OK.
        /// </summary>
        public new IActivity Activity
        {
            get { return base.Activity; }
            set { base.Activity = value; SetResult(RActivityResult.Cancel); }
        }

        /// <summary>
        /// Состояние сценария деятельности этапа, которой передана модель
        /// </summary>
        public IScriptState ScriptState
        {
            get { return GetScriptState(); }
        }

        public CYDALIXCollection SqlCollection
        {
            get { return m_SqlCollection; }
            set
            {
                m_SqlCollection = value;
                RaisePropertyChanged("SqlCollection");
                RaisePropertyChanged("ParameterCollection");
            }
        }

        /// <summary>
        /// Параметры, заданные явно, иначе параметры SqlCollection
        /// </summary>
        public CydaLixParameterCollection ParameterCollection
        {
            get
            {
                if (m_ParameterCollection == null && m_SqlCollection != null)
                {
                    return m_SqlCollection.Parameters;
                }

                return m_ParameterCollection;
            }
            set
            {
                m_ParameterCollection = value;
                RaisePropertyChanged("ParameterCollection");
            }
        }

        /// <summary>
        /// Параметр-владелец, если модель описывает вложенные параметры
        /// </summary>
        public CydaLixParameter Parameter
        {
            get { return m_Parameter; }
            set
            {
                m_Parameter = value;
                RaisePropertyChanged("Parameter");
            }
        }

        /// <summary>
        /// Текст ошибок параметров (пусто, если ошибок нет)
        /// </summary>
        public string Error
        {
            get { return ((IDataErrorInfo)this).Error; }
        }

        /// <summary>
        /// A filter's settings are kept per report: the key is the model's type and its report's ID.
        /// </summary>
        protected override string GetUnicName()
        {
            CydaLixReport report = SqlCollection != null ? SqlCollection.Report : null;
            if (report == null && Activity is FilterActivity)
                report = ((FilterActivity)Activity).Report;
            return report == null ? base.GetUnicName() : string.Format("{0}.{1}", base.GetUnicName(), report.ID);
        }

        /// <summary>
        /// A setting applied (chosen, or the default one at start) puts its "path=value" pairs into
        /// the parameters, as they were saved from them.
        /// </summary>
        protected override void SetSetting(IUserSettingItem setting)
        {
            if (ParameterCollection != null)
                ParameterCollection.ParseParametersString(setting.PersentationValue, true);
        }

        protected override void OnOkCommand()
        {
            // The activity ends with its view model's result (RBaseVisualActivity.BeforeTerminate).
            SetResult(RActivityResult.Ok);
            EventHandler handler = NextEvent;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        protected override void OnCloseCommand()
        {
            EventHandler handler = CloseEvent;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
