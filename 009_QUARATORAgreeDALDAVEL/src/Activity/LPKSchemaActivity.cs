/*
 * Opens a schedule-date calculation scheme in either edit or view mode. OnStarting reads the
 * ReadOnly parameter, which defaults to 1 (view), and picks the scheme from the ObjectID
 * parameter, or otherwise from the single operation document. When neither source exists, edit
 * mode starts a new scheme and view mode records an error. Each branch writes the scheme and edit
 * mode into the LPKSchemaViewModel produced by OnGetViewModel, then selects tab 1 and calls
 * base.OnStarting last. The as-casts yield null if ViewModel is not that type.
 */
namespace QUARATOR.Agree.DALDAVEL.Activity
{
    using System;
    using QUARATOR.Activity.Core;
    using QUARATOR.Agree.Agree;
    using QUARATOR.Agree.DALDAVEL.Application.Presentations;
    using QUARATOR.Agree.DALDAVEL.Application.ViewModels;
    using QUARATOR.Business.BankOperation;
    using QUARATOR.Common;
    using QUARATOR.Core;
    using QUARATOR.Core.OperationEngine;
    using QUARATOR.View.Core;
    using QUARATOR.ViewModel.Core;

    /// <summary>
    /// Схема расчета дат выполнения регламентных действий (ЛПК)
    /// </summary>
    internal class LPKSchemaActivity : RBasePhaseActivity
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        public LPKSchemaActivity(IScriptState scriptState) : base(scriptState) { }

        #region Property

        /// <summary>
        /// Has no lazy getter, so ObjectID is null when the script omits it; OnStarting checks for
        /// null before reading Value.
        /// </summary>
        NumberWrapper nObjectID;
        [ActivityParameter(AlternativeName = "ИдОбъекта")]
        public NumberWrapper ObjectID 
        {
            get { return nObjectID; }
            set { nObjectID = value; }
        }

        /// <summary>
        /// Bound to a script parameter, but OnStarting does not read it.
        /// </summary>
        NumberWrapper nObjectTypeID;
        [ActivityParameter(AlternativeName = "ТипСоздаваемогоОбъекта")]
        public NumberWrapper ObjectTypeID
        {
            get { return nObjectTypeID; }
            set { nObjectTypeID = value; }
        }

        /// <summary>
        /// Backing field for ReadOnly, filled on first read.
        /// </summary>
        NumberWrapper nReadOnly;

        [ActivityParameter(AlternativeName = "ТолькоПросмотр")]
        public NumberWrapper ReadOnly 
        {
            get 
            {
                // Creating the wrapper on first read lets OnStarting call ReadOnly.IsNull without
                // a null check.
                if (nReadOnly == null)
                {
                    nReadOnly = new NumberWrapper();
                }
                return nReadOnly;
            }
            set 
            {
                nReadOnly = value;
            }

        }

        #endregion

        #region Методы

        /// <summary>
        ///  Метод возвращает ссылку на представление
        /// </summary>
        protected override IView OnGetView()
        {
            return new LPKSchemaView();
        }

        /// <summary>
        /// Метод возвращает ссылку на модель представления
        /// </summary>
        protected override IViewModel OnGetViewModel()
        {
            return new LPKSchemaViewModel(this);
        }

