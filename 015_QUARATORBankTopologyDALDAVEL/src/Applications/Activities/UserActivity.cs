/*
 * Runs the stage that shows an employee or an employee role. The object type decides which view
 * model and built-in view are created, and a form id, when given, replaces the built-in view with
 * XAML read from the repository. OnStarting checks the work mode, the ids and the document count.
 * In a non-create mode with one operation document, it also takes the object id and type from that
 * document.
 */
using System;
using QUARATOR.Activity.Core;
using QUARATOR.BankTopology.DALDAVEL.Applications.ViewModels;
using QUARATOR.BankTopology.DALDAVEL.Presentation;
using QUARATOR.Core;
using QUARATOR.Core.Objects;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Common;
using QUARATOR.Common.RWS;
using QUARATOR.Privilege;
using QUARATOR.Security;
using QUARATOR.BankTopology.DALDAVEL.Applications.Views;

namespace QUARATOR.BankTopology.DALDAVEL.Applications.Activities
{
	[ActivityParameters(typeof(ActivityParametersCollection))]
	public class UserActivity : RBasePhaseActivity
	{
		public UserActivity(IScriptState scriptState)
			: base(scriptState)
		{ }

		protected override QUARATOR.ViewModel.Core.IViewModel OnGetViewModel()
		{
			// Only these two standard types are supported, and any other type throws before a view
			// model exists.
			switch (this.ObjectType)
			{
				case RObjectStandardTypes.EmployeeRole:
					return new RoleViewModel(this);
				case RObjectStandardTypes.Employee:
					return new UserViewModel(this);
				default:
					throw new RGeneralException("Неверный тип объекта");
			}
		}

		protected override QUARATOR.View.Core.IView OnGetView()
		{
			// This stays null when parsing fails, so the stage is terminated with no view. A
			// parsed root that is not an IView also yields null through the as cast.
			QUARATOR.View.Core.IView res = null;
			// Найти xaml по ИД ОРИ формы.
			if (this.XamlId != null)
			{
				RRepositoryXMLDocument rXml = new RRepositoryXMLDocument(XamlId.Value);
				try
				{
					res = System.Windows.Markup.XamlReader.Parse(rXml.DocumentText) as QUARATOR.View.Core.IView;
				}
				catch (Exception)
				{
					// Any exception from reading the document text or parsing it becomes one stage
					// error that names the form id.
					IError err = new RError("TEXT", string.Format("XAML формы с ID={0} не валиден", XamlId.Value));
					ScriptState.ErrorCollection.Add(err);
					Terminate();
				}
			}
			else
			{
				switch (this.ObjectType)
				{
					case RObjectStandardTypes.EmployeeRole:
						res = new QUARATOR.BankTopology.DALDAVEL.Presentation.RoleView();
						break;
					case RObjectStandardTypes.Employee:
						res = new QUARATOR.BankTopology.DALDAVEL.Presentation.UserView();
						break;
					default:
						throw new RGeneralException("Неверный тип объекта");
				}
			}
			return res;
		}

