/*
 * Imports business objects from XML files found under a path. FileNames resolves the path to a
 * list of files, FileWrapperCollection wraps each file, and SaveObjects saves every wrapper's
 * items through a pooled save provider, then creates and saves an operation document for each one.
 * With commitOnEveryObject, each item gets its own transaction. Otherwise everything runs in one
 * transaction with a savepoint per item, then a validation pass, and the batch is committed only
 * if no error was counted. Messages go to the optional Protocol and to the environment protocol.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using QUARATOR.Business.Core;
using QUARATOR.Collection.Core;
using QUARATOR.Common;
using System.IO;
using System.Data;
using QUARATOR.BusinessFactory;
using QUARATOR.Core;
using System.Windows;
using QUARATOR.Business;
using System.Xml.Xsl;
using QUARATOR.Business.Model.XML;
using QUARATOR.Business.BankOperation;
using System.Xml.Schema;
using QUARATOR.Unity.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Protocol.Core;
using QUARATOR.Core.Log;
using IRSaveProvider = QUARATOR.Common.IRSaveProvider;

namespace QUARATOR.TypeManager.Overloader
{
    public class RLoader : RBusinessObject
    {
        RLoadedFileWrapperCollection _fileWrapperCollection;
        private StringBuilder _allProtocol = new StringBuilder();
        /// <summary>
        /// Rebuilt from scratch on every read by joining each item's ThisProtocol line by line;
        /// reading it parses any files not loaded yet.
        /// </summary>
        public string AllProtocol
        {
            get
            {
                _allProtocol.Clear();
                foreach (RLoadedFileWrapper fWrap in FileWrapperCollection)
                {
                    foreach (RLoadedItem info in fWrap.ItemCollection)
                    {
                        _allProtocol.AppendLine(info.ThisProtocol);
                    }
                }
                return _allProtocol.ToString();
            }
        }

        private string _dirName;
        public QUARATOR.Protocol.Core.IProtocol Protocol { get; set; }
        /// <summary>
        /// Each message goes to the assigned Protocol when one is set, and always to the
        /// environment protocol as well.
        /// </summary>
        public void SendProtocolMessage(RProtocolMessageTypes messType, string protocol)
        {
            IProtocolMessage mess = new QUARATOR.Protocol.Core.RProtocolMessage(messType, protocol.ToString());
            if (Protocol != null)
            {
                Protocol.PutMessage(mess);
            }
            REnvironment.Current.Protocol.PutMessage(mess);
        }
        private List<string> _fileNames;
        /// <summary>
        /// Scans only on the first read; setting DirName or calling Clear forces a new scan.
        /// </summary>
        public List<string> FileNames
        {
            get
            {
                if (_fileNames == null)
                {
                    _fileNames = new List<string>();
                    GetFiles();
                }
                return _fileNames;
            }
            set
            {
                _fileNames = value;
            }
        }
        public string DirName
        {
            get
            {
                return _dirName;
            }
            set
            {
                // Changing the path drops both the cached file list and the wrappers, so both are
                // rebuilt from the new path on next access.
                _dirName = value;
                _fileNames = null;
                _fileWrapperCollection = null;
            }
        }
        string _filterString = "*XML";
        public string FilterString
        {
            get { return _filterString; }
            set
            {
                _filterString = value;
            }
        }
        public RLoader(string dirName)
        {
            _dirName = dirName;
        }

        /// <summary>
        /// The provider comes from the environment pool and is disposed when saving ends. Reading
        /// FileWrapperCollection here triggers the file scan if it has not run yet.
        /// </summary>
        public void SaveObjects(bool commitOnEveryObject, IScriptState scriptState)
        {
            using (IRSaveProvider prov = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                if (FileWrapperCollection.Count > 0)
                {
                    SaveObjects(commitOnEveryObject, scriptState, prov);
                }
                else
                {
                    SendProtocolMessage(RProtocolMessageTypes.Information, "Файлов для загрузки не найдено");
                }
            }
        }
        #region SaveObjects
        internal void SaveObjects(bool commitOnEveryObject, IScriptState scriptState, IRSaveProvider prov)
        {

            // In batch mode this outer transaction holds every item's savepoint; per-object mode
            // opens its transactions inside the loop instead.
            if (!commitOnEveryObject)
            {
                prov.BeginTransaction(scriptState, TransactionOptions.Default);
            }
            int okCount = 0;
            int okSourceCount = 0;
            int errorCount = 0;
            int blockedCount = 0;
            int prihodCount = 0;
            int itemsCount = 0;
            foreach (RLoadedFileWrapper fWrap in FileWrapperCollection)
            {
                if (fWrap.ItemCollection == null || fWrap.ItemCollection.Count == 0)
                {
                    continue;
                }
                SendProtocolMessage(RProtocolMessageTypes.Information, "Файл " + fWrap.FileName + " объектов в файле " + fWrap.ItemCollection.Count);
                // Items within a file are handled deepest first, ordered by Deep descending.
                IOrderedEnumerable<RLoadedItem> oCol = fWrap.ItemCollection.OrderByDescending(x => x.Deep);
                foreach (RLoadedItem oInfo in oCol)
                {
                    // A savepoint is set just before each item, so a failure for that item can be
                    // rolled back to it.
                    string savePointName = "savePoint1";
                    BeginTransOrCreateSavePoint(commitOnEveryObject, scriptState, prov, savePointName);
                    // transOpen tells the catch whether there is anything to roll back. Per-object
                    // mode clears it after each Commit, so an exception after a commit does not
                    // roll back a closed transaction; in batch mode it stays true.
                    bool transOpen = true;
                    try
                    {
                        itemsCount++;
                        oInfo.SaveObject(prov, false);
                        if (commitOnEveryObject)
                        {
                            // Per-object mode validates right after the save, so a blocked result
                            // is known before commit; batch mode defers validation to the pass
                            // after the loop.
                            oInfo.ValidateObject(prov);
                        }
                        if ((oInfo.Result == LoadResult.LoadValidationBlocked) ||
										oInfo.Result == LoadResult.LoadError)
                        {
                            errorCount++;
                            RollBackTransatOrSavePoint(commitOnEveryObject, prov, savePointName);
                        }
                        else
                        {
                            if (commitOnEveryObject)
                            {
                                prov.Commit();
                                transOpen = false;
                            }
                            // Once the item is saved, an operation document naming the saved
                            // object id and the loaded type is created through the script state
                            // and saved if one is returned. In per-object mode it gets its own
                            // transaction.
                            IDraftOperationDocument doc = ServiceLocator.Instance.Resolve<IDraftOperationDocument>();
                            doc.PrimaryObjectID = (decimal)oInfo.SavedObjectId;
                            doc.PrimaryObjectBaseTypeID = oInfo.LoadedObjectTypeId;
                            IObject operObj = scriptState.CreateOperationDocument(doc) as IObject;
                            if (operObj != null)
                            {
                                if (commitOnEveryObject)
                                {
                                    prov.BeginTransaction(scriptState);
                                    transOpen = true;
                                }
                                operObj.Save(prov);
                                if (commitOnEveryObject)
                                {
                                    prov.Commit();
                                    transOpen = false;
                                }
                            }
                            // Each successful item lands in one counter, checked in this order, so
                            // an item that is both blocked and user-disabled counts as blocked
                            // only.
                            if (oInfo.BlockLoad)
                            {
                                blockedCount++;
                            }
                            else if (oInfo.UserDisabled)
                            {
                                prihodCount++;
                            }
                            else if (oInfo.Result == LoadResult.ObjectDontNeedSave)
                            {
                                okSourceCount++;
                            }
                            else
                            {
                                okCount++;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        errorCount++;
                        oInfo.Result = LoadResult.LoadError;
                        oInfo.SendProtocolMessage(RProtocolMessageTypes.Error, ex.ToString());
                        if (transOpen)
                        {
                            RollBackTransatOrSavePoint(commitOnEveryObject, prov, savePointName);
                        }

                    }
                }
            }

            //Проверка
            if (!commitOnEveryObject)
            {
                // Batch mode validates every item again in the same order; any item left with
                // BlockLoad adds to errorCount, which makes the whole batch roll back below.
                foreach (RLoadedFileWrapper fWrap in FileWrapperCollection)
                {
                    if (fWrap.ItemCollection == null || fWrap.ItemCollection.Count == 0)
                    {
                        continue;
                    }
                    IOrderedEnumerable<RLoadedItem> oCol = fWrap.ItemCollection.OrderByDescending(x => x.Deep);
                    foreach (RLoadedItem oInfo in oCol)
                    {
                        oInfo.ValidateObject(prov);
                        if (oInfo.BlockLoad)
                        {
                            errorCount++;
                        }
                    }
                }
            }
            // Example: okCount 3, okSourceCount 2, blockedCount 1, prihodCount 1 and errorCount 0
            // over 7 items in 2 files give 5 for the combined success figure and 2 for blocked
            // plus user-disabled. The summary is built before commit or rollback, so a rollback
            // only prefixes it.
            ResultInfo = string.Format("ИТОГО:  {0}Всего файлов                  \t  - {7} {0}Всего объектов                \t  - {6} {0}Успешно обработано объектов   \t - {1} из них: {0}\t\t\tНе требует загрузки     \t - {2}{0}\t\t\tЗагружено               \t - {3}{0}Пропущено объектов \t - {4}{0}Не загружено объектов по ошибке\t - {5}.", Environment.NewLine, okCount + okSourceCount, okSourceCount, okCount, blockedCount + prihodCount, errorCount, itemsCount, FileWrapperCollection.Count);
            if (!commitOnEveryObject)
            {
                if (errorCount == 0)
                {
                    prov.Commit();
                }
                else
                {
                    prov.Rollback();
                    ResultInfo = " ЗАГРУЗКА ОТКАЧЕНА ИЗ ЗА ОШИБОК! " + Environment.NewLine + ResultInfo;
                }
            }
            SendProtocolMessage(RProtocolMessageTypes.Information, ResultInfo);
        }
        #endregion
        string _resultInfo;
        public string ResultInfo
        {
            get
            {
                return _resultInfo;
            }
            set
            {
                _resultInfo = value;
                RaisePropertyChanged(() => ResultInfo);
            }
        }

        /// <summary>
        /// Per-object mode ends the whole item transaction; batch mode rewinds only to the named
        /// savepoint inside the outer transaction.
        /// </summary>
        private static void RollBackTransatOrSavePoint(bool commitOnEveryObject, IRSaveProvider prov, string savePointName)
        {
            if (commitOnEveryObject)
            {
                prov.Rollback();
            }
            else
            {
                prov.RollbackToSavepoint(savePointName);
            }
        }

        /// <summary>
        /// Opens the unit that RollBackTransatOrSavePoint undoes: a fresh transaction per item, or
        /// a savepoint inside the outer transaction.
        /// </summary>
        private static void BeginTransOrCreateSavePoint(bool commitOnEveryObject, IScriptState scriptState, IRSaveProvider prov, string savePointName)
        {
            if (commitOnEveryObject)
            {
                prov.BeginTransaction(scriptState, TransactionOptions.Default);
            }
            else
            {
                prov.Savepoint(savePointName);
            }
        }

        #region Files

        /// <summary>
        /// Built once from FileNames with one wrapper per name; adding through this collection sets
        /// each wrapper's Loader to this loader.
        /// </summary>
        public RLoadedFileWrapperCollection FileWrapperCollection
        {
            get
            {

                if (_fileWrapperCollection == null)
                {
                    _fileWrapperCollection = new RLoadedFileWrapperCollection(this);
                    foreach (var item in FileNames)
                    {
                        RLoadedFileWrapper wr = new RLoadedFileWrapper(item);
                        _fileWrapperCollection.Add(wr);
                    }
                }
                return _fileWrapperCollection;
            }

        }
        /// <summary>
        /// Fills _fileNames from _dirName: nothing for an empty path, the path itself when it names
        /// an existing file rather than a directory, and otherwise the files FileHelper.GetFiles
        /// finds there with FilterString. A path that is neither only produces a protocol message
        /// and leaves the list empty.
        /// </summary>
        void GetFiles()
        {
            if (_fileNames.Count > 0)
            {
                _fileNames.Clear();
            }
            if (string.IsNullOrEmpty(_dirName))
            {
                return;
            }
            if (!System.IO.Directory.Exists(_dirName))
            {
                if (File.Exists(_dirName))
                {
                    SendProtocolMessage(RProtocolMessageTypes.Information, "Файл для загрузки " + _dirName);
                    _fileNames.Add(_dirName);
                }
                else
                {
                    SendProtocolMessage(RProtocolMessageTypes.Information, "Директория для загрузки " + _dirName + " не существует");
                }
                return;
            }
            _fileNames = FileHelper.GetFiles(_dirName, FilterString).ToList();
            SendProtocolMessage(RProtocolMessageTypes.Information, "В директории " + _dirName + " найдено файлов для загрузки " + FileNames.Count);
        }
        #endregion
        /// <summary>
        /// Forgets the path and both caches, so FileNames yields an empty list until DirName is set
        /// again.
        /// </summary>
        public void Clear()
        {
            _dirName = null;
            _fileWrapperCollection = null;
            _fileNames = null;
        }

    }

}
