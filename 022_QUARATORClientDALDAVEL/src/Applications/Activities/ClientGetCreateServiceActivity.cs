using System.Collections.Generic;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Activity.Core;
using QUARATOR.Business.Client;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Common;
using QUARATOR.Activity.OperationEngine;
using QUARATOR.Core;
using QUARATOR.BankOperation.DO;
using QUARATOR.Business.BankOperation;

namespace QUARATOR.Client.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Интерфейс активности редактирования физического лица
    /// </summary>
    public interface IClientGetCreateServiceActivity : IClientEditActivity
    {
        bool ReadOnly { get; }
        bool NeedValidateClient { get; }
    }

    /// <summary>
    /// Этап действия получения или создания физического лица сервисное обращение
    /// перенаправляет в создание или редактирование физика
    /// </summary>
    public class ClientGetCreateServiceActivity : ClientEditActivity, IClientGetCreateServiceActivity
    {
        public ClientGetCreateServiceActivity(IScriptState scriptstate)
            : base(scriptstate)
        {
        }

        /// <summary>
        /// Ignores attached documents entirely: only the hidden client id decides between get and
        /// create.
        /// </summary>
        protected override void OnStartingPhysicalPersonActivity()
        {
            try
            {
     
                //если из скрипта пришел clientid, то не создаем физ лицо
                decimal? clientID = readClidFromHiddenParams();
                if (clientID.HasValue && clientID.Value != 0)
                {
                    if (PhysicalPersonId == null)
                    {
                        PhysicalPersonId = clientID;
                        PhysicalPersonTypeId = null;
                    }
                }
                else
                {
                    // Replaces the wrapper rather than setting WorkingMode, discarding any
                    // configured mode.
                    this.WorkingModePhaseProperty = new NumberWrapper((int)ViewModelEditMode.Create);  //ставим режим работы
                }



            }
            //Отлавливаем пришедшие ошибки
            catch (RGeneralException ex)
            {
                ScriptState.ErrorCollection.AddRange(ex.ErrorCollection);
                //Прерывание выполнения действия 
                Terminate();
            }
        }

        /// <summary>
        /// определяется закрытием формы ReadOnly
        /// он устанавливается из вьюхи по последней Закрываемой модели
        /// и закрытие вьюхи открывает материнскую без реадонли
        /// </summary>
        /// <returns></returns>
        public override ViewModelEditMode GetEditMode()
        {
            // Called from the base constructor, where ReadOnly reads ScriptState, so ScriptState
            // must already be set by base(scriptstate).
            if (ReadOnly)
                return QUARATOR.ViewModel.Core.ViewModelEditMode.View;
            else
                return QUARATOR.ViewModel.Core.ViewModelEditMode.Edit;
        }

        #region Пользовательские методы

            #region Переопределенные методы

            protected override QUARATOR.ViewModel.Core.IViewModel OnGetViewModel()
            {
                return new ViewModels.ClientGetCreateServiceViewModel(this);
            }
            #endregion

        #endregion


        /// <summary>
        /// режим только для чтения
        /// </summary>
        public bool ReadOnly    
        {
            get
            {
                bool retVal=false;
                // A missing READ_ONLY parameter means editable.
                IBankOperationParameter readonlyparam = ScriptState.BankOperation.Parameters.Find("READ_ONLY");
                if (readonlyparam != null)
                {
                    Core.BoolWrapper br = new BoolWrapper(readonlyparam.Value);
                    // A value that does not parse to a boolean leaves Value null, and .Value.Value
                    // then throws InvalidOperationException.
                    retVal = br.Value.Value;
                }
                return retVal;
            }
        }

        /// <summary>
        /// Необходимость верификации создаваемого физического лица
        /// </summary>
        public bool NeedValidateClient  
        {
            get
            {
                bool retVal = false;
                // NEED_VALIDATE behaves like READ_ONLY: absent means false, and an unparsable
                // value throws.
                IBankOperationParameter readonlyparam = ScriptState.BankOperation.Parameters.Find("NEED_VALIDATE");
                if (readonlyparam != null)
                {
                    Core.BoolWrapper br = new BoolWrapper(readonlyparam.Value);
                    retVal = br.Value.Value;
                }
                return retVal;
            }
        }
    }

}
