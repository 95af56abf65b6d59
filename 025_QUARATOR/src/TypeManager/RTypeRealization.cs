using System;
using System.ComponentModel;
using System.Data;
using System.Linq.Expressions;
using System.Xml.Serialization;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Internal.Service;

namespace QUARATOR.TypeManager
{
    /// <summary>
    /// Сохраняемое свойство "Описание" класса реализации типа
    /// </summary>
    [RSavedClassProperty("P13NAME", "Name")]
    [RSavedProcedure("DUMMY")]
    abstract class RTypeRealization : RMetadataObject, ITypeRealization
    {
        #region поля

        /// <summary>
        /// Базовая реализация
        /// </summary>
        ITypeRealization m_BaseRealization;

        /// <summary>
        /// Флаги
        /// </summary>
        RTypeRealizationFlags m_nFlags;

        /// <summary>
        /// Идентификатор родительской реализации в базе данных
        /// </summary>
        long m_nParentRealizationID;

        /// <summary>
        /// Описание
        /// </summary>
        string m_sDescription;

        #endregion

        #region конструкторы

        /// <summary>
        /// Конструктор класса реализации типа
        /// </summary>
        /// <param name="typeDecl"></param>
        public RTypeRealization(RMetadataType typeDecl, bool editMode)
            : base(typeDecl, editMode)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            _IsLoad = true;
            // A fresh realization starts with no flags and parent ID 0. Until it is loaded or
            // given a parent, it counts as root and not inherited.
            m_nFlags = RTypeRealizationFlags.NoBits;
            m_nParentRealizationID = 0;
        }

        #endregion

        #region свойства RTypeRealization

        /// <summary>
        /// Сохраняемое свойство "Описание"
        /// </summary>
        [RSavedProperty("P13DESC")]
        public string Description
        {
            get
            {
                return m_sDescription;
            }
            set
            {
                // Whitespace-only input is stored as an empty string, so after any set the
                // description is never whitespace. Before the first set it can still be null.
                m_sDescription = String.IsNullOrWhiteSpace(value) ? String.Empty : value;
                NotifyPropertyChanged(() => Description);
            }
        }

        /// <summary>
        /// Флаги
        /// </summary>
        [RSavedProperty("P13FLAG")]
        protected RTypeRealizationFlags Flags
        {
            get
            {
                return m_nFlags;
            }
            set
            {
                m_nFlags = value;
                NotifyPropertyChanged(() => Flags);
            }
        }

        /// <summary>
        /// Сохраняемое свойство "Идентификатор родительского класса"
        /// </summary>
        [RSavedProperty("P13PRID")]
        public long ParentRealizationID
        {
            get
            {
                // A linked parent realization takes priority over the stored ID. The value
                // therefore follows that parent's current ID, and while the parent is unsaved with
                // ID 0 this realization reads as root.
                if (m_BaseRealization != null)
                {
                    return (long)m_BaseRealization.ID;
                }
                return m_nParentRealizationID;
            }
            private set
            {
                m_nParentRealizationID = value;
                NotifyPropertyChanged(() => ParentRealizationID);
            }
        }

        #endregion

        #region методы RTypeRealization

        /// <summary>
        /// Сохранить в базе данных.
        /// </summary>
        /// <param name="RConnection"></param>
        protected override void VirtSave(IRSaveProvider pConnection)
        {
            // Nothing is written for objects that are neither new nor changed. The update service
            // fits the insert-service variable, so it derives from it and takes the same inputs.
            if (this.New || Changed)
            {
                RTypeRealizationInsertService service;
                if (this.New)
                {
                    service = new RTypeRealizationInsertService();
                }
                else
                {
                    service = new RTypeRealizationUpdateService();
                }

                service.ClassRealizationID = this.ID;
                service.ClassID = this.TypeDeclaration.ID;
                service.Description = this.Description;
                // The Standard bit is recomputed from IsStandard before saving. IsStandard is
                // false whenever the owning type is not standard, so in that case the stored bit
                // is cleared.
                RTypeRealizationFlags flags = this.Flags.SetFlag(RTypeRealizationFlags.Standard, IsStandard);
                service.Flags = (int)flags;
                service.ParentClassRealizationID = this.ParentRealizationID;
                service.TableName = this.Name;
                service.TypeID = TypeID;
                // Convert.ToDecimal on a bool gives 1 or 0: 1 when this realization is not merged,
                // 0 when it is.
                service.ForwardToChildren = Convert.ToDecimal(!IsMerged);
                service.Execute(pConnection);

                // The insert service fills ClassRealizationID with the new key. It is copied back
                // so that later saves run as updates and a delete can reach the row.
                if (this.New)
                {
                    this.SetID(service.ClassRealizationID);
                }
            }
        }

