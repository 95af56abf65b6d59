/*
 * An abstract view object for one node of a text-condition tree. It holds a condition string and
 * the parent whose collection contains it. It exposes one command whose string parameter picks an
 * edit: remove the node from its parent, add an AND or OR group child, flip the group delimiter,
 * or add a simple condition child. New children go into this node's own LexomCollection. getRezult
 * returns the stored string unless a subclass overrides it.
 */
using System;
using System.Windows.Input;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Core;
using QUARATOR.Interfaces.DataType;

namespace QUARATOR.TypeManager.ConditionTree
{
    public abstract class RBaseTextCondition : RBaseViewObject
    {
        /// <summary>
        /// The parent whose LexomCollection holds this node; the "DELETE" action removes the node
        /// through it.
        /// </summary>
        internal ILexomCollectionParent _parent;
        private String _stringCondition;
        public String StringCondition
        {
            get
            {
                return _stringCondition;
            }
            set
            {
                _stringCondition = value;
            }
        }

        public RBaseTextCondition(String condition, ILexomCollectionParent parent)
        {
            StringCondition = condition;
            _parent = parent;
        }

        ICommand _addCommand;
        public ICommand AddConditionCommand
        {
            get
            {
                if (_addCommand == null)
                {
                    // The command is built on first access and then cached, so every binding gets
                    // the same instance; its predicate lets it run in every case.
                    _addCommand = new RDelegateCommand((p) => { OnTextConditionCommand(p); }, (p) => CanTextConditionCommand(p));
                }
                return _addCommand;
            }
        }

        protected virtual void OnTextConditionCommand(Object par)
        {
            // A null parameter does nothing; every other action is chosen by comparing the
            // parameter's ToString() text.
            if (par == null)
            {
                return;
            }
            if (par.ToString() == "DELETE")
            {
                _parent.LexomCollection.Remove(this);
            }

            // Children are added to this node's own collection, so these actions need a subclass
            // that implements ILexomCollectionParent.
            ILexomCollectionParent s = this as ILexomCollectionParent;
            if (par.ToString() == "AND")
            {
                // A new group child starts with an empty string, has this node as its parent, and
                // gets the delimiter named by the parameter.
                RLexomTextCondition rtc = new RLexomTextCondition("", s, RTextConditionDelimiter.And);
                s.LexomCollection.Add(rtc);
                return;
            }
            if (par.ToString() == "OR")
            {
                RLexomTextCondition rtc = new RLexomTextCondition("", s, RTextConditionDelimiter.Or);
                s.LexomCollection.Add(rtc);
                return;
            }

            if (par.ToString() == "Change")
            {
                // "Change" switches this node's own delimiter between And and Or and adds nothing;
                // any value other than And becomes And.
                RLexomTextCondition rtc = this as RLexomTextCondition;
                if (rtc.Delimiter == RTextConditionDelimiter.And)
                {
                    rtc.Delimiter = RTextConditionDelimiter.Or;
                }
                else
                {
                    rtc.Delimiter = RTextConditionDelimiter.And;
                }
                return;
            }

            if (par.ToString() == "Condition")
            {
                // "Condition" adds a leaf child with an empty string under this node.
                RSimpleTextCondition rtc = new RSimpleTextCondition("", s);
                s.LexomCollection.Add(rtc);
            }
        }

        private bool CanTextConditionCommand(Object par)
        {
            return true;
        }

        /// <summary>
        /// Subclasses can override this to build their result from their children; the base returns
        /// only its own string.
        /// </summary>
        public virtual string getRezult()
        {
            return StringCondition;
        }
    }
}
