/*
 * Editor view model for a typical operation document. A constructor loads, creates or copies the
 * document according to the id and edit mode. In release builds, standard documents are forced
 * into view-only mode. The document's PropertyChanged events are forwarded to the view, and
 * changes to the income or withdrawal flags also refresh the filtered cash-symbol list. Assignment
 * templates are added, marked deleted and test-compiled through lazily built commands. A test
 * compile saves the document inside a transaction that is always rolled back. OK saves or deletes
 * the document through the base save pipeline. Close asks whether to save pending changes first.
 */
using System;
using System.Linq;

using System.Linq.Expressions;
using System.Transactions;
using System.Windows;
using System.Windows.Input;

using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Collection;

using QUARATOR.ServiceClient.Authentication;
using QUARATOR.ViewModel.Core;
using QUARATOR.View.Core;
using QUARATOR.Unity.Core;
using QUARATOR.View;
using QUARATOR.Activity.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Financial.Internal.Service;
using QUARATOR.Business.Financial.TypicalOperationDocument.Centura2CSharp;
using RTypicalOperationDocument = QUARATOR.Business.Financial.TypicalOperationDocument.Centura2CSharp.RTypicalOperationDocument;

namespace QUARATOR.Financial.DALDAVEL.TypicalOperationDocument
{
    internal class TypicalOperationDocumentEditorViewModel : RBaseEditablePhaseViewModel
    {
        /// <summary>
        /// Always set through SetTypicalOperationDocument so the PropertyChanged subscription
        /// follows the current document.
        /// </summary>
        RTypicalOperationDocument m_TypicalOperationDocument;
        private INamedValueCollection m_SourceReports;
        /// <summary>
        /// Full cash-symbol list, loaded once and then filtered on each read of
        /// CashSymbolsCollection.
        /// </summary>
        private RCashSymbolCollection m_CashSymbolsCollection;
        private RDelegateCommand m_AddAssignmentTemplateCommand;
        private RDelegateCommand m_DeleteAssignmentTemplateCommand;
        private string m_CompiledTemplate;
        private RDelegateCommand m_TestAssignmentTemplateCommand;
		private IAssignmentTemplate m_SelectedAssignmentTemplate;

		private bool m_DontRaiseEvents;

        #region Конструкторы
        /// <summary>
        /// A positive id loads an existing document, and anything else creates a new one. In
        /// ChildObject mode the result is always turned into an unsaved, non-standard document.
        /// </summary>
        public TypicalOperationDocumentEditorViewModel(IActivity activity, decimal typicalDocumentID, ViewModelEditMode mode)
            : base(activity)
        {
            //Определяем контроль ответов пользователя и запроса на закрытие формы
            UseStandardUserConfirmFramework = true;
            ConfirmQuestionOnOk = false;

            RTypicalOperationDocument typicalOperationDocument = null;

            if (typicalDocumentID > 0)
            {
                typicalOperationDocument = new RTypicalOperationDocument(typicalDocumentID, ObjectUsingMode.None);
            }
            else
            {
                typicalOperationDocument = new RTypicalOperationDocument();
                typicalOperationDocument.New = true;
            }

            //это стандарт. отказываем в редактировании для нестандартных версий релиза
            if (!REnvironment.Current.IsDebug)
            {
                // Outside debug builds, an edit or delete request for a standard document is
                // downgraded to ViewObject. The document can then still be opened, but not changed
                // or removed.
                if (mode == ViewModelEditMode.DeleteObject || mode == ViewModelEditMode.EditObject)
                {
                    if (typicalOperationDocument.IsStandard)
                        mode = ViewModelEditMode.ViewObject;
                }
            }

            EditMode = mode;

            //если мы изменяем документ, то делаем его копию
            if (typicalDocumentID > 0 && mode == ViewModelEditMode.ChildObject)
            {
                // The loaded document is turned into a new copy, and the read-only original
                // becomes its parent. For example, id 15 in ChildObject mode yields an unsaved
                // copy whose ParentTypicalOperationDocument is document 15.
                RTypicalOperationDocument parent = new RTypicalOperationDocument(typicalDocumentID, ObjectUsingMode.ReadOnly);
                typicalOperationDocument.CreateNewAsCopy();
                typicalOperationDocument.ParentTypicalOperationDocument = parent;
                EditMode = ViewModelEditMode.ChildObject;
            }

            //если мы добавляем документ (со службы или нового), то:
            if (mode == ViewModelEditMode.ChildObject)
            {
                // Clearing the ID and New flag makes the save insert a new document instead of
                // updating the source. This applies to a copy and also to a ChildObject request
                // with no id.
                typicalOperationDocument.New = true;
                typicalOperationDocument.ID = 0;
                typicalOperationDocument.IsStandard = false;
            }

            TypicalOperationDocument = typicalOperationDocument;
        }

