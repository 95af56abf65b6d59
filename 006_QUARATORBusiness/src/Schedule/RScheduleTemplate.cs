/*
 * Represents a schedule template, either a plain named schedule or a condition template, and saves
 * it together with the one object schedule that holds its content. Schedule is found or created
 * lazily, and ScheduleType is passed on to it when set. Saving runs the template's own save first,
 * then saves the schedule or deletes it when it has no live entries; deleting removes the schedule
 * before the template. IsCondition is not a saved column: after loading it follows from whether
 * ConditionExpression is non-empty.
 */
using System.Collections.Generic;
using System.Linq;

using QUARATOR.BusinessFactory;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Collection;
using QUARATOR.Common;

using QUARATOR.Business;
using QUARATOR.Business.Core;

namespace QUARATOR.Business.Schedule
{
	[RLoadProcedure("OBJECT_SCHEDULE.ScheduleTemplate_GetCRS", AutoAddErrorParam=false)]
	[RSavedProcedure("OBJECT_SCHEDULE.ScheduleTemplate_Save", CallLoad=false)]
	[RDeleteProcedure("OBJECT_SCHEDULE.ScheduleTemplate_Delete")]
	[RSavedClassProperty("C15OBTP", "p_nOBTP", "TypeID", DeleteName="")]
	[RSavedClassProperty("p_nOBID", "p_nOBID", "ID", DeleteName="p_nOBID",
	     LoadOraType=DbParameterType.Number, LoadDirection=System.Data.ParameterDirection.Input,
	     SavedOraType=DbParameterType.Number, SavedDirection=System.Data.ParameterDirection.InputOutput)]
	[RSavedClassProperty("", "p_bNew", "New", SavedOraType=DbParameterType.Number, SavedDirection=System.Data.ParameterDirection.Input)]
	[RSavedClassProperty("C15NAME", "p_sNAME", "Name")]
	public class RScheduleTemplate : RObject, IScheduleTemplate
	{
		private RScheduleType scheduleType;
		private decimal? sTID;
		/// <summary>
		/// Not mapped to a column; OnLoaded recomputes it from conditionExpression, and NeedToSave
		/// clears the expression when it is false.
		/// </summary>
		private bool isCondition = false;
		private string conditionExpression;
		private int priority = 0;

		private RObjectSchedule schedule;

		#region Constructors

		public RScheduleTemplate(decimal id)
			: base(id)
		{
		}

		public RScheduleTemplate(bool isNew)
			: base(isNew)
		{
		}

		/// <summary>
		/// Lets a caller create a new template that is already marked as a condition template.
		/// </summary>
		public RScheduleTemplate(bool isNew, bool isCondition)
			: base(isNew)
		{
			IsCondition = isCondition;
		}

		public RScheduleTemplate()
			: base()
		{
			
		}

		#endregion

		protected override void Initialize()
		{
			base.Initialize();
			this.SetTypeID(RObjectStandardTypes.ScheduleTemplate);
		}

		#region Mapped Properties

		[RSavedProperty("C15STID", "p_nSTID")]
		private decimal? STID
		{
			get
			{
				CheckLoad();
				return sTID;
			}
			set
			{
				sTID = value;
				if (sTID.HasValue)
				{
					// Resolves the type object from the loaded id; unlike the ScheduleType setter,
					// this does not touch Schedule.
					scheduleType = RBusinessObjectFactory.Current.GetObject(sTID.Value, typeof(RScheduleType)) as RScheduleType;
				}
				else
				{
					scheduleType = null;
				}

				RaisePropertyChanged(() => ScheduleType);				
			}
		}

		#endregion


		/// <summary>
		/// Тип используемого графика расписания
		/// </summary>
		[RValidateProperty]
		public RScheduleType ScheduleType
		{
			get
			{
				CheckLoad();
				return scheduleType;
			}
			set
			{
				scheduleType = value;
				sTID = scheduleType == null ? (decimal?) null : scheduleType.ID;
				RaisePropertyChanged(() => ScheduleType);

				// Reading Schedule here may first load or create it, so setting the type on a
				// saved template can query the database.
				Schedule.ScheduleType = scheduleType;
			}
		}

		/// <summary>
		/// Шаблон условия - Трюк для подстановки в селекторе шаблонов
		/// </summary>
		public bool IsCondition
		{
			get
			{
				CheckLoad();
				return isCondition;
			}
			set
			{
				isCondition = value;
				RaisePropertyChanged(() => IsCondition);
			}
		}

		[RSavedProperty("C15COEX", "p_sCOEX")]
		[RValidateProperty]
		public string ConditionExpression
		{
			get
			{
				CheckLoad();
				// Null becomes an empty string and is stored, so the getter never returns null.
				if (string.IsNullOrEmpty(conditionExpression))
				{
					conditionExpression = string.Empty;
				}
				
				return conditionExpression;
			}
			set
			{
				conditionExpression = value;
				RaisePropertyChanged(() => ConditionExpression);
			}
		}
		
		[RSavedProperty("C15COPR", "p_nCOPR")]
		public int Priority
		{
			get
			{
				CheckLoad();
				return priority;
			}
			set
			{
				priority = value;
				RaisePropertyChanged(() => Priority);
			}
		}