        /// <summary>
        /// Удалить из базы данных.
        /// </summary>
        /// <param name="RConnection"></param>
        protected override void VirtDelete(IRSaveProvider pConnection)
        {
            // A new object was never stored, so there is no row to delete.
            if (!this.New)
            {
                RTypeRealizationDeleteService service = new RTypeRealizationDeleteService();

                service.ClassRealizationID = this.ID;
                service.Execute(pConnection);
            }
        }

        /// <summary>
        /// Получить класс, которому принадлежит реализация
        /// </summary>
        /// <returns></returns>
        public IMetadataType TypeDeclaration
        {
            get 
            {
                return OwnedObject as IMetadataType;
            }
        }

        /// <summary>
        /// Наследуется ли данная реализация
        /// </summary>
        [XmlIgnore]
        public bool IsInherited
        {
            get
            {
                return ParentRealizationID != 0;
            }
        }


        #endregion

        # region IRSavedObject Members

        /// <summary>
        /// Является ли объект корневым. Метод используется при сравнении объектов из двух 
        /// баз данных.
        /// </summary>
        [XmlIgnore]
        public override bool IsRoot
        {
            get
            {
                return ParentRealizationID == 0;
            }
        }

        /// <summary>
        /// Создать наследуемую копию
        /// </summary>
        /// <param name="dest">целевой объект</param>
        /// <returns></returns>
        protected override RMetadataObject VirtCreateInheritedCopyFor(RMetadataObject dest)
        {
            RMetadataType rdTypeDest = (RMetadataType)dest;

            RTypeRealization newRTypeRealizationDest = (RTypeRealization)Clone();
            // The copy is marked new with ID 0, so saving inserts a separate row for the
            // destination type instead of updating the source row.
            newRTypeRealizationDest.New = true;
            newRTypeRealizationDest.SetID(0);
            newRTypeRealizationDest.OwnedObject = rdTypeDest;
            // Linking to this realization makes the copy inherited. Its ParentRealizationID is
            // read from this object's ID, which stays 0 until this one is saved.
            newRTypeRealizationDest.ParentRealization = this;
            newRTypeRealizationDest.Name = this.Name;
            newRTypeRealizationDest.Flags = this.Flags;
            newRTypeRealizationDest.Description = this.Description;

            // Adding the copy to the destination's collection is what attaches it to the target
            // type.
            rdTypeDest.Realizations.Add(newRTypeRealizationDest);
            return newRTypeRealizationDest;
        }

        /// <summary>
        /// <b>Слияние</b> с другим объектом. На вход нельзя подать null, <b>или</b> объект 
        /// другого типа.
        /// </summary>
        /// <param name="RSavedObject">объект для слияния</param>
        protected override void VirtMerge(IBaseObject source, MergeMode mode)
        {
            // The base merge runs first. The cast then throws InvalidCastException for a source of
            // another class, and the parent link is not taken from the source.
            base.VirtMerge(source, mode);

            RTypeRealization RTypeRealizationSource = (RTypeRealization)source;
            this.Name = RTypeRealizationSource.Name;
            this.Flags = RTypeRealizationSource.Flags;
            this.Description = RTypeRealizationSource.Description;
        }

        protected override void VirtRestoreReferencesAfterXMLLoading()
        {
            ForceSetParentRealization();
        }

        private void ForceSetParentRealization()
        {
            // The parent is resolved lazily, by looking up ParentRealizationID among the parent
            // type's realizations. If it is not found the field stays null, and the lookup is
            // repeated on the next access.
            if (m_BaseRealization == null && !IsRoot)
            {
                //NOTE: при трансфортировке в M12_TYPE могут быть ссылки из чайлдов на парента и наоборот, 
                //      но поскольку родительская реализация могла еще не загрузиться из XML, 
                //      то попробуем загрузить SavedObject из коллекции сейчас
                IMetadataType parentType = TypeDeclaration.ParentType;
                m_BaseRealization = parentType.Realizations.FindByID(ParentRealizationID);
            }
        }

        /// <summary>
        /// Получить базовую реализацию
        /// </summary>
        public ITypeRealization ParentRealization
        {
            get
            {
                ForceSetParentRealization();
                return m_BaseRealization;
            }
            internal set 
            {
                m_BaseRealization = value;
                NotifyPropertyChanged(() => ParentRealization);
            }
        }

