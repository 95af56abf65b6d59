/*
 * Represents one comparison of the form name, operator, value, parsed from text by a regex built
 * once in the static constructor. Setting Name looks up the matching variable among those exposed
 * by the parent and discards the cached value lists. ValueVariableDescription and PossibleValues
 * are built lazily and only once after each reset. The variable's domain type decides whether the
 * value is quoted when the text is rebuilt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUARATOR.TypeManager.ConditionTree;
using QUARATOR.Business.TypeManager;
using QUARATOR.TypeManager.Common;
using QUARATOR.Core;
using System.Text.RegularExpressions;

namespace QUARATOR.TypeManager.ConditionTree
{
	public class RSimpleTextCondition : RBaseTextCondition
	{
		new public string Name
		{
			get
			{
				return base.Name;
			}
			set
			{
				// A null name is stored as an empty string, so later lookups and formatting never
				// see null.
				if (value != null)
				{
					base.Name = value;
				}
				else
				{
					base.Name = string.Empty;
				}
				if (AvailableVariables != null)
				{
					// The lookup result goes through the VariableDescription setter, which may
					// mark the node analyzed and strip quotes from VarValue.
					VariableDescription = AvailableVariables.FindByName(Name);
				}
				// Clearing both the list and its init flag lets PossibleValues be rebuilt for the
				// new variable on its next read.
				_possibleValues = null;
				_initPossibleValues = false;
				NotifyPropertyChanged("PossibleValues");
				NotifyPropertyChanged("Name");
				NotifyPropertyChanged("Changed");
			}
		}

		private bool _isAnalyzed;
		public bool IsAnalyzed
		{
			get
			{
				return this._isAnalyzed;
			}
			set
			{
				this._isAnalyzed = value;
				NotifyPropertyChanged("IsAnalyzed");
			}
		}

		public ICollection<IVariableDescription> AvailableVariables
		{
			get
			{
				return _parent.AvailableVariables;
			}
		}

		private IVariableDescription _variableDescription;

		public IVariableDescription VariableDescription
		{
			get
			{
				return this._variableDescription;
			}
			set
			{
				this._variableDescription = value;
				if (_variableDescription != null)
				{
					IsAnalyzed = true;
					// For string variables, enclosing single quotes are removed one pair at a
					// time: "''abc''" becomes "'abc'" and then "abc". This keeps getRezult from
					// doubling the quotes it adds itself.
					if (VarValue != null && VariableDescription.Domain.PrimitiveType == RPrimitiveTypes.String)
					{
						while (Regex.IsMatch(this.VarValue, @"^'(.*)'$"))
						{
							this.VarValue=this.VarValue.Substring(1, this.VarValue.Length - 2);
						}
					}
				   
				}
               
				NotifyPropertyChanged("VariableDescription");
			}
		}

		private string _attitude;

		public string Attitude
		{
			get
			{
				return this._attitude;
			}
			set
			{
				this._attitude = value;
				NotifyPropertyChanged("Attitude");
			}
		}
		public List<string> AttitudeCollection
		{
			get
			{
				return _attitudeCollection;
			}
		}
		/// <summary>
		/// One static list is shared by every instance, filled once in the static constructor.
		/// </summary>
		private static List<string> _attitudeCollection;
		private string _varValue;

		public string VarValue
		{
			get
			{
				return this._varValue;
			}
			set
			{
				this._varValue = value;
				// Changing the value resets only the cached matching entry. PossibleValues stays,
				// since it depends on the variable and not on the value.
				_valueVariableDescriptionInit = false;
				_valueVariableDescription = null;
				NotifyPropertyChanged("ValueVariableDescription");
				NotifyPropertyChanged("VarValue");
				NotifyPropertyChanged("Changed");
			}
		}

		#region Possible values

		private CutObject _valueVariableDescription;
		private bool _valueVariableDescriptionInit = false;
		public CutObject ValueVariableDescription
		{
			get
			{
				// The init flag makes a failed search run once per value, even when the result
				// stays null.
				if (_valueVariableDescription == null && !_valueVariableDescriptionInit)
				{
					_valueVariableDescriptionInit = true;
					if (PossibleValues != null)
					{
						foreach (CutObject varDescr in PossibleValues)
						{
							// There is no break, so if several entries share a Tag, the last one
							// wins.
							if (varDescr.Tag == VarValue)
							{
								_valueVariableDescription = varDescr;
							}
						}
						// When no entry matches, a placeholder named "-" is returned instead of
						// null. If PossibleValues is null, the result stays null.
						if (_valueVariableDescription == null)
						{
							_valueVariableDescription = new CutObject() { Name = "-" };
						}
					}
				}
				return this._valueVariableDescription;
			}
		}

		private List<CutObject> _possibleValues;
		private bool _initPossibleValues =false ;
		public List<CutObject> PossibleValues
		{
			get
			{
				// Built once per variable. Entries with ID 0 are compatible variables (Tag is the
				// variable name), and entries with ID 1 are the variable's named values (Tag is
				// the value as text). The list stays null when both sources are empty.
				if (_possibleValues == null && VariableDescription != null && AvailableVariables!=null 
					&& !_initPossibleValues)
				{
					_initPossibleValues = true;
					var compatible =AvailableVariables.GetComparable(this.VariableDescription);
					if (VariableDescription.PossibleValues != null || compatible.Count>0)
					{
						_possibleValues = new List<CutObject>();
					}
					foreach (var vd in compatible)
					{
						_possibleValues.Add(new CutObject() { Name = vd.Description, Tag = vd.Name,ID = 0 });
					}
					if (VariableDescription.PossibleValues != null)
					{
						foreach (INamedValue pv in VariableDescription.PossibleValues)
						{
							_possibleValues.Add(new CutObject() { Name = pv.Name, Tag = pv.Value.ToString(), ID = 1 });
						}
					}
				}
				return this._possibleValues;
			}
		}

		#endregion

		/// <summary>
		/// Operators are regex-escaped and joined into one alternation. The pattern is anchored
		/// only at the end, and IgnoreCase lets "LIKE" match as well.
		/// </summary>
		static RSimpleTextCondition()
		{
			_attitudeCollection = new List<string>() { "=", "!=", "<", ">", "<=", ">=", "(+)=", "like" };
			var buildRegEx = new System.Text.StringBuilder();
			foreach (var attitude in _attitudeCollection)
			{
				if (buildRegEx.Length>0)
				{
					buildRegEx.Append("|");
				}
				buildRegEx.Append(Regex.Escape(attitude));
			}
			var strAttRegEx = buildRegEx.ToString();
			// Group 1 is the name, group 2 the operator, group 3 the value. Neither operand may
			// contain any operator symbol character, so "a >= 5" gives name "a", operator ">=" and value
			// "5".
			var textTemplate = @"\s*([^{1}]+?)\s*({0})\s*([^{1}]+)$";
			string strRegEx = string.Format(textTemplate, strAttRegEx, Regex.Escape("=!<>()+"));
			testReg = new Regex(string.Format(strRegEx), RegexOptions.IgnoreCase);
		}

		static Regex testReg;

		/// <summary>
		/// Name is assigned last so that its variable lookup sees VarValue already set and can
		/// strip its quotes. If the text does not match, all three parts stay unset.
		/// </summary>
		public RSimpleTextCondition(string condition, ILexomCollectionParent parent)
			: base(condition, parent)
		{
			  Match m = testReg.Match(condition);
			  if (m.Success)
			  {
				  this.VarValue = m.Groups[3].Value.Trim();
				  this.Attitude = m.Groups[2].Value.Trim();
				  this.Name = m.Groups[1].Value.Trim();
			 }
		}

		public override string getRezult()
		{
			// A node whose variable was never found falls back to the base text.
			if (!IsAnalyzed)
			{
				return base.getRezult();
			}
			// String variables get their value quoted, e.g. city = 'Paris', unless the value is
			// the name of a compatible variable (an ID 0 entry), since that compares against a
			// variable and not a literal.
			if (VariableDescription != null && VariableDescription.Domain.PrimitiveType == RPrimitiveTypes.String
				&& !(PossibleValues != null && PossibleValues.Exists(pv => pv.ID == 0 && pv.Tag == VarValue)))
			{
				return string.Format("{0} {1} '{2}'", Name, Attitude, VarValue);
			}
			return string.Format("{0} {1} {2}", Name, Attitude, VarValue);
		}
	}
}