		protected override void OnStarting(IActivityParameters parameters)
		{
			try
			{
				// Each check throws RGeneralException, so the first failing one ends the try block
				// and only its errors are collected below.
				if (!this.WorkingModePhaseProperty.IsNull && this.WorkingMode == QUARATOR.ViewModel.Core.ViewModelEditMode.Create)
				{
					if (this.ObjectTypeId == null)
					{
						throw new RGeneralException("Тип создаваемого объекта не задан!");
					}
				}

				if (!this.WorkingModePhaseProperty.IsNull && this.WorkingMode != QUARATOR.ViewModel.Core.ViewModelEditMode.Create && ScriptState.OperationDocuments.Count == 0)
				{
					if (this.ObjectId == null)
					{
						throw new RGeneralException(string.Format("ИД {0} не задан!", ObjectType == RObjectStandardTypes.Employee ? "пользователя" : "роли"));
					}
				}
				// This check runs in every mode, so two or more documents fail even when creating.
				if (ScriptState.OperationDocuments.Count > 1)
				{
					throw new RGeneralException("OPERDOC004", ScriptState.OPID.ToString());
				}
				// WorkingMode is read above only when the parameter is set; an unset value is reported
				// here.
				if (this.WorkingModePhaseProperty.IsNull)
				{
					throw new RGeneralException("Параметр этапа РежимРаботы не задан");
				}
				// For example, in edit mode with one document whose PrimaryObjectID is 42,
				// ObjectId becomes 42 even if the ИдОбъекта parameter held another id. The type id
				// is overwritten the same way.
				if (this.WorkingMode != QUARATOR.ViewModel.Core.ViewModelEditMode.Create && ScriptState.OperationDocuments.Count == 1)
				{
					this.ObjectId = ScriptState.OperationDocuments[0].PrimaryObjectID;
					this.ObjectTypeId = ScriptState.OperationDocuments[0].PrimaryObjectTypeID;
				}
			}
			catch (RGeneralException ex)
			{
				ScriptState.ErrorCollection.AddRange(ex.ErrorCollection);
				Terminate();
			}
			base.OnStarting(parameters);
		}

		/// <summary>
		/// Режим работы формы
		/// </summary>
		[ActivityParameter(AlternativeName = "РежимРаботы")]
		protected QUARATOR.Core.NumberWrapper WorkingModePhaseProperty { get; set; }
		/// <summary>
		/// This reads the nullable value directly, so it throws when the parameter is unset.
		/// OnStarting tests WorkingModePhaseProperty.IsNull before using it.
		/// </summary>
		public QUARATOR.ViewModel.Core.ViewModelEditMode WorkingMode { get { return (QUARATOR.ViewModel.Core.ViewModelEditMode)WorkingModePhaseProperty.Value.Value; } }

		/// <summary>
		/// Идентификатор объекта
		/// </summary>
		[ActivityParameter(AlternativeName = "ИдОбъекта")]
		protected QUARATOR.Core.NumberWrapper ObjectIdProperty { get; set; }
		public decimal? ObjectId
		{
			get { return ObjectIdProperty.Value; }
			set { ObjectIdProperty.Value = value; }
		}

		/// <summary>
		/// Идентификатор типа объекта
		/// </summary>
		[ActivityParameter(AlternativeName = "ТипОбъекта")]
		protected QUARATOR.Core.NumberWrapper ObjectTypeIdProperty { get; set; }
		public decimal? ObjectTypeId
		{
			get { return ObjectTypeIdProperty.Value; }
			set { ObjectTypeIdProperty.Value = value; }
		}

		/// <summary>
		/// Идентификатор формы
		/// </summary>
		[ActivityParameter(AlternativeName = "ИдФормы")]
		protected QUARATOR.Core.NumberWrapper XamlIdProperty { get; set; }
		public decimal? XamlId
		{
			get { return XamlIdProperty.Value; }
			set { XamlIdProperty.Value = value; }
		}

		[ActivityParameter(AlternativeName = "ОгрПодразделенияПоОперационисту")]
		protected QUARATOR.Core.BoolWrapper RestrictDepartmentProperty { get; set; }
		public bool RestrictDepartment
		{
			// An unset parameter reads as false.
			get { return RestrictDepartmentProperty.Value ?? false; }
			set { RestrictDepartmentProperty.Value = value; }
		}

		private RObjectStandardTypes ObjectType
		{
			get
			{
				if (ObjectTypeId != null)
				{
					// The decimal id is cast to long first, so a fractional id such as 12.7
					// becomes 12 before it turns into the enum value.
					return (RObjectStandardTypes)(long)ObjectTypeId.Value;
				}
				if (WorkingMode != QUARATOR.ViewModel.Core.ViewModelEditMode.Create)
				{
					// When there is no type id, a non-create mode takes the type from the first
					// operation document.
					return (RObjectStandardTypes)ScriptState.OperationDocuments[0].PrimaryObjectTypeID;
				}
				throw new RGeneralException("TEXT", "Тип объекта не определен");
			}
		}
	}
}