        /// <summary>
        /// Получить самую базовую реализацию для этого объекта.
        /// </summary>
        public ITypeRealization RootRealization
        {
            get
            {
                // Walks up one parent per step until it reaches a realization with parent ID 0.
                // Each step resolves its parent lazily.
                if (IsRoot == false)
                {
                    return ParentRealization.RootRealization;
                }
                else
                {
                    return this;
                }
            }
        }

        /// <summary>
        /// Считать состояние объекта из потока reader.
        /// </summary>
        /// <param name="reader">поток, из которого считываются данные</param>
        protected override void VirtLoad(IDataRecord reader)
        {
            SetID(Convert.ToDecimal(reader["P13TBID"]));
            this.Name = Convert.ToString(reader["P13NAME"]);
            this.Description = Convert.ToString(reader["P13DESC"]);
            this.Flags = (RTypeRealizationFlags)Convert.ToInt32(reader["P13FLAG"]);
            // This goes through the private setter. The loaded value is used only while no parent
            // realization object is linked.
            this.ParentRealizationID = Convert.ToInt64(reader["P13PRID"]);

            SetTypeID(Convert.ToInt64(reader["P13TYPE"]));
            if (IsEditMode)
            {
                SavedPropColl.SetDinProp(this);
            }
        }

        #endregion

        #region методы IStandardable

        /// <summary>
        /// Можно ли менять стандартность: только у корневой реализации
        /// </summary>
        [XmlIgnore]
        public override bool IsStandardEnabled
        {
            get
            {
                bool bEnabled = base.IsStandardEnabled;
                if (bEnabled)
                {
                    // Standardness can be changed only on a root realization; for an inherited one
                    // this is always false.
                    bEnabled = IsRoot;
                }
                return bEnabled;
            }
        }

        /// <summary>
        /// Является ли стандартным тип, которому принадлежит реализация
        /// </summary>
        protected override bool IsStandardOwners
        {
            get
            {
                return ((IDomain)TypeDeclaration).IsStandard;
            }
        }

        /// <summary>
        /// Является ли стандартным. Флаг стандартности может быть в т.ч. установлен в Standard.Design,
        /// также обнуляется при некоторых операциях над классом (слияние, копирование)
        /// </summary>
        [RSavedProperty("IsStandard")]
        public override bool IsStandard
        {
            get
            {
                bool bStandard = IsStandardOwners;
                // The stored Standard bit counts only when the owning type is standard. Otherwise
                // the result is false whatever the bit holds.
                if (bStandard)
                {
                    bStandard = Flags.BitGet(RTypeRealizationFlags.Standard);
                }
                return bStandard;
            }
            set
            {
                // While loading from XML the owner check is skipped, so the stored bit is restored
                // as it is.
                if (!IsLoadedFromXML)
                {
                    //если тип не стандартный, то и реализацию сделать стандартной нельзя
                    if (value && !IsStandardOwners)
                    {
                        throw new InvalidOperationException("Реализация типа не может быть стандартной, если тип нестандартный");
                    }
                }

                Flags = Flags.SetFlag(RTypeRealizationFlags.Standard, value);
                NotifyPropertyChanged(() => IsStandard);
            }
        }

        #endregion

        #region методы RTypeRealization

        public bool IsAutoGenerated
        {
            get
            {
                return Flags.BitGet(RTypeRealizationFlags.AutoGenerated);
            }
        }

        public bool IsInheritParent
        {
            get
            {
                return Flags.BitGet(RTypeRealizationFlags.InheritParent);
            }
            set
            {
                Flags = Flags.SetFlag(RTypeRealizationFlags.InheritParent, value);
                NotifyPropertyChanged(() => IsInheritParent);
            }
        }

        /// <summary>
        /// Выдать следующий идентификатор для реализации
        /// </summary>
        internal static decimal GetNextID(IRSaveProvider pConnection, bool bStandard)
        {
            decimal nTypeCodeD = 0;

            RGetNextClassRealizationIDService service = new RGetNextClassRealizationIDService(bStandard);
            service.Execute(pConnection);
            nTypeCodeD = service.ClassRealizationID;
            return nTypeCodeD;
        }


        public IAttributeCollection Attributes
        {
            //NOTE в WPF кодгене Attributes есть только у классов!
            get { return TypeDeclaration.AllAttributes.SelectByTypeRealization(this); }
        }

        #endregion
    }
}
