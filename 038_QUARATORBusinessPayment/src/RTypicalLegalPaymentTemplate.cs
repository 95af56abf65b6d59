/*
 * Represents one template record that is loaded, saved and deleted through the database procedures
 * named in the class attributes, and whose property getters call CheckLoad before reading their
 * backing fields. Related data is fetched on first access and cached in fields: the parameter
 * collection, a map of parameter dependencies, the list of all records sharing this TemplateID,
 * and a static list of budget templates shared by every instance. Saving and deleting pass through
 * to the parameter collection only if it has been loaded. Validation requires a name and queries
 * the T49 table to make sure no other record of the same template has the same start date.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using QUARATOR.Business.Core;
using QUARATOR.Business.Payment;
using QUARATOR.Business.PaymentTemplate;
using QUARATOR.BusinessFactory;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;
namespace QUARATOR.Business.Payment
{
	/// <summary>
	/// Элемент финансового действия RTypicalLegalPaymentTemplate
	/// </summary>
	[RBusinessFactoryCacheable]
	[RSavedClassProperty("p_nOBID", "p_nOBID", "ID", LoadOraType = DbParameterType.NUMBER, LoadDirection = ParameterDirection.Input, SavedOraType = DbParameterType.NUMBER, SavedDirection = ParameterDirection.InputOutput, DeleteName = "p_nOBID")]
	[RLoadProcedure("LEGAL_PAYMENT.Templates_GetCRS", AutoAddErrorParam = false)]
	[RDeleteProcedure("Legal_Payment.Templates_DeleteT49")]
	[RSavedProcedure("Legal_Payment.Templates_SaveT49", CallLoad = false)]
	[RSavedClassProperty("t49name", "p_sNAME", "Name")]
	public class RTypicalLegalPaymentTemplate : RObject, ITypicalLegalPaymentTemplate, IObject, IObjectReference, IBDObjectReference, QUARATOR.Business.Core.AdditionalInfo.IDynamicTypeDescriptor, IBaseObject, IComparableObject, ICloneable, System.ComponentModel.INotifyPropertyChanged, IValidateableObject, System.ComponentModel.ICustomTypeDescriptor, System.ComponentModel.IDataErrorInfo, IXmlSerialaze, IName
	{
		///<summary>
		///идентификатор шаблона типового бюджетного действия T49_ID 
		///</summary>
		[RSavedProperty("t49temp", "p_nTEMP", SavedOraType = DbParameterType.NUMBER, SavedDirection = ParameterDirection.InputOutput)]
		public decimal? TemplateID
		{
			get
			{
				CheckLoad();
				return this.nTEMP;
			}
			set
			{
				this.nTEMP = value;
			}
		}

		/// <summary>
		/// Порядок расчета суммы ( МЕТОД T49_PROC) 
		/// </summary>
		[RSavedProperty("t49proc", "p_sPROC")]
		public string ValidateProcedure
		{
			get
			{
				CheckLoad();
				// A null value is replaced with an empty string and stored, so this getter never
				// returns null; the setter can still assign null, which becomes empty on the next
				// read.
				if (this.sValidateProcedure == (null))
				{
					this.sValidateProcedure = string.Empty;
				}
				return this.sValidateProcedure;
			}
			set
			{
				this.sValidateProcedure = value;
				this.NotifyPropertyChanged("ValidateProcedure");
			}
		}

		/// <summary>
		/// Private mirror of the owner's type ID, saved with the record; the Owner setter writes it
		/// together with MBID.
		/// </summary>
		[RSavedProperty("t49mbst", "p_nMBST")]
		private long? MBST
		{
			get
			{
				CheckLoad();
				return this.nMBST;
			}
			set
			{
				this.nMBST = value;
			}
		}
		/// <summary>
		/// Private mirror of the owner's ID; Owner is rebuilt from this and MBST whenever no owner
		/// object is cached.
		/// </summary>
		[RSavedProperty("t49agid", "p_nAGID")]
		private decimal? MBID
		{
			get
			{
				CheckLoad();
				return this.nMBID;
			}
			set
			{
				this.nMBID = value;
			}
		}

		///<summary>
		///Правило использования  шаблона, описывается здесь EDOTool
		///</summary>
		[RSavedProperty("t49rule", "p_sRULE")]
		public string Rule
		{
			get
			{
				CheckLoad();
				// As in ValidateProcedure, a null value is turned into an empty string and cached.
				if (string.IsNullOrEmpty(this.sRule))
				{
					this.sRule = string.Empty;
				}
				return this.sRule;
			}
			set
			{
				this.sRule = value;
				this.NotifyPropertyChanged("Rule");
			}
		}

		/// <summary>
		/// Предобработка данных полученных из штрих-кода
		/// </summary>
		[RSavedProperty("t49tprc", "p_sTPRC")]
		public string PreprocessBarCodeProcedure
		{
			get
			{
				CheckLoad();
				if (string.IsNullOrEmpty(this.sPreprocessBarCodeProcedure))
				{
					this.sPreprocessBarCodeProcedure = string.Empty;
				}
				return this.sPreprocessBarCodeProcedure;
			}
			set
			{
				this.sPreprocessBarCodeProcedure = value;
				this.NotifyPropertyChanged("PreprocessBarCodeProcedure");
			}
		}

		///<summary>
		///Дата начала действия T49_ACDT 
		///</summary>
		[RSavedProperty("t49acdt", "p_dtACDT")]
		[RValidateProperty()]
		public DateTime? ActualDate
		{
			get
			{
				CheckLoad();
				return this.dtActualDate;
			}
			set
			{
				this.dtActualDate = value;
				this.NotifyPropertyChanged(() => this.ActualDate);
			}
		}

		///<summary>
		///Дата отмены действия
		///</summary>
		[RSavedProperty("END_DATE", "")]
		public DateTime? EndDate
		{
			get
			{
				CheckLoad();
				return this.dtEndDate;
			}
			private set
			{
				this.dtEndDate = value;
				this.NotifyPropertyChanged(() => this.EndDate);
			}
		}

		/// <summary>
		/// Владелец шаблона
		/// </summary>
		public QUARATOR.Common.RObject Owner
		{
			get
			{
				CheckLoad();
				// The owner is built only when an ID is stored, and it needs nMBST to have a value
				// whenever nMBID does, because .Value on an empty nullable throws
				// InvalidOperationException.
				if ((this.objOwner == null) && (this.nMBID.HasValue))
				{
					this.objOwner = new QUARATOR.Common.RObject(this.nMBID.Value, this.nMBST.Value, string.Empty);
				}
				return this.objOwner;
			}
			set
			{
				// value must not be null because ID and TypeID are read from it. Writing through
				// MBID and MBST keeps the saved owner columns in step with the cached object.
				this.objOwner = value;
				this.MBID = value.ID;
				this.MBST = value.TypeID;
				this.NotifyPropertyChanged("Owner");
			}
		}

		public RTypicalLegalPaymentTemplateParameterCollection Parameters
		{
			get
			{
				this.CheckLoad();
				if (this.objParamCollection == null)
				{
					// The collection receives this template as its parent and is loaded once, and
					// later reads return the same instance. Because the field is only assigned
					// here, VirtSave, VirtDelete and NeedToSave only see parameters after this
					// getter has run.
					this.objParamCollection = new RTypicalLegalPaymentTemplateParameterCollection(this);
					this.objParamCollection.Load();
				}
				return this.objParamCollection;
			}
		}

		internal Dictionary<string, List<string>> ListParametersDependency
		{
			get
			{
				CheckLoad();
				// Built once per instance from LEGAL_PAYMENT.Templates_ParamSQLDependency, mapping
				// each CODE to the distinct TEXT values returned for it. Example: rows (A,B),
				// (A,C), (A,B) give A -> [B, C].
				if (this.objListParametersDependency == null)
				{
					this.objListParametersDependency = new Dictionary<string, List<string>>();
					const string cSql = "select CODE, TEXT from table(LEGAL_PAYMENT.Templates_ParamSQLDependency(:nID)) ORDER BY CODE";
					RBaseCommand loadCommand = new RBaseCommand(cSql);
					loadCommand.Parameters.Add("nID", ID);
					using (IRSaveProvider connection = REnvironment.Current.SaveProviderPool.GetProvider())
					{
						using (IRDataReader oraReader = connection.ExecuteReader(loadCommand.SQL, loadCommand.Parameters))
						{
							while (oraReader.Read())
							{
								string sVariableName = Convert.ToString(oraReader["CODE"]);
								string sDependentVariable = Convert.ToString(oraReader["TEXT"]);
								List<string> colDependent = null;
								if (!this.objListParametersDependency.TryGetValue(sVariableName, out colDependent))
								{
									colDependent = new List<string>();
									this.objListParametersDependency.Add(sVariableName, colDependent);
								}
								if (!colDependent.Contains(sDependentVariable))
								{
									colDependent.Add(sDependentVariable);
								}
							}
						}
					}
				}
				return this.objListParametersDependency;
			}
		}

		public static RTypicalLegalPaymentTemplateCollection BudgetTemplates
		{
			get
			{
				// This list is static and shared by every instance. It is loaded once with
				// template ID -1, and this class never reloads it.
				if (budgetTemplates == null)
				{
					budgetTemplates = new RTypicalLegalPaymentTemplateCollection(-1);
					budgetTemplates.Load();
				}
				return budgetTemplates;
			}
		}

		public bool HasQRParameters
		{
			get
			{
				// Reading Parameters loads them if needed. The result is true when at least one
				// parameter has a non-empty QRCodeName.
				return Parameters.Where(p => !string.IsNullOrEmpty(p.QRCodeName)).FirstOrDefault() != null;
			}
		}

		public RTypicalLegalPaymentTemplateCollection AllTemplates
		{
			get
			{
				CheckLoad();
				// The result is null while TemplateID is null. Otherwise every record sharing this
				// TemplateID is loaded once through the collection's TemplateId.
				if (this.objAllTemplates == null && TemplateID != null)
				{
					this.objAllTemplates = new RTypicalLegalPaymentTemplateCollection((decimal)TemplateID);
					this.objAllTemplates.Load();
				}
				return this.objAllTemplates;
			}
		}

		internal void SetAllTemplates(ITypicalLegalPaymentTemplateCollection allTemplates)
		{
			// Replaces any cached list with the given templates sorted by ActualDate ascending,
			// and the field is then non-null, so AllTemplates will not load from the database.
			this.objAllTemplates = new RTypicalLegalPaymentTemplateCollection();
			this.objAllTemplates.AddRange(allTemplates.OrderBy(p => p.ActualDate));
			this.RaisePropertyChanged(() => AllTemplates);
		}

		public bool CheckUniqueActualDate()
		{
			bool result = true;
			// There are two query forms because a null ActualDate must match rows where T49ACDT IS
			// NULL, and an SQL equality test against null never matches. T49OBID != :p_nID keeps
			// this record from matching itself.
			string sql = "SELECT 1 FROM T49 WHERE T49TEMP = :p_nTemplateID AND T49ACDT IS NULL AND T49OBID != :p_nID";
			if (ActualDate != null)
			{
				sql =
					"SELECT 1 FROM T49 WHERE T49TEMP = :p_nTemplateID AND T49ACDT = :p_dtActualDate AND T49OBID != :p_nID";
			}
			var command = new RBaseCommand(sql);
			command.Parameters.Add("p_nTemplateID", TemplateID);
			command.Parameters.Add("p_nID", ID);
			// The date parameter is bound only when the second query form, which has that
			// placeholder, was chosen.
			if (ActualDate != null)
			{
				command.Parameters.Add("p_dtActualDate", ActualDate);
			}
			using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
			{
				using (var reader = provider.ExecuteReader(command.SQL, command.Parameters))
				{
					// Any row returned means another record of the same template already uses this
					// start date.
					if (reader.Read())
					{
						result = false;
					}
				}
			}
			return result;
		}

		public static Dictionary<string, string> ParseQRCodeString(string codeString, string procedureName)
		{
			Dictionary<string, string> result = new Dictionary<string, string>();
			// A null or empty code string skips the database call and returns an empty dictionary.
			if (!string.IsNullOrEmpty(codeString))
			{
				const string sSQL =
					"SELECT CODE, TEXT FROM TABLE(cast(LEGAL_PAYMENT.QRCodeParsingAndCompile(:code, :procedureName) AS LIST_T))";
				var command = new RBaseCommand(sSQL);
				command.Parameters.Add("code", codeString);
				command.Parameters.Add("procedureName", procedureName);
				using (IRSaveProvider connection = REnvironment.Current.SaveProviderPool.GetProvider())
				{
					using (IRDataReader oraReader = connection.ExecuteReader(command.SQL, command.Parameters))
					{
						while (oraReader.Read())
						{
							var valName = Convert.ToString(oraReader["CODE"]);
							var valValue = Convert.ToString(oraReader["TEXT"]);
							// Keys are stored upper-cased, so callers must look them up in upper
							// case. Add throws ArgumentException if two rows give the same
							// upper-cased CODE.
							result.Add(valName.ToUpper(), valValue);
						}
					}
				}
			}
			return result;
		}

		protected override void VirtSave(IRSaveProvider pConnection)
		{
			// The template is saved first, and then its parameters are saved on the same
			// connection. Parameters that were never loaded are left untouched.
			base.VirtSave(pConnection);
			if (objParamCollection != null)
			{
				objParamCollection.Save(pConnection);
			}
		}

		protected override void VirtDelete(IRSaveProvider pConnection)
		{
			base.VirtDelete(pConnection);
			if (objParamCollection != null)
			{
				// Every loaded parameter is flagged Deleted so the Save that follows handles them
				// as deletions on the same connection.
				foreach (RTypicalLegalPaymentTemplateParameter param in objParamCollection)
				{
					param.Deleted = true;
				}
				objParamCollection.Save(pConnection);
			}
		}

		protected override IErrorCollection VirtCheckValue(string propName, object propValue)
		{
			IErrorCollection errors = base.VirtCheckValue(propName, propValue);
			// Names are compared case-insensitively. The checks read the current Name and
			// ActualDate values rather than propValue, and an ActualDate check makes a database
			// round trip through CheckUniqueActualDate.
			if (string.Compare(propName, "Name", true) == 0)
			{
				if (string.IsNullOrEmpty(Name))
				{
					errors.Add(new RError("TEXT", "Не задано название шаблона"));
				}
			}
			else if (string.Compare(propName, "ActualDate", true) == 0)
			{
				if (!CheckUniqueActualDate())
				{
					errors.Add(new RError("TEXT", "Для данного шаблона уже существует запись с указанной датой начала действия"));
				}
			}
			return errors;
		}

		public void SetIsEditMode(bool isEditMode)
		{
			IsEditMode = isEditMode;

			// Reading Parameters here loads them if needed, so the edit mode is applied to every
			// parameter.
			foreach (RTypicalLegalPaymentTemplateParameter templateParameter in Parameters)
			{
				templateParameter.IsEditMode = isEditMode;
			}
		}

		public RTypicalLegalPaymentTemplate(decimal id, string name)
			: base(id, name)
		{
			Initialization();
		}

		public RTypicalLegalPaymentTemplate(decimal id, long type)
			: base(id, type, string.Empty)
		{
			Initialization();
		}

		public RTypicalLegalPaymentTemplate(decimal id)
			: base(id)
		{
			Initialization();
		}

		public RTypicalLegalPaymentTemplate()
			: base(false)
		{
			Initialization();
		}

		public RTypicalLegalPaymentTemplate(bool bNew)
			: base(bNew)
		{
			Initialization();
		}

		private void Initialization()
		{
			// Every constructor ends here, which fixes the object's type ID at 1232 and starts it
			// outside edit mode.
			TypeID = 1232L;
			IsEditMode = false;
		}

		/// <summary>
		/// True, если есть не сохраненные данные
		/// </summary>	
		public override bool NeedToSave
		{
			get
			{
				// Unsaved parameter changes count only if the parameter collection has been
				// loaded; otherwise the base state alone decides.
				bool changed = false;
				if (this.objParamCollection != null)
				{
					changed = this.objParamCollection.Changed;
				}

				// Если элемент был помечен на изменение, либо одна из его свойств
				if (base.NeedToSave)
				{
					return true;
				}
				return changed;
			}
		}

		/// <summary>
		/// Метод переводящий объект в состояние сохраняемое
		/// </summary>
		public void Create()
		{
			base.New = true;
		}

		private RTypicalLegalPaymentTemplateCollection objAllTemplates;
		/// <summary>
		/// Static cache behind BudgetTemplates, shared by all instances.
		/// </summary>
		private static RTypicalLegalPaymentTemplateCollection budgetTemplates;

		/// <summary>
		/// The explicit interface members return the same cached values as the public properties.
		/// </summary>
		ITypicalLegalPaymentTemplateCollection ITypicalLegalPaymentTemplate.AllTemplates
		{
			get { return AllTemplates; }
		}

		QUARATOR.Business.Core.IObject ITypicalLegalPaymentTemplate.Owner
		{
			get { return Owner; }
		}

		decimal? nTEMP;
		string sValidateProcedure;
		long? nMBST;
		decimal? nMBID;
		string sRule;
		string sPreprocessBarCodeProcedure;
		DateTime? dtActualDate;
		DateTime? dtEndDate;
		private QUARATOR.Common.RObject objOwner;
		private RTypicalLegalPaymentTemplateParameterCollection objParamCollection;
		private Dictionary<string, List<string>> objListParametersDependency;

		public IErrorCollection ValidateAll()
		{
			IErrorCollection errors = new RErrorCollection();
			errors.AddRange(Validate());
			// Template errors are added first, followed by errors from each parameter not flagged
			// Deleted; reading Parameters loads them if needed.
			foreach (RTypicalLegalPaymentTemplateParameter par in Parameters.Where(p => !p.Deleted))
			{
				errors.AddRange(par.Validate());
			}
			return errors;
		}
	}
}
