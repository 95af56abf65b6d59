/*
 * Lets a user view, edit or create a schema for computing the dates of scheduled maintenance work,
 * and delete such a schema after confirming. Both activities find the schema the same way: first
 * from the ObjectID parameter, otherwise from the primary object of the single operation document.
 * The viewing activity supplies the view and a view model, and fills the view model's schema and
 * edit mode in OnStarting before the base start runs. The delete activity opens a transaction on a
 * save provider, marks the schema deleted, deletes it and commits, or rolls back and rethrows.
 */
using System;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Common;
using QUARATOR.View.Core;
using QUARATOR.Agree.DALDAVEL.Application.Presentations;
using QUARATOR.ViewModel.Core;
using QUARATOR.Agree.DALDAVEL.Application.ViewModels;
using QUARATOR.Activity.Core;
using QUARATOR.Agree.DALDAVEL.Properties;
using QUARATOR.Business.Agree;
using QUARATOR.Business.BankOperation;

namespace QUARATOR.Agree.DALDAVEL.Activity
{
	/// <summary>
	/// Операция вызова интерфейса редактирования схем расчёта дат выполнения регламентных работ
	/// </summary>
    [ActivityAttribute
        (
        Name = "Activity.MOP.Schema",
        AlternativeName = Resources.Activity_MOP_Schema_AName,
        ActivityType = ActivityTypeEnum.OnStartPhase,
        Preprocessing = false,
        StandartInterface = true,
        Description = Resources.Activity_MOP_Schema_Description
        )]
    class MOPSchemaActivity : RBasePhaseActivity
    {
        /// <summary>
        /// The constructor only passes the script state to the base phase activity; all setup
        /// happens in OnStarting.
        /// </summary>
        public MOPSchemaActivity(IScriptState scriptState) : base(scriptState) { }
		/// <summary>
		/// Переопределенный метод get для получения представления
		/// </summary>
		/// <returns>Представление</returns>
        protected override IView OnGetView()
        {
            return new MOPSchemaView();
        }

		/// <summary>
		/// Переопределенный метод get для получения модели представления
		/// </summary>
		/// <returns>Модель представления</returns>
        protected override IViewModel OnGetViewModel()
        {
            // The view model gets this activity. OnStarting casts ViewModel to MOPSchemaViewModel,
            // so that cast depends on this method returning that type.
            return new MOPSchemaViewModel(this);
        }