        public TypicalOperationDocumentEditorViewModel(IActivity activity, RTypicalOperationDocument typicalOperationDocument, ViewModelEditMode mode)
            : base(activity)
        {
            //Определяем контроль ответов пользователя и запроса на закрытие формы
            UseStandardUserConfirmFramework = true;
            ConfirmQuestionOnOk = false;

            // A document passed in directly is always treated as new, whatever mode is given.
            typicalOperationDocument.New = true;

            EditMode = mode;
            TypicalOperationDocument = typicalOperationDocument;
        }
        #endregion

        #region Свойства

        public RTypicalOperationDocument TypicalOperationDocument
        {
            get { return m_TypicalOperationDocument; }
            private set
            {
                SetTypicalOperationDocument(value);
            }
        }

        public ITypicalOperation SelectParentOperationDocumentOperation
        {
            get
            {
                return REnvironment.Current.SystemPreferences.TypicalOperationManager.GetTypicalOperation(1398L);
            }
        }

        /// <summary>
        /// Возвращает параметры для выбора наследуемого типового операционного документа
        /// </summary>
        public RNamedNullableValueListBase SelectParentOperationDocumentOperationParameters
        {
            get
            {
                return new RNamedNullableValueList();
            }
        }

        #endregion

        #region Команды
        protected override void OnCloseCommand()
        {
            // Starts as No so that a view-mode editor, or one with nothing to save, closes without
            // asking.
            MessageBoxServiceResult result = MessageBoxServiceResult.No;

            if (IsEditObject || IsNewObject)
            {
                if (TypicalOperationDocument.NeedToSave)
                {
                    IMessageBoxService messageBoxService = QUARATOR.Unity.Core.ServiceLocator.Instance.Resolve<IMessageBoxService>();
                    // Yes saves through the OK command, and this method then does not close the
                    // editor itself. Cancel leaves the editor open. Only No clears the errors and
                    // closes.
                    result = messageBoxService.Show("Типовой операционный документ изменился. Сохранить изменения?", "Внимание", MessageBoxServiceButton.YesNoCancel, MessageBoxServiceImage.Question);
                    if (result == MessageBoxServiceResult.Yes)
                        OnOkCommand();
                }
            }

            if (result == MessageBoxServiceResult.No)
            {
                ErrorCollection.Clear();
                base.OnCloseCommand();
            }
        }

		public IAssignmentTemplate SelectedAssignmentTemplate
		{
			get { return m_SelectedAssignmentTemplate; }
			set
			{
				m_SelectedAssignmentTemplate = value;
				RaisePropertyChanged(() => SelectedAssignmentTemplate);
				// Clearing the compiled text stops a previous template's compile result from being
				// shown for a newly selected one.
				CompiledTemplate = String.Empty;
			}
		}

		public string CompiledTemplate
		{
			get { return m_CompiledTemplate; }
			private set
			{
				m_CompiledTemplate = value;
				RaisePropertyChanged(() => CompiledTemplate);
			}
		}

		public ICommand TestTemplateCommand
		{
			get
			{
				if (m_TestAssignmentTemplateCommand == null)
				{
					m_TestAssignmentTemplateCommand = new RDelegateCommand(ExecuteTestTemplateCommand, CanExecuteTestTemplateCommand);
				}
				return m_TestAssignmentTemplateCommand;
			}
		}

