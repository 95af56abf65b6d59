/*
 * Provides the condition tree that chooses a report form, together with the objects and variables
 * its conditions can use. The tree is created lazily from TreeId on the first read of
 * ConditionTree, or built at once from XML by the second constructor. Either way it gets the
 * report's non-deleted forms as objects, and as variables six fixed system variables plus one per
 * report parameter. Error changes raised by the tree are mirrored into this object's errors under
 * TreeID. Saving names the tree after the report and makes this selector its owner.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Xml;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager.Report.CollectionReportFormCatalog;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.TypeManager;
using QUARATOR.TypeManager.Common;
using QUARATOR.TypeManager.ConditionTree;

namespace QUARATOR.Business.TypeManager.Report
{
    public class RReportFormSelector : RTreeProvider, IConditionBuilderDataProvider
    {
        /// <summary>
        /// Cached list of selectable forms; null means the next read of AvailableObjects rebuilds
        /// it from the report.
        /// </summary>
        private ICollection<IBDObjectReference> _availableObjects;

        /// <summary>
        /// Only the tree id and the edit mode are taken here; the tree itself is not created until
        /// ConditionTree is first read.
        /// </summary>
        public RReportFormSelector(CydaLixReport report)
        {
            Report = report;
            TreeId = report.FormTreeID;
            ForEdit = report.ForEdit;
        }
        public RReportFormSelector(CydaLixReport cydaLixReport, XmlNode Node, bool p, ICollection<IBDObjectReference> availableObjects)
        {
            // Report must be assigned first, because reading AvailableVariables enumerates
            // Report.Parameters.
            Report = cydaLixReport;
            _conditionTree = new RConditionTree(Node, p, availableObjects);
            AvailableObjects = availableObjects;
            _conditionTree.AvailableVariables = AvailableVariables;
            base.MinObjectCount = 0;
        }

        internal void ResetForm()
        {
            // Clearing the cache first makes the AvailableObjects getter rebuild the list from the
            // report's current forms. The new list is then handed to the tree, which is created
            // here if it does not exist yet, and announced.
            _availableObjects = null;
            ConditionTree.AvailableObjects = AvailableObjects;
            NotifyPropertyChanged(() => AvailableObjects);
        }

        public CydaLixReport Report { get; private set; }

        #region IConditionBuilderDataProvider Members

        public override IConditionTree ConditionTree
        {
            get
            {
                try
                {
                    if (_conditionTree == null)
                    {
                        // A TreeId of 0 means no stored tree exists, so a new one is created
                        // instead of loaded.
                        var create = TreeId == 0;
                        try
                        {
                            _conditionTree = new RConditionTree(TreeId, create, AvailableVariables);
                        }
                        catch
                        {
                            // If the tree cannot be built from its id, the user is told that no
                            // tree with that id exists. A new empty tree is created instead, and
                            // TreeId is reset to 0 so it no longer points at the missing tree.
                            REnvironment.Current.ShowExceptionMessage(string.Format("Не существует деревa с идентификатором {0}", TreeId));
                            create = true;
                            TreeId = 0;
                            _conditionTree = new RConditionTree(TreeId, create, AvailableVariables);
                            
                        }
                        // Every freshly built tree gets this selector's edit mode and form list,
                        // and is watched for Error changes.
                        _conditionTree.ForEdit = ForEdit;
                        _conditionTree.AvailableObjects = AvailableObjects;
                        _conditionTree.PropertyChanged += _conditionTree_PropertyChanged;
                        if (_conditionTree.New)
                        {
                            // A new tree is stamped with the creation time and the current user's
                            // name.
                            _conditionTree.Comment = string.Format("Создано '{0}' пользователем '{1}'", DateTime.Now, REnvironment.Current.User.Name);
                            SavedPropColl.SetDinProp(this);
                        }
                        else
                        {
                            _conditionTree.Load();// Надо так, так как в конструкторе дерева не вызывается загрузка, а ее запуск гарантирует загрузку свойств
                        }
                    }
                    return _conditionTree;
                }
                catch (Exception ex)
                {
                    // Any failure here, including one from the fallback creation, is shown and
                    // null is returned. A later read retries only if _conditionTree was never
                    // assigned.
                    REnvironment.Current.ShowExceptionMessage(ex);
                }
                return null;
            }
        }

        void _conditionTree_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A non-empty Error on the tree is recorded as an error keyed TreeID /
            // FormConditionTree, and an empty one removes it. Either way Changed is announced
            // again.
            if (e.PropertyName == "Error")
            {
                var error = (ConditionTree as RConditionTree).Error;
                if (!string.IsNullOrEmpty(error))
                    this.AddError("TreeID", "FormConditionTree", true, error);
                else
                    this.RemoveError("TreeID", "FormConditionTree");
                NotifyPropertyChanged(() => Changed);
            }
        }

        public ICollection<IBDObjectReference> AvailableObjects
        {
            get
            {
                if (_availableObjects == null)
                {
                    var availableObjectRef = new ObservableCollection<IBDObjectReference>();
                    // The report's form list is enumerated under a lock on that list, and deleted
                    // forms are left out.
                    lock (Report.AllForms)
                    {
                        foreach (RReportForm rf in Report.AllForms)
                        {
                            if (!rf.Deleted)
                            {
                                availableObjectRef.Add(rf);
                            }
                        }
                    }
                    _availableObjects = availableObjectRef;
                }
                return _availableObjects;
            }
            //для загрузки из документа ConditionModel
            set { _availableObjects = value; }
        }

        public ICollection<IVariableDescription> AvailableVariables
        {
            get
            {
                // Built once and cached. ResetForm does not clear this list, so parameters added
                // to the report later are not picked up by this instance.
                if (_availableVariables == null)
                {
                    _availableVariables = new List<IVariableDescription>();
                    var user = new RVariableDescription("User", "ID Пользователя", RDomainPull.GetDomain(7));
                    _availableVariables.Add(user);
                    var report = new RVariableDescription("OPID", "Идентификатор операции", RDomainPull.GetDomain(20));
                    _availableVariables.Add(report);
                    var optype = new RVariableDescription("OPTP", "Tип операции", RDomainPull.GetDomain(20));
                    _availableVariables.Add(optype);
                    var phtype = new RVariableDescription("PHTP", "Tип этапа", RDomainPull.GetDomain(20));
                    _availableVariables.Add(phtype);
                    var phnum = new RVariableDescription("PHID", "Номер этапа в операции", RDomainPull.GetDomain(20));
                    _availableVariables.Add(phnum);
                    var debug = new RVariableDescription("IsDebug", "Отладочный режим", RDomainPull.BooleanDomain);
                    _availableVariables.Add(debug);

                    IDomain domainRecord;
                    foreach (RReportParameter reportPatameter in this.Report.Parameters)
                    {
                        // Date and Number parameters get their matching domains; every other
                        // parameter type is treated as a string.
                        switch (reportPatameter.ParameterType)
                        {
                            case Collection.Builder.CYDALIXParameterType.Date:
                                domainRecord = RDomainPull.DateDomain;
                                break;
                            case Collection.Builder.CYDALIXParameterType.Number:
                                domainRecord = RDomainPull.NumberDomain;
                                break;
                            default:
                                domainRecord = RDomainPull.StringDomain;
                                break;
                        }
                        _availableVariables.Add(new RVariableDescription(reportPatameter.Name, reportPatameter.Caption, domainRecord));
                    }
                }
                return _availableVariables;
            }
        }

        public int? MaxObjectCount
        {
            // Always null, so no maximum object count is given.
            get { return null; }
        }

        public int MinObjectCount
        {
            get { return 0; }
        }

        protected override void VirtSave(IRSaveProvider pConnection)
        {
            // Only a tree that has already been created or loaded is renamed after the report's
            // short name and given this selector as owner. This happens before the base save runs.
            if (_conditionTree != null)
            {
                _conditionTree.Name = string.Format("Выбор формы в отчете '{0}'", Report.ShortName);
                _conditionTree.Owner = this;
            }
            base.VirtSave(pConnection);
        }
        #endregion

    }
}
