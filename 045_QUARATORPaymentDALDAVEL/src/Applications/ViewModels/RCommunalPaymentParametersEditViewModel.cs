/*
 * Drives the screen for viewing, creating, editing or deleting a communal payment parameter, set
 * up either by a phase activity or, read-only, by a parameter passed in directly. OnInitialize
 * reads the activity's work mode and then either creates a new parameter or loads an existing one
 * by ID. It also sets the read-only and delete-confirmation flags. A parameter is either a free
 * input field or a list whose values come from an SQL query. TestListCommand runs that query into
 * ListValues for a popup, and OnValidate runs it again before saving. VirtOnSave deletes or saves
 * through the given provider, and closing the screen replaces the script's errors with a
 * user-cancel error.
 */
using System;
using System.Windows.Input;
using QUARATOR.Activity.Core;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Payment.DALDAVEL.Applications.Activities;
using QUARATOR.Business.Payment;
using QUARATOR.Business.PaymentTemplate;
using System.Collections.Generic;
using QUARATOR.ViewModel.Core;
namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
	//**************************************************************************

	/// <summary>
	/// Параметр платежа.
	/// </summary>
	internal class RCommunalPaymentParametersEditViewModel : RBaseEditablePhaseViewModel
	{
		/// <summary>
		/// Null when the second constructor is used or the activity is not this type; OnInitialize
		/// then keeps the state set by the constructor.
		/// </summary>
		private RCommunalPaymentParametersEditActivity phaseActivity;

		public RCommunalPaymentParametersEditViewModel( IActivity activity )
			: base( activity )
		{
			phaseActivity = activity as RCommunalPaymentParametersEditActivity;
		}
		// RCommunalPaymentParametersEditViewModel.

		public RCommunalPaymentParametersEditViewModel( IActivity activity,
			RTypicalLegalPaymentParameter parameter )
			: base( activity )
		{
			// With no activity, OnInitialize skips its setup, so the given parameter is shown as
			// is in read-only View mode.
			phaseActivity = null;
			EditMode = ViewModelEditMode.View;
			Parameter = parameter;
			IsReadOnly = true;
			IsField = !Parameter.IsListParameter;
			this.Title = "Просмотр параметра [" + Parameter.Code + "] " + Parameter.Name;
		}
		// RCommunalPaymentParametersEditViewModel.

        protected override void OnInitialize()
        {
			try
			{
				if( phaseActivity != null )
				{
					EditMode = phaseActivity.WorkMode;
					if( EditMode == ViewModelEditMode.Create )
					{
						Parameter = new RTypicalLegalPaymentParameter( true );
						IsField = true;
					}
					else
					{
						// Modes other than Create need ParameterID set; the parameter is loaded
						// from storage and its list flag decides IsField.
						Parameter = new RTypicalLegalPaymentParameter( phaseActivity.ParameterID.Value.Value );
						Parameter.Load();
						IsField = !Parameter.IsListParameter;
					}
					// Edit mode stays editable, while View and Delete lock the fields.
					if( EditMode == ViewModelEditMode.View
						|| EditMode == ViewModelEditMode.Delete )
					{
						IsReadOnly = true;
					}
					UseStandardUserConfirmFramework = true;
					if( EditMode == ViewModelEditMode.Delete )
					{
						// Only Delete asks for confirmation on OK.
						ConfirmQuestionOnOk = true;
						QuestionTitleOnOk = "Удалить параметр коммунального платежа?";
					}
				}
			}
			catch( RGeneralException ex )
			{
				// Failures are shown, copied into the script state so the calling script sees
				// them, and the activity is terminated; base initialization still runs afterwards.
				ShowErrors( ex.ErrorCollection );
				ScriptState.ErrorCollection.AddRange( ex.ErrorCollection );
				Activity.Terminate();
			}

            base.OnInitialize(); 
        }
		// OnInitialize.

		/// <summary>
		/// Параметр.
		/// </summary>
		public RTypicalLegalPaymentParameter Parameter
		{
			get
			{
				return parameter;
			}
			set
			{
				parameter = value;
				RaisePropertyChanged( () => Parameter );
				// IsCommon is computed from Parameter, so it is raised here as well.
				RaisePropertyChanged( () => IsCommon );
			}
		}
		private RTypicalLegalPaymentParameter parameter = null;

		/// <summary>
		/// Только для просмотра?
		/// </summary>
		public bool IsReadOnly
		{
			get { return isReadOnly; }
			set
			{
				isReadOnly = value;
				RaisePropertyChanged( () => IsReadOnly );
			}
		}
		private bool isReadOnly = false;

		/// <summary>
		/// Типы параметров.
		/// </summary>
		public IDictionary<TypicalLegalPaymentTemplateParameterType, string> ParameterTypes
		{
			get
			{
				return EnumUtility.GetDictionary<TypicalLegalPaymentTemplateParameterType>( false );
			}
		}

		/// <summary>
		/// Поле для ввода (True) или список значений (False)?
		/// </summary>
		public bool IsField
		{
			get { return isField; }
			set
			{
				isField = value;
				RaisePropertyChanged( () => IsField );
			}
		}
		private bool isField = false;

		/// <summary>
		/// Список допустимых значений параметра, полученный по SQL-запросу.
		/// </summary>
		public RStandardCollection ListValues
		{
			get
			{
				// Creates an empty collection on demand, so bindings get an empty list rather than
				// null, even after TestList's error path sets the field to null.
				if( listValues == null )
				{
					listValues = new RStandardCollection();
				}
				return listValues;
			}
			set
			{
				listValues = value;
				RaisePropertyChanged( () => ListValues );
			}
		}
		private RStandardCollection listValues = null;

		/// <summary>
		/// Открыть дочернее окно со списком значений?
		/// </summary>
		public bool OpenListValues
		{
			get { return openListValues; }
			set
			{
				openListValues = value;
				RaisePropertyChanged( () => OpenListValues );
			}
		}
		private bool openListValues = false;

		/// <summary>
		/// SQL-запрос для получения списка значений параметра.
		/// </summary>
		public string SqlForAcceptedValues
		{
			get
			{
				// Reads and writes Parameter directly, so Parameter must be set first.
				return Parameter.SqlForAcceptedValues;
			}
			set
			{
				Parameter.SqlForAcceptedValues = value;
				RaisePropertyChanged( () => SqlForAcceptedValues );
			}
		}
		// SqlForAcceptedValues.

		/// <summary>
		/// Является ли данный параметр общим для всех платежей?
		/// </summary>
		public bool IsCommon
		{
			get
			{
				// True only when a parameter exists and has no Template: a parameter with a null
				// Template gives true, and a null parameter gives false.
				return ! ( Parameter == null
					|| Parameter.Template != null );
			}
		}
        //**********************************************************************
        // callbacks
        //**********************************************************************

        private void TestList()
		{
			// The popup opens before the query runs, so on failure it shows an empty list next to
			// the error message.
			OpenListValues = true;
			try
			{
				ListValues = Parameter.GetAcceptedValuesBySQL();
			}
			catch( RGeneralException ex )
			{
				// Sets the field directly and then notifies, so the getter hands out a fresh empty
				// collection.
				listValues = null;
				RaisePropertyChanged( () => ListValues );
				ShowErrors( ex.ErrorCollection,
					"Ошибка выполнения SQL запроса (первая колонка TEXT, вторая CODE)" );
			}
		}
		// TestList.
	
		private bool CanTestList()
		{
			// Testing is allowed only for list parameters that have a non-empty query.
			return ! ( String.IsNullOrEmpty( Parameter.SqlForAcceptedValues )
				|| IsField );
		}
		// CanTestList.

		private void CloseListValue()
		{
			OpenListValues = false;
		}

		protected override void OnValidate()
		{
			base.OnValidate();
			// Field parameters need no query, but list parameters need one that runs without
			// RGeneralException; a successful run also refreshes ListValues.
			if( ! IsField )
			{
				if( String.IsNullOrEmpty( Parameter.SqlForAcceptedValues ) )
				{
					ErrorCollection.Add( new RError( "TEXT",
						"Не задан запрос на получение списка значений" ) );
				}
				else
				{
					try
					{
						ListValues = Parameter.GetAcceptedValuesBySQL();
					}
					catch( RGeneralException ex )
					{
						ErrorCollection.Add( new RError( "TEXT",
							"Неверный запрос на получение списка значений: " + ex.ErrorCollection.ToString() ) );
					}
				}
			}
		}

		protected override void VirtOnSave( IRSaveProvider provider, object okCommandParam )
		{
			if( EditMode != ViewModelEditMode.View )
			{
				if( EditMode == ViewModelEditMode.Delete )
				{
					Parameter.Delete( provider );
				}
				else
				{
					// A field parameter keeps no query, so turning a list into a field drops the
					// stored SQL on save.
					if( IsField )
					{
						Parameter.SqlForAcceptedValues = string.Empty;
					}
					Parameter.Save( provider );
				}
			}
			// The base save runs in every mode, including View, where nothing is written here.
			base.VirtOnSave( provider, okCommandParam );
		}

		protected override void OnCloseCommand()
		{
			// Прозрачно для скрипта заменим признак успешности выполнения на "пользователь отменил действие".
			if (ScriptState != null)
			{
				// Cancelling clears earlier errors, such as those added by OnInitialize, and
				// leaves only USER_CANCEL.
				ScriptState.ErrorCollection.Clear();
				ScriptState.AddError("USER_CANCEL", "");
			}
			base.OnCloseCommand();
		}

#region commands

		/// <summary>
		/// Тестировать список.
		/// </summary>
		public ICommand TestListCommand
		{
			get
			{
				// Each read builds a new command object.
				return new RDelegateCommand( () =>
				{
					TestList();
				},
				() =>
				{
					return CanTestList();
				} );
			}
		}

		/// <summary>
		/// Закрыть выпадающее окно со списком значений.
		/// </summary>
		public ICommand CloseListValueCommand
		{
			get
			{
				return new RDelegateCommand( () =>
				{
					CloseListValue();
				} );
			}
		}
#endregion
	}
	// class RCommunalPaymentParametersEditViewModel.
}
// namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels.