		/// <summary>
		/// Переопределенный метод обработки старта операции
		/// </summary>
		/// <param name="activityParameters">Параметры</param>
        protected override void OnStarting(IActivityParameters activityParameters)
        {
            #region  Поиск объектов для возможности просмотра, редактирования и создания
            // More than one operation document is ambiguous for finding the schema, so it is
            // reported as an error and the activity is terminated.
            if(ScriptState.OperationDocuments.Count > 1)
            {
                ScriptState.AddError("OPERDOC004", ScriptState.OPID.ToString());
                Terminate();
            }

            // When the caller gives no ReadOnly value, the activity defaults to view mode. Editing
            // happens only when ReadOnly is explicitly 0.
            if(ReadOnly.IsNull)
            {
                ReadOnly.Value = 1;
            }

            // Any nonzero ReadOnly value, including the default 1, falls to the read-only branch
            // below.
            if(ReadOnly.Value == 0)
            {
				#region Если операция вызвана не в режиме просмотра
                ((MOPSchemaViewModel)ViewModel).EditMode = ViewModelEditMode.Edit;
                //Выполняем установку объекта в представлении
                if(ObjectID != null && ObjectID.Value != null)
				//Если передан идентификатор объекта
                {
                    // The ID is converted with Convert.ToInt64 and then cast to Decimal, so a
                    // fractional value is rounded first; for example, 7.6 loads schema 8. Only
                    // RDBNotFoundException, thrown by the constructor or by Load, is handled here;
                    // other exceptions propagate out of OnStarting.
                    try
                    {
                        ((MOPSchemaViewModel)ViewModel).MOPSchema = new RMOPSchema((Decimal)Convert.ToInt64(ObjectID.Value));
                        ((MOPSchemaViewModel)ViewModel).MOPSchema.Load();
                    }
                    catch(RDBNotFoundException)
                    {
                        ScriptState.AddError("TEXT", "Отсутствует схема с идентификатором " + ObjectID.Value.ToString());
                        Terminate();
                    }
                }
                else
                //Если идентификатор объекта не передан
                {
                    // With no ID, a single incoming document supplies the schema through its
                    // PrimaryObjectID. Zero documents means nothing exists yet, so edit mode
                    // creates a new schema and switches EditMode to New.
                    if(ScriptState.OperationDocuments.Count == 1)
                    //Есть один входящий документ
                    {
                        try
                        {
                            ((MOPSchemaViewModel)ViewModel).MOPSchema = new RMOPSchema(ScriptState.OperationDocuments[0].PrimaryObjectID);
                            ((MOPSchemaViewModel)ViewModel).MOPSchema.Load();
                        }
                        catch(RDBNotFoundException)
                        {
                            ScriptState.AddError("TEXT", "Отсутствует схема с идентификатором " + ScriptState.OperationDocuments[0].PrimaryObjectID.ToString());
                            Terminate();
                        }
                    }
                    else
                    //Нет идентификатора и нет входящих документов
                    {
                        ((MOPSchemaViewModel)ViewModel).MOPSchema = new  RMOPSchema(true);
                        ((MOPSchemaViewModel)ViewModel).EditMode = ViewModelEditMode.New;
                    }
                }
				#endregion
            }
            else
            {
				#region Если операция вызвана в режиме просмотра
                ((MOPSchemaViewModel)ViewModel).EditMode = ViewModelEditMode.ReadOnly;
                //Выполняем установку объекта в представлении
                if(ObjectID != null && ObjectID.Value != null)
				//Если передан идентификатор
                {
                    // Read-only mode looks up the schema the same way as edit mode, but it can't
                    // create one.
                    try
                    {
                        ((MOPSchemaViewModel)ViewModel).MOPSchema = new RMOPSchema((Decimal)Convert.ToInt64(ObjectID.Value));
                        ((MOPSchemaViewModel)ViewModel).MOPSchema.Load();
                    }
                    catch(RDBNotFoundException)
                    {
                        ScriptState.AddError("TEXT", "Отсутствует схема с идентификатором " + ObjectID.Value.ToString());
                        Terminate();
                    }
                }
                else
                //Если не передан идентификатор
                {
                    // With no ID and no single document there is nothing to show in read-only
                    // mode, so the else branch reports an error instead of creating a schema.
                    if(ScriptState.OperationDocuments.Count == 1)
                    {
                        try
                        {
                            ((MOPSchemaViewModel)ViewModel).MOPSchema = new RMOPSchema(ScriptState.OperationDocuments[0].PrimaryObjectID);
                            ((MOPSchemaViewModel)ViewModel).MOPSchema.Load();
                        }
                        catch(RDBNotFoundException)
                        {
                            ScriptState.AddError("TEXT", "Отсутствует схема с идентификатором " + ScriptState.OperationDocuments[0].PrimaryObjectID.ToString());
                            Terminate();
                        }
                    }
                    else
                    {
                        ScriptState.AddError("VBS04", ScriptState.OPID.ToString());
                        Terminate();
                    }
                }
				#endregion
            }
            #endregion

            // The base start runs last, after the view model already holds its schema and edit
            // mode.
            base.OnStarting(activityParameters);
        }

		/// <summary>
		/// Идентикатор объекта
		/// </summary>
        [ActivityParameter(AlternativeName = "ИдОбъекта")]
        public NumberWrapper ObjectID 
        {
            // This getter doesn't create a wrapper, so ObjectID can be null. Every caller
            // therefore checks both ObjectID and ObjectID.Value.
            get{ return nObjectID; }
            set{ nObjectID = value; }
        }
        private NumberWrapper nObjectID;
		