		/// <summary>
		/// The command parameter is the expression text. A null, non-string or blank value disables
		/// the command.
		/// </summary>
		private bool CanExecuteTestTemplateCommand(object param)
		{
			string expression = param as string;
			return !String.IsNullOrWhiteSpace(expression);
		}

		private void ExecuteTestTemplateCommand(object param)
		{
			if (CanExecuteTestTemplateCommand(param))
			{
				// The expression is always tested as a string type with expression mode 1.
				ExecuteTestBlock(param as string, 1, RPrimitiveTypes.String);
			}
		}

		private void ExecuteTestBlock(string expression, int mode, RPrimitiveTypes dataType)
		{
			//Сохраняем обработанный объект
			Exception error = null;
			RErrorCollection errors = new RErrorCollection();
			// A pooled provider is used and locked for the whole test so no other work shares its
			// transaction.
			using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
			{
				lock (provider)
				{
					Cursor cs = Mouse.OverrideCursor;
					provider.BeginTransaction(ScriptState);
					try
					{
						//сохраняем основной объект документа
						try
						{
							// The document is saved first so the check service can work with its
							// ID and current contents. Save failures made up only of warnings are
							// ignored, and any other failure stops the test.
							TypicalOperationDocument.Save(provider);
						}
						catch (Exception ex)
						{
							errors = new RErrorCollection(ex);
							if (!errors.ContainsOnlyWarnings)
								error = ex;

							errors.Clear();
						}

						if (error == null)
						{
							var service = new RCheckCriteriaService();
							service.TypicalDocumentID = TypicalOperationDocument.ID;
							service.ExpressionType = mode;
							service.Expression = expression;
							// The data type defaults to "N". String and Date map to "S" and "D",
							// and any other type keeps "N".
							service.DataType = "N";
							switch (dataType)
							{
								case RPrimitiveTypes.String:
									service.DataType = "S";
									break;
								case RPrimitiveTypes.Date:
									service.DataType = "D";
									break;
							}

							try
							{
								service.Execute(provider);
								// A non-blank service error becomes the only reported error.
								// Otherwise the compiled expression is published to the view.
								if (!String.IsNullOrWhiteSpace(service.Error))
								{
									errors.Clear();
									errors.Add(new RError(service.Error, service.ErrorDescription));
								}
								else
									CompiledTemplate = service.CompiledExpression;
							}
							catch (Exception ex)
							{
								error = ex;
							}
						}
					}
					finally
					{
						// Rolling back in finally means neither the test save nor the check ever
						// persists, even when an exception occurs. The cursor captured before the
						// transaction is restored.
						provider.Rollback();
						Mouse.OverrideCursor = cs;
					}
				}
			}

			// An exception takes priority over collected errors, and a success message appears
			// only when neither exists.
			if (error != null)
			{
				ShowErrors(error);
				return;
			}

			if (errors.Count > 0)
			{
				ShowErrors(errors);
				return;
			}

			ShowMessageWindow("Проверка прошла успешно", "Синтаксическая проверка критерия", MessageBoxServiceButton.OK, MessageBoxServiceImage.Information);
		}


		public ICommand AddAssignmentTemplateCommand
		{
			get
			{
				if (m_AddAssignmentTemplateCommand == null)
				{
					// Created once and reused, so ValidateCommands can refresh its can-execute
					// state later.
					m_AddAssignmentTemplateCommand = new RDelegateCommand(ExecuteAddAssignmentTemplateCommand, CanExecuteAddAssignmentTemplateCommand);
					m_AddAssignmentTemplateCommand.Text = "Новый";
				}
				return m_AddAssignmentTemplateCommand;
			}
		}

		private bool CanExecuteAddAssignmentTemplateCommand(object param)
		{
			return IsCanEditObject;
		}

