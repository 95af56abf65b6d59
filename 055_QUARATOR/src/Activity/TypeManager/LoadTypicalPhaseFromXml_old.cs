/*
 * Imports one typical phase from an XML node in which ID, Name and Author may be attributes or
 * child elements, either inserting it as a new phase or merging it into a stored one. The
 * constructor reads the three values, reloads the phase list, detects ID and name clashes and lets
 * the user resolve them through a conflict dialog. It writes the chosen ID and name back into the
 * node with SetValue before calling savePhase or ReloadPhase. Those two open the transaction
 * themselves; save only commits or rolls back and appends a saved line to ErrorLog. Repeat and
 * ConflictResult are returned as they were received.
 */
using System;
using System.Collections.ObjectModel;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.TypeManager.Service;
using QUARATOR.TypeManager;
using System.Xml;
using QUARATOR.ViewModel.Core;
using System.Windows.Threading;
using System.Windows;
using Microsoft.Win32;
using QUARATOR.CoreActivities.ProgressBar;
using QUARATOR.Activity.Core;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Core;
using QUARATOR.TypeManager.OperationInXML;
using QUARATOR.Core.OperationEngine;
using QUARATOR.ViewModel.Factory.TypeManager;
using System.Windows.Forms;
using QUARATOR.Controls.OpenFileExplorer;
using QUARATOR.TypeManager.OperationInXML.Common;
using QUARATOR.Business.BankPromoAction;

namespace QUARATOR.Activity.TypeManager
{
    public class LoadTypicalPhaseFromXml_old : ILoadTypicalPhase
    {

        QUARATOR.TypeManager.BackUpHelper _backUpHelper = new QUARATOR.TypeManager.BackUpHelper(); 

        bool repeat;
        public bool Repeat
        {
            get { return repeat; }
        }
        ConflictResult _conflictResult;
        public ConflictResult ConflictResult
        {
            get { return _conflictResult; }
        }

        decimal loadedId;

        public decimal LoadedId
        {
            get { return loadedId; }
            set { loadedId = value; }
        }

        RBaseViewModel _baseVM;

        /// <summary>
        /// Null unless an Ok result comes without a manual ID; save copies it onto IsStandard only
        /// when it is set.
        /// </summary>
        Nullable<bool> _standart;

        RTypicalPhase phase;

        public RTypicalPhase Phase
        {
            get { return phase; }
        }

        public string ErrorLog { get; private set; }




       