		/// <summary>
		/// Признак режима только просмотра
		/// </summary>
        [ActivityParameter(AlternativeName = "ТолькоПросмотр")]
        public NumberWrapper ReadOnly 
        {
            // The wrapper is created on first read, so OnStarting can test ReadOnly.IsNull and
            // assign ReadOnly.Value without a null check, even when the parameter was never set.
            get 
            {
                if(nReadOnly == null)
                {
                    nReadOnly = new NumberWrapper();
                }
                return nReadOnly; 
            }
            set{ nReadOnly = value; }
        }
        private NumberWrapper nReadOnly;

		/// <summary>
		/// Тип объекта
		/// </summary>
        [ActivityParameter(AlternativeName = "ТипСоздаваемогоОбъекта")]
        public NumberWrapper ObjectTypeID 
        {
            get{ return nObjectTypeID; }
            set{ nObjectTypeID = value; }
        }
        private NumberWrapper nObjectTypeID;
    }

	/// <summary>
	/// Операция удаления схемы расчета дат выполнения регламентных работ
	/// </summary>
    [ActivityAttribute
        (
        Name = "Activity.MOP.Schema.Delete",
        AlternativeName = "Удаление схемы",
        ActivityType = ActivityTypeEnum.Handler,
        Visible = false
        )]
    class MOPSchemaDeleteActivity : RNonInterfacePhaseActivity
    {
        /// <summary>
        /// The constructor also sets Visible to false, matching the Visible = false in the
        /// attribute.
        /// </summary>
        public MOPSchemaDeleteActivity(IScriptState scriptState) : base(scriptState) { Visible = false; }

		/// <summary>
		/// Переопределенный метод обработки операции
		/// </summary>
		/// <param name="parameters">Параметры операции</param>
        protected override void Process(IActivityParameters parameters)
        {
            // The schema stays null if it can't be identified, and the ID check below then skips
            // the deletion.
            RMOPSchema mopSchema = null;
            //Поиск объекта для удаления
            if(ObjectID != null && ObjectID.Value != null)
            {
                // The schema is constructed by ID without calling Load, so the deletion acts on
                // the identifier alone. The same rounding of a fractional ID applies as in
                // MOPSchemaActivity.
                mopSchema = new RMOPSchema((Decimal)Convert.ToInt64(ObjectID.Value));
            }
            else
            {
                if(ScriptState.OperationDocuments.Count == 1)
                {
                    mopSchema = new RMOPSchema(ScriptState.OperationDocuments[0].PrimaryObjectID);
                }
                else
                {
                    ScriptState.AddError("VBS04", ScriptState.OPID.ToString());
                    Terminate();
                }
            }

			//Если объект создан и найден, то удалить его
            if(mopSchema != null && mopSchema.ID > 0)
            {
                // The default result is No, so dismissing the dialog without choosing Yes leaves
                // the schema untouched.
                if(System.Windows.MessageBox.Show("Удалить схему расчёта дат?", "Подтверждение операции", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question, System.Windows.MessageBoxResult.No) == System.Windows.MessageBoxResult.Yes)
                {
                    // The provider is obtained before the try block, so the finally block releases
                    // it whether the deletion committed or rolled back.
                    IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider();
                    try
                    {
						//Удалить объект
                        provider.BeginTransaction(ScriptState);

                        // The Deleted flag is set before Delete is called with the same provider,
                        // so both happen inside the open transaction.
                        mopSchema.Deleted = true;
                        mopSchema.Delete(provider);

                        provider.Commit();
                    }
                    catch(Exception e)
                    {
                        // After the rollback the original exception is kept as the inner exception
                        // of the RGeneralException. The caller still sees the failure, and nothing
                        // is committed.
                        provider.Rollback();
                        throw new RGeneralException("Ошибка удаления схемы расчёта дат выполнения регламентных действий", "", e);
                    }
                    finally
                    {
                        if(provider != null)
                        {
                            provider.Dispose();
                        }
                    }
                }
            }
        }

		/// <summary>
		/// Идентификатор объекта
		/// </summary>
        [ActivityParameter(AlternativeName = "ИдОбъекта")]
        public NumberWrapper ObjectID 
        {
            // As in MOPSchemaActivity, this property has no lazy creation, so Process checks it
            // for null before reading Value.
            get{ return nObjectID; }
            set{ nObjectID = value; }
        }
        private NumberWrapper nObjectID;
    }
}
