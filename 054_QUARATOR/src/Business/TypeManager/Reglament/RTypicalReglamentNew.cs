/*
 * Represents a typical reglament: it saves and loads its own header row through service classes
 * and lazily reads its diagram of nodes and relations from the database. It also creates the next
 * task group: CreateOrMoveNextGroup locks the reglament row inside a transaction and inspects the
 * current group. When there is no current group, or the current one is finished, CreateGroup
 * builds a new group. CreateGroup sorts the task nodes into buckets by time zone and parameters
 * and creates one task per bucket. Several fields hold lazily built caches shared by these
 * methods, and OnRefresh clears all of them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using System.Xml.Serialization;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.Core.Util;
using QUARATOR.Business.TypeManager.Reglament.Service;
using QUARATOR.Business.TypeManager.Service;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Core.Security;
using QUARATOR.Protocol.Core;
using QUARATOR.ViewModel.Diagram;

namespace QUARATOR.Business.TypeManager.Reglament
{
	/// <summary>
	/// Предоставляет информацию о типовом регламенте
	/// </summary>
	[XmlRoot("RTypicalReglament")]
	[RSavedClassProperty("T16NAME", "Name")]
	[RSavedClassProperty("T16SCDE", "ApplicationStateID")]
	[RSavedProcedure("EMPTY")]
	[RLoadProcedure("EMPTY")]
	[RBusinessFactoryCacheable(KeepForever = true)]
	public class RTypicalReglamentNew : RBaseTypicalReglament, IDiagram
	{
		#region Закрытые и защищенные члены

        #region Закрытые члены

        /// <summary>
        /// Lazily loaded diagram content; null means it has not been loaded yet. NeedToSave and
        /// VirtSave look at the diagram only when this field is non-null, so an unloaded diagram is
        /// never read from the database just to be saved.
        /// </summary>
        private DiagramItemCollection m_Items;

        /// <summary>
        /// Cached view of the nodes not marked Deleted, built once from Items and kept until
        /// OnRefresh; later changes to Items do not rebuild it.
        /// </summary>
        private ReadOnlyCollection<IDiagramNode> m_Nodes;

        /// <summary>
        /// Cached view of the relations not marked Deleted, built and kept under the same rules as
        /// m_Nodes.
        /// </summary>
        private ReadOnlyCollection<IDiagramRelation> m_Relations;

        /// <summary>
        /// Filled from the SHEDULERSCOUNT column by VirtLoad; CreateOrMoveNextGroup builds groups
        /// only when it is above zero.
        /// </summary>
        private int m_ShedulersCount;

        /// <summary>
        /// Cache for CurrentGroup; CreateOrMoveNextGroup clears it before each check so the group
        /// is read again while the row lock is held.
        /// </summary>
        private ReglamentTaskGroup m_CurrentGroup;

        /// <summary>
        /// Task nodes bucketed by a time zone and parameters key, built once by
        /// PrepareGroupItemsInfo; each bucket becomes one task in a new group.
        /// </summary>
        private IDictionary<string, List<RObjectNode>> m_GroupItems;

        #endregion

        #region Конструкторы

        /// <summary>
        ///     Создать новый экземпляр класса
        /// </summary>
        public RTypicalReglamentNew()
		{
		}

        /// <summary>
        ///     Создать новый экземпляр класса
        /// </summary>
        /// <param name="id">Идентификатор информации о форме</param>
        /// <param name="usingMode">Режим использования экземпляра</param>
        public RTypicalReglamentNew(decimal id, ObjectUsingMode usingMode)
			: base(id, usingMode)
		{
		}

        #endregion
		#endregion

		#region IDiagram Members

        /// <summary>
        /// The first read loads nodes and relations from the database through GetItems.
        /// </summary>
        [XmlIgnore]
        public ObservableCollection<IDiagramItem> Items => GetItems();

	    [XmlIgnore]
        public ReadOnlyCollection<IDiagramNode> Nodes => GetNodes();

	    [XmlIgnore]
        public ReadOnlyCollection<IDiagramRelation> Relations => GetRelations();

	    #endregion

        /// <summary>
        /// Falls back to "+00:00" when the provider pool reports no time zone.
        /// </summary>
        [XmlIgnore]
        public static string DBTimeZone => GetDBTimeZone();

	    #region IRightSubject Members

        [XmlIgnore]
        public bool HasRight
		{
			get
			{
				// Stays true when no typical operation is attached; otherwise the operation's own
				// right decides.
				var result = true;
				var oper = TypicalOperation;
				if (oper != null)
					result = oper.HasRight;
				return result;
			}
		}

		#endregion

		#region Открытые свойства

		[RSavedProperty("SHEDULERSCOUNT")]
        [XmlIgnore]
		public int ShedulersCount
		{
			get
			{
				// CheckLoad runs before the field is read, the same call GetStartDate makes before
				// it starts its work.
				CheckLoad();
				return m_ShedulersCount;
			}
			// Set by VirtLoad; the setter raises change notification for bindings.
			internal set
			{
				m_ShedulersCount = value;
				NotifyPropertyChanged(nameof(ShedulersCount));
			}
		}

		#endregion

		#region RTypicalReglament Members

        
		[XmlElement("IsConfirmStart", Order = 7)]
		public bool IsConfirmStart
		{
			// The four Is* flag properties share the single Flags value, each through its own
			// TypicalReglamentFlags member. VirtSave writes Flags as one int, so all four are
			// persisted together.
			get { return BitUtility.BitGet(Flags, TypicalReglamentFlags.ConfirmStart); }
			set
			{
				Flags = BitUtility.SetFlag(Flags, TypicalReglamentFlags.ConfirmStart, value);
				NotifyPropertyChanged(() => IsConfirmStart);
			}
		}

		[XmlElement("IsProhibitSecondStart", Order = 8)]
		public bool IsProhibitSecondStart
		{
			get { return BitUtility.BitGet(Flags, TypicalReglamentFlags.ProhibitSecondStart); }
			set
			{
				Flags = BitUtility.SetFlag(Flags, TypicalReglamentFlags.ProhibitSecondStart, value);
				NotifyPropertyChanged(() => IsProhibitSecondStart);
			}
		}


		[XmlElement("IsAdjustToOperdate", Order = 9)]
		public bool IsAdjustToOperdate
		{
			get { return BitUtility.BitGet(Flags, TypicalReglamentFlags.AdjustToOperdate); }
			set
			{
				Flags = BitUtility.SetFlag(Flags, TypicalReglamentFlags.AdjustToOperdate, value);
				NotifyPropertyChanged(() => IsAdjustToOperdate);
			}
		}

		[XmlElement("IsExecuteProfileWithoutForm", Order = 10)]
		public bool IsExecuteProfileWithoutForm
		{
			get { return BitUtility.BitGet(Flags, TypicalReglamentFlags.ExecuteProfileWithoutForm); }
			set
			{
				Flags = BitUtility.SetFlag(Flags, TypicalReglamentFlags.ExecuteProfileWithoutForm, value);
				NotifyPropertyChanged(() => IsExecuteProfileWithoutForm);
			}
		}

		#endregion

		#region IObject Members

        [XmlIgnore]
        public override bool NeedToSave
		{
			get
			{
				var result = base.NeedToSave;

				// When m_Items is null the diagram was never loaded and holds no edits, so the
				// check skips it and does not start a database load through Items.
				if (!result && m_Items != null)
				{
					result |= Items.Cast<RObject>().Any(item => item.NeedToSave);
				}

				return result;
			}
		}

		#endregion

		#region Открытые методы и свойства

		public ReglamentTaskGroup CurrentGroup
		{
			get { return GetCurrentGroup(); }
		}

		#endregion

		#region Закрытые методы и свойства

		/// <summary>
		///     Возвращает элементы, принадлежащие диаграмме
		/// </summary>
		/// <returns></returns>
		private DiagramItemCollection GetItems()
		{
			// Double-checked locking: the unlocked read avoids locking once the collection exists,
			// and the check is repeated under SyncObject so only one thread loads.
			var result = m_Items;
			if (result == null)
			{
				lock (SyncObject)
				{
					result = m_Items;
					if (result == null)
					{
						result = new DiagramItemCollection();

						// Only a saved instance (non-zero ID) of type TYPTREG reads its diagram
						// from the database; any other instance gets an empty collection.
						if (ID != 0 && TypeID == (long)RObjectStandardTypes.TYPTREG)
						{
							var list = new List<IDiagramItem>();

							using (var provider = REnvironment.Current.SaveProviderPool.GetProvider())
							{
								var nodesService = new RDiagramNodesLoadService(ID, (decimal)TypeID);
								using (var reader = nodesService.GetDataReader(provider))
								{
									while (reader.Read())
									{
										// The P06ROLE column picks the node class: Schedule maps
										// to RGroupNode, Task to RObjectNode and Start to
										// REntryNode.
										var role = (NodeRole)Convert.ToInt32(reader["P06ROLE"]);
										RDiagramNode node = null;
										switch (role)
										{
											case NodeRole.Schedule:
												node = new RGroupNode();
												break;

											case NodeRole.Task:
												node = new RObjectNode();
												break;

											case NodeRole.Start:
												node = new REntryNode();
												break;
										}
										node.Load(reader);
										node.Diagram = this;

										list.Add(node);
										result.Add(node);
									}
								}

								// Relations are read after all nodes so that FindNode can resolve
								// the source and sink IDs against nodes already in the collection.
								var relationService = new RDiagramRelationsLoadService(ID, (decimal)TypeID);
								using (var relReader = relationService.GetDataReader(provider))
								{
									while (relReader.Read())
									{
										var relation = new RReglamentDiagramTransition();
										relation.Load(relReader);
										relation.Diagram = this;
										relation.Source = result.FindNode(relation.SourceApplicationNodeID);
										relation.Sink = result.FindNode(relation.SinkApplicationNodeID);
										result.Add(relation);
									}
								}
							}
						}

						// m_Items is assigned only after the collection is filled, so a thread
						// that passes the unlocked check sees a complete collection.
						m_Items = result;
						m_Items.CollectionChanged += Items_CollectionChanged;
					}
				}
			}
			return result;
		}

		/// <summary>
		///     Возвращает доступные для просмотра узлы, принадлежащие диаграмме
		/// </summary>
		/// <returns></returns>
		private ReadOnlyCollection<IDiagramNode> GetNodes()
		{
			// Items of any other kind and nodes marked Deleted are left out; the result is cached
			// until OnRefresh.
			var result = m_Nodes;
			if (result == null)
			{
				var list = new List<IDiagramNode>();
				foreach (var item in Items)
				{
					var node = item as IDiagramNode;
					if (node != null && !node.Deleted)
						list.Add(node);
				}
				result = new ReadOnlyCollection<IDiagramNode>(list);
				m_Nodes = result;
			}
			return result;
		}

		/// <summary>
		///     Возвращает доступные для просмотра отношения, принадлежащие диаграмме
		/// </summary>
		/// <returns></returns>
		private ReadOnlyCollection<IDiagramRelation> GetRelations()
		{
			// Same filtering and caching as GetNodes, applied to relations.
			var result = m_Relations;
			if (result == null)
			{
				var list = new List<IDiagramRelation>();
				foreach (var item in Items)
				{
					var relation = item as IDiagramRelation;
					if (relation != null && !relation.Deleted)
						list.Add(relation);
				}
				result = new ReadOnlyCollection<IDiagramRelation>(list);
				m_Relations = result;
			}
			return result;
		}

		private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
		}

		#region Исполнение регламентов

		/// <summary>
		///     Получить ближайущую по времени дату запуска объектов типового регламента
		/// </summary>
		/// <param name="originDate">Момент времени, начиная с которого нужно получить дату</param>
		/// <param name="firstTry">Первый запуск объектов типового регламента</param>
		/// <param name="cutoffFromDate">Начальная дата отсечки по времени</param>
		/// <param name="cutoffToDate">Конечная дата отсечки по времени</param>
		/// <returns>Ближайшая по времени запуска</returns>
		public DateTime GetStartDate(DateTime originDate, bool firstTry, out DateTime cutoffFromDate, out DateTime cutoffToDate)
		{
			// The out parameters receive the date range that the next-group-date service computes
			// starting from originDate.
			CheckLoad();

			cutoffFromDate = DateTime.MaxValue;
			cutoffToDate = DateTime.MaxValue;
			var result = DateTime.MaxValue;

			// This call runs Execute without a provider, unlike CreateGroup, which runs the same
			// service with its open provider.
			var servive = new RTypicalReglamentGetNextGroupDateService(this, originDate);
			servive.Execute();
			cutoffFromDate = servive.ResultDateFrom;
			cutoffToDate = servive.ResultDateTo;

			return result;
		}

		#endregion

		#region Закрытые методы и члены

		private static string GetDBTimeZone()
		{
			var result = REnvironment.Current.SaveProviderPool.TimeZone;
			if (string.IsNullOrEmpty(result))
				result = "+00:00";
			return result;
		}

		#endregion

		#endregion

		#region RBaseTypicalReglament Members

		protected override void Initialize()
		{
			// The type and an empty application state are set after base initialisation, so a new
			// instance starts as TYPTREG.
			base.Initialize();

			SetTypeID(RObjectStandardTypes.TYPTREG);
			ApplicationStateID = (int) RApplicationStateCodes.Empty;
		}

		protected override void VirtDelete(IRSaveProvider provider)
		{
			// The reglament's own delete service runs before base.VirtDelete.
			var service = new RTypicalReglamentDeleteService(this);
			service.Execute(provider);

			base.VirtDelete(provider);
		}

		protected override void VirtSave(IRSaveProvider provider)
		{
			RTypicalReglamentInsertService service = null;

			// The header row is written only when the object is new or changed. A new object with
			// ID 0 first gets an ID from the next-ID service, so the insert always has a key.
			if (New || Changed)
			{
				if (New)
				{
					if (ID == 0)
					{
						var getIdService = new RTypicalReglamentGetNextIDService();
						getIdService.Execute(provider);
						ID = getIdService.TypicalReglamentID;
					}

					service = new RTypicalReglamentInsertService(this);
				}
				else
					service = new RTypicalReglamentUpdateService(this);

				// Insert and update take the same values, so one block fills whichever service was
				// chosen.
				service.TypicalOperationID = (decimal)TypicalOperationID;
				service.Flags = (int)Flags;
				service.Name = Name;
				service.RepeatPeriod = (int)RepeatPeriod;
                service.ReglamentType = 1;
				service.SerializedParameters = SerializedParameters;
				service.ApplicationStateID = (int)ApplicationStateID;
				service.Condition = Condition.Trim();

				service.Execute(provider);
			}

			// The order matters. Deleted relations go first, then deleted nodes, then live nodes
			// are saved, then live relations. This removes relations before the nodes they point
			// to, and saves nodes before the relations that refer to them.
			if (m_Items != null)
			{
				foreach (var rObj in from i in Items where i is RDiagramRelation let rObj = (RObject) i where rObj.Deleted select rObj)
				{
					rObj.Delete(provider);
				}

				foreach (var rObj in from i in Items where i is RDiagramNode let rObj = (RObject) i where rObj.Deleted select rObj)
				{
					rObj.Delete(provider);
				}

				foreach (var rObj in from i in Items let rNode = i as RDiagramNode where rNode != null select rNode)
				{
					// Diagram is set again before each save so that every item refers to this
					// instance.
					rObj.Diagram = this;

					if (!rObj.Deleted)
						rObj.Save(provider);
				}

				foreach (var rObj in from i in Items let rRel = i as RDiagramRelation where rRel != null select rRel)
				{
					rObj.Diagram = this;

					if (!rObj.Deleted)
						rObj.Save(provider);
				}

			}

		}

		protected override void VirtLoad(IRSaveProvider provider)
		{
			// Reads at most one row; when the row is missing, no fields are changed.
			var service = new RTypicalReglamentLoadService((long)ID);
			using (var reader = service.GetDataReader(provider))
			{
				if (reader.Read())
				{
					Load(reader);
				}
			}
		}

		protected override void VirtLoad(IDataRecord reader)
		{
			// T16PFID and T16OBTP set the ID and type through the setters. TypicalOperationID
			// changes only when T16TYPE equals TypicalAction; otherwise it keeps its previous
			// value.
			var tmp = reader["T16PFID"];
			SetID(Convert.ToDecimal(tmp));
			tmp = reader["T16OBTP"];
			SetTypeID(Convert.ToInt64(tmp));
			Name = Convert.ToString(reader["T16NAME"]);
			tmp = reader["T16TYPE"];
			var type = Convert.ToInt32(tmp);
			tmp = reader["T16OPTP"];
			if (type == (int)RNodeDecorationType.TypicalAction)
			{
				TypicalOperationID = tmp == DBNull.Value ? 0 : Convert.ToInt64(tmp);
			}
			Flags = (TypicalReglamentFlags)Convert.ToInt32(reader["T16FLAG"]);
			tmp = reader["T16REPT"];
			// DBNull values become 0 or an empty string. For T16COND, Convert.ToString of DBNull
			// also gives an empty string, so VirtSave can call Trim on Condition.
			RepeatPeriod = tmp == DBNull.Value ? 0 : Convert.ToInt32(tmp);
			tmp = reader["T16SCDE"];
			ApplicationStateID = tmp == DBNull.Value ? 0 : Convert.ToInt32(tmp);
			tmp = reader["T16SQLQ"];
			SerializedParameters = tmp == DBNull.Value ? string.Empty : Convert.ToString(tmp);
			tmp = reader["T16COND"];
			Condition = Convert.ToString(tmp);
			// The internal setter is used here, so loading also raises change notification.
			ShedulersCount = Convert.ToInt32(reader["SHEDULERSCOUNT"]);

			if (IsEditMode)
				SavedPropColl.SetDinProp(this);
		}

		protected override void OnRefresh()
		{
			// Every cache is cleared so that the next access reloads the diagram, node and
			// relation views, group buckets and current group from the database.
			m_GroupItems = null;
			m_CurrentGroup = null;
			m_Items = null;
			m_Nodes = null;
			m_Relations = null;

			base.OnRefresh();
		}
	
		private ReglamentTaskGroup GetCurrentGroup()
		{
			// The result is cached only when the service returns a group ID above zero. Otherwise
			// null is returned, and the next call asks the database again.
			var result = m_CurrentGroup;
			if (result == null)
			{
				lock (SyncObject)
				{
					result = m_CurrentGroup;
					if (result == null)
					{
						var service = new RTypicalReglamentGetCurrentGroupIDService();
						service.TypicalReglamentID = ID;
						service.Execute();
						if (service.ReglamentGroupID > 0)
						{
							result = new ReglamentTaskGroup(service.ReglamentGroupID);
							m_CurrentGroup = result;
						}
					}
				}
			}
			return result;
		}

		#endregion

		public void CreateOrMoveNextGroup()
		{
			// Allows up to 100 attempts. Each attempt opens a provider and a transaction and tries
			// to lock the reglament row. The loop ends at the first attempt that gets the lock and
			// commits; a failed lock or an exception leads straight to the next attempt.
			var cnt = 100;
			var retryExec = true;
			PutDebugMessage($"Обработка типового регламента '{Name}'");
			while (cnt > 0 && retryExec)
			{
				cnt--;
				using (var provider = REnvironment.Current.SaveProviderPool.GetProvider())
				{
					// Locking the provider object serialises any other code in this process that
					// locks the same provider around its transaction.
					lock (provider)
					{
						provider.BeginTransaction(null);
						try
						{
							var lockService = new RTypicalReglamentLockService(this);
							lockService.Execute(provider);

							if (lockService.IsLocked)
							{
								PutDebugMessage($"Типовой регламент '{Name}' монопольно захвачен");

								// No scheduler means no group is built, and only a warning is
								// written.
								if (ShedulersCount > 0)
								{
									// Clearing the cache makes CurrentGroup read the group state
									// again while this transaction holds the lock.
									m_CurrentGroup = null;
									var currentGroup = CurrentGroup;
									// A new group is built only when there is no current group or
									// the current one is Finished; an unfinished group is only
									// logged.
									if (currentGroup == null || currentGroup.State == ReglamentTaskGroupState.Finished)
									{

										if (currentGroup == null)
										{
											PutDebugMessage($"Для типового регламента '{Name}' не найдена текущая группа регламентов");
										}
										else
										{
											PutDebugMessage($"Для типового регламента '{Name}' найдена исполненная группа регламентов");
											REnvironment.Current.Protocol.PutDebugMessage("\tID = " + currentGroup.ID);
											REnvironment.Current.Protocol.PutDebugMessage("\tСостояние = " + currentGroup.State);
											REnvironment.Current.Protocol.PutDebugMessage("\tНачальное время = " + currentGroup.CutoffFromDate);
											REnvironment.Current.Protocol.PutDebugMessage("\tКонечное время = " + currentGroup.CutoffToDate);
											REnvironment.Current.Protocol.PutDebugMessage("\tСостав группы:");
											foreach (var task in currentGroup.Items)
											{
												REnvironment.Current.Protocol.PutDebugMessage("\t\tID = " + task.ID);
												REnvironment.Current.Protocol.PutDebugMessage("\t\tСостояние = " + task.State);
												REnvironment.Current.Protocol.PutDebugMessage("\t\tПланируемое время запуска = " + task.StartDate_Plan);
												REnvironment.Current.Protocol.PutDebugMessage("\t\tРеальное время запуска = " + task.StartDate_Fact);
											}
										}


										PutDebugMessage($"Для типового регламента '{Name}' создаем новую группу регламентов");
										// CreateGroup returns null when no buckets exist; then
										// nothing is saved and the previous group, if any, stays
										// current.
										var newGroup = CreateGroup(currentGroup);
										
										if (newGroup != null)
										{
											// The old group is unmarked before the new one is
											// marked current. Both saves use this provider's
											// transaction, so they are committed or rolled back
											// together.
											if (currentGroup != null)
											{
												currentGroup.IsCurrent = false;
												currentGroup.Save(provider);
											}

											newGroup.IsCurrent = true;
											newGroup.Save(provider);

											PutDebugMessage($"Для типового регламента '{Name}' создана новая группа регламентов");
											REnvironment.Current.Protocol.PutDebugMessage("\tID = " + newGroup.ID);
											REnvironment.Current.Protocol.PutDebugMessage("\tСостояние = " + newGroup.State);
											REnvironment.Current.Protocol.PutDebugMessage("\tНачальное время = " + newGroup.CutoffFromDate);
											REnvironment.Current.Protocol.PutDebugMessage("\tКонечное время = " + newGroup.CutoffToDate);
											REnvironment.Current.Protocol.PutDebugMessage("\tСостав группы:");
											foreach (var task in newGroup.Items)
											{
												REnvironment.Current.Protocol.PutDebugMessage("\t\tID = " + task.ID);
												REnvironment.Current.Protocol.PutDebugMessage("\t\tСостояние = " + task.State);
												REnvironment.Current.Protocol.PutDebugMessage("\t\tПланируемое время запуска = " + task.StartDate_Plan);
												REnvironment.Current.Protocol.PutDebugMessage("\t\tРеальное время запуска = " + task.StartDate_Fact);
											}
										}
									}
									else
									{
										PutDebugMessage("Найдена неисполненная группа регламентов");
										REnvironment.Current.Protocol.PutDebugMessage("\tID = " + currentGroup.ID);
										REnvironment.Current.Protocol.PutDebugMessage("\tСостояние = " + currentGroup.State);
										REnvironment.Current.Protocol.PutDebugMessage("\tНачальное время = " + currentGroup.CutoffFromDate);
										REnvironment.Current.Protocol.PutDebugMessage("\tКонечное время = " + currentGroup.CutoffToDate);
										REnvironment.Current.Protocol.PutDebugMessage("\tСостав группы:");
										foreach (var task in currentGroup.Items)
										{
											REnvironment.Current.Protocol.PutDebugMessage("\t\tID = " + task.ID);
											REnvironment.Current.Protocol.PutDebugMessage("\t\tСостояние = " + task.State);
											REnvironment.Current.Protocol.PutDebugMessage("\t\tПланируемое время запуска = " + task.StartDate_Plan);
											REnvironment.Current.Protocol.PutDebugMessage("\t\tРеальное время запуска = " + task.StartDate_Fact);
										}
									}
								}
								else
								{
									REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.Warning, $"Для типового регламента '{Name}' не настроено расписание запуска");
								}

							}
							else
							{
								PutDebugMessage($"Не удалось захватить типовой регламент '{Name}'");
							}
							// The commit runs even when the lock was not taken. Example: if the
							// lock is never obtained, the loop commits 100 empty transactions and
							// then stops.
							provider.Commit();
							if (lockService.IsLocked)
								retryExec = false;

						}
						catch (Exception ex)
						{
							// After a rollback the exception is logged, and the loop goes on with
							// the next attempt while any remain.
							provider.Rollback();
							REnvironment.Current.Protocol.PutExceptionMessage(ex);
							PutDebugMessage($"Ошибка при обработке типового регламента '{Name}': {ex.Message}");
						}
					}

				}
			}
			PutDebugMessage($"Завершение обработки типового регламента '{Name}'");
		}

		private void PutDebugMessage(string message)
		{
			// Messages are written, with a fixed prefix, only when the protocol is in debug mode.
			if (REnvironment.Current.Protocol.DebugMode)
				REnvironment.Current.Protocol.PutDebugMessage($"Исполнение регламентных операций: {message}");
		}

		private void PrepareGroupItemsInfo()
		{
			// Double-checked build: the unlocked test skips locking once buckets exist, and the
			// test is repeated under SyncObject.
			if (m_GroupItems == null)
			{
				lock (SyncObject)
				{
					var result = m_GroupItems;
					if (result == null)
					{
						result = new Dictionary<string, List<RObjectNode>>();
						// Only RObjectNode items not marked Deleted are bucketed. If Nodes has
						// entries but none are RObjectNode, the dictionary stays empty and
						// CreateGroup returns null.
						if (Nodes.Count > 0)
						{
							foreach (var item in Nodes)
							{
								var node = item as RObjectNode;
								if (node != null && !node.Deleted)
								{
									// Example: nodes with time zone "+03:00" and parameters "P"
									// share the key "TimeZone:+03:00,Parameters:P", so they end up
									// in one list and become one task.
									var key = $"TimeZone:{node.CalculatedTimeZone},Parameters:{node.CalculatedSerializedParameters}";
									List<RObjectNode> nodes;
									if (!result.TryGetValue(key, out nodes))
									{
										nodes = new List<RObjectNode>();
										result.Add(key, nodes);
									}
									nodes.Add(node);
								}
							}
						}
						else
						{
                            // Идентификация регламентов без объектов.
                            var key = "Без объектов";
							// With no nodes at all, one empty bucket is added, so the group still
							// gets a single task with no objects.
							var nodes = new List<RObjectNode>();
                            result.Add(key, nodes);
						}
						m_GroupItems = result;
					}
				}
			}
		}

		private ReglamentTaskGroup CreateGroup(ReglamentTaskGroup previousGroup)
		{
			// isNew becomes true only when there is no previous group and the start point comes
			// from the server clock.
			bool isNew = false;

			ReglamentTaskGroup result = null;
			PrepareGroupItemsInfo();
			// An empty dictionary skips all work and returns null.
			if (m_GroupItems.Count > 0)
			{
				using (var provider = REnvironment.Current.SaveProviderPool.GetProvider())
				{
					DateTime cutoffFromDate;
					DateTime cutoffToDate;

					// The new range starts from the previous group's CutoffFromDate; without a
					// previous group it starts from the server's current date.
					if (previousGroup != null)
						cutoffFromDate = previousGroup.CutoffFromDate;
					else
					{
						var getDateService = new GetSysDateTimeService();
						getDateService.Execute(provider);
						cutoffFromDate = getDateService.ServerDate;
						isNew = true;
					}

					// The group is created in the Ready state and saved later by the caller inside
					// its transaction.
					result = new ReglamentTaskGroup(this);
					result.State = ReglamentTaskGroupState.Ready;

					// Templates of type TYPTREG take both cutoff dates from the service. For other
					// types, GetStartDate supplies the end date and also the
					// start date through its out parameter.
					if ((RObjectStandardTypes)TypeID == RObjectStandardTypes.TYPTREG)
					{
						var getDateService = new RTypicalReglamentGetNextGroupDateService(this, cutoffFromDate);
						getDateService.Execute(provider);
						result.CutoffFromDate = getDateService.ResultDateFrom;
						result.CutoffToDate = getDateService.ResultDateTo;
					}
					else
					{
						// GetStartDate overwrites cutoffFromDate and cutoffToDate through its out
						// parameters; both group dates are taken from these values.
						var startDate = GetStartDate(cutoffFromDate, isNew, out cutoffFromDate, out cutoffToDate);
						result.CutoffFromDate = cutoffFromDate;
						result.CutoffToDate = cutoffToDate;
					}

					// Each bucket produces one new Ready task for this reglament.
					foreach (var nodes in m_GroupItems.Values)
					{
						var local = true;
						var task = new ReglamentTask();
						task.TypicalReglamentID = (long) ID;
						task.New = true;
						task.State = ReglamentTaskState.Ready;
						if (nodes.Count > 0)
						{
							foreach (var node in nodes)
							{
								if (local)
								{
									// All nodes in a bucket share the time zone in the key, so
									// converting CutoffFromDate for the first node sets the
									// planned start for the whole task.
									var getLocalDate = new GetLocalDateTimeService(result.CutoffFromDate, node.CalculatedTimeZone);
									getLocalDate.Execute(provider);
									task.StartDate_Plan = getLocalDate.LocalDate;
									local = false;
								}
								// Each node adds its Department to the task's objects.
								task.Objects.Add(node.Department);
							}
						}
						else
						{
							// A bucket with no nodes has no time zone, so the group's
							// CutoffFromDate is used as is.
							task.StartDate_Plan = result.CutoffFromDate;
                        }
						result.Items.Add(task);
					}
				}
			}
			return result;
		}
	}
}