        public LoadTypicalPhaseFromXml_old(RBaseViewModel baseVM, XmlNode xml, ConflictResult _conflictResult, bool repeat)
        {
            _baseVM = baseVM;
            string phaseName = string.Empty;
            string phaseModified_by = string.Empty;
            this._conflictResult = _conflictResult;
            this.repeat = repeat;
            try
            {



                // An attribute wins over a child element. For a node with ID="10020" the attribute
                // is used; for a node whose ID child holds 7, the empty attribute lookup falls
                // back to 7. A value that is not a number makes Convert.ToDecimal throw, which the
                // final catch shows without saving anything.
                string tmpAttr = XMLHelper.GetAttrSafety(xml, "ID");
                if (string.IsNullOrEmpty(tmpAttr))
                {
                   tmpAttr = XMLHelper.GetValueSafety(xml, "ID");
                }
                loadedId      = Convert.ToDecimal(tmpAttr);
                
                tmpAttr = XMLHelper.GetAttrSafety(xml, "Name");
                if (string.IsNullOrEmpty(tmpAttr))
                {
                    tmpAttr = XMLHelper.GetValueSafety(xml,  "Name");
                }
                phaseName = tmpAttr;

                tmpAttr = XMLHelper.GetAttrSafety(xml, "Author");
                if (string.IsNullOrEmpty(tmpAttr))
                {
                    tmpAttr = XMLHelper.GetValueSafety(xml, "Author");
                }
                phaseModified_by = tmpAttr;


                // IDs above 10000 are custom (10001 yes, 10000 no); only a custom ID that is
                // already stored counts as an ID conflict.
                bool custom = loadedId > 10000;
                bool IdExist = false;
                bool phaseExist = false;

                // Reloaded before the lookups so the checks see the phases currently stored,
                // including ones saved earlier in the same import.
                RPhaseList.Reload();
                cutPhase existPhase = RPhaseList.GetByID(loadedId);
                cutPhase existPhaseByName = null;
                REnvironment.Current.Protocol.PutDebugMessage(
                    string.Format("Загрузка Этапа id={0} имя={1} автор={2}",
                    loadedId, phaseName, phaseModified_by)
                    );
                if (existPhase != null)
                {
                    REnvironment.Current.Protocol.PutDebugMessage(
                    string.Format("В базе есть этап таким же ID id={0} имя={1} автор={2} пользовательский={3}",
                    existPhase.ID, existPhase.Name, existPhase.Author, custom)
                    );
                }
                if (custom && existPhase != null)
                {
                    IdExist = true;
                }
                // Name lookup runs only when the ID is free or its stored phase has another name,
                // so a stored phase with the same ID and the same name never counts as a name
                // clash.
                if (existPhase == null || phaseName != existPhase.Name)
                {
                    existPhaseByName = RPhaseList.GetByName(phaseName);
                    if (existPhaseByName != null)
                    {
                        phaseExist = true;
                        REnvironment.Current.Protocol.PutDebugMessage(
                                string.Format("Найдена операция с таким же именем id={0} имя={1} автор={2}",
                                existPhaseByName.ID, existPhaseByName.Name, existPhaseByName.Author)
                                );
                    }
                }
                if (IdExist || phaseExist)
                {
                    ObservableCollection<ConflictedObject> conflictList = new ObservableCollection<ConflictedObject>();
                    ConflictedObject conflicted;
                    if (IdExist)
                    {
                        conflicted = new ConflictedObject(existPhase, "Этап с таким же Идентификатором", "Заменить или создать новый с другим именем");
                        conflictList.Add(conflicted);
                    }
                    if (phaseExist)
                    {
                        conflicted = new ConflictedObject(existPhaseByName, "Другой этап с таким же именем", "Необходимо переименовать загружаемый этап");
                        conflictList.Add(conflicted);
                    }

                    // One conflict puts its description in the title; with two, the default title
                    // is kept.
                    ConflictPhaseDialog dlg = new ConflictPhaseDialog();
                    if (conflictList.Count == 1)
                    {
                        dlg.Title = conflictList[0].Decription;
                    }
                    ConflictPhaseDialogModel model = new ConflictPhaseDialogModel(dlg, phaseName, loadedId, 
                        phaseModified_by, conflictList, phaseExist);
                    
                    dlg.Topmost = true;
                    dlg.ShowDialog();

                    // definit and unknown results change nothing. Ok inserts a new phase under the
                    // dialog's name, with the user's ID or with ID 0. Reload renames the phase and
                    // merges it into the one stored under the loaded ID.
                    switch (model.Result)
                    {
                        case QUARATOR.TypeManager.ConflictResult.definit:
                            break;
                        case QUARATOR.TypeManager.ConflictResult.Ok:
                            if (model.SetIDManual)
                            {
                                SetValue(xml, "ID", model.ID.ToString());                             
                            }
                            else
                            {
                                // Example: a clash on custom ID 10500 resolved with an automatic
                                // ID writes 0 into the node and makes _standart false; a name
                                // clash on ID 42 resolved the same way makes it true.
                                SetValue(xml, "ID", "0");
                                if(loadedId>10000)
                                {
                                    _standart = false;
                                }
                                else
                                {
                                    _standart = true;
                                }     

                            }
                            
                            SetValue(xml,"Name", model.Name);
                            savePhase(xml);
                            break;
                        case ConflictResult.Reload:
                            
                            SetValue(xml,"Name", model.Name);
                            ReloadPhase(xml, loadedId);
                            break;
                        default:

                            break;
                    }
                }
                else
                {
                    // With no conflict, a stored phase here always has an ID of 10000 or less,
                    // since a stored custom ID would have raised a conflict; it is merged in
                    // place, and otherwise the phase is inserted.
                    if (existPhase != null)
                    {
                        
                        ReloadPhase(xml, loadedId);
                    }
                    else
                    {
                        savePhase(xml);
                    }
                }
            }
            catch (Exception x)
            {
                REnvironment.Current.ShowExceptionMessage(x);
            }
        }
        /// <summary>
        /// Writes to the attribute when the node has one with this name, and otherwise to the child
        /// element through XMLHelper.SetText, so a node that carries the value as an attribute
        /// keeps it as an attribute.
        /// </summary>
        private static void SetValue(XmlNode xml,string path, string value)
        {
            if(XMLHelper.Exist(xml.Attributes,path))
            {
                xml.Attributes[path].Value = value;
            }
            else
            {
                XMLHelper.SetText(xml, path, value);
            }

        }

