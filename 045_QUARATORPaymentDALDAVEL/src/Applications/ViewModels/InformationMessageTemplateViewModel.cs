/*
 * Backs an edit form for an information-message template. If the activity has no typical-message
 * ID and there is exactly one operation document of type INFO_MESSAGE_TEMPLATE, the constructor
 * loads that template. If the activity has a typical-message ID, it builds a new template from
 * that typical message instead. Any RGeneralException during setup is copied into the script
 * state's error collection and the activity is terminated. Directions narrows the direction list
 * by the typical message's direction and answer mode and is cached after the first read. OK and
 * Delete ask for confirmation through the message-box service resolved in OnInitialize, then call
 * SaveTemplate, and the phase completes only when that transaction commits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using QUARATOR.Activity.Core;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Core;
using QUARATOR.Business.ProviderServices;
using QUARATOR.BusinessFactory;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Payment.DALDAVEL.Applications.Activities;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Read-only mode comes from the activity's IsReadOnly parameter and switches off both editing
    /// (IsEnable) and deletion (CanDelete).
    /// </summary>
    class InformationMessageTemplateViewModel : RBaseEditablePhaseViewModel
    {
        private const long INFO_MESSAGE_TEMPLATE = 660L;

        private bool isReadOnly;
        private RProviderMessage templateMessage;
        private RStandardCollection directions;

        private IMessageBoxService messageboxService;

        public InformationMessageTemplateViewModel(IActivity activity)
            : base(activity)
        {
            // This line runs before the try block, so an exception here leaves the constructor
            // instead of being recorded in the script state.
            this.isReadOnly = ((InformationMessageTemplateActivity)base.Activity).IsReadOnly.Value.Value;

            try
            {
                decimal? typicalMessageID = ((InformationMessageTemplateActivity)base.Activity).TypicalMessageID.Value;

                // There are three cases. Exactly one document and no typical ID opens an existing
                // template. A typical ID, whatever the document count, creates a new template.
                // Anything else fails; for example, zero documents with no typical ID reaches the
                // final else and terminates the activity.
                if (base.ScriptState.OperationDocuments.Count == 1 && !typicalMessageID.HasValue)
                {
                    decimal docID = base.ScriptState.OperationDocuments[0].PrimaryObjectID;
                    decimal docTypeId = (decimal)base.ScriptState.OperationDocuments[0].PrimaryObjectTypeID;

                    if (docTypeId != INFO_MESSAGE_TEMPLATE)
                    {
                        throw new RGeneralException(String.Concat(
                            "Не верный тип объекта в основном элементе (", docTypeId, ")"));
                    }

                    // Assigning through the property rather than the field raises the
                    // TemplateMessage change notification for the view.
                    this.TemplateMessage = RBusinessObjectFactory.Current.GetObject(docID, docTypeId) as RProviderMessage;
                }
                else if (typicalMessageID.HasValue)
                {
                    // The typical message is loaded first so its direction, answer mode and
                    // external system name are available to the new template.
                    var typicalMessage = new RTypicalProviderMessage(typicalMessageID.Value);
                    typicalMessage.Load();

                    this.TemplateMessage = new RProviderMessage();
                    this.TemplateMessage.Create(INFO_MESSAGE_TEMPLATE);

                    // TypicalProviderMessage must be set before Directions is read, because the
                    // Directions getter reads the typical message's direction and answer mode. The
                    // new template's direction defaults to the first allowed entry.
                    this.TemplateMessage.TypicalProviderMessage = typicalMessage;

                    this.TemplateMessage.Direction = this.Directions[0];
                    
                    this.TemplateMessage.ExternalSystemName = typicalMessage.ExternalSystemName;
                    this.TemplateMessage.User = (RUser)base.ScriptState.User;
                }
                else
                {
                    throw new RGeneralException("Количество операционных документов по операции больше одного");
                }

                // Both branches must leave a typical message attached, since Directions depends on
                // it.
                if (this.TemplateMessage.TypicalProviderMessage == null)
                {
                    throw new RGeneralException("Не определено типовое сообщение для шаблона");
                }
            }
            catch (RGeneralException exc)
            {
                // Errors go to the script state and the activity is terminated, so the constructor
                // itself does not throw an RGeneralException to its caller.
                base.ScriptState.ErrorCollection.AddRange(exc.ErrorCollection);
                base.Activity.Terminate();
            }
        }

        /// <summary>
        /// Информационное сообщение
        /// </summary>
        public RProviderMessage TemplateMessage
        {
            get
            {
                return this.templateMessage;
            }
            set
            {
                this.templateMessage = value;
                base.RaisePropertyChanged("TemplateMessage");
            }
        }

        /// <summary>
        /// Признак "Только просмотр"
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return this.isReadOnly;
            }
        }

        /// <summary>
        /// Признак "Доступно редактирование"
        /// </summary>
        public bool IsEnable
        {
            get
            {
                return !this.isReadOnly;
            }
        }

        /// <summary>
        /// Признак "Можно удалимть"
        /// </summary>
        public bool CanDelete
        {
            get
            {
                // A template still marked New can't be deleted, and read-only mode also blocks
                // deletion.
                return this.IsEnable && !this.TemplateMessage.New;
            }
        }

        /// <summary>
        /// Направление информационного сообщения
        /// </summary>
        public RStandardCollection Directions
        {
            get
            {
                // The list is computed once and cached, so later changes to the typical message do
                // not refresh it.
                if (this.directions == null)
                {
                    RStandardCollection allDirection = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.ProviderMessageDirection);
                    // The typical message's Direction.ID is cast to
                    // TypicalInformationMessageViewModel.DirectionTypes. If it matches none of the
                    // three branches, directions stays null and is recomputed on the next read.
                    TypicalInformationMessageViewModel.DirectionTypes currentDirection = (TypicalInformationMessageViewModel.DirectionTypes)this.TemplateMessage.TypicalProviderMessage.Direction.ID;

                    if (currentDirection == TypicalInformationMessageViewModel.DirectionTypes.Input)
                    {
                        // An input typical message whose answer mode is "1" offers every
                        // direction. Any other answer mode keeps only ID 1.
                        if (TemplateMessage.TypicalProviderMessage.AnswerMode.StringID == "1")
                        {
                            this.directions = allDirection;
                        }
                        else
                        {
                            var availabelDirection = allDirection.Where(delegate(IStandardCollectionItem entry)
                            {
                                return entry.ID == 1; // входящее
                            });

                            this.directions = new RStandardCollection(availabelDirection);
                        }
                    }
                    else if (currentDirection == TypicalInformationMessageViewModel.DirectionTypes.Output)
                    {
                        var availabelDirection = allDirection.Where(delegate(IStandardCollectionItem entry)
                        {
                            return entry.ID == 2; // исходящее
                        });

                        this.directions = new RStandardCollection(availabelDirection);
                    }
                    else if (currentDirection == TypicalInformationMessageViewModel.DirectionTypes.Tranzit)
                    {
                        // Transit typical messages get the same single-entry list as input
                        // messages without answers.
                        var availabelDirection = allDirection.Where(delegate(IStandardCollectionItem entry)
                        {
                            return entry.ID == 1; // входящее
                        });

                        this.directions = new RStandardCollection(availabelDirection);
                    }
                }
                return this.directions;
            }
        }

        /// <summary>
        /// Saves or deletes TemplateMessage in one transaction from the save-provider pool and
        /// returns true only after Commit. On any exception it rolls back, shows the errors in the
        /// validation form and returns false. The using block disposes the provider in every case.
        /// </summary>
        private bool SaveTemplate(bool isDelete)
        {

            bool isSaved = false;

            using (IRSaveProvider saver =
                    REnvironment.Current.SaveProviderPool.GetProvider())
            {
                try
                {
                    saver.BeginTransaction(this.ScriptState);
                    if (isDelete)
                        this.TemplateMessage.Delete(saver);
                    else
                        this.TemplateMessage.Save(saver);
                    saver.Commit();
                    isSaved = true;
                }
                catch (RGeneralException exc)
                {
                    saver.Rollback();
                    REnvironment.Current.ValidateResultForm.ShowErrors(exc.ErrorCollection);
                }
                catch (Exception exc)
                {
                    saver.Rollback();
                    // Exceptions that are not RGeneralException are wrapped, so their full text
                    // reaches the same error form.
                    REnvironment.Current.ValidateResultForm.ShowErrors(new RGeneralException(exc.ToString()).ErrorCollection);
                }
            }
            return isSaved;
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            try
            {
                // OK and Delete both depend on this service. If it can't be resolved, error U0001
                // is recorded with the requested type name and the activity ends.
                this.messageboxService = QUARATOR.Unity.Core.ServiceLocator.Instance.Resolve<IMessageBoxService>();
            }
            catch (QUARATOR.Unity.Core.ResolutionFailedException exc)
            {
                base.ScriptState.AddError("U0001", exc.RequestedTypeName);
                base.Activity.Terminate();
            }
        }

        protected override void OnOkCommand()
        {
            bool isSaved = false;
            // Answering No leaves isSaved false, so the phase stays open. A failed save also keeps
            // it open, with its errors already shown.
            if (this.messageboxService.Show("Сохранить шаблон?", "Внимание", MessageBoxServiceButton.YesNo, MessageBoxServiceImage.Question) == MessageBoxServiceResult.Yes)
            {
                isSaved = SaveTemplate(false);
            }

            if (isSaved)
            {
                base.OnOkCommand();
            }
        }

        private void DeleteTemplate()
        {
            bool isDelete = false;
            if (this.messageboxService.Show("Удалить шаблон?", "Внимание", MessageBoxServiceButton.YesNo, MessageBoxServiceImage.Question) == MessageBoxServiceResult.Yes)
            {
                isDelete = SaveTemplate(true);
            }

            if (isDelete)
            {
                // A successful delete completes the phase through the base OK handling, the same
                // path a save takes.
                base.OnOkCommand();
            }
        }

        public ICommand DeleteCommand
        {
            get
            {
                // A new command object is created on every read of this property.
                return new RDelegateCommand(
                    delegate()
                    {
                        DeleteTemplate();
                    });
            }
        }
    }
}
