/*
 * Represents a group node of the condition tree. Its children sit in a lazily created
 * RLexomCollection and are joined by one delimiter when text is rebuilt. A property change on any
 * child is raised again on this node as a "Changed" notification, so it can travel further up to
 * whatever holds this node.
 */
using System.Text;
using System;
using System.Collections.Generic;
using System.Linq;
using QUARATOR.TypeManager.ConditionTree;
using QUARATOR.Business.TypeManager;

namespace QUARATOR.TypeManager.ConditionTree
{
	public class RLexomTextCondition : RBaseTextCondition, ILexomCollectionParent
	{
		/// <summary>
		/// Variables are resolved through the parent node, so a group always answers with the list
		/// of the tree's root holder.
		/// </summary>
		public ICollection<IVariableDescription> AvailableVariables
		{
			get
			{
				return _parent.AvailableVariables;
			}
		}

		private RLexomCollection _lexomCollection;

		public RLexomCollection LexomCollection
		{
			get
			{
				// The collection and its subscription are created together on first access, so the
				// forwarding handler is attached exactly once.
				if (_lexomCollection == null)
				{
					_lexomCollection = new RLexomCollection();
					_lexomCollection.innerPropertyChanged += new EventHandler(_lexomCollection_innerPropertyChanged);
				}
				return _lexomCollection;
			}
		}

		void _lexomCollection_innerPropertyChanged(object sender, EventArgs e)
		{
			NotifyPropertyChanged("Changed");
		}

		private RTextConditionDelimiter _delimiter;

		public RTextConditionDelimiter Delimiter
		{
			get
			{
				return _delimiter;
			}
			set
			{
				_delimiter = value;
				NotifyPropertyChanged("Delimiter");
			}
		}

		public RLexomTextCondition(string condition,ILexomCollectionParent parent, RTextConditionDelimiter delimiter) 
            : base(condition, parent)
		{
			Delimiter = delimiter;
		}

		/// <summary>
		/// Two or more children are wrapped in spaced parentheses with the delimiter's enum name
		/// between them, e.g. " ( x = 1 &lt;delimiter&gt; y = 2 ) ". One child gives its text
		/// unwrapped, and no children give an empty string.
		/// </summary>
		public override string getRezult()
		{
			StringBuilder result = new StringBuilder();
			if (LexomCollection.Count > 1)
			{
				result.Append(" ( ");
				bool first = true;
				foreach (RBaseTextCondition LexomCondition in LexomCollection)
				{
					if (!first)
					{
						result.Append(" ");
						result.Append(Delimiter);
						result.Append(" ");
					}
					result.Append(LexomCondition.getRezult());
					first = false;
				}
				result.Append(" ) ");
			}
			else if (LexomCollection.Count > 0)
			{
				result.Append(LexomCollection[0].getRezult());
			}
			return result.ToString();
		}
	}
}