		private void ExecuteAddAssignmentTemplateCommand(object param)
		{
			if (CanExecuteAddAssignmentTemplateCommand(param))
			{
				RAssignmentTemplate assignment = new RAssignmentTemplate();
				assignment.New = true;
				// The new template is marked new and default, added to the document's collection,
				// and selected at once for editing.
				assignment.IsDefault = true;
				TypicalOperationDocument.AssignmentTemplateCollection.Add(assignment);
				SelectedAssignmentTemplate = assignment;
			}
		}

		public ICommand DeleteAssignmentTemplateCommand
		{
			get
			{
				if (m_DeleteAssignmentTemplateCommand == null)
				{
					m_DeleteAssignmentTemplateCommand = new RDelegateCommand(ExecuteDeleteAssignmentTemplateCommand, CanExecuteDeleteAssignmentTemplateCommand);
					m_DeleteAssignmentTemplateCommand.Text = "Удалить";
				}
				return m_DeleteAssignmentTemplateCommand;
			}
		}

		private bool CanExecuteDeleteAssignmentTemplateCommand(object param)
		{
			return IsCanEditObject && param is IAssignmentTemplate;
		}

		private void ExecuteDeleteAssignmentTemplateCommand(object param)
		{
			if (CanExecuteDeleteAssignmentTemplateCommand(param))
			{
				IAssignmentTemplate assignmentTemplate = param as IAssignmentTemplate;
				// The template is flagged Deleted, not removed from the collection, so the
				// document's save can handle the deletion. Clearing the selection also clears
				// CompiledTemplate.
				assignmentTemplate.Deleted = true;
				SelectedAssignmentTemplate = null;
			}
		}

        protected override bool OnCanOkCommand()
        {
            // OK is allowed only when the base allows it and there is something to do. That means
            // the document has unsaved changes, or the editor is in delete mode, which needs no
            // change.
            return base.OnCanOkCommand() &&  //Работает основная команда
                   (
                        (TypicalOperationDocument != null && TypicalOperationDocument.NeedToSave) || //Документ изменился или новый
                        EditMode == ViewModelEditMode.DeleteObject //Документ удаляется
                   );
        }

        protected override void OnOkCommand()
        {
            //Если в отладочном режиме пользователь добавляет документ, то необходимо определить, будет ли он стандартным
            if (!IsViewObject && TypicalOperationDocument != null && TypicalOperationDocument.New)
            {
                // Every new document saved outside view mode starts as non-standard. Only in a
                // debug build, and only when it has no parent, is the user asked whether to save
                // it as standard.
                TypicalOperationDocument.IsStandard = false;

                if (REnvironment.Current.IsDebug &&
                   TypicalOperationDocument.ParentTypicalOperationDocument == null)
                {
                    MessageBoxServiceResult result = ShowMessageWindow("Сохранить типовой операционный документ как стандартно-поставляемый?", "Вопрос", MessageBoxServiceButton.YesNo, MessageBoxServiceImage.Question);

                    TypicalOperationDocument.IsStandard = result == MessageBoxServiceResult.Yes;
                }
            }

            base.OnOkCommand();
        }

        protected override void VirtOnSave(IRSaveProvider provider, object okCommandParam)
        {
            // View mode writes nothing. Delete mode deletes the document, and every other mode
            // saves it, on the same provider, before the base save.
            if (EditMode != ViewModelEditMode.ViewObject)
            {
                if (EditMode == ViewModelEditMode.DeleteObject)
                {
                    TypicalOperationDocument.Delete(provider);
                }
                else
                {
                    TypicalOperationDocument.Save(provider);
                }
            }

            base.VirtOnSave(provider, okCommandParam);
        }
        #endregion

        //=================================================================
        //                         П Р И В А Т Н Ы Е    М Е Т О Д Ы
        //=================================================================
        #region Привватные методы

        private void SetTypicalOperationDocument(RTypicalOperationDocument typicalOperationDocument)
        {
            //Отцепляемся от обработки события
            if (m_TypicalOperationDocument != null)
                m_TypicalOperationDocument.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(TypicalPhase_PropertyChanged);

            m_TypicalOperationDocument = typicalOperationDocument;

            if (m_TypicalOperationDocument != null)
                m_TypicalOperationDocument.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(TypicalPhase_PropertyChanged);
        }