		public RObjectSchedule Schedule
		{
			get
			{
				CheckLoad();
				// Created once per instance: a saved template takes the first schedule loaded for
				// it, and a new template, or a saved one with none, gets a fresh schedule carrying
				// the current ScheduleType.
				if (schedule == null)
				{
					if (!New)
					{
						RObjectScheduleCollection list = new RObjectScheduleCollection(this);
						list.Load();

						if (list.Count>0)
						{
							schedule = list[0] as RObjectSchedule;
						}
					}

					if (schedule == null)
					{
						schedule = new RObjectSchedule(this);
						schedule.ScheduleType = this.ScheduleType;
					}
				}

				return schedule;
			}
		}
		
		public bool ScheduleHasContent
		{
			get
			{
				// True when at least one entry of the schedule content is not marked deleted;
				// reading it can trigger the lazy Schedule load.
				return Schedule.ScheduleContent.Where(p => !p.Deleted).FirstOrDefault() !=null;
			}
		}

		protected override void OnLoaded(System.Data.IDataRecord rec)
		{
			base.OnLoaded(rec);
			// Derives IsCondition from the loaded expression; for example, an empty expression
			// gives a plain template and any text gives a condition template.
			isCondition = !string.IsNullOrEmpty(conditionExpression);
			RaisePropertyChanged(() => IsCondition);
		}

		public override bool NeedToSave
		{
			get
			{
				if (!isCondition)
				{
					// если пользователь сначала ввел условие, а потом убрал флаг и сохранился, то его выражение должно быть очищено.
					ConditionExpression = string.Empty;
				}
				
				
				// The template counts as needing a save whenever its schedule does, even when its
				// own fields are unchanged.
				return Schedule.NeedToSave || base.NeedToSave;
			}
		}

		protected override void VirtSave(IRSaveProvider pConnection)
		{
			// The template is saved first; the schedule is then saved with this template as Owner,
			// or deleted when no live entries remain, e.g. a template whose content was all
			// removed drops its schedule.
			base.VirtSave(pConnection);

			Schedule.Deleted = !ScheduleHasContent;
			
			if (!Schedule.Deleted)
			{
				Schedule.Owner = this;
				Schedule.Save(pConnection);
			}
			else
			{
				Schedule.Delete(pConnection);
			}
		}

		protected override void VirtDelete(IRSaveProvider provider)
		{
			// The schedule is deleted before the template that owns it.
			Schedule.Delete(provider);
			base.VirtDelete(provider);
		}

		public void SetAsNew()
		{
			this.New = true;
			// Marks the schedule as new as well, so the pair is treated as new objects on the next
			// save.
			Schedule.SetAsNew();
		}

		protected override QUARATOR.Core.IErrorCollection VirtCheckValue(string propName, object propValue)
		{
			IErrorCollection ret = base.VirtCheckValue(propName, propValue);

			if (propName == "Name")
			{
				// The message depends on the kind, since a condition template keeps its template
				// text in Name.
				if (string.IsNullOrEmpty(Name))
				{
					if (!IsCondition)
					{
						ret.Add(new RError(RError.TEXT, "Не задано наименование шаблона расписания"));
					}
					else
					{
						ret.Add(new RError(RError.TEXT, "Не задан шаблон условия"));
					}
				}
			}
			else
			if (propName == "ConditionExpression")
			{
				// The expression is required only for condition templates.
				if (string.IsNullOrEmpty(ConditionExpression) && IsCondition)
				{
					ret.Add(new RError(RError.TEXT, "Не задано условие проверки"));
				}
			}
			else
			if (propName == "ScheduleType")
			{
				if (ScheduleType == null)
				{
					ret.Add(new RError(RError.TEXT, "Не задан тип расписания"));		
				}
			}

			return ret;
		}

		/// <summary>
		/// Получить список параметров для условия расписания.
		/// Перевести строку в список параметров.
		/// </summary>
		public List<RScheduleConditionParameter> UsedConditionParameters
		{
			get
			{
				CheckLoad();
				
				// Name is passed as the template text, and every read queries the database again.
				return RScheduleConditionParameterCollection.GetParametersFromTemplate(this.Name);
			}
		}

		public void FullLoad()
		{
			// The template loads first so that Schedule sees its loaded state before loading its
			// full content.
			Load();
			Schedule.FullLoad();
		}

		protected override IErrorCollection VirtValidateBeforeSaving(IRSaveProvider provider)
		{
			IErrorCollection ret = base.VirtValidateBeforeSaving(provider);
			// A condition template may be saved with an empty schedule, a plain one needs at least
			// one live entry, and every template needs a schedule type.
			if (!IsCondition && !ScheduleHasContent)
			{
				ret.Add(new RError("TEXT", "Не задано содержание расписания"));	
			}

			if (ScheduleType == null)
			{
				ret.Add(new RError("TEXT", "Не задан тип расписания"));
			}
			
			return ret;
		}

		#region IScheduleTemplate Members

		/// <summary>
		/// Explicit interface members expose the concrete ScheduleType and Schedule under their
		/// interface types.
		/// </summary>
		IScheduleType IScheduleTemplate.ScheduleType
		{
			get
			{
				return this.ScheduleType;
			}
		}

		IObjectSchedule IScheduleTemplate.Schedule
		{
			get
			{
				return this.Schedule;
			}
		}

		#endregion
	}
}
