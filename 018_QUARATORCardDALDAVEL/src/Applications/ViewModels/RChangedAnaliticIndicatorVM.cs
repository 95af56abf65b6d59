/*
 * Pairs one changed attribute of an analytic indicator with the kind of change, for display in a
 * list of changes. The constructor sets ChangeType and then ChangedAttr through private setters,
 * and each setter raises a property-changed notification through the base class. ChangeTypeName
 * turns the kind into a Russian label for the view. The activity view model creates one instance
 * per changed child attribute when it works out the differences.
 */
namespace QUARATOR.Card.DALDAVEL.Applications.ViewModels
{
    using QUARATOR.Core;
    using QUARATOR.Business.Core;
    using QUARATOR.Business.TypeManager;

    /// <summary>
    /// ViewModel измененного атрибута инфо об аналитическом индикаторе
    /// </summary>
    public class RChangedAnaliticIndicatorVM : Common.RBaseObject
    {
        #region Constructor

        #region RChangedAnaliticIndicatorVM(IAttribute, ChangeType)

        /// <summary>
        /// Создает новый экземпляр
        /// </summary>
        internal RChangedAnaliticIndicatorVM(IAttribute p_objChangedAttribute, RAnaliticIndicatorChangeType p_objChangeType)
        {
            // Assigning through the private setters rather than the fields keeps the notification
            // path the same as for any later change.
            this.ChangeType = p_objChangeType;
            this.ChangedAttr = p_objChangedAttribute;
        }

        #endregion

        #endregion

        #region ChangedAttr

        private IAttribute objChangedAttr;
        /// <summary>
        /// Измененный атрибут
        /// </summary>
        public IAttribute ChangedAttr
        {
            get { return this.objChangedAttr; }
            private set
            {
                this.objChangedAttr = value;
                this.NotifyPropertyChanged(() => this.ChangedAttr);
            }
        }

        #endregion

        #region ChangeType

        private RAnaliticIndicatorChangeType objChangeType;
        /// <summary>
        /// Тип изменения
        /// </summary>
        public RAnaliticIndicatorChangeType ChangeType
        {
            get { return this.objChangeType; }
            private set
            {
                this.objChangeType = value;
                this.NotifyPropertyChanged(() => this.ChangeType);
            }
        }

        #endregion

        #region ChangeTypeName

        /// <summary>
        /// Имя типа изменения
        /// </summary>
        public string ChangeTypeName
        {
            get
            {
                // Add maps to "Добавление" and Delete to "Удаление". Every other value, including
                // Modify, falls through to "Изменение".
                if(this.ChangeType == RAnaliticIndicatorChangeType.Add)
                    return "Добавление";
                else if (this.ChangeType == RAnaliticIndicatorChangeType.Delete)
                    return "Удаление";
                else return "Изменение";
            }
        }

        #endregion
    }
}