        /// <summary>
        /// Opens the transaction before parsing the upload and loading the stored phase for edit,
        /// and takes no lock on the provider. When backups are enabled, the stored phase's XML is
        /// wrapped in a TypicalPhases root and backed up before the merge changes it. A standard
        /// upload replaces the stored content with JustReplace; any other upload uses
        /// KeepUsersMetadata. save then commits or rolls back.
        /// </summary>
        private void ReloadPhase (XmlNode xml, decimal Id )
        {
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                provider.BeginTransaction();
                RTypicalPhase uploadPhase = new RTypicalPhase( xml, true);

                phase = new RTypicalPhase(Id, ObjectUsingMode.Edit);

                BackUpHelper _backUpHelper = new BackUpHelper();
                if (_backUpHelper.NeedBackUp)
                {
                    string oldVeerion = TypicalPhaseXml.PhaseToXml(Id, false);


                    _backUpHelper.BackUP("<TypicalPhases>" + oldVeerion + "</TypicalPhases>", phase.Name, "TypicalPhaseXML");
                }

                if (uploadPhase.IsStandard)
                {
                    phase.Merge(uploadPhase, MergeMode.JustReplace);
                }
                else
                {
                    phase.Merge(uploadPhase, MergeMode.KeepUsersMetadata);
                }
                save(provider, string.Empty);
            }
        }

        /// <summary>
        /// Parses the node before taking a provider, so a parse failure reaches the constructor's
        /// catch before any transaction begins; the transaction opened here is committed or rolled
        /// back by save.
        /// </summary>
        private void savePhase(XmlNode xml)
        {
            phase = new RTypicalPhase(xml, true);
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                provider.BeginTransaction();
                phase.New = true;
                save(provider, string.Empty);
            }
        }

       

       

        /// <summary>
        /// Relies on the caller having begun the transaction. An RGeneralException is passed to
        /// ShowErrors: a false return rolls back and returns without logging, while a true return
        /// falls through to commit. On commit, a saved line is appended to ErrorLog. Any other
        /// failure, including one from Commit, rolls back only while a transaction is still active
        /// and is then shown; for RDBSavedException, each error text is listed on its own line.
        /// </summary>
        private void save(IRSaveProvider pConnection, string log)
        {


            string mess;
            try
            {
                try
                {
                    phase.NeedUserValidate = false;
                    if (_standart != null)
                    {
                        phase.IsStandard = _standart ?? false;
                    }
                    phase.Save(pConnection);
                }
                catch (RGeneralException x)
                {
                    if (!_baseVM.ShowErrors(x))
                    {
                        pConnection.Rollback();
                        return;
                    }
                }
                //if we came here, Then no error and we can close
                pConnection.Commit();
                string savedMessage = " Типовой этап \"" + phase.Name + "\" сохранен \n";
                ErrorLog += log + savedMessage;
            }
            catch (RDBSavedException x1)
            {
                if (pConnection.IsTransactionActive)
                {
                    pConnection.Rollback();
                }
                mess = string.Empty;
                foreach (IError er in x1.ErrorCollection)
                {
                    mess += er.Text + "\n";
                }
                REnvironment.Current.ShowExceptionMessage(new Exception("Ошибка сохранения типового Этапа \"" + phase.Name + "\"\n" + mess));
            }
            catch (Exception x1)
            {
                if (pConnection.IsTransactionActive)
                {
                    pConnection.Rollback();
                }
                REnvironment.Current.ShowExceptionMessage(new Exception("Ошибка сохранения типового Этапа \"" + phase.Name + "\"\n", x1));
            }
        }

        private bool delete(IRSaveProvider pConnection, out string log)
        {
            bool isSaved = false;
            log = string.Empty;
            string backUpFileName;
            try
            {
                backUpFileName=_backUpHelper.BackUP
                    ("<?xml version=\"1.0\" encoding=\"Windows-1251\"?><TypicalPhases>" +
                    TypicalPhaseXml.PhaseToXml(phase.ID, false) + "</TypicalPhases>",
                     phase.Name, "TypicalPhaseXML");


                phase.NeedUserValidate = false;
                phase.Delete(pConnection);
                RPhaseList.Delete(phase);
                log += "Этап  \"" + phase.Name + "\" удален " + backUpFileName + "\n";
                isSaved = true;
            }
            catch (RGeneralException x)
            {
                if (!_baseVM.ShowErrors(x))
                {
                    pConnection.Rollback();
                    return false;
                }
            }
            catch (Exception x1)
            {
                pConnection.Rollback();
                REnvironment.Current.ShowExceptionMessage(
                        new Exception("Ошибка удаления Phase \"" + phase.Name + "\"\n", x1));
            }

            return isSaved;
        }
    }
}
