/*
 * Loads the catalogue of schedule condition parameters from the database and resolves condition
 * templates against it. AllParametrers fills one shared collection on first access by calling
 * Load, which reads header rows and their value rows in order. GetParametersFromTemplate and
 * GetParameterValuesFromTemplate each query a database function and map every row onto that cached
 * collection, so each lookup after the first reuses the same loaded parameters.
 * RScheduleConditionParameterValue pairs one parameter with a string value and reports an empty
 * value as a validation error.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using QUARATOR.BusinessFactory;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Common;

using QUARATOR.Business.Core;

namespace QUARATOR.Business.Schedule
{
	public class RScheduleConditionParameterCollection : RBaseObjectCollection<RScheduleConditionParameter>
	{
		/// <summary>
		/// Shared cache built on the first read of AllParametrers; nothing here resets it, so it
		/// keeps whatever the first Load read.
		/// </summary>
		private static RScheduleConditionParameterCollection allParametrers = null;

		public RScheduleConditionParameterCollection()
		{
		}

		public static RScheduleConditionParameterCollection AllParametrers
		{
			get
			{
				if (allParametrers == null)
				{
					allParametrers = new RScheduleConditionParameterCollection();
					allParametrers.Load();
				}

				return allParametrers;
			}
		}

		public RScheduleConditionParameter FindByShortName(string shortName)
		{
			// Uses string.Equals, so the match is exact and case-sensitive; it returns null when
			// no parameter has that short name and the first one when several do.
			return this.Where(p => p.ShotName.Equals(shortName)).FirstOrDefault();
		}

		public override void Load()
		{
			IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider();
			// Rows come ordered by ID then TYPEID; the loop below depends on each parameter's
			// header row arriving before the value rows that belong to it.
			RBaseCommand Command = new RBaseCommand("select SHORTNAME,NAME,TYPEID,EXPRESSION from table(OBJECT_SCHEDULE.GetConditionSetting) ORDER BY ID, TYPEID");

			using (System.Data.IDataReader rec = provider.ExecuteReader(Command.SQL, Command.Parameters))
			{
				RScheduleConditionParameter CurrentParam = null;

				while (rec.Read())
				{
					object dataValue = rec["SHORTNAME"];
					string shortName = dataValue != DBNull.Value ? dataValue.ToString() : string.Empty;

					dataValue = rec["NAME"];
					string name = dataValue != DBNull.Value ? dataValue.ToString() : string.Empty;

					dataValue = rec["EXPRESSION"];
					string expression = dataValue != DBNull.Value ? dataValue.ToString() : string.Empty;
				
					dataValue = rec["TYPEID"];
					// A database NULL leaves typeId null, which sends the row to the value branch
					// below.
					decimal? typeId = dataValue != DBNull.Value ? Convert.ToDecimal(dataValue) : (decimal?)null;

					// A TYPEID of -1 marks a parameter header, and EXPRESSION picks its kind: for
					// example N gives Number, D gives Date, and empty or any other text keeps
					// ValueList.
					if (typeId != null && typeId.Value == -1)
					{
						RScheduleConditionParameterTypes type = RScheduleConditionParameterTypes.ValueList;

						if (!string.IsNullOrEmpty(expression))
						{
							if (expression.Equals("N"))
							{
								type = RScheduleConditionParameterTypes.Number;
							}
							else if (expression.Equals("D"))
							{
								type = RScheduleConditionParameterTypes.Date;
							}
						}
						
						CurrentParam = new RScheduleConditionParameter(shortName, name, type);
						Add(CurrentParam);
					}
					else
					{
						// Any other row is one allowed value, stored as NAME to EXPRESSION in the
						// Values of the parameter started most recently.
						CurrentParam.Values.Add(name, expression);
					}

				}
			}
		}

		public static List<RScheduleConditionParameter> GetParametersFromTemplate(string template)
		{
			List<RScheduleConditionParameter> ret = new List<RScheduleConditionParameter>();

			IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider();
			// The database function returns positions rather than parameters.
			RBaseCommand Command = new RBaseCommand("select COLUMN_VALUE FROM TABLE(OBJECT_SCHEDULE.GetConditionList(:Template))");
			Command.Parameters.Add("Template", template);

			using (System.Data.IDataReader rec = provider.ExecuteReader(Command.SQL, Command.Parameters))
			{
				while (rec.Read())
				{
					object position = rec["COLUMN_VALUE"];
					int index = Convert.ToInt32(position);
					// Each returned number is used as an index into the cached AllParametrers, so
					// the numbers depend on the order in which Load added the parameters.
					ret.Add(AllParametrers[index]);
				}
			}
			
			return ret;			
		}

		/// <summary>
		/// Получить названия и значения параметров из шаблона и строки (Например, МЕСТО(Java) ИЗ p.ProgrammingLanguage.ToString())
		/// </summary>
		public static List<IScheduleConditionParameterValue> GetParameterValuesFromTemplate(string template, string stringValue)
		{
			List<IScheduleConditionParameterValue> ret = new List<IScheduleConditionParameterValue>();

			IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider();
			RBaseCommand Command = new RBaseCommand("select SHORTNAME, NAME " +
			                                        " from table(OBJECT_SCHEDULE.GetConditionalParam(:StringValue, :Template))");
			Command.Parameters.Add("StringValue", stringValue);
			Command.Parameters.Add("Template", template);

			using (System.Data.IDataReader rec = provider.ExecuteReader(Command.SQL, Command.Parameters))
			{
				while (rec.Read())
				{
					object dataValue = rec["SHORTNAME"];
					string shortName = dataValue != DBNull.Value ? dataValue.ToString() : string.Empty;

					dataValue = rec["NAME"];
					string name = dataValue != DBNull.Value ? dataValue.ToString() : string.Empty;

					// Rows with an empty SHORTNAME are skipped.
					if (!string.IsNullOrEmpty(shortName))
					{
						// The NAME column is the key matched against short names, and the
						// SHORTNAME column becomes the value; a row whose NAME matches no cached
						// parameter is dropped.
						RScheduleConditionParameter param = AllParametrers.FindByShortName(name);

						if (param != null)
						{
							ret.Add(new RScheduleConditionParameterValue(param, shortName));
						}
					}					
				}
			}
			
			return ret;
		}
	}

	[RLoadProcedure("DUMMY", AutoAddErrorParam=false)]
	public class RScheduleConditionParameterValue : RBaseObject, IScheduleConditionParameterValue
	{
		private IScheduleConditionParameter parameter;
		private string value;

		public RScheduleConditionParameterValue(IScheduleConditionParameter parameter, string value)			
		{
			this.Parameter = parameter;
			this.Value = value;
		}

		#region IScheduleConditionParameterValue Members

		public IScheduleConditionParameter Parameter
		{
			get
			{
				return parameter;
			}
			set
			{
				parameter = value;
				RaisePropertyChanged(() => Parameter);
			}
		}

		[RValidateProperty]
		public string Value
		{
			get
			{
				// Null is replaced with an empty string and stored, so callers and the check below
				// never see null.
				if (string.IsNullOrEmpty(value))
				{
					value = string.Empty;
				}

				return value;
			}
			set
			{
				this.value = value;
				RaisePropertyChanged(() => Value);
			}
		}

		#endregion

		/// <summary>
		/// Nothing is loaded; the object is built from the parameter and value passed to the
		/// constructor.
		/// </summary>
		protected override void VirtLoad(IRSaveProvider pConnection)
		{
			
		}

		protected override QUARATOR.Core.IErrorCollection VirtCheckValue(string propName, object propValue)
		{
			IErrorCollection ret = base.VirtCheckValue(propName, propValue);

			// Only Value is checked here; an empty value adds an error, and every other property
			// keeps the base result.
			if (propName == "Value")
			{
				if (string.IsNullOrEmpty(Value))
				{
					ret.Add(new RError(RError.TEXT,"Не задано значение параметра"));
				}				
			}

			return ret;
		}
	}
}
