/*
 * Imports one typical phase from an XML node whose ID, Name and Author are child elements, either
 * inserting it as a new phase or merging it into a stored one. The constructor does all the work.
 * It reloads the phase list and looks for clashes by ID and by name. When there is a clash, the
 * user resolves it through a conflict dialog. It then calls savePhase or ReloadPhase. Both end in
 * save, which writes the phase inside a transaction on a pooled provider and appends a line to
 * ErrorLog on success. Repeat and ConflictResult are handed back exactly as they were received.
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
    public class LoadTypicalPhaseFromXml : ILoadTypicalPhase
    {
        /// <summary>
        /// Stored from the constructor argument and never changed here; the import loop reads it
        /// back through Repeat and passes it to the next phase.
        /// </summary>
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

        RTypicalPhase phase;

        public RTypicalPhase Phase
        {
            get { return phase; }
        }

        public string ErrorLog { get; private set; }



        /// <summary>
        /// Null unless the user confirms a conflict with an automatic ID. In that case it is true
        /// for loaded IDs up to 10000 and false above that. save copies it onto IsStandard only
        /// when it is set.
        /// </summary>
        Nullable<bool> _standart;

        public LoadTypicalPhaseFromXml(RBaseViewModel baseVM, XmlNode xml, ConflictResult _conflictResult, bool repeat)
        {
            _standart = null;
            _baseVM = baseVM;
            string phaseName = string.Empty;
            string phaseModified_by = string.Empty;
            this._conflictResult = _conflictResult;
            this.repeat = repeat;
            try
            {
                // Each of these throws NullReferenceException when the child element is missing,
                // and Convert.ToDecimal throws on non-numeric text; either lands in the final
                // catch, which shows the error, and nothing is saved.
                loadedId      = Convert.ToDecimal(xml.SelectSingleNode("ID").InnerText);
                phaseName     = xml.SelectSingleNode("Name").InnerText;
                phaseModified_by = xml.SelectSingleNode("Author").InnerText;

                // IDs above 10000 count as custom: 10001 is custom, 10000 is not. Only a custom ID
                // that is already stored raises an ID conflict; a stored ID of 10000 or less is
                // merged without asking.
                bool custom = loadedId > 10000;
                bool IdExist = false;
                bool phaseExist = false;

                // Reloaded before the lookups so the ID and name checks see the phases currently
                // stored, including ones saved earlier in the same import.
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
                    string.Format("В базе есть  этап таким же ID id={0} имя={1} автор={2} пользовательский={3}",
                    existPhase.ID, existPhase.Name, existPhase.Author, custom)
                    );
                }
                if (custom && existPhase != null)
                {
                    IdExist = true;
                }
                // The name is looked up only when the ID is free or its stored phase has another
                // name. Example: importing ID 10500 named A, while 10500 is stored as B and
                // another phase is named A, yields both an ID and a name conflict.
                if (existPhase == null || phaseName != existPhase.Name)
                {
                    existPhaseByName = RPhaseList.GetByName(phaseName);
                    if (existPhaseByName != null)
                    {
                        phaseExist = true;
                        REnvironment.Current.Protocol.PutDebugMessage(
                                string.Format("Найден  этап с таким же именем id={0} имя={1} автор={2}",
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

                    // With a single conflict its description becomes the dialog title; with two,
                    // the default title stays.
                    ConflictPhaseDialog dlg = new ConflictPhaseDialog();
                    if (conflictList.Count == 1)
                    {
                        dlg.Title = conflictList[0].Decription;
                    }
                    ConflictPhaseDialogModel model = new ConflictPhaseDialogModel(dlg, phaseName, loadedId, 
                        phaseModified_by, conflictList, phaseExist);
                    
                    dlg.Topmost = true;
                    dlg.ShowDialog();

                    // definit and any unlisted result leave the database untouched. Ok inserts a
                    // new phase under the dialog's name, with the user's ID or with ID 0. Reload
                    // renames the phase and merges it into the one stored under the loaded ID.
                    switch (model.Result)
                    {
                        case QUARATOR.TypeManager.ConflictResult.definit:
                            break;
                        case QUARATOR.TypeManager.ConflictResult.Ok:
                            if (model.SetIDManual)
                            {
                                xml.SelectSingleNode("ID").InnerText = model.ID.ToString();
                            }
                            else
                            {
                                
                                if(loadedId>10000)
                                {
                                    _standart = false;
                                }
                                else
                                {
                                    _standart = true;
                                }

                                // Written into the XML before savePhase parses it, so the parsed
                                // phase carries ID 0 rather than the clashing ID.
                                xml.SelectSingleNode("ID").InnerText = "0";
                            }
                            
                            xml.SelectSingleNode("Name").InnerText = model.Name;
                            savePhase(xml);
                            break;
                        case ConflictResult.Reload:
                            xml.SelectSingleNode("Name").InnerText = model.Name;
                            ReloadPhase(xml, loadedId);
                            break;
                        default:

                            break;
                    }
                }
                else
                {
                    // Without conflicts, a stored phase here always has an ID of 10000 or less,
                    // because a stored custom ID would have raised IdExist; it is merged in place,
                    // and otherwise the phase is inserted.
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
        /// Merges the uploaded phase into the stored phase with ID Id while holding the provider
        /// lock across backup, merge and save. When backups are enabled, the stored phase's current
        /// XML is written out before the merge changes it. A standard upload replaces the stored
        /// content outright with JustReplace; any other upload uses KeepUsersMetadata.
        /// </summary>
        private void ReloadPhase (XmlNode xml, decimal Id )
        {
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                lock (provider)
                {
                    phase = new RTypicalPhase(Id, ObjectUsingMode.Edit);

                    BackUpHelper _backUpHelper = new BackUpHelper();
                    if (_backUpHelper.NeedBackUp)
                    {
                        string oldVeerion = TypicalPhaseXml.PhaseToXml(Id, false);
                        

                        _backUpHelper.BackUP(oldVeerion, phase.Name, "TypicalPhaseXML");
                    }

                    RTypicalPhase uploadPhase = new RTypicalPhase();
                    uploadPhase.LoadFromXML(xml);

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
        }

        /// <summary>
        /// Parses the XML before taking a provider, so a failure in LoadFromXML reaches the
        /// constructor's catch without any transaction being opened.
        /// </summary>
        private void savePhase(XmlNode xml)
        {
            phase = new RTypicalPhase();
            phase.LoadFromXML(xml);
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                lock (provider)
                {
                    phase.New = true;
                    save(provider, string.Empty);
                }
            }
        }

       

       

        /// <summary>
        /// Opens a transaction on the given provider. An RGeneralException is passed to ShowErrors:
        /// a false return rolls back and returns without logging, while a true return falls through
        /// and commits anyway. After the commit, the phase is added to RPhaseList and a saved line
        /// is appended to ErrorLog, which the activity shows later. Any other failure, including
        /// one from Commit, rolls back and is shown; for RDBSavedException, each error text is
        /// listed on its own line.
        /// </summary>
        private void save(IRSaveProvider pConnection, string log)
        {
            pConnection.BeginTransaction();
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
                RPhaseList.Add(phase);
                ErrorLog +=  log  + " Типовой этап \"" + phase.Name + "\" сохранен \n";
            }
            catch (RDBSavedException x1)
            {
                pConnection.Rollback();
                string message = string.Empty;
                foreach (IError er in x1.ErrorCollection)
                {
                    message += er.Text + "\n";
                }
                REnvironment.Current.ShowExceptionMessage(new Exception("Ошибка сохранения типового Этапа \"" + phase.Name + "\"\n" + message));
            }
            catch (Exception x1)
            {
                pConnection.Rollback();
                REnvironment.Current.ShowExceptionMessage(new Exception("Ошибка сохранения типового Этапа \"" + phase.Name + "\"\n", x1));
            }
        }
    }
}
