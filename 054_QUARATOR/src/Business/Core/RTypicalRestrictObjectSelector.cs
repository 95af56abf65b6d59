/*
 * Holds what a typical restriction member runs: either a report, stored by its short name, or a
 * typical operation, stored by its numeric ID, plus a list of mappings from parameter names to
 * expressions. The constructor parses stored text of the form REPORT:name:p1=e1;p2=e2 into these
 * fields, and GetSerialized writes the same format back for RTypicalRestrictMember to save.
 * Mappings are built lazily from the running object's parameters and are dropped whenever
 * RunningObject2 is set, including through a change of IsReport, so they are then rebuilt for the
 * new target.
 */
using System;
using QUARATOR.Business.TypeManager;
using System.Text;
using System.Collections.Generic;
using QUARATOR.Core;
using QUARATOR.Business.TypeManager.Report;
using System.Linq;

namespace QUARATOR.Business.Core
{
    internal class RTypicalRestrictObjectSelector : ObservableObject, ITypicalRestrictObjectSelector
    {
        private ITypicalRestrictMember m_TypicalRestrictMember;
        private string m_RunningObject;
        private bool m_IsReport = false;
        /// <summary>
        /// Cache built by GetMappings; null means it must be rebuilt from the current running
        /// object.
        /// </summary>
        private IList<ITypicalRestrictObjectSelectorMapping> m_Mappings;

        public RTypicalRestrictObjectSelector(ITypicalRestrictMember typicalRestrictMember, string memberDefineObjectCollection)
        {
            m_TypicalRestrictMember = typicalRestrictMember;

            // Since m_IsReport starts false, this runs the setter, which clears the running object
            // and mappings; a blank definition therefore yields an empty report selector.
            IsReport = true;

            if (!string.IsNullOrWhiteSpace(memberDefineObjectCollection))
            {
                // REPORT:R1:A=x;B=y splits into REPORT, R1 and A=x;B=y; parts after the third are
                // ignored, so a colon inside an expression cuts the mapping list short.
                var firstStep = memberDefineObjectCollection.Split(':');

                bool isReport = false;
                string runningObject = string.Empty;

                if (firstStep.Length > 0)
                {
                    // The comparison is case-insensitive; any other first part makes this an
                    // operation selector, and switching to false through the setter clears the
                    // running object again.
                    isReport = String.Compare(firstStep[0], "REPORT", true) == 0;
                    IsReport = isReport;

                    if (firstStep.Length > 1)
                    {
                        runningObject = firstStep[1];
                        // Assigned to the field, not through RunningObject2, so the mappings are
                        // not dropped; it must follow the IsReport assignment, whose setter would
                        // otherwise wipe it.
                        m_RunningObject = runningObject;

                        if (firstStep.Length > 2)
                        {
                            // Reading Mappings here builds the list from the parameters of the
                            // running object just set, so the stored expressions below are matched
                            // against it.
                            ICollection<ITypicalRestrictObjectSelectorMapping> mappings = Mappings;
                            string[] mappingItems = firstStep[2].Split(';');

                            for (int i = 0; i < mappingItems.Length; i++)
                            {
                                // A=x gives parameter A and expression x; A=x=y also gives x; an
                                // item without = gives an empty expression; and an empty item
                                // gives an empty parameter name.
                                var singleMappingParts = mappingItems[i].Split('=');

                                string parameterName = string.Empty;
                                string expression = string.Empty;

                                if (singleMappingParts.Length > 0)
                                {
                                    parameterName = singleMappingParts[0];

                                    if (singleMappingParts.Length > 1)
                                    {
                                        expression = singleMappingParts[1];
                                    }
                                }

                                // Names must match exactly, case included; SingleOrDefault throws
                                // if two mappings share a name.
                                var existMapping = mappings.SingleOrDefault((mappingItem) => mappingItem.ParameterName == parameterName);

                                // A stored parameter that the running object no longer has becomes
                                // a mapping flagged Deleted, so it is skipped by GetSerialized and
                                // by validation.
                                if (existMapping == null)
                                {
                                    var newMapping = new RTypicalRestrictObjectSelectorMapping(this, parameterName, expression);
                                    Mappings.Add(newMapping);
                                    newMapping.Deleted = true;
                                }
                                else
                                {
                                    (existMapping as RTypicalRestrictObjectSelectorMapping)
                                        .Expression = expression;
                                }
                            }
                        }
                    }
                }
            }
        }
                
        public ITypicalRestrictMember TypicalRestrictMember
        {
            get { return m_TypicalRestrictMember; }
        }

        public string RunningObject
        {
            get 
            {
                return m_RunningObject;
            }
        }

