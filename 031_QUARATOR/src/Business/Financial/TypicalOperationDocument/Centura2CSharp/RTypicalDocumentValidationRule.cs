/*
 * Models one correctness rule of a typical operation and the collection that holds such rules.
 * VirtLoad fills a rule from a data row and VirtCheckValue checks it field by field. VirtSave
 * writes it back through the insert or update service, and VirtDelete removes it through the
 * delete service, each keyed by the owning schema's BalanceBaseID and the rule number. The stored
 * error level is an integer, 0 for warning and 1 for error, translated in both directions.
 */
using System;
using System.Data;
using System.Linq.Expressions;
using QUARATOR.Business.Financial.Internal.Service;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;

namespace QUARATOR.Business.Financial.TypicalOperationDocument.Centura2CSharp
{
	internal class RTypicalDocumentValidationRule : RFinancialAccountingSxemaChildObject
	{
		private int m_ID;
		private string m_Message;
		private string m_Condition;
		private ErrorLevel m_ErrorLevel;

		public RTypicalDocumentValidationRule(RFinancialAccountingSxema baseDocument)
			: base(baseDocument)
		{
			_IsLoad = true;
		}

		[RSavedProperty("T69UNUM")]
		public int RuleNumber
		{
			get { return m_ID; }
			set
			{
				m_ID = value;
				this.RaisePropertyChanged(() => RuleNumber);
			}
		}

		[RSavedProperty("T69DESC")]
		[RValidateProperty]
		public string Message
		{
			get { return m_Message; }
			set
			{
				m_Message = value;
				this.RaisePropertyChanged(() => Message);
			}
		}

		[RValidateProperty]
		[RSavedProperty("T69CRSW")]
		public string Condition
		{
			get { return m_Condition; }
			set
			{
				m_Condition = value;
				this.RaisePropertyChanged(() => Condition);
			}
		}

		[RSavedProperty("T69ERRL")]
		public ErrorLevel ErrorLevel
		{
			get { return m_ErrorLevel; }
			set
			{
				m_ErrorLevel = value;
				this.RaisePropertyChanged(() => ErrorLevel);
				// IsError is derived from ErrorLevel, so its change is announced here as well.
				this.RaisePropertyChanged(() => IsError);
			}
		}

		public bool IsError
		{
			get { return ErrorLevel == ErrorLevel.Error; }
		}


		protected override void VirtLoad(IDataRecord row)
		{

			RuleNumber = Convert.ToInt32(row["T69UNUM"]);
			Message = Convert.ToString(row["T69DESC"]);
			Condition = Convert.ToString(row["T69CRSW"]);

			// Only 0 and 1 are mapped; any other stored value leaves ErrorLevel as it was before
			// the load.
			int nLevel = Convert.ToInt32(row["T69ERRL"]);
			if (nLevel == 0)
			{
				ErrorLevel = ErrorLevel.Warning;
			}
			else if (nLevel == 1)
			{
				ErrorLevel = ErrorLevel.Error;
			}

			if (IsEditMode)
			{
				SavedPropColl.SetDinProp(this);
			}
		}

		protected override void VirtDelete(IRSaveProvider provider)
		{
			new RValidationRuleDeleteService
			{
				TypicalDocumentID = FinancialAccountingSxema.BalanceBaseID,
				RuleNumber = this.RuleNumber,

			}.Execute(provider);

		}



		protected override IErrorCollection VirtCheckValue(string propName, object propValue)
		{
			IErrorCollection errors = base.VirtCheckValue(propName, propValue);

			// Property names are compared case-insensitively. A null value is treated as empty, so
			// null, empty and whitespace-only text all add an error.
			if (string.Compare(propName, GetPropertyName(() => Message), true) == 0)
			{
				string strMessage = String.Empty;
				if (propValue != null)
					strMessage = propValue.ToString();
				if (String.IsNullOrWhiteSpace(strMessage))
				{
					errors.Add(new RError("TEXT", "Критерий корректности: Не задан текст сообщения"));
				}
			}

			if (string.Compare(propName, GetPropertyName(() => Condition), true) == 0)
			{
				string strCondition = String.Empty;
				if (propValue != null)
					strCondition = propValue.ToString();
				if (String.IsNullOrWhiteSpace(strCondition))
				{
					errors.Add(new RError("TEXT", "Критерий корректности: Не задано логическое выражение для критерия"));
				}
			}

			return errors;
		}

		protected override void VirtSave(IRSaveProvider provider)
		{
			// A rule that is neither new, changed nor loaded from XML issues no call. A rule
			// loaded from XML is inserted, as if it were new, rather than updated.
			if (New || Changed || IsLoadedFromXml)
			{
				RValidationRuleInsertService ruleSerivce = null;
				if (New || IsLoadedFromXml)
				{
					ruleSerivce = new RValidationRuleInsertService();
				}
				else
				{
					ruleSerivce = new RValidationRuleUpdateService();
				}

				ruleSerivce.TypicalDocumentID = FinancialAccountingSxema.BalanceBaseID;
				ruleSerivce.RuleNumber = this.RuleNumber;
				// Maps the level back to the stored integer; a level other than Warning or Error
				// leaves the service's default of 0.
				if (ErrorLevel == ErrorLevel.Warning)
				{
					ruleSerivce.ErrorLevel = 0;
				}
				else if (ErrorLevel == ErrorLevel.Error)
				{
					ruleSerivce.ErrorLevel = 1;
				}
				ruleSerivce.Message = Message;
				ruleSerivce.Condition = Condition;
				ruleSerivce.Execute(provider);
			}
		}

		public override bool SimpleEquals(object obj)
		{
			bool isEquals = false;

			// The runtime types must match exactly, so the cast below is never null. Rules with
			// the same condition count as equal whatever their message or level; otherwise
			// ordinary Equals decides.
			if (obj != null && this.GetType() == obj.GetType())
			{
				var tocs_ch = obj as RTypicalDocumentValidationRule;
				if (this.Condition == tocs_ch.Condition)
				{
					isEquals = true;
				}
				else
				{
					isEquals = this.Equals(obj);
				}
				
			}
			return isEquals;
		}
	}




	internal class RTypicalDocumentValidationRuleCollection : RBaseObjectCollection<RTypicalDocumentValidationRule>
	{
		public RTypicalDocumentValidationRuleCollection()
		{

		}

		/// <summary>
		/// Returns one more than the highest number among rules not marked deleted, so an empty
		/// collection gives 1. With live numbers 2 and 3 and a deleted 5, the result is 4, and 5
		/// can later be reused.
		/// </summary>
		internal int GetNextRuleNumber()
		{
			int nNextNumber = 0;
			for (int i = 0; i < this.Count; i++)
			{
				if (!this[i].Deleted)
					nNextNumber = Math.Max(nNextNumber, this[i].RuleNumber);
			}
			nNextNumber++;
			return nNextNumber;
		}

		protected override System.ComponentModel.ICollectionView VirtCreateView()
		{
			var RetVal = new QUARATOR.Collection.RBaseObjectNonDeletedCollectionView(this);

			return RetVal;
		}
	}
} //QUARATOR.Business.Financial.TypicalOperationDocument.Centura2CSharp
