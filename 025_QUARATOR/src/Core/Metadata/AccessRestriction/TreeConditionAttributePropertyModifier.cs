namespace QUARATOR.Core.Metadata.AccessRestriction
{
  #region Using Directives

  using System;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.ComponentModel;
  using System.Diagnostics.CodeAnalysis;
  using System.Linq;
  using System.Xml;

  using QUARATOR.Business.Core;
  using QUARATOR.Business.Core.AdditionalInfo;
  using QUARATOR.Business.TypeManager;
  using QUARATOR.Common;
  using QUARATOR.Core.OperationEngine;
  using QUARATOR.Core.ScriptEngine;
  using QUARATOR.Protocol.Core;
  using QUARATOR.TypeManager;
  using QUARATOR.Unity.Core;

  #endregion

  /// <summary>
  /// Обеспечивает расширение функциональности атрибута атрибута, для динамического управления режимом видимости
  /// атрибута в пользовательском интерфейсе в зависимости от условий. 
  /// </summary>
  /// <remarks>
  /// Может быть связан с деревом проверки условий, если оно не используется в других сценариях. В этом случаем
  /// выполнение видимости будет осуществляться с помощью провайдера дерева проверки условий.
  /// 
  /// Если связано дерево проверки условий, то при выполнении расчета будут загружены связанные переменные и 
  /// объекты.
  /// </remarks>
  [SuppressMessage("Microsoft.ReadabilityNamingRules", "SA1310:FieldNamesMustNotContainUnderscore", Justification = "В соответствии с соглашениями проекта.")]
  internal class TreeConditionAttributePropertyModifier : AttributePropertyModifier, IConditionBuilderDataProvider
  {
    #region Поля

    /// <summary>
    /// Содержит поставщика данных для построения дерева условий.
    /// </summary>
    private IConditionBuilderDataProvider m_TreeProvider;

    /// <summary>
    /// Содержит дерево проверки условий, определяющее режим видимости атрибута.
    /// </summary>
    private IConditionTree m_ConditionTree;

    /// <summary>
    /// Содержит ID - дерева проверки условий.
    /// </summary>
    private long m_nConditionTreeID;

    /// <summary>
    /// Содержит результат выполнения политики контроля, как разрешенный.
    /// </summary>
    private static AttributePropertyModifierResult g_TrueResult;

    /// <summary>
    /// Содержит результат выполнения политики контроля, как запрещенный.
    /// </summary>
    private static AttributePropertyModifierResult g_FalseResult;

    #endregion

    #region Конструкторы и деструкторы

    /// <summary>
    /// Subscribes to the attribute's PropertyChanged so a new tree can follow the attribute's
    /// IsStandard flag; Detach must be called to drop this subscription, or the attribute keeps
    /// this modifier alive.
    /// </summary>
    internal TreeConditionAttributePropertyModifier(IAttribute attribute)
      : base(attribute)
    {
      if (this.Attribute != null)
      {
        this.Attribute.PropertyChanged += this.Attribute_PropertyChanged;
      }
    }
    #endregion



    #region Методы

    /// <summary>
    /// Returns null, not an empty collection, when no tree is bound, the tree cannot be loaded, or
    /// none of its formula variables match an attribute of the type.
    /// </summary>
    public override IAttributeCollection GetDependsFromAttributes()
    {
      IAttributeCollection dependsFields = null;
      if (this.ConditionTreeID != 0)
      {
        IConditionTree tree = null;
        // A tree id that no longer resolves raises RGeneralException; it is logged and treated as
        // no dependencies instead of failing the whole form.
        try
        {
          tree = this.ConditionTree;
          if (!tree.IsLoaded)
          {
            tree.Load();
          }
        }
        catch (RGeneralException)
        {
          REnvironment.Current.Protocol.PutMessage(
            RProtocolMessageTypes.Error, string.Format("Метаданные: Не найдено дерево проверки с идентификатором {0} для определения видимости атрибута '{1}' в типе метаданных '{2}'"
            , Convert.ToInt64(this.ConditionTreeID)
            , this.Attribute.Name
            , this.Attribute.TypeDeclaration.Name));
          tree = null;
        }
          
        if (tree != null)
        {
          // A HashSet keeps each attribute once, so a variable used several times in the formula
          // yields a single dependency.
          HashSet<IAttribute> attributeList = new HashSet<IAttribute>();
          ICollection<string> collection = tree.GetUsingVariableNames(LanguagesOfScript.Formula);

          if (collection != null)
          {
            foreach (string name in collection)
            {
              // Variables are matched by any name of the attribute; unmatched names are logged and
              // skipped, so the tree may later run without that variable.
              IAttribute dependsFromAttribute = this.Attribute.TypeDeclaration.AllAttributes.FindByAnyName(name);
              if (dependsFromAttribute == null)
              {
                REnvironment.Current.Protocol.PutMessage(
                  RProtocolMessageTypes.Error, 
                  string.Format("Метаданные: В определении видимости атрибута '{0}' используется атрибут '{1}', который не найден среди атрибутов типа '{2}'"
                  , this.Attribute.Name
                  , name
                  , this.Attribute.TypeDeclaration.Name));
              }
              else
              {
                attributeList.Add(dependsFromAttribute);  
              }
            }
          }

          if (attributeList.Count > 0)
          {
            dependsFields = new RFieldCollection(attributeList);  
          }
        }
      }

      return dependsFields;
    }

    /// <summary>
    /// Вычисляет текущее значение видимости/невидомости поля.
    /// </summary>
    /// <param name="obj">Объект, для которого вычисляется в настоящий момент значение видимости/невидомости поля.</param>
    /// <param name="context">
    /// Значение контекста, для которого выполняется вычисление политики контроля. 
    /// Конкретный тип данных параметра определен конкретной реализацией политики контроля.
    /// </param>
    /// <param name="contextValue">
    /// Будет установлен объект класса, представляющего значение атрибута, если в качестве параметра <paramref name="obj"/> 
    /// был передан также объект класса, представляющего значение атрибута; иначе, если в качестве параметра <paramref name="obj"/> 
    /// был передан объект базового уровня, <paramref name="contextValue"/> будет равен null.
    /// </param>
    /// <returns>True - если для параметра obj необходимо показывать; False необходимо скрывать.</returns>
    protected  override bool GetVisibilityResult(IObjectReference obj, object context, IAttributeValue contextValue)
    {
      // Visibility defaults to shown: an absent or empty tree, a null result set, or an unexpected
      // first result all leave the attribute visible.
      bool visibilityResult = true;

      IConditionTree tree = this.ConditionTree;
      if (tree != null 
       && !tree.IsEmpty)
      {
        List<INamedValue> variableValues = new List<INamedValue>();
        // The tree's variables are filled from the current values of the attributes it depends on,
        // taken from the nearest value holder for obj or contextValue.
        IAttributeCollection dependsFields = this.GetDependsFromAttributes();

        if (dependsFields != null)
        {
          foreach (IAttribute attr in dependsFields)
          {
            IAttributeValue attrValue = RField.GetNearestAttributeValueFor(obj, contextValue, attr);
            if (attrValue.Attribute.IsHasCSharpPropertyRealization)
            {
            }
            else if (attrValue.Attribute.IsHasDopInfoRealization || attrValue.Attribute.IsHasTableFieldRealization)
            {
              var dopInfoVal = (AttributeUserValue)attrValue;
              var needToSave = dopInfoVal.NeedToSave;
            }

            object value = attrValue.Value;
            // List-valued attributes are passed to the tree as their serialized form rather than
            // as the list object.
            if (attrValue is IAttributeListValue)
            {
              value = (attrValue as AttributeValue).SerializedValue;
            }

            INamedValue variableValue = new AttributeNamedValue(attr, value, attr.Name);
            variableValues.Add(variableValue);
          }
        }

        using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
        {
          ICollection<IBDObjectReference> resultSet = tree.Execute(provider, variableValues);
          if (resultSet != null)
          {
            // Only the first returned object decides: its ID is compared with the fixed "Yes" (1)
            // and "No" (2) results, and any other first object stops the scan with the default
            // kept.
            foreach (IBDObjectReference res in resultSet)
            {
              if (res.ID == TrueResult.ID)
              {
                visibilityResult = true;
                break;
              }
              else if (res.ID == FalseResult.ID)
              {
                visibilityResult = false;
                break;
              }
              else
              {
                break;
              }
            }
          }
        }
      }

      return visibilityResult;
    }

    /// <summary>
    /// Когда переопределено в базовом классе, создает и возвращает копию объекта modifier.
    /// </summary>
    /// <param name="dest">Объект, для которого создается копия todifier.</param>
    /// <returns>Копия объекта.</returns>
    protected override AttributePropertyModifier VirtCreateInheritedCopyFor(RMetadataObject dest)
    {
      TreeConditionAttributePropertyModifier result = (TreeConditionAttributePropertyModifier)base.VirtCreateInheritedCopyFor(dest);

      // Only the tree id is copied; the copy loads its own tree lazily through its provider
      // instead of sharing this tree instance.
      result.ConditionTreeID = this.ConditionTreeID;

      return result;
    }

    /// <summary>
    /// Когда переопределено в базовом классе, добавляет xml-описание текущего объекта качестве потомка к указанному родительcкому элементу.
    /// </summary>
    /// <param name="parent">Родительcкий элемент, к которому необходимо добавить xml-описание.</param>
    protected override XmlNode VirtAppendToXML(XmlNode parent)
    {
      XmlDocument doc = parent.OwnerDocument;
      XmlElement newNode = doc.CreateElement(GetType().Name);
      parent.AppendChild(newNode);

      IConditionTree tree = this.ConditionTree;
      // The tree is written as a child element only if one exists or can be created here;
      // otherwise the element stays empty.
      if (tree != null)
      {
        (tree as RBaseObject).AppendToXML(newNode);
      }

      return newNode;
    }

    /// <summary>
    /// Переносит изменения объекта, с которым выполняется объединение.
    /// </summary>
    /// <param name="source">Объект с которым выполняется объединение.</param>
    /// <param name="mode">Режим объединения.</param>
    protected override void VirtMerge(IBaseObject source, MergeMode mode)
    {
      base.VirtMerge(source, mode);

      TreeConditionAttributePropertyModifier tcSource = (TreeConditionAttributePropertyModifier)source;

      // A missing or not-yet-saved local tree is replaced by the source's tree; an existing saved
      // one is cleared when the source has none, or merged otherwise.
      IConditionTree tree = this.GetConditionTree();
      if (tree == null
       || tree.New)
      {
        this.ConditionTree = tcSource.ConditionTree;
      }
      else
      {
        if (tcSource.ConditionTree == null)
        {
          this.ConditionTree = null; 
        }
        else
        {
          (this.m_ConditionTree as RObject).Merge(tcSource.ConditionTree, mode);
        }
      }
    }

    /// <summary>
    /// Когда переопределено в базовом классе, загружает параметры объекта из указанного XML-узла.
    /// </summary>
    /// <param name="node">Xml-узел, из которого необходимо загрузить параметры.</param>
    protected override void VirtLoadFromXML(XmlNode node)
    {
      XmlNode conditionTreeNode = node.SelectSingleNode("ConditionTree");
      // An inline ConditionTree element with text takes precedence over the conditionTreeID
      // attribute.
      if (conditionTreeNode != null && !string.IsNullOrWhiteSpace(conditionTreeNode.InnerText))
      {
        IConditionTree conditionTree = this.ConditionTreeProvider.ConditionTree;
        (conditionTree as RBaseObject).LoadFromXML(conditionTreeNode);
        // The loaded tree is given the fixed Yes/No result objects and the type's domain
        // attributes, so it builds against the same sets as a tree created in the editor.
        conditionTree.AvailableObjects = this.AvailableObjects;
        conditionTree.AvailableVariables = this.AvailableVariables;
        this.m_ConditionTree = conditionTree;
        // The id is set from the loaded tree so IsEmpty and dependency lookup see the modifier as
        // bound.
        this.ConditionTreeID = (long)conditionTree.ID;
        conditionTree.Validate();
      }
      else
      {
        XmlAttribute conditionTreeID = node.Attributes["conditionTreeID"];
        if (conditionTreeID != null)
        {
          this.ConditionTreeID = Convert.ToInt64(conditionTreeID.Value);
          // With only an id, IsLoadedFromXml is cleared so the tree provider loads the tree by
          // that id; a tree read inline gets provider id 0 instead.
          this.IsLoadedFromXml = false;
        }
      }
    }

    /// <summary>
    /// Отключает ссылки на атрибут, для которого вычисляется видимость.
    /// </summary>
    internal void Detach()
    {
      if (this.Attribute != null)
      {
        this.Attribute.PropertyChanged -= this.Attribute_PropertyChanged;
      }
    }

    /// <summary>
    /// Обработчик события PropertyChanged класса атрибута для несвязанного дерева условий, 
    /// который меняет признак стандартности дерева условий.
    /// </summary>
    /// <param name="sender">Объект, создавший событие.</param>
    /// <param name="e">Аргументы события.</param>
    private void Attribute_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // The property name is compared ignoring case; only a tree still unsaved follows IsStandard,
      // a saved tree keeps its own flag.
      if (string.Compare(e.PropertyName, "IsStandard", true) == 0
       && this.m_ConditionTree != null
       && this.m_ConditionTree.New)
      {
        this.m_ConditionTree.IsStandard = this.Attribute.IsStandard;
      }
    }
    #endregion

    #region Свойства

    /// <summary>
    /// Возвращает результат выполнения политики контроля, как разрешенный.
    /// </summary>
    internal static AttributePropertyModifierResult TrueResult
    {
      get
      {
        // Lazy creation without a lock can build two instances under a race; both carry the same
        // ID, and comparisons use only the ID.
        if (g_TrueResult == null)
        {
          // The ID 1 is the one GetVisibilityResult treats as "show".
          g_TrueResult = new AttributePropertyModifierResult(1m, "Да");
        }

        return g_TrueResult;
      }
    }

    /// <summary>
    /// Возвращает результат выполнения политики контроля, как запрещенный.
    /// </summary>
    internal static AttributePropertyModifierResult FalseResult
    {
      get
      {
        if (g_FalseResult == null)
        {
          // The ID 2 is the one GetVisibilityResult treats as "hide".
          g_FalseResult = new AttributePropertyModifierResult(2m, "Нет");
        }

        return g_FalseResult;
      }
    }

    internal long ConditionTreeID
    {
      get
      {
        return this.m_nConditionTreeID;
      }

      private set
      {
        this.m_nConditionTreeID = value;
      }
    }

    /// <summary>
    /// Возвращает или устанавливает дерево проверки условий, определяющее режим видимости атрибута.
    /// </summary>
    public IConditionTree ConditionTree
    {
      get
      {
        return this.GetConditionTree();
      }

      set
      {
        this.m_ConditionTree = value;
        // Setting null also resets the id to 0, which makes IsEmpty report true.
        this.ConditionTreeID = this.m_ConditionTree != null ? (long)this.m_ConditionTree.ID : 0;
        this.NotifyPropertyChanged(() => this.ConditionTree);
      }
    }
    
    /// <summary>
    /// A nonzero id with no tree loaded yet counts as not empty, so the tree is not loaded just to
    /// answer this.
    /// </summary>
    public override bool IsEmpty
    {
      get
      {
        bool isEmpty = true;

        if (this.ConditionTreeID != 0)
        {
          isEmpty = false;
          IConditionTree conditionTree = this.m_ConditionTree;
          if (conditionTree != null)
          {
            isEmpty = conditionTree.IsEmpty;
          }
        }

        return isEmpty;
      }
    }

    /// <summary>
    /// Объект, осуществляющий интерфейс доступа к дереву условий.
    /// </summary>
    /// <returns>Объект доступа к дереву.</returns>
    private IConditionBuilderDataProvider GetTreeProvider()
    {
      // Double-checked locking on SyncObject ensures one provider per modifier when called from
      // several threads.
      IConditionBuilderDataProvider result = this.m_TreeProvider;

      if (result == null)
      {
        lock (this.SyncObject)
        {
          result = this.m_TreeProvider;
          if (result == null)
          {
            // Id 0 asks the provider for a fresh tree; a nonzero id asks it to load that stored
            // tree.
            long id = 0;
            if (!this.IsLoadedFromXml)
            {
              id = this.ConditionTreeID;
            }

            ITreeProvider newTreeProvider = ServiceLocator.Instance.Resolve<ITreeProvider>();
            newTreeProvider.Init(string.Empty, id, this.AvailableVariables, this.AvailableObjects, this.AvailableFunctions, RDomainPull.ObjectDomain, false);

            result = newTreeProvider as IConditionBuilderDataProvider;

            this.m_TreeProvider = result;
          }
        }
      }

      return result;
    }

    /// <summary>
    /// Соединяет с источником тенера условий для определения видимости атрибута,
    /// если оно еще не назначено.
    /// </summary>
    private IConditionBuilderDataProvider ConditionTreeProvider
    {
      get
      {
        return this.GetTreeProvider();
      }
    }

    /// <summary>
    /// Возвращает дерево проверки условий, признак или шаблон видимости атрибута.
    /// </summary>
    /// <returns>Объект дерева проверок условий.</returns>
    private IConditionTree GetConditionTree()
    {
      IConditionTree result = this.m_ConditionTree;

      // Double-checked creation under SyncObject; the result stays null, and is not cached, when
      // no id is set and the modifier is not in edit mode.
      if (result == null)
      {
        lock (this.SyncObject)
        {
          result = this.m_ConditionTree;
          if (result == null)
          {
            IConditionBuilderDataProvider provider = this.ConditionTreeProvider;

            if (provider != null)
            {
              if (this.ConditionTreeID != 0)
              {
                result = provider.ConditionTree;
                // A new modifier marks its tree as new too, so the tree is inserted rather than
                // updated on save.
                if (this.New)
                {
                  result.New = this.New;
                }
              }
              else
              {
                // With no id, a tree is created only in edit mode, as a new tree inheriting the
                // attribute's IsStandard flag.
                if (this.IsEditMode)
                {
                  result = provider.ConditionTree;
                  result.New = true;
                  result.IsStandard = Attribute.IsStandard;
                }
              }

              this.m_ConditionTree = result;
            }
          }
        }
      }

      return result;
    }

    #endregion
    #region Методы RObject

    /// <summary>
    /// Возвращает признак необходимости сохранения дерева проверки условий.
    /// </summary>
    public override bool NeedToSave
    {
      get
      {
        // Only a tree already held counts; a tree never touched is not loaded to decide this.
        return (this.m_ConditionTree == null) ? false : this.m_ConditionTree.NeedToSave;
      }
    }

    /// <summary>
    /// Когда переопределено в базовом классе, осуществляет  сохранение объекта.
    /// </summary>
    /// <param name="pConnection">Ссылка на IConnection.</param>
    protected override void VirtSave(IRSaveProvider pConnection)
    {
      if (this.m_ConditionTree != null)
      {
        RObject condition = (RObject)this.m_ConditionTree;

        // An existing tree is loaded before saving so a save does not overwrite stored content
        // with an unloaded object.
        if (!condition.IsLoaded && !condition.New)
        {
          condition.Load(pConnection);
        }

        // A new attribute forces a new tree, so a copied tree is inserted under the new attribute
        // instead of updating the source's tree.
        if (this.Attribute.New)
        {
          condition.New = true;
        }

        if (condition.New)
        {
          this.m_ConditionTree.IsStandard = this.Attribute.IsStandard;
        }

        // The name is derived from the attribute, e.g. attribute "Sum" with ID 42 gives "Sum.42:
        // Видимость".
        condition.Name = string.Format("{0}.{1}: Видимость", this.Attribute.Name, (long)this.Attribute.ID);
        condition.Save(pConnection);
        // The id is read back after saving because a new tree receives its id only when inserted.
        this.ConditionTreeID = (long)this.m_ConditionTree.ID;
      }
    }

    /// <summary>
    /// Когда переопределено в базовом классе, осуществляет  удаление объекта.
    /// </summary>
    /// <param name="pConnection">Ссылка на IConnection.</param>
    protected override void VirtDelete(IRSaveProvider pConnection)
    {
      if (this.m_ConditionTree != null)
      {
        RObject condition = (RObject)this.m_ConditionTree;
        condition.Delete(pConnection);
      }
    }

    #endregion

    #region Члены IConditionBuilderFieldProvider

    /// <summary>
    /// Возвращает функции для построения условий.
    /// </summary>
    private ICollection<IFunctionDescription> AvailableFunctions
    {
      get
      {
        return null;
      }
    }

    /// <summary>
    /// Возвращает переменные для построения условий из полей типа.
    /// </summary>
    private ICollection<IVariableDescription> AvailableVariables
    {
      get
      {
        // Only attributes with a domain are offered as variables, sorted by name.
        ObservableCollection<IVariableDescription> list = new ObservableCollection<IVariableDescription>();
        IAttributeCollection allAttributes = this.Attribute.TypeDeclaration.AllAttributes;
        foreach (IAttribute attr in allAttributes.OrderBy(p=>p.Name))
        {
          if (attr.IsHasDomain)
          {
            list.Add(attr);
          }
        }
        return list;
      }
    }

    /// <summary>
    /// Возвращает возможные бизнес-объекты результата выполнения условия.
    /// </summary>
    private ICollection<IBDObjectReference> AvailableObjects
    {
      get
      {
        return new List<IBDObjectReference>() { TrueResult, FalseResult };
      }
    }

    IConditionTree IConditionBuilderDataProvider.ConditionTree
    {
      get
      {
        return this.ConditionTree;
      }
    }

    ICollection<IFunctionDescription> IConditionBuilderDataProvider.AvailableFunctions
    {
      get
      {
        ICollection<IFunctionDescription> result = null;
        var provider = this.ConditionTreeProvider;
        if (provider != null)
        {
          result = provider.AvailableFunctions;
        }
        return result;
      }
    }

    ICollection<IVariableDescription> IConditionBuilderDataProvider.AvailableVariables
    {
      get
      {
        ICollection<IVariableDescription> result = null;
        var provider = this.ConditionTreeProvider;
        if (provider != null)
        {
          result = provider.AvailableVariables;
        }
        return result;
      }
    }

    ICollection<IBDObjectReference> IConditionBuilderDataProvider.AvailableObjects
    {
      get 
      {
        ICollection<IBDObjectReference> result = null;
        var provider = this.ConditionTreeProvider;
        if (provider != null)
        {
          result = provider.AvailableObjects;
        }
        return result;
      }
    }

    /// <summary>
    /// Min and max of 1 make the builder require exactly one result object per branch, matching the
    /// single-result check in GetVisibilityResult.
    /// </summary>
    int IConditionBuilderDataProvider.MinObjectCount
    {
      get { return 1; }
    }

    int? IConditionBuilderDataProvider.MaxObjectCount
    {
      get { return 1; }
    }

    #endregion
  }
}
