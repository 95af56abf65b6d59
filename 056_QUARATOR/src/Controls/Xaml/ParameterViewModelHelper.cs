/*
 * Builds and binds view models for report parameters, and turns parameter values into
 * separator-joined text and back. MadeBinding_ and the MadeViewModel_ overloads create a
 * ParameterViewModelBase that holds the activity and either an SQL collection or a parameter
 * collection, then set it as a container's DataContext. The Reflection.Emit helpers define plain
 * get/set properties on a dynamic type, and they also build proxy types that forward every
 * property to a wrapped object. SetProperty then fills those properties by reflection, using names
 * from CommonExt.GetValidName, so both sides must produce the same name. Static state is the
 * _typeDictionary cache, which is locked on itself and evicted by report events; the repl
 * separator used by Serialaze; and an event subscription made once in the static constructor.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using QUARATOR.Activity.Core;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Collection;
using QUARATOR.Collection.Builder;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Event;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Unity.Core;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Controls.Xaml
{
	public static class ParameterViewModelHelper
	{
		/// <summary>
		/// Cache of types keyed as "ObjectID@ObjectTypeID". OnEventHandler removes entries while
		/// holding a lock on this dictionary instance.
		/// </summary>
		private static Dictionary<string, Type> _typeDictionary;

		/// <summary>
		/// Separator that Serialaze places between elements. It is public and mutable, so a change
		/// affects all later serializations.
		/// </summary>
		public static string repl;

		/// <summary>
		/// Keeps the handler delegate in a static field for the lifetime of the type.
		/// </summary>
		private static OnEventHandler g_EventHandler;

		static ParameterViewModelHelper()
		{
			ParameterViewModelHelper._typeDictionary = new Dictionary<string, Type>();
			ParameterViewModelHelper.repl = ",";
			ParameterViewModelHelper.g_EventHandler = new OnEventHandler(ParameterViewModelHelper.OnEventHandler);
			// The event manager is checked only once, when the type is first initialized. If it is
			// null at that moment, this class never subscribes and the cache is never evicted.
			if (REnvironment.Current.EventManager != null)
			{
				REnvironment.Current.EventManager.OnEvent += ParameterViewModelHelper.g_EventHandler;
			}
		}

		private static void OnEventHandler(IEvent e)
		{
			string cacheKey;
			bool lockTaken = false;
			// Only events whose ObjectType is Report (616) evict cache entries. All other events are
			// ignored.
			if ((long)e.ObjectType == (long)RObjectStandardTypes.Report)
			{
				Dictionary<string, Type> strs = ParameterViewModelHelper._typeDictionary;
				try
				{
					// The lock object is the dictionary instance itself, so any other code
					// touching _typeDictionary must lock the same object. The ref lockTaken makes sure
					// Exit runs only if the lock was actually taken.
					Monitor.Enter(strs, ref lockTaken);
					foreach (IEventObject @object in e.Objects)
					{
						// The key combines the object's ID and the event's type ID, so object 12
						// with type ID 7 gives "12@7". Remove does nothing when the key is absent.
						cacheKey = string.Concat(@object.ObjectID, "@", e.ObjectTypeID);
						ParameterViewModelHelper._typeDictionary.Remove(cacheKey);
					}
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(strs);
					}
				}
			}
		}

		/// <summary>
		/// A view model is built only when the caller passes null. Because the parameter is ref,
		/// the new instance is written back to the caller's variable, so later calls reuse it.
		/// </summary>
		public static void MadeBinding_(IActivity activity, FrameworkElement conteiner, CYDALIXCollection collection, ref ParameterViewModelBase parameterViewModel, IReport report)
		{
			if (parameterViewModel == null)
			{
				parameterViewModel = ParameterViewModelHelper.MadeViewModel_(activity, collection);
			}
			conteiner.DataContext = parameterViewModel;
		}

		private static TypeBuilder MadeType_old(out AssemblyBuilder asmBuilder)
		{
			AssemblyName assemblyName = new AssemblyName()
			{
				Name = "DynamicAssembly"
			};
			// Each call defines a new dynamic assembly named "DynamicAssembly" in the current
			// AppDomain.
			asmBuilder = Thread.GetDomain().DefineDynamicAssembly(assemblyName, AssemblyBuilderAccess.RunAndSave);
			ModuleBuilder moduleBuilder = asmBuilder.DefineDynamicModule(assemblyName.Name, string.Concat(assemblyName.Name, ".dll"));
			return moduleBuilder.DefineType("DynamicParameterViewModel", TypeAttributes.Public, typeof(ParameterViewModelBase), new Type[0]);
		}

		public static ParameterViewModelBase MadeViewModel_(IActivity activity, CYDALIXCollection collection)
		{
			return ParameterViewModelHelper.MadeViewModel_(activity, collection, null);
		}

		public static ParameterViewModelBase MadeViewModel_(IActivity activity, CydaLixParameterCollection param)
		{
			return ParameterViewModelHelper.MadeViewModel_(activity, null, param);
		}

		/// <summary>
		/// Returns the report's TypeID, or 0 for a null report. The out id is 0 for a null report
		/// or for a CydaLixReport in ForEdit mode, and is the report's ID otherwise. The out name
		/// is null only when the report is null.
		/// </summary>
		private static decimal getReportpParam(IReport report, out decimal id, out string name)
		{
			decimal typeID = (decimal)(report == null ? (long)0 : report.TypeID);
			CydaLixReport cydaLixReport = report as CydaLixReport;
			if (cydaLixReport != null && cydaLixReport.ForEdit)
			{
				id = new decimal(0);
			}
			else
			{
				id = (report == null ? new decimal(0) : report.ID);
			}
			name = (report == null ? null : report.ShortName);
			return typeID;
		}

		/// <summary>
		/// The parameter collection is attached only when no SQL collection is given. If both are
		/// passed, param is ignored and only SqlCollection is set.
		/// </summary>
		private static ParameterViewModelBase MadeViewModel_(IActivity activity, CYDALIXCollection collection, CydaLixParameterCollection param)
		{
			ParameterViewModelBase parameterViewModelBase = new ParameterViewModelBase()
			{
				Activity = activity,
				SqlCollection = collection
			};
			if (collection == null && param != null)
			{
				parameterViewModelBase.ParameterCollection = param;
			}
			return parameterViewModelBase;
		}

		private static ParameterViewModelBase CreateDataObject(IActivity activity, CYDALIXCollection collection, CydaLixParameterCollection param, Type dynamicType)
		{
			// dynamicType needs a public parameterless constructor and must derive from
			// ParameterViewModelBase for the cast to succeed.
			ParameterViewModelBase parameterViewModelBase = Activator.CreateInstance(dynamicType) as ParameterViewModelBase;
			parameterViewModelBase.Activity = activity;
			parameterViewModelBase.SqlCollection = collection;
			return parameterViewModelBase;
		}

		private static TypeBuilder CreateDynamicClass_old(CydaLixParameterCollection param)
		{
			AssemblyBuilder assemblyBuilder;
			TypeBuilder typeBuilder = ParameterViewModelHelper.MadeType_old(out assemblyBuilder);
			if (param != null)
			{
				foreach (CydaLixParameter cydaLixParameter in param)
				{
					// The name comes from GetValidName, the same call SetProperty uses, so the
					// defined properties match the names that are later looked up.
					string validName = CommonExt.GetValidName(cydaLixParameter.Name);
					Type type = null;
					// A parameter with children becomes a nested view-model property. A leaf keeps
					// the CydaLixParameter itself.
					if (cydaLixParameter.ChildParameters.Count > 0)
					{
						type = typeof(ParameterViewModelBase);
					}
					else
					{
						type = typeof(CydaLixParameter);
					}
					ParameterViewModelHelper.MadeProperty(validName, typeBuilder, type);
				}
			}
			return typeBuilder;
		}

		/// <summary>
		/// Leaf parameters are stored as themselves. A parameter with children is wrapped in a new
		/// view model built over its ChildParameters, with Parameter pointing back to the parent,
		/// and is stored under the same valid name.
		/// </summary>
		private static void SetProperty(IActivity activity, CydaLixParameterCollection param, int depth, ParameterViewModelBase dataObject)
		{
			foreach (CydaLixParameter cydaLixParameter in param)
			{
				string validName = CommonExt.GetValidName(cydaLixParameter.Name);
				if (cydaLixParameter.ChildParameters.Count <= 0)
				{
					ParameterViewModelHelper.SetProperty(validName, dataObject, cydaLixParameter);
				}
				else
				{
					// depth is not incremented here. A caller that passes 5 or more skips every
					// nested parameter and keeps only the leaves.
					if (depth >= 5)
					{
						continue;
					}
					RReportParameter parameterMetaData = cydaLixParameter.ParameterMetaData as RReportParameter;
					// Any nested parameter must carry RReportParameter metadata; anything else
					// throws.
					if (parameterMetaData == null)
					{
						throw new Exception();
					}
					IReport paramReport = parameterMetaData.ParamReport;
					ParameterViewModelBase parameterViewModelBase = ParameterViewModelHelper.MadeViewModel_(activity, cydaLixParameter.ChildParameters);
					parameterViewModelBase.Parameter = cydaLixParameter;
					ParameterViewModelHelper.SetProperty(validName, dataObject, parameterViewModelBase);
				}
			}
		}

		private static void MadeProperty(string PropName, TypeBuilder ClassB, Type type)
		{
			// Trimming keeps the field, property and accessor names consistent with the trimmed
			// lookup in SetProperty.
			PropName = PropName.Trim();
			FieldBuilder fieldBuilder = ClassB.DefineField(PropName, type, FieldAttributes.Private);
			PropertyBuilder propertyBuilder = ClassB.DefineProperty(PropName, System.Reflection.PropertyAttributes.HasDefault, type, null);
			// In MethodAttributes, FamANDAssem (2) OR Family (4) equals 6, which is the Public
			// access value. Together with SpecialName, the accessors are public property methods.
			MethodAttributes methodAttribute = MethodAttributes.FamANDAssem | MethodAttributes.Family | MethodAttributes.HideBySig | MethodAttributes.SpecialName;
			// The getter's IL loads this, reads the backing field and returns it. The setter below
			// stores argument 1 into the same field.
			MethodBuilder methodBuilder = ClassB.DefineMethod(string.Concat("get_", PropName), methodAttribute, type, Type.EmptyTypes);
			ILGenerator iLGenerator = methodBuilder.GetILGenerator();
			iLGenerator.Emit(OpCodes.Ldarg_0);
			iLGenerator.Emit(OpCodes.Ldfld, fieldBuilder);
			iLGenerator.Emit(OpCodes.Ret);
			MethodBuilder methodBuilder1 = ClassB.DefineMethod(string.Concat("set_", PropName), methodAttribute, null, new Type[] { type });
			ILGenerator iLGenerator1 = methodBuilder1.GetILGenerator();
			iLGenerator1.Emit(OpCodes.Ldarg_0);
			iLGenerator1.Emit(OpCodes.Ldarg_1);
			iLGenerator1.Emit(OpCodes.Stfld, fieldBuilder);
			iLGenerator1.Emit(OpCodes.Ret);
			propertyBuilder.SetGetMethod(methodBuilder);
			propertyBuilder.SetSetMethod(methodBuilder1);
		}

		/// <summary>
		/// Wraps an existing object in a new public type whose properties forward to it. Each call
		/// defines a fresh assembly and a GUID-named type, so repeated calls never clash on type
		/// names.
		/// </summary>
		public static object CreateProxy(object Class)
		{
			AssemblyName assemblyName = new AssemblyName("GlyphProxyAssembly.dll");
			AssemblyBuilder assemblyBuilder = AppDomain.CurrentDomain.DefineDynamicAssembly(assemblyName, AssemblyBuilderAccess.Run);
			ModuleBuilder moduleBuilder = assemblyBuilder.DefineDynamicModule(assemblyName.Name);
			TypeBuilder typeBuilder = moduleBuilder.DefineType(string.Concat("GlyphProxy", Guid.NewGuid().ToString()), TypeAttributes.Public, typeof(object));
			// The private _owner field holds the wrapped instance and is set by the generated
			// constructor.
			FieldBuilder fieldBuilder = typeBuilder.DefineField("_owner", Class.GetType(), FieldAttributes.Private);
			PropertyInfo[] properties = Class.GetType().GetProperties();
			int num = 0;
			while (num < (int)properties.Length)
			{
				PropertyInfo propertyInfo = properties[num];
				PropertyBuilder propertyBuilder = typeBuilder.DefineProperty(propertyInfo.Name, System.Reflection.PropertyAttributes.HasDefault, propertyInfo.PropertyType, null);
				// The forwarding getter loads _owner and makes a virtual call to the original
				// property's getter. The accessor methods are named "Get_"/"Set_" and are public
				// without SpecialName.
				MethodBuilder methodBuilder = typeBuilder.DefineMethod(string.Concat("Get_", propertyInfo.Name), MethodAttributes.Public, propertyInfo.PropertyType, new Type[0]);
				ILGenerator iLGenerator = methodBuilder.GetILGenerator();
				iLGenerator.Emit(OpCodes.Ldarg_0);
				iLGenerator.Emit(OpCodes.Ldfld, fieldBuilder);
				iLGenerator.EmitCall(OpCodes.Callvirt, propertyInfo.GetGetMethod(), null);
				iLGenerator.Emit(OpCodes.Ret);
				MethodBuilder setMethodBuilder = typeBuilder.DefineMethod(string.Concat("Set_", propertyInfo.Name), MethodAttributes.Public, null, new Type[] { propertyInfo.PropertyType });
				ILGenerator setILGenerator = setMethodBuilder.GetILGenerator();
				setILGenerator.Emit(OpCodes.Ldarg_0);
				setILGenerator.Emit(OpCodes.Ldfld, fieldBuilder);
				setILGenerator.Emit(OpCodes.Ldarg_1);
				setILGenerator.EmitCall(OpCodes.Callvirt, propertyInfo.GetSetMethod(), null);
				setILGenerator.Emit(OpCodes.Ret);
				propertyBuilder.SetGetMethod(methodBuilder);
				propertyBuilder.SetSetMethod(setMethodBuilder);
				num++;
			}
			ConstructorBuilder constructorBuilder = typeBuilder.DefineConstructor(MethodAttributes.Public, CallingConventions.Standard, new Type[] { Class.GetType() });
			ILGenerator constructorILGenerator = constructorBuilder.GetILGenerator();
			constructorILGenerator.Emit(OpCodes.Ldarg_0);
			// The generated constructor first calls object's base constructor, then stores its
			// single argument in _owner.
			constructorILGenerator.Emit(OpCodes.Call, typeof(object).GetConstructor(new Type[0]));
			constructorILGenerator.Emit(OpCodes.Ldarg_0);
			constructorILGenerator.Emit(OpCodes.Ldarg_1);
			constructorILGenerator.Emit(OpCodes.Stfld, fieldBuilder);
			constructorILGenerator.Emit(OpCodes.Ret);
			// The proxy is created with the wrapped object as its only constructor argument.
			return Activator.CreateInstance(typeBuilder.CreateType(), new object[] { Class });
		}

		private static void SetProperty(string propName, object dataObject, object value)
		{
			propName = propName.Trim();
			// DBNull is compared by type name and replaced with null before the setter is called.
			if (value.GetType().Name == "DBNull")
			{
				value = null;
			}
			PropertyInfo property = dataObject.GetType().GetProperty(propName);
			if (property == null)
			{
				// A missing property and a property with no public setter both throw instead of
				// being skipped.
				throw new Exception(string.Concat("Не найденно свойство ", propName));
			}
			MethodInfo setMethod = property.GetSetMethod();
			if (setMethod == null)
			{
				throw new Exception(string.Concat("свойство readOnly ", propName));
			}
			setMethod.Invoke(dataObject, new object[] { value });
		}

		private static object GetProperty(string PropName, object DataObject)
		{
			PropName = PropName.Trim();
			try
			{
				// If the property does not exist, property is null and the CanRead access throws.
				// The catch shows a message box and the method returns null. A non-readable
				// property also returns null, but silently.
				PropertyInfo property = DataObject.GetType().GetProperty(PropName);
				if (property.CanRead)
				{
					return property.GetValue(DataObject, null);
				}
			}
			catch (Exception exception)
			{
				MessageBox.Show(string.Concat("Ошибка чтения свойства ", PropName, "\n", exception.Message));
			}
			return null;
		}

		private static void ChandgeColumnNames(CydaLixParameter Par)
		{
			DataTable dataTable = new DataTable();
			CYDALIXCollection possibleValues = Par.PossibleValues as CYDALIXCollection;
			// The rebuild runs only when the key column is not already named "VALUE".
			if (possibleValues.ObjectIDColumnName != "VALUE")
			{
				dataTable.Columns.Add("VALUE");
				dataTable.Columns.Add("NAME");
				int valueColumn = 0;
				int nameColumn = 1;
				try
				{
					// The defaults are value=0 and name=1. The first two columns of the first
					// row's table are compared case-insensitively with the object ID column. For
					// columns ["NAME","ID"] and key "id", the match is at index 1, so value=1 and
					// name=0. On an empty collection, indexing [0] throws, the empty catch
					// swallows it, and the defaults remain.
					object item = possibleValues[0][possibleValues.ObjectIDColumnName];
					if (possibleValues[0].Row.Table.Columns.Count > 1)
					{
						for (int i = 0; i < 2; i++)
						{
							if (possibleValues.ObjectIDColumnName.ToUpper() == possibleValues[0].Row.Table.Columns[i].ColumnName.ToUpper())
							{
								valueColumn = i;
								if (i == 1)
								{
									nameColumn = 0;
								}
							}
						}
					}
				}
				catch
				{
				}
				foreach (CYDALIXDataRowWrapper value in Par.PossibleValues)
				{
					CYDALIXDataRowWrapper cydaLixDataRowWrapper = value;
					// Each possible value contributes one (value, name) row, taken by column index
					// from the wrapper.
					dataTable.Rows.Add(new object[] { cydaLixDataRowWrapper[valueColumn], cydaLixDataRowWrapper[nameColumn] });
				}
			}
		}

		public static void SetObjectParamFromInputParamCollection(IBankOperationParametersCollection inputParamCollection, CydaLixParameterCollection parameters)
		{
			CydaLixParameter item;
			foreach (IBankOperationParameter bankOperationParameter in inputParamCollection)
			{
				item = null;
				try
				{
					// A parameter name missing from the target collection lands in the empty catch
					// and is treated the same as a null match.
					item = (CydaLixParameter)parameters[bankOperationParameter.Name];
				}
				catch
				{
				}
				if (item == null)
				{
					continue;
				}
				// Empty or null input values leave the parameter's current values untouched.
				if (string.IsNullOrEmpty(bankOperationParameter.Value))
				{
					continue;
				}
				RValueCollection rValueCollection = ParameterViewModelHelper.DeSerialaze(bankOperationParameter.Type, bankOperationParameter.Value);
				// The deserialized values replace the parameter's existing values rather than
				// being appended. SetIsEnabled then runs for each parameter that was updated.
				item.Values.ClearAndAddRange(rValueCollection);
				item.SetIsEnabled();
			}
		}

		/// <summary>
		/// Joins the collection's elements with repl and no trailing separator, so ["a","b","c"]
		/// gives "a,b,c". Numbers and dates use ToString, which follows the current culture.
		/// </summary>
		public static string Serialaze(CydaLixParameter cydaLixParameter, object value)
		{
			string str = "";
			bool flag = true;
			switch (cydaLixParameter.ParameterType)
			{
				// Unknown parameter types share the string branch.
				case RPrimitiveTypes.String:
				default:
				{
					// If value is not an ObservableCollection<string>, the as-cast yields null and
					// the foreach throws. The catch reports the error, and whatever was built so
					// far (here "") is returned.
					ObservableCollection<string> strs = value as ObservableCollection<string>;
					flag = true;
					try
					{
						foreach (object element in strs)
						{
							if (!flag)
							{
								str = string.Concat(str, ParameterViewModelHelper.repl, element.ToString());
							}
							else
							{
								str = string.Concat(str, element.ToString());
							}
							// After the first element, every further element is prefixed with the
							// separator.
							flag = false;
						}
					}
					catch (Exception exception)
					{
						REnvironment.Current.ShowExceptionMessage(new Exception(string.Concat("Ошибка сериализации параметра", cydaLixParameter), exception));
					}
					break;
				}
				case RPrimitiveTypes.Float:
				{
					ObservableCollection<decimal?> numbers = value as ObservableCollection<decimal?>;
					flag = true;
					try
					{
						foreach (decimal? number in numbers)
						{
							object boxedNumber = number;
							if (!flag)
							{
								str = string.Concat(str, ParameterViewModelHelper.repl, boxedNumber.ToString());
							}
							else
							{
								str = string.Concat(str, boxedNumber.ToString());
							}
							flag = false;
						}
					}
					catch (Exception exception)
					{
						REnvironment.Current.ShowExceptionMessage(new Exception(string.Concat("Ошибка сериализации параметра", cydaLixParameter), exception));
					}
					break;
				}
				case RPrimitiveTypes.DateTime:
				{
					ObservableCollection<DateTime?> dateTimes = value as ObservableCollection<DateTime?>;
					flag = true;
					try
					{
						foreach (DateTime? nullable in dateTimes)
						{
							object boxedDate = nullable;
							if (!flag)
							{
								str = string.Concat(str, ParameterViewModelHelper.repl, boxedDate.ToString());
							}
							else
							{
								str = string.Concat(str, boxedDate.ToString());
							}
							flag = false;
						}
					}
					catch (Exception exception)
					{
						REnvironment.Current.ShowExceptionMessage(new Exception(string.Concat("Ошибка сериализации параметра", cydaLixParameter), exception));
					}
					break;
				}
			}
			return str;
		}

		/// <summary>
		/// Selects the primitive type, and for dates a fixed format, then leaves parsing of the
		/// text to the RValueCollection constructor. Any type other than Date or Float is read as
		/// String.
		/// </summary>
		public static RValueCollection DeSerialaze(TypeOfParameter Type, string value)
		{
			RValueCollection rValueCollection = null;
			TypeOfParameter type = Type;
			switch (type)
			{
				case TypeOfParameter.Date:
				{
					rValueCollection = new RValueCollection(value, RPrimitiveTypes.DateTime, ParameterExt.DateTimeFormatForN14);
					break;
				}
				case TypeOfParameter.Float:
				{
					rValueCollection = new RValueCollection(value, RPrimitiveTypes.Float);
					break;
				}
				default:
				{
					rValueCollection = new RValueCollection(value, RPrimitiveTypes.String);
					break;
				}
			}
			return rValueCollection;
		}
	}
}
