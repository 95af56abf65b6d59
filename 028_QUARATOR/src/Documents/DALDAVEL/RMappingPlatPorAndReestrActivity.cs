/*
 * Hosts a screen whose root view model is created lazily and shared by the view and the start
 * logic. Five activity parameters come in: two identifiers, two report names and a mode. At start
 * it copies any non-blank report names into the model, then picks one of two paths. A positive
 * IdClip loads an existing record in the mode given by Mode. Otherwise a positive IdOrg starts a
 * new record.
 */
using System;
using QUARATOR.Activity.Core;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Documents.DALDAVEL.MappingPlatPorAndReestr;
using QUARATOR.PresentationCore;
using QUARATOR.ViewModel.Core;
using QUARATOR.View.Core;

namespace QUARATOR.Documents.DALDAVEL
{
	public class RMappingPlatPorAndReestrActivity : RBasePhaseActivity
	{
		/// <summary>
		/// Runs RResourceDictionary.Init once, before the first instance or static member of this
		/// activity is used.
		/// </summary>
		static RMappingPlatPorAndReestrActivity()
		{
			RResourceDictionary.Init();
		}

		#region Параметры активности

		private NumberWrapper _idOrg = new NumberWrapper(0);
		[ActivityParameter(AlternativeName = "ИдентификаторКлиентскойОрганизации")]
		public NumberWrapper IdOrg
		{
			get
			{
				return this._idOrg;
			}
			set
			{
				this._idOrg = value;
			}
		}


		private NumberWrapper _idClip = new NumberWrapper(0);
		[ActivityParameter(AlternativeName = "ИдентификаторПапкиСопоставленныхДокументов")]
		public NumberWrapper IdClip
		{
			get
			{
				return this._idClip;
			}
			set
			{
				this._idClip = value;
			}
		}


		private StringWrapper _ReestrReport = new StringWrapper("Reestrs");
		[ActivityParameter(AlternativeName = "ОтчетДляНачиткиРеестров")]
		public StringWrapper ReestrReport
		{
			get
			{
				return this._ReestrReport;
			}
			set
			{
				this._ReestrReport = value;
			}

		}


		private StringWrapper _platPorReport = new StringWrapper("PlatPor");
		[ActivityParameter(AlternativeName = "ОтчетДляНачиткиПлатежныхПоручений")]
		public StringWrapper PlatPorReport
		{
			get
			{
				return this._platPorReport;
			}
			set
			{
				this._platPorReport = value;
			}
		}

			
		/// <summary>
		/// Read only on the IdClip path in OnStarted, where it must turn into one of the accepted
		/// edit modes.
		/// </summary>
		private NumberWrapper _mode = new NumberWrapper(3);
		[ActivityParameter(AlternativeName = "Режим")]
		public NumberWrapper Mode
		{
			get
			{
				return this._mode;
			}
			set
			{
				this._mode = value;
			}
		}


		#endregion


		#region Корневой VM
		private RMappingPlatPorAndReestrModel0 _viewModel;
		public RMappingPlatPorAndReestrModel0 ViewModel1
		{
			get
			{
				// The cast to object forces a plain reference check, so no overloaded equality
				// operator runs. The single instance created here is what OnGetViewModel returns,
				// so values set in OnStarted reach the view.
				if ((object)this._viewModel == null)
				{
					this._viewModel = new RMappingPlatPorAndReestrModel0(this);
				}
				return this._viewModel;
			}
		}
		#endregion

		#region Конструктор класса
		public RMappingPlatPorAndReestrActivity(IScriptState ss)
			: base(ss)
		{

		}
		#endregion

		#region Методы
		protected override IViewModel OnGetViewModel()
		{
			return ViewModel1;
		}
		protected override IView OnGetView()
		{
			return new RMappingPlatPorAndReestrView();
		}

		protected override void OnStarted()
		{
			base.OnStarted();

			// A blank parameter leaves the model's own report name as it was.
			if(!string.IsNullOrWhiteSpace(ReestrReport.Value))
			{
				ViewModel1.ReportReestrName = ReestrReport.Value;
			}

			if (!string.IsNullOrWhiteSpace(PlatPorReport.Value))
			{
				ViewModel1.ReportPlatPorName = PlatPorReport.Value;
			}



			// IdClip wins when both identifiers are positive. If neither is positive, the model
			// gets no initialisation and no EditMode.
			if(!IdClip.IsNull && Convert.ToDecimal(IdClip.Value) > 0)
			{
				ViewModel1.InitForEdit(Convert.ToDecimal(IdClip.Value));
				ViewModelEditMode editMode;
				try
				{
					// Any failure reading or casting Mode is rethrown with a message that lists
					// the accepted values.
					editMode = (ViewModelEditMode)Mode.Value.Value;
				}
				catch (Exception)
				{
					   throw new Exception(String.Format("Не удалось привести значение \"{1}\" к " +
						 " \"ViewModelEditMode \"{0}Допустимые значения параметра Режим{0} "+
						 "\"0-просмотр ,{0}2- удаление ,{0}3-редактирование\"", Environment.NewLine, Mode.Value));
				}
				// Casting a number to an enum does not fail on undefined values, so this switch is
				// what rejects modes other than Table, Delete and Edit.
				switch(editMode)
				{
					case ViewModelEditMode.Table:
					case ViewModelEditMode.Delete:
					case ViewModelEditMode.Edit:
						ViewModel1.EditMode = editMode;
						break;
					default:
						throw new Exception(String.Format("Допустимые значения параметра Режим{0} "+
						"\"0-просмотр ,{0}2- удаление ,{0}3-редактирование\"", Environment.NewLine));
				}
			}
			else if (!this.IdOrg.IsNull && Convert.ToDecimal(this.IdOrg.Value) > 0)
			{
				// On this path Mode is ignored and the model is always set to New.
				this.ViewModel1.InitNew(Convert.ToDecimal(this.IdOrg.Value));
				this.ViewModel1.EditMode = ViewModelEditMode.New;
			}
		}
		#endregion
	}
}