        /// <summary>
        /// Метод инициализации
        /// </summary>
        protected override void OnStarting(IActivityParameters activityParameters)
        {
            // проверка на наличие одного доккумента
            if (this.ScriptState.OperationDocuments.Count > 1)
            {
                // More than one operation document is an error here, because the fallback below
                // reads only document 0.
                this.ScriptState.AddError("OPERDOC004", this.ScriptState.OPID.ToString());
                base.Terminate();
            }

            // если параметр ReadOnly не задан, присваиваем  ему значение по умолчанию = 1
            if (this.ReadOnly.IsNull)
            {
                // A missing mode means view mode: only an explicit 0 enables editing.
                this.ReadOnly.Value = 1;
            }
            //устанавливаем режим Работа на странице ЛПК договора
            if (this.ReadOnly.Value == 0)
            {
                (this.ViewModel as LPKSchemaViewModel).EditMode = ViewModelEditMode.Modify;
                //если задан параметр "Код Объекта", то используем его для того, чтобы установить режим "Редактирование" для
                //существующей схемы
                if (this.ObjectID != null && this.ObjectID.Value != null)
                {
                    // The schema is built from the ObjectID value converted with Convert.ToInt64
                    // and then loaded. If the id is not in the database, RDBNotFoundException is
                    // turned into a text error naming the id, and Terminate is called. For
                    // example, ObjectID 42 loads scheme 42 with EditMode Modify.
                    try
                    {
                        (this.ViewModel as LPKSchemaViewModel).LPKSchema = new RLPKSchema(Convert.ToInt64(this.ObjectID.Value));
                        (this.ViewModel as LPKSchemaViewModel).LPKSchema.Load();
                    }
                    catch (RDBNotFoundException )
                    {
                        this.ScriptState.AddError("TEXT", "Отсутствует схема с идентификатором " + ObjectID.Value.ToString());
                        base.Terminate();
                    }
                }
                //если параметр "Код Объекта" не задан, то редактируем схему из операционного документа
                else if (this.ScriptState.OperationDocuments.Count == 1)
                {
                    // Without ObjectID, the single document's PrimaryObjectID names the scheme to
                    // edit. EditMode stays Modify, as set above.
                    try
                    {
                        (this.ViewModel as LPKSchemaViewModel).LPKSchema = new RLPKSchema(this.ScriptState.OperationDocuments[0].PrimaryObjectID);
                        (this.ViewModel as LPKSchemaViewModel).LPKSchema.Load();
                    }
                    catch (RDBNotFoundException)
                    {
                        // The message repeats the document's id, because ObjectID is null on this
                        // branch.
                        this.ScriptState.AddError("TEXT", "Отсутствует схема с идентификатором " + this.ScriptState.OperationDocuments[0].PrimaryObjectID.ToString());
                        base.Terminate();
                    }
                
                }
                // иначе создаем новую схему
                else
                {
                    (this.ViewModel as LPKSchemaViewModel).LPKSchema = new RLPKSchema(true);
                    (this.ViewModel as LPKSchemaViewModel).EditMode = ViewModelEditMode.New;
                }
                
                
             }
                // устанавливаем режим "Просмотр" и выбираем объект кредитного договора, для которого применятеся схема
                else
                {
                    (this.ViewModel as LPKSchemaViewModel).EditMode = ViewModelEditMode.View;
                    // View mode looks up the scheme in the same order as edit mode: first
                    // ObjectID, then the single document.
                    if (this.ObjectID != null && this.ObjectID.Value != null)
                    {
                        try
                        {
                            (this.ViewModel as LPKSchemaViewModel).LPKSchema = new RLPKSchema(Convert.ToInt64(this.ObjectID.Value));
                            (this.ViewModel as LPKSchemaViewModel).LPKSchema.Load();
                        }
                        catch (RDBNotFoundException)
                        {
                            // A missing scheme is reported the same way as in edit mode.
                            this.ScriptState.AddError("TEXT", "Отсутствует схема с идентификатором " + ObjectID.Value.ToString());
                            base.Terminate();
                        }
                    }

                    else if (this.ScriptState.OperationDocuments.Count == 1)
                    {
                        try
                        {
                            (this.ViewModel as LPKSchemaViewModel).LPKSchema = new RLPKSchema(this.ScriptState.OperationDocuments[0].PrimaryObjectID);
                            (this.ViewModel as LPKSchemaViewModel).LPKSchema.Load();
                        }
                        catch (RDBNotFoundException)
                        {
                            // Reports the document id that was not found.
                            this.ScriptState.AddError("TEXT", "Отсутствует схема с идентификатором " + this.ScriptState.OperationDocuments[0].PrimaryObjectID.ToString());
                            base.Terminate();
                        }
                
                    }
                    else
                    {
                        // View mode cannot create a scheme, so having neither ObjectID nor exactly
                        // one document is recorded as an error.
                        this.ScriptState.AddError("VBS04", this.ScriptState.OPID.ToString());
                        base.Terminate();
                    }
                }
                (this.ViewModel as LPKSchemaViewModel).SelectedTab = 1;
                // Runs after the view model has its scheme, mode and tab.
                base.OnStarting(activityParameters);
        }

        #endregion
    }
}
