using System;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Core;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Activity.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Financial.Interface;
using QUARATOR.Financial.Data;
using QUARATOR.Indentification;
using QUARATOR.Common;
using QUARATOR.Financial.DALDAVEL.Applications.ViewModels;
using QUARATOR.Financial.DALDAVEL.Presentation;

namespace QUARATOR.Financial.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Редактирование полей ограничения с заданным идентификатором UBPRSTRCTID
    /// </summary>
    public class ObjectRestrictionsEditActivity : RBasePhaseActivity
    {
        #region Работа с параметра RWS активности

        /// <summary>
        /// Режим просмотра
        /// </summary>
        [ActivityParameter(AlternativeName = "РежимПросмотра")]
        public BoolWrapper ReadOnlyMode { get; set; }

        /// <summary>
        /// Код применимости ограничения
        /// </summary>
        [ActivityParameter(AlternativeName = "ПриминимостьОграничения")]
        private NumberWrapper RestrictionUsedForID { get; set; }

        /// <summary>
        /// Set only in OnStarting; it always holds a defined RRestrictUsedFor value, with Default
        /// used as the fallback.
        /// </summary>
        public RRestrictUsedFor RestrictionUsedFor { get; set; }

        #endregion

        #region Инициализация активности

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="scriptState">Интерфейс процессинга</param>
        public ObjectRestrictionsEditActivity(IScriptState scriptState)
            : base(scriptState)
        { }

        /// <summary>
        /// Метод вызывается перед началом активности до OnStart
        /// </summary>
        /// <param name="activityParameters"></param>
        protected override void OnStarting(IActivityParameters activityParameters)
        {
            // Exactly one operation document is required; zero documents and more than one each
            // get their own error code.
            if (ScriptState.OperationDocuments.Count == 0)
            {
                ScriptState.AddError("VBS04", ScriptState.OPID.ToString());
                this.Terminate();
            }
            else if(ScriptState.OperationDocuments.Count>1)
            {
                ScriptState.AddError("OPERDOC004", ScriptState.OPID.ToString());
                this.Terminate();
            }

            //Проверки параметра - режим просмотра
            if (ReadOnlyMode.IsNull) { ReadOnlyMode.Value = false; }

            //Проверки параметра - необходимо определить RestrictUsedFor
            //по значению RestrictionUsedForID
            //Для этого - сначала проверяем, действительно ли код нам передали
            bool resultFlag = false;
            // Stays 0 when no code is passed, but resultFlag is then false, so None is used
            // instead.
            int restrictUsedForIDnum = 0;
            if (!RestrictionUsedForID.IsNull)
            {
                // The fractional part is dropped by the int cast, so 2.7 is checked as 2.
                restrictUsedForIDnum = (int)RestrictionUsedForID.Value.Value;
                Type enumType = typeof(RRestrictUsedFor);
                // Only values declared in RRestrictUsedFor pass this check; any other number falls
                // back to None below.
                resultFlag = Enum.IsDefined(enumType, restrictUsedForIDnum);
            }

            //так то - если кода нет, или он неверный, то задаем значение для формы ограничения
            //по умолчанию (в зависимости от типа операции)
            if (resultFlag)
            {
                RestrictionUsedFor = (RRestrictUsedFor)restrictUsedForIDnum;
            }
            else
            {
                RestrictionUsedFor = RRestrictUsedFor.None;
            }
            base.OnStarting(activityParameters);
        }


        /// <summary>
        /// Получение модели преставления активности
        /// </summary>
        /// <returns></returns>
        protected override IView OnGetView()
        {
            return new ObjectRestrictionsEditView();
        }

        /// <summary>
        /// Получение модели представления
        /// </summary>
        /// <returns></returns>
        protected override IViewModel OnGetViewModel()
        {
            return new ObjectRestrictionsEditViewModel(this);
        }

        #endregion
    }
}