        public IObject RunningObject2
        {
            get
            {
                IObject retVal = null;

                // Resolved on every read, not cached: a blank name gives null, a report is looked
                // up by short name, and for an operation the text must parse as a long or null is
                // returned.
                if (!string.IsNullOrWhiteSpace(RunningObject))
                {
                    if (IsReport)
                    {
                        var report = CydaLixReport.GetReport(RunningObject);

                        retVal = report;
                    }
                    else
                    {
                        long operationID = 0;

                        if (Int64.TryParse(RunningObject, out operationID))
                        {
                            retVal = RTypicalOperation.GetOperation(operationID);
                        }
                    }
                }

                return retVal;
            }

            set
            {
                string runningObject = string.Empty;

                if (value != null)
                {
                    if (IsReport)
                    {
                        // The report is looked up by the reference's ID to get its short name; if
                        // it is not found, the running object becomes empty.
                        var report = CydaLixReport.GetReport(((IBDObjectReference)value).ID);

                        if (report != null)
                        {
                            runningObject = ((IReportReference)report).ShortName;
                        }
                    }
                    else
                    {
                        // The ID is stored as integer text, the form the getter parses back with
                        // Int64.TryParse.
                        runningObject = Convert.ToInt64(((IBDObjectReference)value).ID).ToString();
                    }
                }

                m_RunningObject = runningObject;

                // Dropping the cache makes the next read rebuild the mappings for the new target,
                // discarding expressions entered for the previous one.
                m_Mappings = null;

                RaisePropertyChanged(() => RunningObject2);
                RaisePropertyChanged(() => Mappings);
            }
        }

        public IObject RunningObjectSelectOperation
        {
            get
            {
                IObject retVal = null;

                if (IsReport)
                {
                    // Returns one fixed operation for report selectors and another for operation
                    // selectors, which is why the IsReport setter raises a change for this
                    // property.
                    retVal = RTypicalOperation.GetOperation(1152);
                }
                else
                {
                    retVal = RTypicalOperation.GetOperation(1129);
                }

                return retVal;
            }
        }

        internal string GetSerialized()
        {
            StringBuilder builder = new StringBuilder();

            // Only a report selector with a running object produces text; an operation selector or
            // an empty report serializes to an empty string, which the member then saves.
            if (IsReport && !string.IsNullOrWhiteSpace(RunningObject))
            {
                builder.Append("REPORT");
                builder.Append(':');

                builder.Append(RunningObject);

                IList<ITypicalRestrictObjectSelectorMapping> mappings = GetMappings();

                // Without mappings the text ends at the report name, with no trailing colon.
                if (mappings != null && mappings.Count > 0)
                {
                    builder.Append(':');

                    // Separators go only between written items, so skipped Deleted mappings leave
                    // no empty slots: A=x, deleted B and C=z give A=x;C=z.
                    bool separator = false;

                    for (int i = 0; i < mappings.Count; i++)
                    {
                        RTypicalRestrictObjectSelectorMapping mapping = (RTypicalRestrictObjectSelectorMapping)mappings[i];

                        if (!mapping.Deleted)
                        {
                            if (separator)
                            {
                                builder.Append(';');
                            }

                            builder.Append(mapping.ParameterName);
                            builder.Append('=');
                            builder.Append(mapping.Expression);

                            separator = true;
                        }
                    }
                }
            }

            return builder.ToString();
        }

        private IList<ITypicalRestrictObjectSelectorMapping> GetMappings()
        {
            // The list is filled completely before it is stored, and an empty list is cached too,
            // so a target with no parameters is not resolved again.
            var mappings = m_Mappings;

            if (mappings == null)
            {
                mappings = new List<ITypicalRestrictObjectSelectorMapping>();

                if (IsReport)
                {
                    IReport report = RunningObject2 as IReport;

                    if (report != null)
                    {
                        var parameters = report.Parameters;

                        if (parameters != null)
                        {
                            foreach (IReportParameter param in parameters)
                            {
                                // Each parameter starts with an empty expression; the constructor
                                // then fills in the stored expressions.
                                RTypicalRestrictObjectSelectorMapping mapping = new RTypicalRestrictObjectSelectorMapping(
                                    this, param.Name, string.Empty);

                                mappings.Add(mapping);
                            }
                        }
                    }
                }
                else 
                {
                    ITypicalOperation operation = RunningObject2 as ITypicalOperation;

                    if (operation != null)
                    {
                        var parameters = operation.Parameters;

                        if (parameters != null)
                        {
                            foreach (ITypicalOperationParameter param in parameters)
                            {
                                RTypicalRestrictObjectSelectorMapping mapping = new RTypicalRestrictObjectSelectorMapping(
                                    this, param.Name, string.Empty);

                                mappings.Add(mapping);
                            }
                        }
                    }
                }

                m_Mappings = mappings;
            }

            return mappings;
        }

        public ICollection<ITypicalRestrictObjectSelectorMapping> Mappings
        {
            get
            {
                return GetMappings();
            }
        }

        public bool IsReport
        {
            get
            {
                return m_IsReport;
            }
            set 
            {
                // Only an actual change resets state: the running object is cleared through
                // RunningObject2, which also drops the mappings, because a report name and an
                // operation ID cannot stand for each other.
                if (m_IsReport != value)
                {
                    m_IsReport = value;

                    RunningObject2 = null;

                    RaisePropertyChanged(() => IsReport);
                    RaisePropertyChanged(() => RunningObjectSelectOperation);
                }
            }
        }
    }
}
