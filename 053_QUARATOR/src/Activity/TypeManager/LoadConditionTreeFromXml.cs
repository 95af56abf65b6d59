/*
 * Imports one condition-tree or function-description node from XML into the database and settles
 * conflicts with a tree that already exists under the same ID or name. The constructor reads
 * TypeID, ID and Name from attributes, or from the older element layout when the attributes are
 * missing. It then saves the node as new, asks the user through the conflict dialog, or applies
 * the answer carried over from an earlier node. ChangeExisting goes through ReloadConditionTree,
 * which backs up and deletes the existing tree and then saves the XML version on the same
 * connection. Repeat, ConflictResult and ErrorLog expose the outcome so the caller can pass the
 * answer on to the next node.
 */
using System;
using System.Linq;
using System.Windows;
using QUARATOR.Activity.Core;
using QUARATOR.TypeManager;
using QUARATOR.Common;
using QUARATOR.TypeManager.ConditionTree;
using QUARATOR.ViewModel.Core;
using QUARATOR.TypeManager.ConditionTree.Service;
using QUARATOR.TypeManager.Common;
using System.Xml;
using System.Xml.XPath;

namespace QUARATOR.Activity.TypeManager
{
    /// <summary>
    /// Класс загрузки условий из xml
    /// </summary>
    public class LoadConditionTreeFromXml
    {
        /// <summary>
        /// When true, the constructor shows no dialog and acts on the ConflictResult it was given.
        /// </summary>
        private bool repeat;

        /// <summary>
        /// Признак нужно ли повторить действие для всех последующих операций.
        /// </summary>
        public bool Repeat { get { return repeat; } }

        /// <summary>
        /// Used only in delete, to store the existing tree's XML before it is removed.
        /// </summary>
        private BackUpHelper _backUpHelper = new BackUpHelper();

        /// <summary>
        /// Как разрешился конфликт
        /// </summary>
        public ConflictResult ConflictResult { get; private set; }


        /// <summary>
        /// ID read from the XML; a value above 10000 marks the tree as user-created, which only
        /// shows up in the debug message.
        /// </summary>
        decimal _loadedId = 0;
        /// <summary>
        /// TypeID as text: "700" builds an RConditionTree, and any other value builds an
        /// RFunctionDescription, in every method below.
        /// </summary>
        string _tup = null;
        /// <summary>
        /// ID загружаемой операции
        /// </summary>
        public decimal LoadedId
        {
            get { return _loadedId; }
            set { _loadedId = value; }
        }

        /// <summary>
        /// Загруженная операция
        /// </summary>
        public RObject ConditionTree { get; private set; }

