/*
 * Describes one variable: its id, name, description, domain and optional list of allowed values,
 * and it raises change notifications for Domain and Description. It can be built from a report
 * column, from explicit values, or from an XML node whose Domain attribute is looked up through
 * RDomainPull. Allowed values are either taken directly from a report column or built lazily from
 * the domain on the first read of PossibleValues. A flat text form joins the id, name, description
 * and domain with semicolons.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Xml;

using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Security;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.TypeManager;
using System.Text;


namespace QUARATOR.TypeManager.Common
{
    public class RVariableDescription : RBaseViewObject, IVariableDescription
    {		
        IDomain _domain;
        string _description;

        /// <summary>Pre-готовый домен для использования в выражениях</summary>
        [RSavedProperty("Domain")]
        public IDomain Domain
        {
            get
            {
                return _domain;
            }
            // A domain with possible values turns HasPossibleValues on. Clearing the domain, or
            // setting one without values, leaves the flag as it was.
            set
            {
                _domain = value;
                if (_domain != null)
                {
					if (_domain.HasPossibleValues)
					{
						_hasPossibleValues = true;
					}
				}
                NotifyPropertyChanged("Domain");
            }
        }

        /// <summary>Описание</summary>
        [RSavedProperty("Description")]
        public string Description
        {
            get { return _description; }
            set
            {
                _description = value;
                NotifyPropertyChanged("Description");
            }
        }

        /// <summary>
        /// Needs Domain to be set, because the type is read straight from it.
        /// </summary>
        public RPrimitiveTypes BaseType
        {
            get { return Domain.PrimitiveType; }
        }

        /// <summary>
        /// Only the report-column constructor sets this, from the column's
        /// ReferenceToThePossibleValues. Otherwise it stays zero.
        /// </summary>
        private decimal _possibleValuesSourseID;

        internal decimal PossibleValuesSourseID
        {
            get
            {
                return _possibleValuesSourseID;
            }
        }

        bool _hasPossibleValues;

        public bool HasPossibleValues
        {
            get
            {
                return _hasPossibleValues;
            }
        }

        public bool HasEditablePossibleValues
        {
            get
            {
                return false;
            }
        }

        INamedValueCollection _possibleValues;

        private string _groupName = "Константа";
        /// <summary>
        /// Double-checked lazy build: the field is read without a lock, then again under
        /// SyncObject, so concurrent first reads build the list only once. A list supplied by the
        /// report-column constructor is returned as it is. When the domain has no values, null is
        /// returned, and the check is repeated on every read.
        /// </summary>
        public INamedValueCollection PossibleValues
        {
            get
            {
                INamedValueCollection res = _possibleValues;
                if (res == null)
                {
                    lock (SyncObject)
                    {
                        res = _possibleValues;
                        if (res == null && Domain.HasPossibleValues)
                        {
                            res = new NamedValueCollection();
                            foreach (INamedValue va in Domain.PossibleValues)
                            {
                                // Each domain value is copied with this variable's Name as its
                                // GroupName, so values can be told apart by variable.
                                ShortNamedValue val = new ShortNamedValue() { Value = va.Value, GroupName = this.Name, Name = va.Name };
                                res.Add(val);
                            }
                            _possibleValues = res;
                        }
                    }
                }
                return res;
            }
        }

        /// <summary>
        /// Goes straight to the domain on every call; unlike PossibleValues, the result is not
        /// cached.
        /// </summary>
        public INamedValueCollection GetPossibleValues(ICollection<INamedValue> parameters)
        {
            return Domain.GetPossibleValues(parameters);
        }

        bool _isUsing;

        public bool IsUsing
        {
            get
            {
                return _isUsing;
            }
        }

        ObservableCollection<IExecutingExpression> _expressions;

        /// <summary>
        /// The collection is created on the first read, and ExpressionsCollectionChanged is
        /// subscribed once at that moment. This lets a subclass that overrides the handler see
        /// every later add or remove.
        /// </summary>
        public ICollection<IExecutingExpression> Expressions
        {
            get
            {
                if (_expressions == null)
                {
                    _expressions = new ObservableCollection<IExecutingExpression>();
                    _expressions.CollectionChanged += new NotifyCollectionChangedEventHandler(ExpressionsCollectionChanged);
                }
                return _expressions;
            }
        }

        protected virtual void ExpressionsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// A column with its own possible values supplies both the list and its source reference,
        /// which needs the column to be an RReportColumn. Otherwise the flag follows the column's
        /// domain.
        /// </summary>
        internal RVariableDescription(IReportColumn Column)
        {
            _IsLoad = true;
            ID = Column.ID;
            Name = Column.Name;
            Description = Column.Caption;
            Domain = Column.Domain;
            if (Column.HasPossibleValues)
            {
                _hasPossibleValues = true;
                _possibleValues = Column.PossibleValues;
                _possibleValuesSourseID = (Column as RReportColumn).ReferenceToThePossibleValues;
            }
            else
            {
                _hasPossibleValues = Domain.HasPossibleValues;
            }
        }


        public RVariableDescription(decimal iD, string name, string comment, IDomain domain)
        {
            _IsLoad = true;
            ID = iD;
            Name = name;
            Description = comment;
            Domain = domain;
        }

        /// <summary>
        /// Same as the constructor above, but with ID set to -1, the value the XML constructor also
        /// uses.
        /// </summary>
        public RVariableDescription(string name, string comment, IDomain domain)
        {
            _IsLoad = true;
            ID = -1;
            Name = name;
            Description = comment;
            Domain = domain;
        }

        /// <summary>
        /// Unlike the public constructors, this one leaves _IsLoad unset.
        /// </summary>
        protected RVariableDescription()
        {
        }

        /// <summary>
        /// Reads only the Name and Domain attributes, so Description stays null. An unknown domain
        /// name throws with that name in the message.
        /// </summary>
        public RVariableDescription(XmlNode node)
        {
            _IsLoad = true;
            ID = -1;
            Name = node.Attributes["Name"].Value;
            string domainName = node.Attributes["Domain"].Value;
            Domain = RDomainPull.GetDomain(domainName);
            if (Domain == null)
            {
                throw new Exception(string.Format("Не найден домен '{0}'", domainName));
            }
        }

        public override string ToString()
        {
            if (Domain != null)
            {
                return string.Format("VarD {0}{1}({2}){1}{3} ", Name, "\t",
                    Domain.Name, Description);
            }
            else
            {
                return string.Format("{0}{1} Domain=null {1}{2}", Name, "\t", Description);
            }
        }

        /// <summary>
        /// Example: ID 3, name 'A', description 'd' and domain 7 'Int' with values (one,1) and
        /// (two,2) give '3;A;d;7;Int;one,1-two,2-'. Separator characters inside values are written
        /// as they are.
        /// </summary>
        public string Serialize()
        {
            if (Domain != null)
            {
                StringBuilder res = new StringBuilder(100);
                res.Append(
                    string.Format("{0};{1};{2};{3};{4};",
                    ID, Name, Description, Domain.ID, Domain.Name)
                );

				
                if (Domain.HasPossibleValues)
                {
                    foreach (INamedValue nv in Domain.PossibleValues)
                    {
                        res.Append(string.Format("{0},{1}-", nv.Name, nv.Value));
                    }
                }
                return res.ToString();
            }
            // Without a domain, only the name and 'Domain=null' with tabs around it are written.
            return string.Format("{0}{1} Domain=null {1}", Name, "\t", Description);
        }

        ICollection<IVariableDescription> _structureElements = null;

        /// <summary>
        /// An unset or null list is replaced by an empty one on read, so the getter never returns
        /// null.
        /// </summary>
        public ICollection<IVariableDescription> StructureElements
        {
            get
            {
                if (_structureElements == null)
                {
                    _structureElements = new List<IVariableDescription>();
                }
                return _structureElements;
            }
            set
            {
                _structureElements = value;
            }
        }

        /// <summary>
        /// The answer depends only on the two domains, not on names or values.
        /// </summary>
        public virtual bool IsComparableWith(INamedValueDescription comparable)
        {
            return Domain.IsComparableWith(comparable.Domain);
        }

        /// <summary>
        /// Equality comes from the base class's TrueEquals.
        /// </summary>
        public override bool Equals(object obj)
        {
            return TrueEquals(obj);
        }

        public string GroupName
        {
            get
            {
                return _groupName;
            }
            set
            {
                _groupName = value;
            }
        }

    }
}
