/*
 * Wraps one object read from an import document together with its database counterpart and the
 * conflicts found between them. The object to be saved is chosen lazily: the file copy when the
 * two differ or there is no database copy, otherwise the database copy. A conflict solution
 * (Ignore, Reload or Rename) changes the object's ID or name. Every change of ID, name or solution
 * re-runs validation, and a change of solution also clears the cached child state of all objects
 * in BaseList. Subclasses supply the database lookups, uniqueness tests, next ID and name,
 * references and child lists.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using QUARATOR.Business.BankPromoAction;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.TypeManager.Report;
using STypeCode = QUARATOR.Business.TypeManager.TypicalOperationSystemName;

namespace QUARATOR.TypeManager
	{
	/// <summary>
	/// Загруженый из внешнего источка объект.
	/// </summary>
	public abstract class RLoadedObject : RSimpleObject
		{
		protected abstract RObject GetObject(bool from);
		internal abstract bool ExistId(decimal idend);
		internal abstract bool ExistName(string name);
		protected abstract void SetNextIdent();
		protected abstract void SetNextName();
		/// <summary>
		/// Any property change on the current saved object is reported as a possible change of
		/// NeedToSave.
		/// </summary>
		protected virtual void _loadedObject_PropertyChanged(object sender, PropertyChangedEventArgs e)
			{
			NotifyPropertyChanged(() => NeedToSave); 
			}

		public RLoadedObject(LoadedObjectsType typ, decimal initialId,
		                     RLoadList baseList,
		                     List<RConflictMember> conflictMembers,
		                     RObject fileObject)
			{

			_objectType = typ;
			FileObject = fileObject;
			// DiferentWithBase must be known before TestName and TestId run, because they read
			// ObjectName and ObjectID and so fix the lazily chosen LoadedObject.
			foreach (RConflictMember conflictMember in conflictMembers)
				{
				if(!conflictMember.DifOnlyUserAttrr)
					{
					DiferentWithBase = true;
					break;
					}
				}
			InitialID = initialId;
			InitialName = fileObject.Name;
			ConflictList.AddRange(conflictMembers);
			// BaseList is iterated by the checks below. When RLoadList builds an object it is not
			// yet in the list, so the in-file duplicate checks see only objects added before it.
			_baseList = baseList;
			TestName();
			TestId();
			}

		private RLoadList _baseList;

		/// <summary>
		///  Список всех загружаемых объектов
		/// </summary>
		public RLoadList BaseList
			{
			get { return _baseList; }
			}

		private bool _isRoot;

		public bool IsRoot
			{
			get { return _isRoot; }
			internal set { _isRoot = value; }
			}

		public string Comment { get; set; }

		/// <summary>
		/// Список всех вложенных объектов.
		/// </summary>
		private List<RLoadedObject> _chaildLoadedObjects;

		public List<RLoadedObject> ChaildLoadedObjects
			{
			get
				{
				if (_chaildLoadedObjects == null)
					_chaildLoadedObjects = new List<RLoadedObject>();
				return _chaildLoadedObjects;
				}
			}

		/// <summary>
		///  еще не сохранен
		/// </summary>
		private bool? _anyChaildNeedToSave;

		/// <summary>
		/// Recurses through all descendants. The cached value starts false, and once it is true it
		/// stays true on later reads until Reset clears it.
		/// </summary>
		public bool AnyChaildNeedToSave
			{
			get
				{
				if (_anyChaildNeedToSave.HasValue == false)
					_anyChaildNeedToSave = false;
				foreach (var loadedObject in ChaildLoadedObjects)
					{
					if (loadedObject.NeedToSave || loadedObject.AnyChaildNeedToSave)
						{
                        _anyChaildNeedToSave = true;
						break;
						}
					}
				return _anyChaildNeedToSave.Value;
				}
			}


		public bool HaveConflict
			{
			get { return ConflictList.Any(); }
			}

		private bool? _allChaildResolved;

		/// <summary>
		///  Все конфликты во вложенных объектах разрешены
		/// </summary>
		public bool AllChaildResolved
			{
			get
				{
				if (_allChaildResolved.HasValue == false)
					_allChaildResolved = allChaildResolved(this, 0);
				return _allChaildResolved.Value;
				}
			}

		/// <summary>
		/// Depth-first check that every descendant is Resolved. Below 20 levels nothing more is
		/// examined and the branch counts as resolved, which also bounds recursion on cyclic child
		/// links.
		/// </summary>
		private static bool allChaildResolved(RLoadedObject loadedObject, int depth)
			{
			bool childResolved = true;
			if (depth < 20)
				{
				foreach (var childLoadedObject in loadedObject.ChaildLoadedObjects)
					{
					if (childLoadedObject.Resolved &&
						allChaildResolved(childLoadedObject, depth + 1)) continue;
					childResolved = false;
					break;
					}
				}
			return childResolved;
			}

		/// <summary>
		/// An object with nothing to save is resolved, and Ignore always resolves. Reload and
		/// Rename resolve only while Error is empty; with no solution chosen the object is
		/// unresolved.
		/// </summary>
		public bool Resolved
			{
			get
				{
				if (NeedToSave == false)
					return true;
				switch (ConflictSolution)
					{
					case ConflictSolution.Ignore:
						return true;
					case ConflictSolution.Reload:
					case ConflictSolution.Rename:
						if (string.IsNullOrEmpty(Error))
							{
							return true;
							}
						break;
					}
				return false;
				}
			}

		private int _oldState;
		/// <summary>
		/// Состояние объекта до какой то операции
		/// </summary>
		public int OldState
			{
			get { return _oldState; }
			set { _oldState = value; }
			}

		private LoadedObjectsType _objectType;

		public LoadedObjectsType ObjectType
			{
			get { return _objectType; }
			}
	
		/// <summary>
		///  Идентификатор объекта в первоначальной базе, атрибут ID
		/// </summary>
		public decimal InitialID { get; private set; }

		/// <summary>
		///  Идентификатор объекта
		/// </summary>
		public virtual decimal ObjectID
			{
			get { return LoadedObject.ID; }
			internal set
				{
				// The ID is written while New is forced to true, and the previous New flag is
				// restored afterwards. The ID is then revalidated, references are set again except
				// for reports, and ObjectID and Resolved are notified.
				bool lastNew = LoadedObject.New;
				LoadedObject.New = true;
				LoadedObject.ID = value;
				LoadedObject.New = lastNew;

				TestId();

				if (ObjectType != LoadedObjectsType.Report)
					SetReferense();
				RaisePropertyChanged(() => ObjectID);
				RaisePropertyChanged(() => Resolved);
				}
			}

		/// <summary>
		///  Устанавливать Идентификатор объекта вручную
		/// </summary>
		private bool _setIdManual;
		public bool SetIDManual
			{
			get { return _setIdManual; }
			set
				{
				_setIdManual = value;
				// Turning manual mode off puts the initial ID back through the ObjectID setter,
				// with its validation and notifications.
				if (_setIdManual == false)
					ObjectID = InitialID;
				TestId();
				RaisePropertyChanged(() => SetIDManual); 
				}
			}


		public string InitialName { get; private set; }


		public virtual string ObjectName
			{
			get
				{
					if (LoadedObject != null)

						return LoadedObject.Name;
					return null;
				}
			set
				{
				// A new name is checked again against the database and the other loaded objects,
				// and Resolved is notified because it depends on Error.
				LoadedObject.Name = value;
				TestName();
				RaisePropertyChanged(() => ObjectName);
				RaisePropertyChanged(() => Resolved);

				}
			}


		private RObject _baseObject;

		/// <summary>
		///  Объект соответствующий загруженному в базе
		/// </summary>
		public RObject BaseObject
			{
			get
				{
				if (_baseObject == null)
					_baseObject = GetObject(false);
				return _baseObject;
				}
			}

		private RObject _fileObject;

		/// <summary>
		///  Объект загруженый из файла
		/// </summary>
		public RObject FileObject
			{
			get
				{
				if (_fileObject == null)
					_fileObject = GetObject(true);
				return _fileObject;
				}
			set
				{
				_fileObject = value;
				}
			}
		
		/// <summary>
		///  Объект который будет сохранятся
		/// </summary>
		private RObject _loadedObject;
		public RObject LoadedObject
			{
			get
				{
				if (_loadedObject == null)
					{
					// The choice is made on first read and then kept: the file copy if it differs
					// from the database or has no database counterpart, else the database copy.
					if (DiferentWithBase || BaseObject == null)
						{
						setLoadedObject(FileObject);
						}
					else if (BaseObject != null)
						{
						setLoadedObject(BaseObject);
						}
					}

				return _loadedObject;
				}
			set
				{
				 setLoadedObject(value);
				}

			}

		/// <summary>
		/// Moves the PropertyChanged subscription from the old object to the new one, so only
		/// changes of the current object raise NeedToSave.
		/// </summary>
		private void setLoadedObject(RObject rObject)
			{
				if (_loadedObject != null)
				_loadedObject.PropertyChanged -= new PropertyChangedEventHandler(_loadedObject_PropertyChanged);

			_loadedObject = rObject;

			if (_loadedObject != null)
				_loadedObject.PropertyChanged += new PropertyChangedEventHandler(_loadedObject_PropertyChanged);
			}

		public bool NeedToSave
			{
			get { return LoadedObject.IsObjectNeedToSave; }
			}

		public bool OnlyRename
			{
			// True only for a conflict whose type is exactly SameName; a combined type such as
			// SameName | AnotherID does not count.
			get { return existSameName(); }
			}


		private bool _diferentWithBase;
		/// <summary>
		///  отличается от того что в базе
		/// </summary>
		public bool DiferentWithBase
			{
			get { return _diferentWithBase; }
			private set { _diferentWithBase = value; }
			}


		private ObservableCollection<RConflictMember> _conflictList;

		/// <summary>
		///  Список конфликтов
		/// </summary>
		public ObservableCollection<RConflictMember> ConflictList
			{
			get
				{
				if (_conflictList == null)
					_conflictList = new ObservableCollection<RConflictMember>();
				return _conflictList;
				}
			}


		public bool Reload
			{
			get { return ConflictSolution == ConflictSolution.Reload; }
			set
				{
				// Reload, ReName and Ignore share one ConflictSolution. Setting one true selects
				// it, and setting any false selects None even if a different solution was active;
				// ReName = false while Reload is set clears Reload.
				if (value)
					ConflictSolution = ConflictSolution.Reload;
				else
					ConflictSolution = ConflictSolution.None;
				}
			}

		public bool ReName
			{
			get { return ConflictSolution == ConflictSolution.Rename; }
			set
				{
				if (value)
					ConflictSolution = ConflictSolution.Rename;
				else
					ConflictSolution = ConflictSolution.None;
				}
			}

		public bool Ignore
			{
			get { return ConflictSolution == ConflictSolution.Ignore; }
			set
				{

				if (value)
					ConflictSolution = ConflictSolution.Ignore;
				else
					ConflictSolution = ConflictSolution.None;
				}
			}

		private ConflictSolution _conflictSolution;
		public ConflictSolution ConflictSolution
			{
			get { return _conflictSolution; }
			set
				{
				// Order matters: the solution is stored, the identity adjusted, bindings notified,
				// and then resetAll invalidates cached aggregates everywhere.
				_conflictSolution = value;
				ConflictSolutionChanded();
				RaisePropertyChanged(() => ConflictSolution);
				RaisePropertyChanged(() => Ignore);
				RaisePropertyChanged(() => ReName);
				RaisePropertyChanged(() => Reload);
				RaisePropertyChanged(() => Resolved);
				resetAll();
				}
			}

		/// <summary>
		/// Сброс устаревших параметров связанных ветвей
		/// </summary>
		private void resetAll()
			{
			// Cached child states of any object may include this one, so every cache is cleared
			// before the roots announce their aggregate properties again.
			foreach (RLoadedObject loadedObject in BaseList)
				loadedObject.Reset();
			foreach (RLoadedObject rLoadedObject in BaseList.RootObjects)
				rLoadedObject.RefreshAll();
			}

		private void Reset()
			{
			_allChaildResolved = null;
			_anyChaildNeedToSave = null;
			}

		/// <summary>
		/// Оповещение об измнениях связанных ветвей
		/// </summary>
		private void RefreshAll()
			{
			RaisePropertyChanged(() => AllChaildResolved);
            RaisePropertyChanged(() => AnyChaildNeedToSave);
			}
		
		protected virtual void ConflictSolutionChanded()
			{
			// Ignore and Reload put back the initial ID, or a report's initial short name; Rename
			// draws a new ID and then a new name; None changes nothing.
			switch (ConflictSolution)
				{
				case ConflictSolution.Ignore:
					SetInitialIdent();
					break;
				case ConflictSolution.Reload:
					SetInitialIdent();
					break;
				case ConflictSolution.Rename:
					RenameObject();
					break;
				}

			}


		internal abstract void Merge();
		internal abstract void SetReferense();
		internal abstract void ClearReferense();

		internal abstract void SetChaild(List<RLoadedObject> existChaildList);

		internal virtual void TestId()
			{
			// Returns early when called from inside AddError or RemoveError, detected from the
			// current stack trace text, so validation does not re-enter itself.
			if (Environment.StackTrace.Contains("AddError"))
				return;
			if (Environment.StackTrace.Contains("RemoveError"))
				return;

			// "x" marks an ID already present in the database (not raised when Reload is chosen),
			// and "y" an ID shared with another loaded object of the same type. Both are cleared
			// when nothing needs saving.
			if (NeedToSave)
				{
				if (Reload == false && ExistId(ObjectID))
					{
					AddError("ObjectID", "x", true, "В базе есть объект с таким же идентификатором");
					}
				else
					{
					RemoveError("ObjectID", "x");
					}

				bool same = false;
				foreach (var item in BaseList)
					{
					if (item.ObjectType == ObjectType
						&& !item.Equals(this)
						&& item.ObjectID == ObjectID)
						{
						same = true;
						break;
						}
					}

				if (same)
					{
                    AddError("ObjectID", "y", true, "Загружается  объект с таким же идентификатором");
					}
				else
					{
					RemoveError("ObjectID", "y");
					}
				}
			else
				{
				RemoveError("ObjectID", "x");
				RemoveError("ObjectID", "y");
				}
			}

		internal void TestName()
			{

			// Unlike TestId, this runs whether or not the object needs saving; "x" marks a name
			// already taken in the database.
			if (ExistName(ObjectName))
				{
				AddError("ObjectName", "x", true, "В базе есть объект с таким же Именем");
				}
			else
				{
				RemoveError("ObjectName", "x");
				}
			bool same = false;
			foreach (var item in BaseList)
				{
				// Only loaded objects of the same type as this one take part in the "e" name
				// check.
				if (item.ObjectType == ObjectType
					&& item.Equals(this) == false
					&& item.ObjectName == ObjectName)
					{
					same = true;
					break;
					}
				}

			if (same)
				{
				AddError("ObjectName", "e", true, "Загружается  Объект с таким же Именем");
				}
			else
				{
				RemoveError("ObjectName", "e");
				}


			}

		private bool existSameName()
			{
			foreach (RConflictMember conflictMember in ConflictList)
				{
				if (conflictMember.ConflictType == RConflictType.SameName)
					return true;
				}
			return false;
			}

		protected virtual void RenameObject()
			{
			SetNextIdent();
			SetNextName();
			}

		private void SetInitialIdent()
			{
			// Reports are identified by ShortName, so for them the identity reset restores
			// InitialShortName instead of ObjectID.
			if (ObjectType == LoadedObjectsType.Report)
				{
				RLoadedReport report = this as RLoadedReport;
				report.ShortName = report.InitialShortName;
				}
			else
				{
				ObjectID = InitialID;
				}

			}

		public override string ToString()
			{
			// One-line summary of identity and conflict state, including the current error text.
			return String.Format("{0} {1} '{2}' NeedToSave='{3}' {4} Resolved='{5}' err='{6}'",
			                     ObjectType, ObjectID, ObjectName, NeedToSave, ConflictSolution, Resolved, Error);
			}

		/// <summary>
		/// Copies ApplicationStateID from each conflict for which ConflictType.BitGet(same) holds;
		/// when several qualify, the last one in ConflictList wins. Throws when the saved object is
		/// not an RBusinessObject.
		/// </summary>
		internal void MergeApplicationStateId(RConflictType same)
			{

			RBusinessObject loadedBusinessObject = LoadedObject as RBusinessObject;
			if (loadedBusinessObject == null)
				{
				throw new NotImplementedException("nax");
				}

			foreach (var conflict in ConflictList)
				{
				RBusinessObject conflictBusinessObject = conflict.ConflictObject as RBusinessObject;

				if (conflict.ConflictType.BitGet(same))
					{
					loadedBusinessObject.ApplicationStateID = conflictBusinessObject.ApplicationStateID;
					}
				}
			}
		}
	}
