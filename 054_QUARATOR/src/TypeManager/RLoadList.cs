/*
 * Builds the set of objects to import from an XML export. Phases, operations, reports and typical
 * actions are each read from the document and compared with what the database already holds. Each
 * one is wrapped in an RLoadedObject subclass that carries the conflicts found. The constructor
 * fixes the order of work: all four kinds are added first, then references between loaded objects
 * are set, then the BaseObject attribute picks the root objects, and finally each root fills
 * SortedList with its hierarchy. The loaded objects read the list back through BaseList for their
 * own validation and conflict handling.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using QUARATOR.Business.BankPromoAction;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.TypeManager.Report;
using STypeCode = QUARATOR.Business.TypeManager.TypicalOperationSystemName;

namespace QUARATOR.TypeManager
{
	/// <summary>
	/// Список загружаемых объектов, корневые объекты,
	/// все объекты упорядочены по иерархии
	/// </summary>
	public class RLoadList : List<RLoadedObject>
		{
		/// <summary>
		/// Holds the roots and the objects added by their SetChaild calls. The list itself keeps
		/// load order instead: phases, operations, reports, then actions.
		/// </summary>
		public List<RLoadedObject> SortedList
			{
			get { return _sortedList; }
			}

		private object _model;
		public object Model
			{
			get { return _model; }
			set { _model = value; }
			}

		private List<RLoadedObject> _sortedList = new List<RLoadedObject>();
		private List<RLoadedObject> _rootObjects = new List<RLoadedObject>();

		public List<RLoadedObject> RootObjects
			{
			get { return _rootObjects; }
			}

		/// <summary>
		/// True as soon as one loaded object has at least one conflict member; false for an empty
		/// list.
		/// </summary>
		public bool HaveConflict
			{
			get
				{
				foreach (RLoadedObject loadedObject in this)
					{
					if (loadedObject.HaveConflict)
						return true;
					}
				return false;
				}
			}

		/// <summary>
		/// True only when every loaded object is Resolved, so an empty list counts as ready and one
		/// unresolved object makes it false.
		/// </summary>
		public bool RedyForReload
			{
			get
				{
				foreach (RLoadedObject loadedObject in this)
					{
					if (loadedObject.Resolved == false)
						return false;
					}
				return true;
				}
			}

		/// <summary>
		/// True if the current object of any loaded entry reports that it needs saving.
		/// </summary>
		public bool NeedToSave
			{
			get
				{
				foreach (RLoadedObject loadedObject in this)
					{
					if (loadedObject.NeedToSave)
						return true;
					}
				return false;
				}
			}

		internal RLoadList()
			{}

        public RLoadList(XmlDocument document)
        {
            // пробуем вычитать этапы
            GetPhases(this, document);

            // пробуем вычитать операции
            GetOperations(this, document);

            // пробуем вычитать отчеты
            GetReports(this, document );

            // пробуем вычитать Типовые Акции
            GetActions(document,
                       "//TypicalAction",
                       typeof (ITypicalBankPromoAction), RActionList.ObjectList);

            // References are set only after all four kinds are in the list, so each object's
            // SetReferense sees every object loaded from the same document.
            SetReferens();

            // указываем что бы показывали только корневые значения

            string baseObjectIDs = XMLHelper.GetAttrSafety(document.DocumentElement, "BaseObject");

            // When the document element has no BaseObject attribute, the QUARATOR node is tried
            // instead.
            if (String.IsNullOrWhiteSpace(baseObjectIDs))
                {
                baseObjectIDs = 
                    XMLHelper.GetAttrSafety(
                        document.DocumentElement.SelectSingleNode("//QUARATOR"),
                        "BaseObject");
                }


            // The attribute holds entries separated by ';', each "initialID:typeID"; for example
            // "12:3;15:4" gives two entries. An entry without exactly one ':' is skipped,
            // including the single empty entry that an empty attribute splits into.
            string[] rootObjectsID = baseObjectIDs.Split(';');

            foreach (string s in rootObjectsID)
            {
                string[] initialIDtypeID = s.Split(':');
                if (initialIDtypeID.Length == 2)
                {
                    // Convert.ToDecimal parses with the current culture, and a value it cannot
                    // parse throws out of the constructor.
                    decimal InitialIndent = Convert.ToDecimal(initialIDtypeID[0]);
                    decimal typeIdend = Convert.ToDecimal(initialIDtypeID[1]);
                    foreach (RLoadedObject loadedObject in this)
                    {
                        // A root must match both the initial ID from the file and the TypeID of
                        // its object reference. Every matching loaded object is marked, and roots
                        // are collected in the order the attribute lists them.
                        if (InitialIndent == loadedObject.InitialID &&
                            typeIdend == ((RObjectReference)loadedObject.LoadedObject).TypeID)
                        {
                            loadedObject.IsRoot = true;
                            RootObjects.Add(loadedObject);
                        }
                    }
                }
            }

            // пробуем построить иерархию
            foreach (RLoadedObject rootObject in RootObjects)
                {
                // Each root is placed in the shared sorted list before its SetChaild call receives
                // that same list.
                _sortedList.Add(rootObject);
                rootObject.SetChaild(_sortedList);
                }
            }

		protected void Set_Chaid(RLoadedObject loadedObject, List<RLoadedObject> chaildList)
			{

			}

		/// <summary>
		/// The phase list is reloaded first so candidates are checked against the database as it is
		/// at load time.
		/// </summary>
		internal static void GetPhases(RLoadList loadList, XmlDocument document)
			{
			RPhaseList.Reload();

			// бегаем по всем этапам из файла
			XmlNodeList phaseList = document.DocumentElement.SelectNodes("//TypicalPhase");
			// The "//" path selects TypicalPhase elements anywhere in the document, not only
			// direct children of the root.
			foreach (XmlNode node in phaseList)
				{
				string phaseName = XMLHelper.GetValueSafety(node, "Name");
				decimal phaseID = XMLHelper.GetValueDecimal(node, "ID");

				// создаем объект из файла
				RTypicalPhase phaseFromFile = new RTypicalPhase();
				phaseFromFile.LoadFromXML(node);
				phaseFromFile.IsEditMode = true;
				phaseFromFile.New = true;

				// пробуем найти конфликты в базе
				List<RConflictMember> conflictMembers = new List<RConflictMember>();

                // пробегаем по всем этапам
                foreach (cutPhase phase in RPhaseList.objectList)
					{
					// A database phase is a candidate when either its name or its ID matches; the
					// full phase is then fetched by ID and compared with the file copy.
					if (phaseName == phase.Name || phaseID == phase.ID)
						{

						// получаем этап из базы
						RTypicalPhase phaseFromBase = new RTypicalPhase(phase.ID, ObjectUsingMode.NotSet);

						// сравниваем
						RCompareResalt operationRCompareResalt =
						    phaseFromBase.Compare(phaseFromFile, false) as RCompareResalt;

						// An equal database phase ends the search for this file phase, but
						// conflicts already collected from earlier candidates are kept.
						if (operationRCompareResalt.AreEqual)
							{
							break;
							}

						RConflictType conflictType;
						string conflictMessage;

						// определяем тип конфликта
						if (phaseName == phase.Name && phaseID == phase.ID)
							{
							conflictType = RConflictType.SameNameAndId;
							conflictMessage = "В базе есть этап с таким же именем и идентификатором";
							}
						else if (phaseName == phase.Name)
							{
							conflictType = RConflictType.SameName;
							conflictMessage = "В базе есть этап с таким же именем";
							}
						else
							{
							conflictType = RConflictType.AnotherName;
							conflictMessage = "В базе есть этап с таким же идентификатором";
							}

						// addConflict
						conflictMembers.Add(new RConflictMember(conflictType,
						                                        conflictMessage, phaseFromBase, operationRCompareResalt));
						// A candidate matching on both name and ID ends the search, so no further
						// database phases are examined for this file phase.
						if (phaseName == phase.Name && phaseID == phase.ID)
							break;
						}
					}

				// Every file phase is added whether or not conflicts were found; the conflict list
				// may be empty.
				loadList.Add(new RLoadedPhase( phaseID, loadList, conflictMembers, phaseFromFile));
				}
			}

		/// <summary>
		/// Reads each TypicalOperation element and marks the file copy as new and in edit mode. A
		/// conflict is collected for every database operation that matches on name, ID, non-empty
		/// Guid or system-name constant but compares unequal.
		/// </summary>
		public static void GetOperations(RLoadList loadList, XmlDocument document)
			{
			// бегаем по всем операциям из файла
			XmlNodeList nodeList = document.DocumentElement.SelectNodes("//TypicalOperation");
			foreach (XmlNode node in nodeList)
				{
				// создаем объект из файла
                RTypicalOperation fileObject = new RTypicalOperation();
				fileObject.IsEditMode = true;
				fileObject.LoadFromXML(node);
				fileObject.New = true;


				// Parameters and phase links get the same new and edit-mode flags as the operation
				// that holds them.
				foreach (RTypicalOperationParameter typicalOperationParameter in fileObject.Parameters)
					{
					typicalOperationParameter.IsEditMode = true;
					typicalOperationParameter.New = true;
					}

				foreach (RTypicalPhaseInOperation typicalPhaseInOperation in fileObject.TypicalPhasesInOperation)
					{
					typicalPhaseInOperation.IsEditMode = true;
					typicalPhaseInOperation.New = true;
					}

				// пробуем найти конфликты в базе
				List<RConflictMember> conflictMembers = new List<RConflictMember>();
				decimal opID = fileObject.ID;
				string opName = fileObject.Name;
				string opGuid = fileObject.Guid;
				// STypeCode.None maps to an empty code, and an empty code never counts as a match.
				string opCode = fileObject.SystemName == STypeCode.None ? String.Empty : fileObject.SystemName.ToString();

				// Unlike the phase search, this loop never stops early: every unequal matching
				// operation adds its own conflict member.
				foreach (cutOperation operation in ROperationList.OperationList)
					{
					if (opName == operation.Name || opID == operation.ID || 
							(String.IsNullOrEmpty(opGuid) == false && opGuid == operation.Guid)
							||
							(String.IsNullOrEmpty(opCode) == false && opCode == operation.ConstantName)
						)
						{

						// получаем операцию из базы
						RTypicalOperation operationFromBase = (RTypicalOperation)RBusinessObjectFactory.Current.GetObject(operation.ID, typeof(RTypicalOperation));

						// сравниваем
						RCompareResalt operationRCompareResalt =
							operationFromBase.Compare(fileObject, false) as RCompareResalt;

						if (operationRCompareResalt.AreEqual == false)
							{
							// создаем конфликт
							RConflictType conflictType = RConflictType.NoConflict;

							string conflictMessage = "операция";
                            if (opID == operation.ID)
								conflictType |= RConflictType.AnotherID;
							if (opName == operation.Name)
								conflictType |= RConflictType.SameName;
							if (opGuid == operation.Guid)
								conflictType |= RConflictType.AnotherGuid;
							if (String.IsNullOrEmpty(opCode) == false && opCode == operation.ConstantName)
								conflictType |= RConflictType.AnotherConstant;

							conflictMembers.Add(new RConflictMember(conflictType, conflictMessage, operationFromBase,
							                                        operationRCompareResalt));
							}
						}
					}

				// добавляем загруженный объект в список
				RLoadedObject loadedObject = new RLoadedOperation(opID, loadList, conflictMembers, fileObject);
				loadList.Add(loadedObject);
				}

			}

		/// <summary>
		/// Reports are matched on their Name and ShortName attributes; the ID attribute defaults to
		/// 0 when it is absent.
		/// </summary>
		internal static void GetReports(RLoadList loadList, XmlDocument document)
			{
			// бегаем по всем отчетам из файла
			XmlNodeList nodeList = document.DocumentElement.SelectNodes("//Report");

			foreach (XmlNode node in nodeList)
				{
				decimal opID = XMLHelper.GetAttrDecimal(node, "ID", new decimal(0));
				string opName = XMLHelper.GetAttrSafety(node, "Name");
				string opGuid = XMLHelper.GetAttrSafety(node, "ShortName");


				CydaLixReport fileObject = new CydaLixReport(true);
				fileObject.LoadFromXmlNode(node);
				fileObject.IsEditMode = true;

				// пробуем найти конфликты в базе
				List<RConflictMember> conflictMembers = new List<RConflictMember>();

				foreach (cutReport report in RReportsList.Reports)
					{
					// A report is a candidate if the name or the short name matches; the database
					// copy is then loaded by the database report's short name.
					if (opName == report.Name || opGuid == report.ShortName)
						{

						// получаем отчет из базы
						CydaLixReport operationFromBase = CydaLixReport.GetReport(report.ShortName);

						var ldd = operationFromBase.Transitions;
						var ldd2 = fileObject.Transitions;

						// сравниваем
						RCompareResalt operationRCompareResalt =
							operationFromBase.Compare(fileObject, false) as RCompareResalt;

						// Only unequal candidates produce a conflict; an equal one is passed over
						// without ending the search.
						if (operationRCompareResalt.AreEqual == false)
							{
							// создаем конфликт
							RConflictType conflictType;
							string conflictMessage;

							// The SameNameAndId message appends DiffProtocol, while the other two
							// messages append Differense.
							if (opName == report.Name && opGuid == report.ShortName)
								{
								conflictType = RConflictType.SameNameAndId;
								conflictMessage = "В базе есть отчет с таким же именем и кратким именем " +
								                  operationRCompareResalt.DiffProtocol;
								}
							else if (opName == report.Name)
								{
								conflictType = RConflictType.SameName;
								conflictMessage = "В базе есть отчет с таким же именем " +
								                  operationRCompareResalt.Differense;
								}
							else
								{
								conflictType = RConflictType.AnotherName;
								conflictMessage = "В базе есть отчет с таким же  кратким именем " +
								                  operationRCompareResalt.Differense;
								}

							conflictMembers.Add(new RConflictMember(conflictType, conflictMessage, operationFromBase,
							                                        operationRCompareResalt));

							// The search stops only at an unequal report that matches on both name
							// and short name.
							if (opName == report.Name && opGuid == report.ShortName)
								break;
							}
						}

					}

				// добавляем загруженный объект в список
				RLoadedObject loadedObject = new RLoadedReport(opID, loadList, conflictMembers, fileObject);
				loadList.Add(loadedObject);
				}

			}

		/// <summary>
		/// Takes as parameters the XPath, the type to create through the factory and the database
		/// list to search. The database copy is always fetched as ITypicalBankPromoAction, whatever
		/// type is passed.
		/// </summary>
		public void GetActions(XmlDocument document, string xPath, Type type, IEnumerable<object> objectList)
			{
			XmlNodeList nodeList = document.DocumentElement.SelectNodes(xPath);

			foreach (XmlNode node in nodeList)
				{
				string opName = XMLHelper.GetValueSafety(node, "Name");
				decimal opID = XMLHelper.GetValueDecimal(node, "ID");
				string opGuid = XMLHelper.GetValueSafety(node, "Guid");
				// The OPTP value is handed to the RLoadedAction wrapper below.
				decimal opType = XMLHelper.GetValueDecimal(node, "OPTP");

				RObject typicalBankPromoAction = RBusinessObjectFactory.Current.CreateObject(type) as RObject;
				typicalBankPromoAction.LoadFromXML(node);

				// пробуем найти конфликты в базе
				List<RConflictMember> conflictMembers = new List<RConflictMember>();

				foreach (CutObject actionObject in objectList)
					{
					if (opName == actionObject.Name || opID == actionObject.ID ||
					    (String.IsNullOrEmpty(opGuid) == false && opGuid == actionObject.Guid))
						{

						// получаем акцию из базы

						RObject actionFromBase = RBusinessObjectFactory.Current.GetObject<ITypicalBankPromoAction>(actionObject.ID) as RObject;

						// сравниваем
						RCompareResalt operationRCompareResalt =
							actionFromBase.Compare(typicalBankPromoAction, false) as RCompareResalt;

						// An equal database action ends the search for this file action, as in the
						// phase search.
						if (operationRCompareResalt.AreEqual)
							break;

						RConflictType conflictType = RConflictType.NoConflict;
						string conflictMessage = String.Empty;

						// определяем тип конфликта
						if (opName == actionObject.Name && opID == actionObject.ID &&
						    (String.IsNullOrEmpty(opGuid) == false && opGuid == actionObject.Guid))
							{
							conflictType = RConflictType.SameNameAndId | RConflictType.AnotherGuid;
							conflictMessage = "В базе есть акция с таким же именем и идентификатором и гуидом";
							}
						else
							{
							if (opName == actionObject.Name)
								{
								conflictType = setConfName(conflictType, RConflictType.SameName);
								conflictMessage += "В базе есть акция с таким же именем";
								}
							if (opID == actionObject.ID)
								{
								conflictType = setConfName(conflictType, RConflictType.AnotherID);
								conflictMessage += "В базе есть акция с таким же идентификатором";
								}
							if (String.IsNullOrEmpty(opGuid) == false && opGuid == actionObject.Guid)
								{
								conflictType = setConfName(conflictType, RConflictType.AnotherGuid);
								conflictMessage += "В базе есть акция с таким же Guid";
								}
							}

						// addConflict
						conflictMembers.Add(new RConflictMember(conflictType,
						                                        conflictMessage, actionFromBase, operationRCompareResalt));

						// не продолжаем поиск если нашли совпадение по имени и идентификатору
						if (opName == actionObject.Name && opID == actionObject.ID)
							break;

						}
					}

				// добавляем загруженный объект в список
				RLoadedObject loadedObject = null;
				// An RLoadedAction wrapper is built only when the requested type is
				// ITypicalBankPromoAction.
				if (type == typeof(ITypicalBankPromoAction))
					loadedObject = new RLoadedAction(opID, this, conflictMembers, typicalBankPromoAction as ITypicalBankPromoAction, opType);
                base.Add(loadedObject);
				}
			}

		/// <summary>
		/// Replaces NoConflict outright and otherwise ORs the new flag in. Starting from
		/// NoConflict, adding SameName gives SameName, and then adding AnotherID gives SameName |
		/// AnotherID.
		/// </summary>
		private static RConflictType setConfName(RConflictType conflName, RConflictType AddedconflName)
			{
			if (conflName == RConflictType.NoConflict)
				conflName = AddedconflName;
			else
				conflName = conflName | AddedconflName;
			return conflName;
			}

        /// <summary>
        /// автосвязы
        /// </summary>
		private void SetReferens()
			{
			foreach (RLoadedObject loadedObject in this)
                {
				loadedObject.SetReferense();
				}
			}

		internal void ClearReferenses()
			{
			foreach (RLoadedObject loadedObject in this) loadedObject.ClearReferense();
			}

		/// <summary>
		/// Sets Reload on each object that needs saving, unless its conflicts include a member
		/// typed exactly SameName. Each assignment runs the ConflictSolution setter, which restores
		/// the initial ID and refreshes cached state across the list.
		/// </summary>
		internal void SetReloadForAll()
			{
			foreach (RLoadedObject loadedObject in this)
				if (loadedObject.NeedToSave && loadedObject.OnlyRename == false)
					loadedObject.Reload = true;
			}

		/// <summary>
		/// Each object that needs saving switches to Rename, whose handler draws a new ident and a
		/// new name.
		/// </summary>
		public void SetRenameForAll()
			{
			foreach (RLoadedObject loadedObject in this)
				if (loadedObject.NeedToSave)
					loadedObject.ReName = true;
			}

		/// <summary>
		/// Linear scan by type and current ObjectID, so it sees IDs as they stand after renaming,
		/// not the initial IDs.
		/// </summary>
		internal bool ExistID(decimal ident, LoadedObjectsType typ)
			{
			foreach (RLoadedObject loadedObject in this)
				if (loadedObject.ObjectType == typ && loadedObject.ObjectID == ident)
					return true;

			return false;
			}
		}


	}
