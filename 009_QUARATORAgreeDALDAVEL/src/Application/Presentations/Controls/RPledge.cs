/*
 * Wraps an object link between an agreement and a property item ("havings") as a bindable pledge
 * row, with change notification and validation. Priority, currency, pledge amount and covered
 * amount live as attribute values on the link's structure object and are found by
 * backslash-separated paths. Resolved attributes are cached per path, and the cache is cleared
 * when the link is replaced. The two RSum wrappers are rebuilt on read when they no longer match
 * the stored values, and edits made on them are copied back into the attributes. Validation runs
 * through the IDataErrorInfo indexer, which may call database services through the two nested
 * adapters.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Business.Core;
using QUARATOR.Business.Agree;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Document;
using QUARATOR.Business.Security;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.Money;

namespace QUARATOR.Agree.DALDAVEL.Application.Presentations.Controls
{
	public class RPledge : System.ComponentModel.INotifyPropertyChanged, System.ComponentModel.IDataErrorInfo
	{
		/// <summary>
		/// Attribute paths for _getAttrValByName; a backslash separates nested nodes, so
		/// "Cost\Currency" means node "Currency" under node "Cost". PRIORITY_NAME is also used as
		/// the property-changed name and the indexer key.
		/// </summary>
		private const string PRIORITY_NAME = "Priority";
		private const string CURRENCY_NAME = @"Cost\Currency";
		private const string PLEDGE_AMOUNT_NAME = @"Cost\PledgeAmount";
		private const string COVERED_AMOUNT_NAME = @"Cost\CoveredAmount";

		private IObjectLink _link = null;
		private RBaseAgree _agree = null;
		private RHavings _havings = null;
		private RSum _pledgeSum = null;
		private RSum _coveredSum = null;

		/// <summary>
		/// Keyed by full attribute path. Single path segments resolved during a nested lookup are
		/// not stored, and null results are never stored, so a missing attribute is looked up again
		/// on each access.
		/// </summary>
		private Dictionary<string, IAttributeValue> _attributeValueDictionary = new System.Collections.Generic.Dictionary<string, IAttributeValue>();

		public RPledge(IObjectLink link)
		{
			this.Link = link;
		}

		protected IObjectLink Link
		{
			get { return _link; }
			set
			{
				// The handler moves from the old link to the new one so that a replaced link's
				// events stop reaching this row. The cache is cleared because its entries belong
				// to the old link's structure.
				if (_link != value)
				{
					if (_link != null)
					{
						_link.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(_link_PropertyChanged);
					}

					_link = value;

					if (_link != null)
					{
						_link.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(_link_PropertyChanged);
					}

					_attributeValueDictionary.Clear();
				}
			}
		}

		/// <summary>
		/// Maps link property names to the names this row exposes, so bindings on IsDeleted, New,
		/// Agree and Havings refresh when the link changes underneath.
		/// </summary>
		private void _link_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case "Deleted":
					OnPropertyChanged("IsDeleted");
					break;
				case "New":
					OnPropertyChanged("New");
					break;
				case "Owner":
					OnPropertyChanged("Agree");
					break;
				case "Member":
					OnPropertyChanged("Havings");
					break;
			}
		}

		public RBaseAgree Agree
		{
			get
			{
				// Link.Owner is the source of truth and is re-read whenever it differs from the
				// cached field. An owner that is not an RBaseAgree yields null. With no link, the
				// last cached value is returned.
				if(Link != null)
					if(_agree == null || _agree != Link.Owner)
						_agree = Link.Owner as RBaseAgree;
				return _agree;
			}
			protected set
			{
				if(_agree != value)
				{
					_agree = value;

					// Only an RObjectLink receives the new owner. For other link types only the
					// field changes, and the getter reloads it from Link.Owner on the next read.
					RObjectLink LObjLink = Link as RObjectLink;
					if(LObjLink != null)
					{
						LObjLink.Owner = _agree;
					}
					OnPropertyChanged("Agree");
				}
			}
		}

		public RHavings Havings
		{
			get
			{
				if (Link != null)
					if (_havings == null || _havings != Link.Member)
						_havings = Link.Member as RHavings;
				return _havings;
			}
			set
			{
				if(_havings != value)
				{
					_havings = value;
					RObjectLink LObjLink = Link as RObjectLink;
					if(LObjLink != null)
					{
						LObjLink.Member = _havings;
					}

					// Choosing a property item resets Priority from the database default. For
					// example, a default of 3 gives Priority 3, and no default gives 1. The (int)
					// cast truncates any fractional part. Clearing Havings to null leaves Priority
					// unchanged.
					if (_havings != null)
					{
						_GetDefaultProirity priorityQuery = new _GetDefaultProirity(_havings.ID);
						priorityQuery.Execute();
						decimal? defaulPriority = priorityQuery.Result;
						if (defaulPriority.HasValue)
						{
							Priority = (int)defaulPriority.Value;
						}
						else
						{
							Priority = 1;
						}
					}

					OnPropertyChanged("Havings");
					OnPropertyChanged(PRIORITY_NAME);
				}
			}
		}

		public int Priority
		{
			get
			{
				// Returns 0 when the attribute cannot be resolved, holds null, or its text does
				// not parse as an int. The indexer then reports 0 as a missing priority.
				int val = 0;
				IAttributeValue attrVal = _getAttrValByName(PRIORITY_NAME, null);
				if (attrVal != null && attrVal.Value != null)
				{
					int.TryParse(attrVal.Value.ToString(), out val);
				}
				return val;

			}
			set
			{
				// Setters resolve the attribute with caching. When no link, structure object or
				// node is available, nothing is stored and no event is raised.
				IAttributeValue attrVal = _getAttrValByName(PRIORITY_NAME);
				if (attrVal != null)
				{
					attrVal.Value = value;
					OnPropertyChanged(PRIORITY_NAME);
				}
			}
		}

		public decimal CurrencyID
		{
			get
			{
				decimal val = 0;
				IAttributeValue attrVal = _getAttrValByName(CURRENCY_NAME, null);
				if (attrVal != null && attrVal.Value != null)
				{
					// The value goes through ToString and TryParse in the current culture. A
					// missing or unparsable value reads as 0, which Currency treats as no
					// currency.
					decimal.TryParse(attrVal.Value.ToString(), out val);
				}
				return val;
			}
			set
			{
				IAttributeValue attrVal = _getAttrValByName(CURRENCY_NAME);
				if(attrVal != null)
				{
					attrVal.Value = value;
					OnPropertyChanged("CurrencyID");
					OnPropertyChanged("Currency");
				}
			}
		}

		public ICurrency Currency
		{
			get
			{
				// ID 0 and RCurrency.Empty stand for each other in both directions.
				if (this.CurrencyID == 0)
				{
					return RCurrency.Empty;
				}
				else
				{
					return RCurrency.GetCurrency(this.CurrencyID);
				}
			}
			set
			{
				// Both null and Empty are stored as 0. An unchanged ID is not written again, so no
				// change events fire.
				if (value == null || value == RCurrency.Empty)
				{
					CurrencyID = 0;
				}
				else
				{
					if (value.ID != CurrencyID)
					{
						this.CurrencyID = value.ID;
					}
				}
			}
		}

		public decimal PledgeAmount
		{
			get
			{
				decimal val = 0m;
				IAttributeValue attrVal = _getAttrValByName(PLEDGE_AMOUNT_NAME, null);
				if (attrVal != null && attrVal.Value != null)
				{
					decimal.TryParse(attrVal.Value.ToString(), out val);
				}
				return val;
			}
			set
			{
				IAttributeValue attrVal = _getAttrValByName(PLEDGE_AMOUNT_NAME);
				if(attrVal != null)
				{
					attrVal.Value = value;
					OnPropertyChanged("PledgeAmount");
					OnPropertyChanged("PledgeSum");
				}
			}
		}

		public RSum PledgeSum
		{
			get
			{
				// Rebuilds the wrapper when the stored amount or currency has drifted from it. For
				// example, if PledgeAmount becomes 500 while the wrapper holds 300, a new
				// RSum(Currency, 500) replaces it. The old wrapper's handler is detached first, so
				// its later edits no longer write back. _getCurrencyID lets a null currency and
				// Empty both compare as 0.
				if (_pledgeSum == null || _pledgeSum.AmountInMinimalUnit != this.PledgeAmount
					|| _getCurrencyID(_pledgeSum.Currency) != this.CurrencyID)
				{
					if (_pledgeSum != null)
					{
						_pledgeSum.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(_pledgeSum_PropertyChanged);
					}
					_pledgeSum = new RSum(this.Currency, this.PledgeAmount);
					_pledgeSum.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(_pledgeSum_PropertyChanged);
				}

				return _pledgeSum;
			}
			set
			{
				if (_pledgeSum != value)
				{
					if (_pledgeSum != null)
					{
						_pledgeSum.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(_pledgeSum_PropertyChanged);
					}
					_pledgeSum = value;
					if (_pledgeSum != null)
					{
						_pledgeSum.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(_pledgeSum_PropertyChanged);
					}
					// Copies the assigned wrapper into the attributes, storing a null amount as 0.
					// After that, the next get finds a match and keeps this wrapper.
					this.Currency = _pledgeSum.Currency;
					this.PledgeAmount = _pledgeSum.AmountInMinimalUnit ?? 0;
				}
			}
		}

		private static decimal _getCurrencyID(ICurrency currency)
		{
			return (currency == null || currency == RCurrency.Empty) ? 0 : currency.ID;
		}

		/// <summary>
		/// Copies edits made on the wrapper into the attributes. A change to either Amount or
		/// AmountInMinimalUnit stores AmountInMinimalUnit, with null stored as 0.
		/// </summary>
		private void _pledgeSum_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case "Currency":
					this.Currency = _pledgeSum.Currency;
					break;
				case "AmountInMinimalUnit":
				case "Amount":
					this.PledgeAmount = _pledgeSum.AmountInMinimalUnit ?? 0;
					break;
			}
		}

		public decimal CoveredAmount
		{
			get
			{
				decimal val = 0m;
				IAttributeValue attrVal = _getAttrValByName(COVERED_AMOUNT_NAME, null);
				if (attrVal != null && attrVal.Value != null)
				{
					decimal.TryParse(attrVal.Value.ToString(), out val);
				}
				return val;
			}
			set
			{
				IAttributeValue attrVal = _getAttrValByName(COVERED_AMOUNT_NAME);
				if(attrVal != null)
				{
					attrVal.Value = value;
					OnPropertyChanged("CoveredAmount");
					OnPropertyChanged("CoveredSum");
				}
			}
		}
		public RSum CoveredSum
		{
			get
			{
				// Only the amount is compared, so the wrapper keeps the currency it was created
				// with until the covered amount itself changes.
				if (_coveredSum == null || _coveredSum.AmountInMinimalUnit != this.CoveredAmount)
				{
					if (_coveredSum != null)
					{
						_coveredSum.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(_coveredSum_PropertyChanged);
					}
					_coveredSum = new RSum(this.Currency, this.CoveredAmount);
					_coveredSum.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(_coveredSum_PropertyChanged);
				}

				return _coveredSum;
			}
			set
			{
				if (_coveredSum != value)
				{
					if (_coveredSum != null)
					{
						_coveredSum.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(_coveredSum_PropertyChanged);
					}
					_coveredSum = value;
					if (_coveredSum != null)
					{
						_coveredSum.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(_coveredSum_PropertyChanged);
					}
					// Only the amount is copied back. The currency attribute stays as it is.
					this.CoveredAmount = _coveredSum.AmountInMinimalUnit ?? 0;
				}
			}
		}
		/// <summary>
		/// Currency changes on the covered wrapper are ignored; only amount changes are stored.
		/// </summary>
		private void _coveredSum_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case "AmountInMinimalUnit":
				case "Amount":
					this.CoveredAmount = _coveredSum.AmountInMinimalUnit ?? 0;
					break;
			}
		}

		/// <summary>
		/// Proxies Link.Deleted. It reads false with no link, and a set with no link, or to the
		/// same value, is ignored.
		/// </summary>
		public System.Boolean IsDeleted
		{
			get
			{
				bool retVal = false;
				if (Link != null)
					retVal = Link.Deleted;
				return retVal;
			}
			set
			{
				if (Link != null && Link.Deleted != value)
				{
					Link.Deleted = value;
					OnPropertyChanged("IsDeleted");
				}
			}
		}

		public System.Boolean New
		{
			get
			{
				bool retVal = false;
				if (Link != null)
					retVal = Link.New;
				return retVal;
			}
		}

		/// <summary>
		/// Assigns Agree and Havings from whichever end of the link holds each type. The Member
		/// checks run after the Owner checks, so when both ends qualify for the same property,
		/// Member wins. A null link clears both properties.
		/// </summary>
		private void _setPropertyFromLink(IObjectLink link)
		{
			if (link != null)
			{
				if (link.Owner is RBaseAgree)
				{
					this.Agree = link.Owner as RBaseAgree;
				}
				else if (link.Owner is RHavings)
				{
					this.Havings = link.Owner as RHavings;
				}
				if (link.Member is RHavings)
				{
					this.Havings = link.Member as RHavings;
				}
				else if (link.Member is RBaseAgree)
				{
					this.Agree = link.Member as RBaseAgree;
				}
			}
			else
			{
				Agree = null;
				this.Havings = null;
			}
		}

		/// <summary>
		/// Resolves a path one segment at a time, using each resolved attribute as the descriptor
		/// for the next. For example, "Cost\PledgeAmount" resolves "Cost" from Link.StructObj, then
		/// "PledgeAmount" under it. Only the full path is cached (isAddDict true at the top level),
		/// and only when it resolves to a value.
		/// </summary>
		private IAttributeValue _getAttrValByName(string nodeName, IDynamicTypeDescriptor typeDesc = null, bool isAddDict = true)
		{
			IAttributeValue attrValue = null;
			if (!_attributeValueDictionary.ContainsKey(nodeName))
			{
				if (typeDesc == null && this.Link != null && this.Link.StructObj != null)
				{
					typeDesc = this.Link.StructObj;
				}

				if (typeDesc != null)
				{
					string[] attributePath = nodeName.Split(new string[] { "\\" }, StringSplitOptions.RemoveEmptyEntries);
					if (attributePath.Length == 1)
					{
						attrValue = typeDesc[attributePath[0]];
					}
					else if (attributePath.Length > 1)
					{
						attrValue = _getAttrValByName(attributePath[0], typeDesc, false);
						for (int i = 1; i < attributePath.Length; i++)
						{
							attrValue = _getAttrValByName(attributePath[i], attrValue, false);
						}
					}
				}

				if (attrValue != null)
				{
					if (isAddDict)
					{
						this._attributeValueDictionary.Add(nodeName, attrValue);
					}
				}
			}
			else
			{
				attrValue = _attributeValueDictionary[nodeName];
			}

			return attrValue;
		}

		public QUARATOR.Core.IErrorCollection Validate()
		{
			IErrorCollection retVal = null;

			// The pooled provider is disposed when validation finishes, even if validation throws.
			using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
			{
				retVal = this.Validate(provider);
			}

			return retVal;
		}

		/// <summary>
		/// Collects the indexer messages for Havings, Priority and PledgeSum into a new collection.
		/// It never returns null; an empty collection means no errors.
		/// </summary>
		public QUARATOR.Core.IErrorCollection Validate(IRSaveProvider provider)
		{
			IErrorCollection retVal = null;

			retVal = new RErrorCollection();

			// Gives an empty description when no property item is set, so the messages below can
			// still be formatted.
			string havingDesc = Havings != null ? Havings.Description : string.Empty;

			string errorCaption = string.Empty;
			errorCaption = this["Havings"];
			if (!string.IsNullOrEmpty(errorCaption))
			{
				retVal.Add(new RError("TEXT", string.Format("Ошибка регистрации Залога: {0}", errorCaption)));
			}

			// This check may call the database priority service.
			errorCaption = this[PRIORITY_NAME];
			if (!string.IsNullOrEmpty(errorCaption))
			{
				retVal.Add(new RError("TEXT", string.Format("Ошибка регистрации Залога '{0}': {1}", havingDesc, errorCaption)));
			}

			errorCaption = this["PledgeSum"];
			if (!string.IsNullOrEmpty(errorCaption))
			{
				retVal.Add(new RError("TEXT", string.Format("Ошибка регистрации Залога '{0}': {1}", havingDesc, errorCaption)));
			}

			return retVal;
		}

		#region INotifyPropertyChanged Members
		protected void OnPropertyChanged(string name)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(name));
			}
		}

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
		#endregion

		#region IDataErrorInfo Members

		/// <summary>
		/// Reports only the Havings message. Priority and PledgeSum errors appear through the
		/// indexer and Validate.
		/// </summary>
		public string Error
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				string tmpMessage = this["Havings"];
				if (!string.IsNullOrEmpty(tmpMessage))
				{
					sb.AppendLine(tmpMessage);
				}
				return sb.ToString();
			}
		}


		/// <summary>
		/// Returns an empty string for a valid value or an unhandled column name.
		/// </summary>
		public string this[string columnName]
		{
			get 
			{
				string message = string.Empty;

				switch (columnName)
				{
					case "Havings":
						if (this.Havings == null)
						{
							message = "Поле 'Имущество' должно быть заполнено.";
						}
						break;
					case PRIORITY_NAME:
						if (Priority < 1)
						{
							message = "Поле 'Приоритет' должно быть заполнено.";
						}

						// When a duplicate is found, it replaces any earlier missing-priority
						// message because it is assigned later. For example, Priority 0 with both
						// ends set still calls the service with 0.
						if (this.Havings != null && this.Agree != null)
						{
							_CheckPledgePriority priorityCheck = new _CheckPledgePriority(this.Havings.ID, Agree.ID, Priority);
							priorityCheck.Execute();
							if (priorityCheck.Result > 0)
							{
								message = string.Format("Приоритет '{0}' используется для данного имущество в другом залоге.", Priority);
							}
						}
						
						break;
					case "PledgeSum":
						if (this.PledgeAmount == 0)
						{
							message = "В поле 'Залоговая стоимость' должно быть указано не нулевое значение.";
						}
						break;
				}

				return message;
			}
		}
		#endregion

		/// <summary>
		/// Service parameters are bound from the attributed properties. The return value lands in
		/// Result; a value above 0 means the priority is already taken, and a null result is
		/// treated as no conflict.
		/// </summary>
		[RServiceNameAttribute("SOURCEDOC.CheckHavingPriority", AutoAddErrorParam = false)]
		private class _CheckPledgePriority : RExecServiceAdapter
		{
			public _CheckPledgePriority(decimal havingID, decimal agreeId, int priority)
			{
				this.HavingID = havingID;
				this.Priority = priority;
				this.AgreeID = agreeId;
			}
			[RServicePropertyAttribute("p_nHAID")]
			public decimal HavingID { get; set; }

			[RServicePropertyAttribute("p_nAGID")]
			public decimal AgreeID { get; set; }

			[RServicePropertyAttribute("p_nPRIO")]
			public decimal Priority { get; set; }

			[RServicePropertyAttribute(Direction = ParameterDirection.ReturnValue, OutDbType = DbParameterType.dbDecimal)]
			public decimal? Result { get; set; }
		}

		/// <summary>
		/// A null Result means the property item has no default, and the Havings setter then uses
		/// 1.
		/// </summary>
		[RServiceNameAttribute("SOURCEDOC.GetDefaultHavingProirity", AutoAddErrorParam = false)]
		private class _GetDefaultProirity : RExecServiceAdapter
		{
			public _GetDefaultProirity(decimal havingID)
			{
				this.HavingID = havingID;
			}
			[RServicePropertyAttribute("p_nHAID")]
			public decimal HavingID { get; set; }

			[RServicePropertyAttribute(Direction = ParameterDirection.ReturnValue, OutDbType = DbParameterType.dbDecimal)]
			public decimal? Result { get; set; }
		}
	}
}
