/*
 * Provides the stages for editing, viewing and partly editing a natural person, built on
 * ClientActivity. The constructor seeds the mode from the overridable GetEditMode, so
 * ClientViewActivity starts in View and the others in Edit. OnStartingPhysicalPersonActivity
 * replaces the base version: with no document it switches to Create unless a client ID arrives in
 * the hidden parameters, and with one document it takes the ID and type from that document. The
 * edit stages use ClientEditViewModel; the partial edit uses ClientViewModel with the internal
 * document strategy.
 */
using System.Collections.Generic;

using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.BankOperation.DO;
using QUARATOR.Activity.Core;
using QUARATOR.Activity.OperationEngine;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Business.Client;
using QUARATOR.Business.BankOperation;

namespace QUARATOR.Client.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Действие редактирования физического лица (на этапе)
    /// </summary>
    public class ClientEditActivity : ClientActivity
    {
        public ClientEditActivity(IScriptState scriptstate)
            : base(scriptstate)
        {
            // GetEditMode is virtual, so the override in the concrete subclass picks the initial
            // mode, for example View for ClientViewActivity.
            this.WorkingModePhaseProperty = new NumberWrapper((int)GetEditMode());
        }


        #region Переопределенные методы

        /// <summary>
        /// Unlike the base version, this one does not require a set mode or person ID. A missing ID
        /// turns the stage into Create instead of failing.
        /// </summary>
        protected override void OnStartingPhysicalPersonActivity()
        {
            try
            {
                if (ScriptState.OperationDocuments.Count == 0)
                {
                //если из скрипта пришел clientid, то не создаем физ лицо
                    decimal? clientID = readClidFromHiddenParams();
                    // A null or zero ID means there is no existing client, so the stage creates a
                    // new one.
                    if (!clientID.HasValue || clientID.Value == 0)
                    {
                        this.WorkingMode = ViewModelEditMode.Create;
                    }
                    else
                    {
                        // An ID already bound from parameters wins over the hidden field. The type
                        // is cleared, but the base getter then reports 8.
                        if (PhysicalPersonId == null)
                        {
                            PhysicalPersonId = clientID;
                            PhysicalPersonTypeId = null;
                        }
                    }


                }
                else
                    if (ScriptState.OperationDocuments.Count > 1) //выбраны больше одного документа для работы на данном этапе
                    throw new RGeneralException("OPERDOC004", ScriptState.OPID.ToString());


                //если работаем с документом
                if (WorkingMode != ViewModelEditMode.Create && ScriptState.OperationDocuments.Count == 1)
                {
                    // A single document overrides any ID and type gathered above; more than one
                    // document was already rejected with OPERDOC004 in the else branch.
                    PhysicalPersonId = ((IDraftOperationDocument)ScriptState.OperationDocuments[0]).PrimaryObjectID;
                    PhysicalPersonTypeId = ScriptState.OperationDocuments[0].PrimaryObjectTypeID;
                }
            }
            //Отлавливаем пришедшие ошибки
            catch (RGeneralException ex)
            {
                // Errors are recorded and the stage is terminated rather than the exception being
                // rethrown.
                ScriptState.ErrorCollection.AddRange(ex.ErrorCollection);
                //Прерывание выполнения действия 
                Terminate();
            }
        }

        #endregion
        /// <summary>
        /// Sets the initial mode at construction time; subclasses override it to change that mode.
        /// </summary>
        public virtual ViewModelEditMode GetEditMode()
        {
            return ViewModelEditMode.Edit;
        }
        #region Пользовательские методы

            #region Переопределенные методы

            protected override IViewModel OnGetViewModel()
            {
                return new ViewModels.ClientEditViewModel(this);
            }
            #endregion

        #endregion
    }

    /// <summary>
    /// Действие просмотра физического лица
    /// </summary>
    public class ClientViewActivity : ClientEditActivity
    {
        public ClientViewActivity(IScriptState scriptstate)
            : base(scriptstate)
        {
        }
        /// <summary>
        /// Makes the inherited constructor seed View mode instead of Edit.
        /// </summary>
        public override ViewModelEditMode GetEditMode()
        {
            return ViewModelEditMode.View;
        }
    }

    /// <summary>
    /// Adds nothing to ClientViewActivity, so it starts in View mode with the same start logic.
    /// </summary>
    public class ClientViewServiceActivity : ClientViewActivity
    {
        public ClientViewServiceActivity(IScriptState scriptstate)
            : base(scriptstate)
        {
        }
    }
    
    //Частичное редактирование физического лица
    public class ClientPartialEditActivity : ClientEditActivity
    {
        public ClientPartialEditActivity(QUARATOR.Core.OperationEngine.IScriptState scriptstate)
            : base(scriptstate)
        {
        }

        protected override QUARATOR.ViewModel.Core.IViewModel OnGetViewModel()
        {
            // Keeps the edit-stage start logic but shows ClientViewModel with the internal
            // document strategy instead of ClientEditViewModel.
            return new ViewModels.ClientViewModel(this, ViewModels.CardChangeDocumentStrategy.Internal,true, false);
        }

    }
}