        /// <summary>
        /// Лог ошибок
        /// </summary>
        public string ErrorLog = string.Empty;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="xml">Загружаемый документ</param>
        public LoadConditionTreeFromXml(XmlNode xml, bool repeat, ConflictResult conflictResult)
        {
            string name = string.Empty;
            bool is_from_old_xml = false;
            // Stays true unless the Name attribute is missing; a generated name then goes into the
            // XML, and the dialog's name is never copied over it.
            bool have_name =true;
            try
            {
                // The attribute indexer yields null for a missing TypeID or ID, and a bad ID fails
                // Convert, so either case falls to the old-layout branch.
                this._tup = xml.Attributes["TypeID"].Value;
                this._loadedId = Convert.ToDecimal(xml.Attributes["ID"].Value);
                try
                {
                    // A missing Name alone keeps the attribute layout and is handled by the inner
                    // catch.
                    name = xml.Attributes["Name"].Value;
                }
                catch
                {
                    have_name = false;
                    XmlAttribute new_attribut_name = xml.OwnerDocument.CreateAttribute("Name");
                    // Gives the first free "noName_N"; the local name stays empty, so the lookup
                    // by name below is skipped for such nodes.
                    new_attribut_name.Value = GetNewName("noName");
                    xml.Attributes.Append(new_attribut_name);
                }

            }
            catch
            {
                // Old layout: every later write of ID and Name goes through XMLHelper.SetText
                // instead of attributes.
                is_from_old_xml = true;
                this._tup = QUARATOR.Core.XMLHelper.GetValueSafety(xml, "TypeID");
                name = QUARATOR.Core.XMLHelper.GetValueSafety(xml, "Name");
                this._loadedId = QUARATOR.Core.XMLHelper.GetValueDecimal(xml, "ID");
            }
            
            this.repeat = repeat;
            this.ConflictResult = conflictResult;
            try
            {
                // новая операция, если ID больше 10000 то пользовательская
                bool user_created = this._loadedId > 10000;

                // Reload first so GetByID and GetByName see the current list.
                RConditionTreeList.Reload();

                // ID takes priority: for a node with ID 12 named "A", an existing tree 12 is the
                // conflict whatever its name; only if none exists does an existing "A" under any
                // ID count.
                var _tempObject = RConditionTreeList.GetByID(_loadedId);
                if (_tempObject == null && !string.IsNullOrEmpty(name))
                    _tempObject = RConditionTreeList.GetByName(name);
              
                REnvironment.Current.Protocol.PutDebugMessage(string.Format("Загрузка Дерева id={0} имя={1}", _loadedId, name));
                if (_tempObject != null)
                {
                    // если операция существует то показываем диалог конфликта
                    
                   REnvironment.Current.Protocol.PutDebugMessage(string.Format("В базе есть  дерево с таким же ID id={0} имя={1} пользовательский={2}", _tempObject.ID, _tempObject.Name, user_created));

                    // With repeat false the user decides; otherwise the carried-over
                    // ConflictResult is applied without asking.
                    if (!repeat)
                    {
                        ConflictConditionTreeDialog dlg = new ConflictConditionTreeDialog();
                        ConflictConditionTreeDialogModel model = new ConflictConditionTreeDialogModel(dlg, name, _loadedId);

                        
                        dlg.Topmost = true;

                        dlg.ShowDialog();

                        // MadeNew saves right away and skips the switch below, which acts on the
                        // answer carried over from an earlier tree.
                        if (model.Result == ConflictResult.MadeNew)
                        {

                            // Writes the ID typed in the dialog, otherwise "0", in whichever
                            // layout the node uses.
                            if (model.SetIDManual)
                            {
                                if (is_from_old_xml)
                                {
                                    QUARATOR.Core.XMLHelper.SetText(xml, "ID", model.ID.ToString());
                                }
                                else
                                {
                                    xml.Attributes["ID"].Value = model.ID.ToString();
                                }
                            }
                            else
                            {
                                if (is_from_old_xml)
                                {
                                    QUARATOR.Core.XMLHelper.SetText(xml, "ID", "0");
                                }
                                else
                                {
                                    xml.Attributes["ID"].Value = "0";
                                }
                            }

                            // The edited name is written back only when the source had its own
                            // Name.
                            if (have_name)
                            {
                                if (is_from_old_xml)
                                {
                                    QUARATOR.Core.XMLHelper.SetText(xml, "Name", model.Name);
                                }
                                else
                                {
                                    xml.Attributes["Name"].Value = model.Name;
                                }
                            }
                            this.saveConditionTree(xml);
                            return;
                        }
                        else
                        {
                            // Only non-MadeNew answers are remembered for later trees, so MadeNew is
                            // asked again each time.
                            this.repeat = model.Repeat;
                            this.ConflictResult = model.Result;
                        }
                    }
                    // Cancel leaves the node unsaved, ChangeExisting replaces the existing tree,
                    // and any other value falls through with nothing saved.
                    switch (ConflictResult)
                    {
                        case ConflictResult.Cancel:
                            return;
                        case ConflictResult.ChangeExisting:
                            // Uses the database ID of the match, which differs from the XML's ID
                            // when the match was by name.
                            this.ReloadConditionTree(xml, _tempObject.ID);
                            break;
                    }
                }
                else
                {
                    // No conflict: saved as new under the XML's own ID.
                    this.saveConditionTree(xml);
                }
            }
            catch (Exception ex)
            {
                // Failures in lookup, dialog or saving are shown here; ConditionTree may then stay
                // null, and the caller checks for that.
                REnvironment.Current.ShowExceptionMessage(ex);
            }
        }

        /// <summary>
        /// Перезагрузка условия для удаления
        /// </summary>
        /// <param name="xml"></param>
        /// <param name="Id"></param>
        private void ReloadConditionTree(XmlNode xml, decimal Id)
        {
            // Loads the existing object so delete has its ID and name for the backup and the log.
            try
            {
                if (this._tup == "700")
                {
                    var  _tempObject = new RConditionTree() { ID = Id, New = false };
                    this.ConditionTree = _tempObject;
                }
                else
                {
                    var _tempObject = new RFunctionDescription() { ID = Id, New = false };
                    this.ConditionTree = _tempObject;
                }
                // New is false, so Load fills the object from the database by ID.
                this.ConditionTree.Load();
            }
            catch (Exception e)
            {
                // If loading fails, the tree is built from the XML and saved on its own
                // connection, and the block below still runs on the object now held.
                REnvironment.Current.Protocol.PutExceptionMessage(new Exception("Не могу загрузить   " + Id + " для удаления возможно он удален! Без рассылки сообщений", e));

                if (this._tup == "700")
                {
                    this.ConditionTree = new RConditionTree(xml, true);
                }
                else
                {
                    this.ConditionTree = new RFunctionDescription(xml.OuterXml, true);
                }
                this.saveConditionTree(xml);
            }
            // Delete and save share one provider and transaction; if delete fails it rolls back
            // and returns false, save is skipped, and the existing tree stays.
            using (var connection = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                connection.BeginTransaction();
                if (this.delete(connection))
                {
                    if (this._tup == "700")
                    {
                        this.ConditionTree = new RConditionTree(xml, true);
                    }
                    else
                    {
                        this.ConditionTree = new RFunctionDescription(xml.OuterXml, true);
                    }
                    // The commit in save covers the delete done on this connection, and a rollback
                    // there undoes both.
                    this.save(connection);
                }
            }
        }


