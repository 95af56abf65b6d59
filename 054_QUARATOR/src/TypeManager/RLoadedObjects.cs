/*
 * Wraps reports, phases, promo actions and operations read from a load file so each can be checked
 * against the database and against the other objects in the same load list (BaseList), and then
 * loaded. Each wrapper looks up its identifier and name in its database list, builds a free
 * identifier or name by counting upward when one is taken, and chooses between the database and
 * file versions in GetObject. SetReferense and ClearReferense walk the shared BaseList and point
 * other loaded objects' references at this object, at null, or back to the original identifiers
 * from the file. SetChaild builds a tree of dependent objects through one existChaildList shared
 * across the recursion. RConflictMember records one conflict as bit flags and loads the
 * conflicting database object on first use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Core;
using QUARATOR.Interfaces;
using QUARATOR.Types;
using QUARATOR.Common;
using QUARATOR.Business.BankPromoAction;
using QUARATOR.Business.Core.Attributes;
using QUARATOR.BusinessFactory;
using QUARATOR.BLLTypes.BankPromoAction;
using QUARATOR.TypeManager.Report;
using QUARATOR.TypeManager.XMLObject.XElements.Parameters;
using QUARATOR.Core.Operations;

namespace QUARATOR.TypeManager
{
    /// <summary>
    /// Проверяемый на конфликты и загружаемый отчет 
    /// </summary>
    public class RLoadedReport : RLoadedObject
    {
        /// <summary>
        /// Null when LoadedObject is not a CydaLixReport; the ShortName setter reads through it
        /// without a check.
        /// </summary>
        public CydaLixReport Report
        {
            get
            {
                return this.LoadedObject as CydaLixReport;
            }
        }

        /// <summary>
        /// Short name of the file version, which stays fixed while ShortName is edited; setRef and
        /// SetNextIdent use it as the matching key and base name. Null when there is no FileObject.
        /// </summary>
        public string InitialShortName
        {
            get
            {
                if (FileObject != null) return (FileObject as CydaLixReport).ShortName;

                return null;
            }
        }

        public string PrevShortName { get; set; }

        /// <summary>
        /// Reads and writes the loaded report's own short name. The setter needs a loaded report,
        /// because it writes through Report.
        /// </summary>
        [ConvertableProperty]
        public string ShortName
        {
            get
            {
				if(LoadedObject != null)return Report.ShortName;

				return null;
            }
            set
            {
                Report.ShortName = value;
                RaisePropertyChanged(() => ShortName);
                // Runs after the assignment so that both duplicate checks see the new name;
                // SetReferense then pushes the report object into every operation phase and
                // transition that refers to it.
                TestShortName();
				SetReferense();
            }
        }

        #region конструкторы

        public RLoadedReport(decimal initialId, RLoadList baseList, List<RConflictMember> conflictMembers, CydaLixReport report)
            : base(LoadedObjectsType.Report, initialId, baseList, conflictMembers, report)
        {
        }

        #endregion

        #region Методы

        internal override bool ExistId(decimal idend)
        {
            return RReportsList.ExistID(idend);
        }

        internal override bool ExistName(string idend)
        {
            // InitialID is passed with the name, so the list lookup gets both this object's
            // original ID and the candidate name.
            return RReportsList.ExistName(idend, InitialID);
        }

        internal override void TestId()
        {
            // For reports, the identifier being checked is the short name, so the ID test becomes
            // the short-name test.
            TestShortName();
        }

        /// <summary>
        /// Keeps two error entries apart. "ShortName"/"x" flags a clash with a report already in
        /// the database, and "ObjectName"/"y" flags a clash with another report in this load list.
        /// Example: two reports in the list both named "R1" each get the "y" error. When NeedToSave
        /// is false, both errors are removed.
        /// </summary>
        private void TestShortName()
        {
            if (NeedToSave)
            {
                // On Reload the database check is skipped and its error is removed. Otherwise -1
                // is passed with the name to RReportsList.ExistShortName.
                if (!Reload && RReportsList.ExistShortName(ShortName, -1))
                {
                    AddError("ShortName", "x", true, "В базе есть отчет с таким же кратким именем");
                }
                else
                {
                    RemoveError("ShortName", "x");
                }

                bool f = false;
                foreach (var rRLoadedObject in BaseList)
                {
                    // Skips this wrapper itself and compares only report entries; the cast assumes
                    // report-typed entries are RLoadedReport.
                    if (
                        !rRLoadedObject.Equals(this) &&
                        rRLoadedObject.ObjectType == LoadedObjectsType.Report &&
                        ((RLoadedReport)rRLoadedObject).ShortName == ShortName)
                    {
                        f = true;
                        break;
                    }
                }
                if (f)
                {
                    AddError("ObjectName", "y", true, "Загружается  отчет с таким же кратким Именем");
                }
                else
                {
                    RemoveError("ObjectName", "y");
                }
            }
            else
            {
				RemoveError("ShortName", "x");
                RemoveError("ObjectName", "y");
            }
        }

        internal override void SetReferense()
        {
            setRef(Report);
        }

        /// <summary>
        /// Rewires every reference to this report in the load list. Operation phases with a child
        /// object and report-to-report transitions are matched either by the original short name or
        /// by already holding this report object. With Ignore the object link is dropped and the
        /// original short name is written back. Otherwise the link is set to the argument: Report
        /// from SetReferense, null from ClearReferense. In the null case the stored name is left as
        /// it was.
        /// </summary>
        private void setRef(CydaLixReport report)
        {
            foreach (RLoadedObject rRLoadedObject in BaseList)
            {
                if (rRLoadedObject.ObjectType == LoadedObjectsType.Operation)
                {
                    var operation = rRLoadedObject.LoadedObject as RTypicalOperation;

                    foreach (ITypicalPhaseInOperation itypicalPhaseInOperation in operation.TypicalPhasesInOperation)
                    {
                        if (itypicalPhaseInOperation is RTypicalPhaseInOperationWithChaildObject)
                        {
                            var my = (itypicalPhaseInOperation as RTypicalPhaseInOperationWithChaildObject);

                            // Only phases with TypicalPhaseID 1006 or 1070 are treated as pointing
                            // at a report here.
                            if (my.TypicalPhaseID == 1006 || my.TypicalPhaseID == 1070)
                            {
                                // Compares with InitialShortName, not ShortName, so a reference
                                // written in the file still matches after the report has been
                                // renamed.
                                if (my.ChildObjectIdent.ToString() == InitialShortName || (my.ChildObject != null && my.ChildObject.Equals(Report)))
                                {
                                    if (Ignore)
                                    {
                                        my.ChildObject = null;
                                        my.SetChaildIdent(InitialShortName);
                                    }
                                    else
                                    {
                                        my.ChildObject = report;
                                    }
                                }
                            }
                        }
                    }
                }
                // Checked separately from the operation branch because one entry has only one
                // ObjectType.
                if (rRLoadedObject.ObjectType == LoadedObjectsType.Report)
                {
                    CydaLixReport my = rRLoadedObject.LoadedObject as CydaLixReport;
                    foreach (RReportTransition itransition in my.Transitions)
                    {
                        if (itransition is RReport2ReportTransition)
                        {
                            var t = itransition as RReport2ReportTransition;
                            // A transition is matched by the file's short name or by the target
                            // report object already set.
                            if (t.TargetReportName == InitialShortName || (t.TargetReport != null && t.TargetReport.Equals(Report)))
                            {
                                // Ignore restores the file's target name so the transition keeps
                                // pointing at the existing database report under its original
                                // short name.
                                if (Ignore)
                                {
                                    t.SetTargetReport(null);
                                    t.TargetReportName = this.InitialShortName;
                                }
                                else
                                {
                                    t.SetTargetReport(report);
                                }
                            }
                        }
                    }
                }
            }
        }


        internal override void ClearReferense()
        {
            setRef(null);
        }


        /// <summary>
        /// Adds a counter suffix until the database has no report with that short name. Example:
        /// "REP_0" and "REP_1" taken gives "REP_2". Other reports in the load list are not checked
        /// here. Assigning through ShortName reruns the duplicate checks and the reference update.
        /// </summary>
        protected override void SetNextIdent()
        {
            int i = 0;
            string a = InitialShortName + "_" + i;

            while (RReportsList.ExistShortName(a, -1))
            {
                i++;
                a = InitialShortName + "_" + i;
            }

            ShortName = a;
        }

        /// <summary>
        /// Same suffix loop on InitialName. Each candidate is tested with
        /// RReportsList.ExistShortName, and the result goes to ObjectName.
        /// </summary>
        protected override void SetNextName()
        {
            int i = 0;
            string a = InitialName + "_" + i;

            while (RReportsList.ExistShortName(a, -1))
            {
                i++;
                a = InitialName + "_" + i;
            }

            ObjectName = a;
        }

        internal override void Merge()
        {
            
        }

        /// <summary>
        /// from=false loads the database report by the file's short name, or returns null when the
        /// database has none. from=true returns the file report. Both are marked ForEdit.
        /// </summary>
        protected override RObject GetObject(bool from)
        {
            CydaLixReport item = null;

            if (!from)
            {
                if (RReportsList.ExistShortName(InitialShortName, -1))
                {
                    item = CydaLixReport.LoadReport(InitialShortName);
                    item.ForEdit = true;
                }
            }
            else
            {
                item = FileObject as CydaLixReport;
                item.ForEdit = true;
            }

            return item;
        }

        /// <summary>
        /// Определяет дочерние объекты
        /// </summary>
        internal override void SetChaild(List<RLoadedObject> existChaildList)
        {
            // Collects the loaded objects this report's transitions lead to. Skips itself and any
            // object already claimed in existChaildList, which is shared through the whole
            // recursion, so each object gets exactly one parent and cycles end. Report-to-report
            // transitions match by target short name. Report-to-operation transitions match by
            // target operation ID, or by system name when RunBySystemName is set.
            foreach (RLoadedObject rRLoadedObject in BaseList)
            {
                if (!existChaildList.Exists(rRLoadedObject.Equals) && !rRLoadedObject.Equals(this))
                {
                    switch (rRLoadedObject.ObjectType)
                    {
                        case LoadedObjectsType.Report:
                        case LoadedObjectsType.Operation:
                            // Only one of these two casts is non-null, depending on whether the
                            // entry holds a report or an operation.
                            var report = rRLoadedObject.LoadedObject as CydaLixReport;
                            var operation = rRLoadedObject.LoadedObject as RTypicalOperation;
                            foreach (RReportTransition itranslation in Report.Transitions)
                            {
                                var report2Report = itranslation as RReport2ReportTransition;
                                if ((report != null) && (report2Report != null) && (report2Report.TargetReportName == report.ShortName))
                                {
                                    existChaildList.Add(rRLoadedObject);
                                    ChaildLoadedObjects.Add(rRLoadedObject);
                                    rRLoadedObject.Comment = "Переход  в отчете " + ShortName;
                                    // Moves to the next transition and skips the operation checks,
                                    // which cannot match a report entry.
                                    continue;
                                }

                                var report2Operation = itranslation as RReport2OperationTransition;
                                if ((operation != null) && (report2Operation != null))
                                {
                                    var id = report2Operation.TargetOperationID;
                                    // A match needs a non-null ID equal to the operation's ID. If
                                    // the ID does not match, the system-name path is tried, but
                                    // only for transitions flagged RunBySystemName.
                                    if (id == operation.ID && id != null)
                                    {
                                        existChaildList.Add(rRLoadedObject);
                                        ChaildLoadedObjects.Add(rRLoadedObject);
                                        rRLoadedObject.Comment = "Переход  в отчете " + ShortName;
                                    }
                                    else if (report2Operation.RunBySystemName)
                                    {
                                        var sysName = report2Operation.TargetOperationSystemName;
                                        if (sysName == operation.SystemName && sysName != null)
                                        {
                                            existChaildList.Add(rRLoadedObject);
                                            ChaildLoadedObjects.Add(rRLoadedObject);
                                            rRLoadedObject.Comment = "Переход  в отчете " + ShortName;
                                        }
                                    }
                                }
                            }
                            break;
                    }
                }
            }
            // Recursion runs only after all direct children are claimed, so an object reachable
            // from two parents stays under the first one that found it.
            foreach (RLoadedObject rRLoadedObject in ChaildLoadedObjects)
            {
                rRLoadedObject.SetChaild(existChaildList);
            }
        }

        #endregion
    }

    /// <summary>
    /// Проверяемый на конфликты и загружаемый справочник этапов 
    /// </summary>
    public class RLoadedPhase : RLoadedObject
    {
        /// <summary>
        /// Null when LoadedObject is not an RTypicalPhase.
        /// </summary>
        public RTypicalPhase TypicalPhase
        {
            get
            {
                return this.LoadedObject as RTypicalPhase;
            }
        }

        #region конструкторы

        public RLoadedPhase(decimal intialID, RLoadList baseList, List<RConflictMember> conflictMembers, RTypicalPhase typicalPhase)
            : base(LoadedObjectsType.Phase, intialID, baseList, conflictMembers, typicalPhase)
        {
        }

        #endregion

        #region Методы

        internal override bool ExistId(decimal idend)
        {
            return RPhaseList.ExistId(idend);
        }

        internal override bool ExistName(string idend)
        {
            return RPhaseList.ExistName(idend, InitialID);
        }

        internal override void SetReferense()
        {
            setRef(TypicalPhase);
        }

        /// <summary>
        /// Проставляет и убирает ссылку на объект  
        /// </summary>
        private void setRef(RTypicalPhase typicalPhase)
        {
            // Every phase entry in every loaded operation whose TypicalPhaseID equals this phase's
            // current ID is relinked. The match uses TypicalPhase.ID, not the argument, so
            // ClearReferense finds the same entries and only sets the link to null.
            foreach (RLoadedObject rRLoadedObject in BaseList)
            {
                if (rRLoadedObject.ObjectType == LoadedObjectsType.Operation)
                {
                    var operation = rRLoadedObject.LoadedObject as RTypicalOperation;

                    foreach (var itypicalPhaseInOperation in operation.TypicalPhasesInOperation)
                    {
                        var my = itypicalPhaseInOperation as RTypicalPhaseInOperation;
                        if (my.TypicalPhaseID == TypicalPhase.ID)
                        {
                            if (Ignore)
                            {
                                my.TypicalPhase = null;
                                // Ignore drops the object link and writes the file's original ID
                                // back, narrowed from decimal to long.
                                my.TypicalPhaseID = (long)InitialID;
                            }
                            else
                            {
                                my.TypicalPhase = typicalPhase;
                            }
                        }
                    }
                }
            }
        }


        internal override void ClearReferense()
        {
            setRef(null);
        }


        protected override void SetNextIdent()
        {
            // Counts up from 10000 until an ID is free both in the database and among phases in
            // the load list. Example: 10000 and 10001 taken gives 10002.
            int n = 10000;

            while (RPhaseList.ExistId(n) || BaseList.ExistID(n, ObjectType))
                n++;

            ObjectID = n;
        }

        protected override void SetNextName()
        {
            // Adds a counter suffix to InitialName until no database phase has that name. Example:
            // "Phase_0" taken gives "Phase_1".
            int i = 0;
            string a = InitialName + "_" + i;

            while (RPhaseList.ExistName(a, -1))
            {
                i++;
                a = InitialName + "_" + i;
            }

            ObjectName = a;
        }

        /// <summary>
        /// from=false builds a fresh database phase by InitialID in Edited mode, or returns null
        /// when the ID is absent. from=true returns the file phase.
        /// </summary>
        protected override RObject GetObject(bool from)
        {
            RObject item = null;

            if (!from)
            {
                if (RPhaseList.ExistId(InitialID))
                {
                    item = new RTypicalPhase(InitialID, ObjectUsingMode.Edited);
                }
            }
            else
            {
                item = FileObject as RTypicalPhase;
            }

            return item;
        }

        internal override void Merge()
        {
            // Phases pass RConflictType.SameId to MergeApplicationStateId; operations pass
            // SameGuid.
            MergeApplicationStateId(RConflictType.SameId);
        }

        /// <summary>
        /// Phases have no children, so the SetChaild recursion stops at them.
        /// </summary>
        internal override void SetChaild(List<RLoadedObject> existChaildList)
        {
        }

        #endregion
    }

    /// <summary>
    /// Проверяемое на конфликты и загружаемое действие в акции
    /// </summary>
    public class RLoadedAction : RLoadedObject
    {
        /// <summary>
        /// Original targets as read from the file. setRef uses them to find the referenced loaded
        /// objects and, with Ignore, to write the original values back. The execution operation ID
        /// comes from the constructor argument; the others come from parameters.
        /// </summary>
        private decimal _executionOperationInitialID;
        private decimal _exclusionOperationInitialID;
        private string _runReportInitialName;
        private string _selReportInitialName;

        public ITypicalBankPromoAction TypicalAction
        {
            get
            {
                return this.LoadedObject as ITypicalBankPromoAction;
            }
        }

        #region конструкторы

        public RLoadedAction(decimal InitialID, RLoadList baseList, List<RConflictMember> conflictMembers,
                             ITypicalBankPromoAction typicalAction, decimal executionoperationID)
            : base(LoadedObjectsType.Action, InitialID, baseList, conflictMembers, typicalAction as RObject)
        {
            _executionOperationInitialID = executionoperationID;

            // Picks out three parameters by code. If a code repeats, the last one wins. A
            // "$OPEREXIT" value that does not parse leaves the exclusion ID at 0 through
            // decimal.TryParse.
            foreach (var param in TypicalAction.Parameters)
            {

                if (param.Code == "$RUNREP")
                    _runReportInitialName = param.Expression;
                if (param.Code == "$REPNPROMO")
                    _selReportInitialName = param.Expression;
                if (param.Code == "$OPEREXIT") decimal.TryParse(param.Expression, out _exclusionOperationInitialID);
            }
        }
        #endregion

        #region Методы

        internal override bool ExistId(decimal idend)
        {
            return RActionList.ExistId(idend);
        }

        internal override bool ExistName(string idend)
        {
            return RActionList.ExistName(idend, InitialID);
        }

        internal override void SetReferense()
        {
            setRef(TypicalAction);
        }

        /// <summary>
        /// Проставляет и убирает ссылку на объект  
        /// </summary>
        private void setRef(ITypicalBankPromoAction typicalAction)
        {
            // Four passes over the load list: execution operation, exclusion operation, the
            // "$REPNPROMO" report and the "$RUNREP" report. Each operation pass stops at the first
            // operation whose InitialID matches. It then either writes the original ID back
            // (Ignore) or sets the operation object on TypicalAction.
            foreach (var rloadobj in BaseList)
            {
                if (rloadobj.ObjectType == LoadedObjectsType.Operation && rloadobj.InitialID == _executionOperationInitialID)
                {
                    if (Ignore)
                    {
                        TypicalAction.ExecutionTypicalOperationID = _executionOperationInitialID;
                        break;
                    }
                    TypicalAction.ExecutionTypicalOperation = rloadobj.LoadedObject as ITypicalOperation;
                    break;
                }
            }
            foreach (var rloadobj in BaseList)
            {
                if (rloadobj.ObjectType == LoadedObjectsType.Operation && rloadobj.InitialID == _exclusionOperationInitialID)
                {
                    if (Ignore)
                    {
                        TypicalAction.ExclusionTypicalOperationID = _exclusionOperationInitialID;
                        break;
                    }
                    TypicalAction.ExclusionTypicalOperation = rloadobj.LoadedObject as ITypicalOperation;
                    break;
                }
            }

            foreach (var rloadobj in BaseList)
            {
                if (rloadobj.ObjectType == LoadedObjectsType.Report)
                {
                    var rep = rloadobj as RLoadedReport;
                    // Matches by the report's original short name, so a report renamed during
                    // loading is still found.
                    if (rep.InitialShortName == _selReportInitialName)
                    {
                        foreach (var param in TypicalAction.Parameters)
                        {

                            if (param.Code == "$REPNPROMO")
                            {
                                if (Ignore)
                                {
                                    param.Expression = _selReportInitialName;
                                    break;
                                }
                                // Writes the report's current short name into the parameter.
                                // Example: a report "SEL" renamed to "SEL_0" by SetNextIdent makes
                                // "$REPNPROMO" read "SEL_0". With Ignore the original name is
                                // restored instead.
                                param.Expression = rep.ShortName;
                                break;
                            }
                        }
                    }
                }
            }
            foreach (var rloadobj in BaseList)
            {
                if (rloadobj.ObjectType == LoadedObjectsType.Report)
                {
                    var rep = rloadobj as RLoadedReport;
                    if (rep.InitialShortName == _runReportInitialName)
                    {
                        foreach (var param in TypicalAction.Parameters)
                        {

                            if (param.Code == "$RUNREP")
                            {
                                if (Ignore)
                                {
                                    param.Expression = _runReportInitialName;
                                    break;
                                }
                                param.Expression = rep.ShortName;
                                break;
                            }
                        }
                    }
                }
            }
        }

        internal override void ClearReferense()
        {
            setRef(null);
        }
        protected override void SetNextIdent()
        {
            // Actions do not search for a free ID; ObjectID is simply set to 0.
            ObjectID = 0;
        }

        protected override void SetNextName()
        {
            // Adds a counter suffix to InitialName until no database action has that name.
            int i = 0;
            string a = InitialName + "_" + i;

            while (RActionList.ExistName(a, -1))
            {
                i++;
                a = InitialName + "_" + i;
            }

            ObjectName = a;
        }

        /// <summary>
        /// from=false gets the database action by InitialID through RBusinessObjectFactory, or
        /// returns null when the ID is absent. from=true returns the file action. Either way the
        /// result is returned as RObject.
        /// </summary>
        protected override RObject GetObject(bool from)
        {
            ITypicalBankPromoAction item = null;

            if (!from)
            {
                if (RActionList.ExistId(InitialID))
                {
                    item = RBusinessObjectFactory.Current.GetObject<ITypicalBankPromoAction>(InitialID);
                }
            }
            else
            {
                item = FileObject as ITypicalBankPromoAction;
            }

            return item as RObject;
        }

        internal override void Merge()
        {
             MergeApplicationStateId(RConflictType.SameId);
        }

        internal override void SetChaild(List<RLoadedObject> existChaildList)
        {
            // Reads the current parameter values, which setRef may already have changed to renamed
            // short names. Each starts as string.Empty when the parameter is missing.
            string selReportSoftName = string.Empty;
            string runReportSoftName = string.Empty;
            foreach (var param in TypicalAction.Parameters)
            {
                if (param.Code == "$REPNPROMO")
                    selReportSoftName = param.Expression;
                if (param.Code == "$RUNREP")
                    runReportSoftName = param.Expression;
            }
            foreach (RLoadedObject rRLoadedObject in BaseList)
            {
                if (!existChaildList.Exists(rRLoadedObject.Equals))
                {

                    switch (rRLoadedObject.ObjectType)
                    {
                        case LoadedObjectsType.Operation:
                            {
                                // Compares the action's current operation IDs with each loaded
                                // operation's InitialID. Because of the else-if, an operation used
                                // for both execution and exclusion is labelled as the execution
                                // operation.
                                if (TypicalAction.ExecutionTypicalOperationID == rRLoadedObject.InitialID)
                                {
                                    existChaildList.Add(rRLoadedObject);
                                    ChaildLoadedObjects.Add(rRLoadedObject);
                                    rRLoadedObject.Comment = "oперация включения в акцию";
                                }
                                else if (TypicalAction.ExclusionTypicalOperationID == rRLoadedObject.InitialID)
                                {
                                    existChaildList.Add(rRLoadedObject);
                                    ChaildLoadedObjects.Add(rRLoadedObject);
                                    rRLoadedObject.Comment = "oперация исключения из акции";
                                }
                            }
                            break;
                        case LoadedObjectsType.Report:
                            {
                                RLoadedReport report = rRLoadedObject as RLoadedReport;
                                // The two report checks run independently, so when one report
                                // serves both parameters the run-report comment is the one that
                                // remains.
                                if (selReportSoftName == report.ShortName)
                                {
                                    existChaildList.Add(rRLoadedObject);
                                    ChaildLoadedObjects.Add(rRLoadedObject);
                                    rRLoadedObject.Comment = " выбор ";
                                }
                                if (runReportSoftName == report.ShortName)
                                {
                                    existChaildList.Add(rRLoadedObject);
                                    ChaildLoadedObjects.Add(rRLoadedObject);
                                    rRLoadedObject.Comment = "запуска ";
                                }
                            }
                            break;
                    }
                }
            }

            // Recurses only into the children claimed here, sharing existChaildList so no object
            // is claimed twice.
            foreach (RLoadedObject rRLoadedObject in ChaildLoadedObjects)
            {
                rRLoadedObject.SetChaild(existChaildList);
            }
        }

        #endregion
    }

    /// <summary>
    /// Wraps an operation being loaded. Other operations and reports point at it through the phases
    /// and transitions matched in SetRef, and its own phases decide its children in SetChaild.
    /// </summary>
    public class RLoadedOperation : RLoadedObject
    {
        
        /// <summary>
        /// Null when LoadedObject is not an RTypicalOperation.
        /// </summary>
        public RTypicalOperation TypicalOperation
        {
            get
            {
                return this.LoadedObject as RTypicalOperation;
            }
        }

        bool _init = true;

        #region конструкторы
        public RLoadedOperation(decimal initialID, RLoadList baseList, List<RConflictMember> conflictMembers, RTypicalOperation xmlObject)
            : base(LoadedObjectsType.Operation, initialID, baseList, conflictMembers, xmlObject)
        {
            // Keeps the file version in FileObject; GetObject(true) returns it.
            this.FileObject = xmlObject;
        }
        #endregion


        #region Методы

        internal override bool ExistId(decimal idend)
        {
            return ROperationList.ExistId(idend);
        }
        internal override bool ExistName(string name)
        {
            return ROperationList.ExistName(name, InitialID);
        }
        internal override void SetReferense()
        {
            SetRef(TypicalOperation);
        }

        /// <summary>
        /// Relinks references to this operation in the load list. Operation phases with a child
        /// object and TypicalPhaseID 145 match either by ChildObjectIdent equal to the original ID
        /// as a string or by already holding this operation. Report-to-operation transitions match
        /// by TargetOperationID. With Ignore the link is dropped and the original ID is written
        /// back. Otherwise the link is set to the argument: the operation itself, or null from
        /// ClearReferense.
        /// </summary>
        void SetRef(RTypicalOperation operation)
        {
            foreach (RLoadedObject rRLoadedObject in BaseList)
            {
                if (rRLoadedObject.ObjectType == LoadedObjectsType.Operation)
                {
                    var loadedOperation = rRLoadedObject.LoadedObject as RTypicalOperation;

                    foreach (ITypicalPhaseInOperation itypicalPhaseInOperation in loadedOperation.TypicalPhasesInOperation)
                    {
                        if (itypicalPhaseInOperation is RTypicalPhaseInOperationWithChaildObject)
                        {
                            var my = (itypicalPhaseInOperation as RTypicalPhaseInOperationWithChaildObject);

                            if (my.TypicalPhaseID == 145)
                            {
                                // Both sides are compared as strings, so the ident must print the
                                // same way as InitialID.ToString().
                                if ((my.ChildObjectIdent.ToString() == InitialID.ToString()) || (my.ChildObject != null && my.ChildObject.Equals(TypicalOperation)))
                                {
                                    if (Ignore)
                                    {
                                        my.ChildObject = null;
                                        my.SetChaildIdent(InitialID);
                                    }
                                    else
                                    {
                                        my.ChildObject = operation;
                                    }
                                }
                            }
                        }
                    }
                }
                if (rRLoadedObject.ObjectType == LoadedObjectsType.Report)
                {
                    CydaLixReport my = rRLoadedObject.LoadedObject as CydaLixReport;
                    foreach (var itransition in my.Transitions)
                    {
                        if (itransition is RReport2OperationTransition)
                        {
                            var t = itransition as RReport2OperationTransition;
                            if (t.TargetOperationID == this.InitialID)
                            {
                                // A transition whose operation is not resolved yet is matched by
                                // its target operation ID alone.
                                if (t.Operation == null || t.Operation.Equals(TypicalOperation))
                                {
                                    // Ignore restores the file's target ID so the transition keeps
                                    // addressing the database operation with that ID.
                                    if (Ignore)
                                    {
                                        t.SetTargetOperation(null);
                                        t.TargetOperationID = this.InitialID;

                                    }
                                    else
                                    {
                                        t.SetTargetOperation(operation);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }


        internal override void ClearReferense()
        {
            SetRef(null);
        }
        protected override void SetNextIdent()
        {
            // Counts up from 10000 until an ID is free in the database and among operations in the
            // load list.
            int i = 10000;

            while (ROperationList.ExistId(i) || BaseList.ExistID(i, ObjectType))
                i++;

            ObjectID = i;
        }
        protected override void SetNextName()
        {
            // Adds a counter suffix to InitialName until no database operation has that name.
            int i = 0;
            string a = InitialName + "_" + i;

            while (ROperationList.ExistName(a, -1))
            {
                i++;
                a = InitialName + "_" + i;
            }

            ObjectName = a;
        }
        protected override RObject GetObject(bool from)
        {
            // from=false builds a fresh database operation by InitialID in Edited mode, or returns
            // null when the ID is absent. from=true returns the file operation.
            RTypicalOperation item = null;

            if (!from)
            {
                if (ROperationList.ExistId(InitialID))
                {
                    item = new RTypicalOperation(InitialID, ObjectUsingMode.Edited);
                }
            }
            else
            {
                item = FileObject as RTypicalOperation;
            }
            return item;
        }

        internal override void Merge()
        {
            MergeApplicationStateId(RConflictType.SameGuid);
        }

        internal override void SetChaild(List<RLoadedObject> existChaildList)
        {
            // Claims unclaimed phases, reports and operations used by this operation's phases. A
            // phase entry whose phase ID equals a loaded phase's ID claims that phase. An entry
            // with a child object claims the loaded object equal to that child. Claimed objects
            // are labelled with the operation name and, for child objects, the parameter's
            // IdInOperation.
            foreach (RLoadedObject rRLoadedObject in BaseList)
            {
                if (!existChaildList.Exists(rRLoadedObject.Equals))
                {
                    switch (rRLoadedObject.ObjectType)
                    {
                        case LoadedObjectsType.Phase:
                        case LoadedObjectsType.Report:
                        case LoadedObjectsType.Operation:

                            var phase = rRLoadedObject.LoadedObject as RTypicalPhase;

                            foreach (ITypicalPhaseInOperation itypicalPhaseInOperation in TypicalOperation.TypicalPhasesInOperation)
                            {
                                // phase is non-null only for phase entries; TypicalPhase is read
                                // for every entry.
                                if (phase != null && itypicalPhaseInOperation.TypicalPhase.ID == phase.ID)
                                {
                                    existChaildList.Add(rRLoadedObject);
                                    ChaildLoadedObjects.Add(rRLoadedObject);
                                    rRLoadedObject.Comment = "этап операции " + InitialName;
                                    // Skips the child-object check for this entry, because the
                                    // object has already been claimed as a phase.
                                    continue;
                                }

                                var my = itypicalPhaseInOperation as RTypicalPhaseInOperationWithChaildObject;

                                if (my != null && my.ChildObject != null && my.ChildObject.Equals(rRLoadedObject.LoadedObject))
                                {
                                    existChaildList.Add(rRLoadedObject);
                                    ChaildLoadedObjects.Add(rRLoadedObject);
                                    rRLoadedObject.Comment = "используется в параметре " + my.IdInOperation + " операции " + InitialName;
                                }
                            }
                            break;
                    }
                }
            }
            // Recurses after all direct children are collected, with the same shared claim list.
            foreach (RLoadedObject rRLoadedObject in ChaildLoadedObjects)
            {
                rRLoadedObject.SetChaild(existChaildList);
            }
        }

        #endregion
    }

    /// <summary>
    /// Конфликтный член
    /// </summary>
    public class RConflictMember : ObservableObject
    {
        /// <summary>
        /// Reads Preserved from Difference. Only the constructor for loaded objects sets
        /// Difference.
        /// </summary>
        public bool DifOnlyUserAttrr
        {
            get
            {
                return Difference.Preserved;
            }
        }

        public bool IsEditOnThisBase
        {
            get
            {
                return _isEditOnThisBase;
            }
        }
        private bool _isEditOnThisBase;

        public DateTime LastEditDate
        {
            get
            {
                return _lastEditDate;
            }
            set
            {
                _lastEditDate = value;
            }
        }
        private DateTime _lastEditDate;

        /// <summary>
        /// The conflict kinds are held as bits, so one member can show several at once. Example:
        /// SameId together with SameName makes both SameId and SameName true.
        /// </summary>
        public RConflictType ConflictType
        {
            get
            {
                return _conflictType;
            }
        }
        private RConflictType _conflictType;

        public bool SameGuid
        {
            get
            {
                // Each of these flag properties tests a single bit of _conflictType with
                // BitUtility.BitGet.
                return BitUtility.BitGet(_conflictType, RConflictType.SameGuid);
            }
        }
        public bool SameId
        {
            get
            {
                return BitUtility.BitGet(_conflictType, RConflictType.SameId);
            }
        }

        public bool SameName
        {
            get
            {
                return BitUtility.BitGet(_conflictType, RConflictType.SameName);
            }
        }

        public bool SameConstantName
        {
            get
            {
                return BitUtility.BitGet(_conflictType, RConflictType.SameConstantName);
            }
        }

        public bool IdBusyOtherType
        {
            get
            {
                return BitUtility.BitGet(_conflictType, RConflictType.IdBusyOtherType);
            }
        }

        public bool RezervedId
        {
            get
            {
                return BitUtility.BitGet(_conflictType, RConflictType.RezervedId);
            }
        }

        /// <summary>
        /// Описание
        /// </summary>
        public string Discription
        {
            get
            {
                return _discription;
            }
        }
        private string _discription;

        /// <summary>
        /// Результат сравнения объектов
        /// </summary>
        public RCompareResalt Difference { get; private set; }

        /// <summary>
        /// Holds the message of the first failed load. Once set, ConflictObject no longer tries to
        /// load or log and just returns what it has.
        /// </summary>
        string _errorLoad;
        /// <summary>
        /// Оъект конфликтующий с проверяемым по Guid 
        /// </summary>
        public RObject ConflictObject
        {
            get
            {
                // Loads lazily, only when nothing is cached, a reference exists and no earlier
                // load failed.
                if (_conflictObject == null & ConflictReference != null && string.IsNullOrWhiteSpace(_errorLoad))
                {
                    try
                    {
                        // TypeID -1 gets a new RType marked New. TypeID 616 must be a cutReport
                        // and is loaded by its short name; any other reference with that TypeID
                        // leaves the object null and is tried again on the next read. Every other
                        // TypeID goes through the business object factory.
                        if (ConflictReference.TypeID == -1)
                        {
                            _conflictObject = new RType(ConflictReference.ID, true) { New = true };
                        }
                        else if (ConflictReference.TypeID == 616)
                        {
                            var rep = ConflictReference as cutReport;
                            if(rep != null)
                            {
                                _conflictObject = QUARATOR.Business.TypeManager.Report.CydaLixReport.LoadReport(rep.ShortName);
                            }
                        }
                        else
                        {
                            _conflictObject =
                                RBusinessObjectFactory.Current.CreateObject(ConflictReference.ID,
                                                                            ConflictReference.TypeID) as RObject;
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure is stored and logged with the reference's ID and TypeID, and
                        // the getter returns null.
                        _errorLoad = ex.Message;
                        REnvironment.Current.Protocol.PutExceptionMessage(new Exception("ошибка загрузки конфликтующего объекта id=" + ConflictReference.ID + " typeId=" + ConflictReference.TypeID, ex));
                    }
                }
                return _conflictObject;
            }
            set
            {
                // Replaces the cached object. Setting null lets the next read load again from
                // ConflictReference, unless an earlier load failed.
                _conflictObject = value;
            }
        }
        private RObject _conflictObject;

        /// <summary>
        /// Cсылка на объект конфликтующая с проверяемым объектом по Guid
        /// </summary>
        public IBDObjectReference ConflictReference
        {
            get
            {
                return _conflictReference;
            }
            set
            {
                _conflictReference = value;
            }
        }
        IBDObjectReference _conflictReference;

        /// <summary>
        /// конструктор для загружаемого объекта
        /// </summary>
        public RConflictMember(RConflictType name, string discription, RObject conflictObject, RCompareResalt difference)
        {
            // The conflicting object is supplied directly and ConflictReference stays null, so the
            // lazy load in ConflictObject never runs for this member.
            _conflictObject = conflictObject;
            _conflictType = name;
            _discription = discription;
            this.Difference = difference;
        }

        /// <summary>
        /// конструктор для конфликтов в базе
        /// </summary>
        public RConflictMember(RConflictType name, string discription, IBDObjectReference conflictReference)
        {
            // Only the database reference is stored. Difference stays null, and the object is
            // loaded on the first read of ConflictObject.
            _conflictReference = conflictReference;
            _conflictType = name;
            _discription = discription;
        }
    }
}