        private void TypicalPhase_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            //Если изменились признаки прихода или расхода, то полностью пересоздаем реквизит CashSymbolsCollection
            if (e.PropertyName == "CanWithdraw")
            {
                RaisePropertyChanged(() => CashSymbolsCollection);
            }
            else if (e.PropertyName == "CanIncome")
            {
                RaisePropertyChanged(() => CashSymbolsCollection);
            }

            //Посылаем оповещение об изменении своего собственного свойства
            RaisePropertyChanged(e.PropertyName);
        }

        protected override void OnClose()
        {
            // Detaches the handler and drops the document reference before the base close runs.
            m_TypicalOperationDocument.PropertyChanged -= TypicalPhase_PropertyChanged;
            m_TypicalOperationDocument = null;

            base.OnClose();
        }

        #region Инфраструктурные коллекция
        public INamedValueCollection SourceReports
        {
            get
            {
                if (m_SourceReports == null)
                {
                    // Double-checked locking on SyncObject runs the query at most once per view
                    // model. Later reads return the cached collection.
                    lock (SyncObject)
                    {
                        if (m_SourceReports == null)
                        {
                            // The first row has a NULL id and the "<Нет>" name. NULLS FIRST keeps
                            // it at the top ahead of the r04 rows of type 4, which are sorted by
                            // r04rnsm.
                            string Sql = @"select '<Нет>' as r04name, NULL as r04rnsm from dual
union all
select r04name, r04rnsm from r04 where r04type=4 order by r04rnsm NULLS FIRST";
                        
                            CYDALIXCollection col = new CYDALIXCollection(new QUARATOR.Collection.Builder.CydaLixQueryExpression(Sql) { ObjectIDColumnName = "R04RNSM", ObjectNameColumnName = "R04NAME" });
                            col.Fill();
                            m_SourceReports = col;
                        }
                    }
                }

                return m_SourceReports;
            }
        }

        public RCashSymbolCollection CashSymbolsCollection
        {
            get
            {
                // A new list is built on every read, always starting with the empty symbol. If
                // neither flag is set, that single entry is all it holds.
                RCashSymbolCollection result = new RCashSymbolCollection();
                //Добавляем пустую запись
                result.Add(RCashSymbol.Empty);
                
                if (m_CashSymbolsCollection == null)
                {
                    lock (SyncObject)
                    {
                        if (m_CashSymbolsCollection == null)
                        {
                            // The full symbol list is loaded once under SyncObject and then reused
                            // for every later filter.
                            m_CashSymbolsCollection = new RCashSymbolCollection();
                            m_CashSymbolsCollection.Load();
                        }
                    }
                }

                if (TypicalOperationDocument.CanIncome || TypicalOperationDocument.CanWithdraw)
                {
                    //В зазисимости от CanIncome и CanWithdraw формируем динамическую выборку
                    foreach (RCashSymbol cs in m_CashSymbolsCollection)
                    {
                        // A symbol is included when it is allowed for a direction the document
                        // permits. The income and withdrawal checks are evaluated separately.
                        if (TypicalOperationDocument.CanIncome && cs.IsCanIncome)
                        {
                            result.Add(cs);
                        }

                        if (TypicalOperationDocument.CanWithdraw && cs.IsCanWithdraw)
                        {
                            result.Add(cs);
                        }

                    }
                }

                return result;
            }
        }

		protected override void ValidateCommands()
		{
			base.ValidateCommands();
			// Only commands that have already been created are refreshed, so that their enabled
			// state follows the current edit permissions.
			if (m_AddAssignmentTemplateCommand != null)
			{
				m_AddAssignmentTemplateCommand.RaiseCanExecuteChanged();
			}
			if (m_DeleteAssignmentTemplateCommand != null)
			{
				m_DeleteAssignmentTemplateCommand.RaiseCanExecuteChanged();
			}
		}
        #endregion
		#endregion
	}
}