        /// <summary>
        /// Сохранение дерева в базу
        /// </summary>
        /// <param name="xml">Данные по дереву</param>
        private void saveConditionTree(XmlNode xml)
        {
            if (this._tup == "700")
            {
                this.ConditionTree = new RConditionTree(xml, true);
            }
            else
            {
                this.ConditionTree = new RFunctionDescription(xml.OuterXml, true);
            }
            // Marks the freshly built object as new before Save.
            this.ConditionTree.New = true;
            // Each call takes its own provider and transaction, and save commits or rolls it back.
            using (var connection = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                connection.BeginTransaction();
                this.save(connection);
            }
        }
       
        private void save(IRSaveProvider pConnection)
        {
            try
            {
                // Turns off user validation so the import saves without prompts.
                this.ConditionTree.NeedUserValidate = false;
                this.ConditionTree.Save(pConnection);
                // Added to the list before Commit, so a failed commit leaves the list holding an
                // unsaved tree.
                QUARATOR.TypeManager.RConditionTreeList.Add(this.ConditionTree);
                this.ErrorLog = this.ErrorLog + "Дерево \"" + this.ConditionTree.Name + "\" сохранено \n";
                pConnection.Commit();
            }
            catch (RDBSavedException ex)
            {
                // Each database error text goes on its own line of the message; failures are shown
                // but never added to ErrorLog, so ErrorLog lists only successes.
                pConnection.Rollback();
                string temp_error = string.Empty;
                foreach (var error in ex.ErrorCollection)
                {
                    temp_error += error.Text + "\n";
                }
                REnvironment.Current.ShowExceptionMessage(new Exception("Ошибка сохранения дерева \"" + this.ConditionTree.Name + "\"\n" + temp_error));
            }
            catch (Exception ex)
            {
                pConnection.Rollback();
                REnvironment.Current.ShowExceptionMessage(new Exception("Ошибка сохранения дерева \"" + this.ConditionTree.Name + "\"\n", ex));
            }
        }

        private bool delete(IRSaveProvider pConnection)
        {
            bool result = false;
            string errorString = string.Empty;
            // The backup is written before the delete is tried, using the same declaration and
            // ConditionTreeList wrapper as the export files; its return value goes into the log
            // line.
            string backUp = _backUpHelper.BackUP("<?xml version=\"1.0\" encoding=\"Windows-1251\"?><ConditionTreeList>" + ConditiionTreeXml.GetXmlString(this.ConditionTree.ID) + "</ConditionTreeList>", this.ConditionTree.Name, "ConditionTreeXML");
            try
            {
                string operName = this.ConditionTree.Name;
                this.ConditionTree.NeedUserValidate = false;
                // No commit here; the following save in ReloadConditionTree commits or rolls back.
                this.ConditionTree.Delete(pConnection);
                QUARATOR.TypeManager.RConditionTreeList.Delete(this.ConditionTree);
                errorString += "Дерево  \"" + operName + "\" удалено " + backUp + " \n";
                result = true;
            }
            catch (RDBSavedException ex)
            {
                pConnection.Rollback();
                string temp_error = string.Empty;
                foreach (var error in ex.ErrorCollection)
                {
                    temp_error += error.Text + "\n";
                }
                REnvironment.Current.ShowExceptionMessage(new Exception("Ошибка удаления ConditionTree \"" + this.ConditionTree.Name + "\"\n" + temp_error));
                // A failed delete adds nothing to ErrorLog and returns false.
                errorString = string.Empty;
            }
            catch (Exception ex)
            {
                errorString = string.Empty;
                pConnection.Rollback();
                REnvironment.Current.ShowExceptionMessage(new Exception("Ошибка удаления ConditionTree \"" + this.ConditionTree.Name + "\"\n", ex));
            }
            this.ErrorLog += errorString;
            return result;
        }

        /// <summary>
        /// Возвращает автоинкриментное имя
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        private string GetNewName(string name)
        {
            // Tries suffixes from 1 upward until ExistName is false: if "noName_1" and "noName_2"
            // exist, "noName_3" is returned.
            string _name;
            int i = 1;
            do
            {
                _name = name + "_" + i.ToString();
                i++;
            } while (RConditionTreeList.ExistName(_name, -1));

            return _name;
        }
    }
}
