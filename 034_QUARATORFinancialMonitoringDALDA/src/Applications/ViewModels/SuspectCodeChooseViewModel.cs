using System;
using System.Linq;
using System.Collections.Generic;

using System.ComponentModel;

using System.Windows.Data;

using QUARATOR.ViewModel.Core;
using QUARATOR.Activity.Core;

using QUARATOR.ViewModel.FinancialMonitoring;

using QUARATOR.FinancialMonitoring.Oes;
using QUARATOR.FinancialMonitoring.DALDAVEL.Applications.Activities;


using QUARATOR.Collection;

using QUARATOR.Core;

namespace QUARATOR.FinancialMonitoring.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// ViewModel активности <see cref="SuspectCodeChooseActivity"/>.
    /// </summary>
    public class SuspectCodeChooseViewModel : RBaseEditableViewModel
    {
        private bool m_MultipleSelection;
        private RSuspectCodeBaseViewCollection m_CodeList = new RSuspectCodeBaseViewCollection();
        private bool m_bIsFirstCodeListLoad = true;
        
        /// <summary>
        /// Конструктор класса. Инициализиирует свойства ViewModp на основе переданной ей активности.
        /// </summary>
        /// <param name="activity">Активность, реализующая выбор кода ПП, на основе которой
        /// должна быть построена ViewModel.</param>
        public SuspectCodeChooseViewModel(IActivity activity) : base(activity)
        {
            // The cast requires a SuspectCodeChooseActivity; any other activity type throws
            // InvalidCastException here.
            SuspectCodeChooseActivity codeActivity = (SuspectCodeChooseActivity)activity;
            this.CodeTypeToShow = codeActivity.CodeTypeToShow;
            this.MultipleSelection = codeActivity.MultipleSelection;

            // если задан метод для предоставления списка кодов, то использовать его
            if (codeActivity.CodeListToShow != null)
            {
                this.CodeListToShow = codeActivity.CodeListToShow;
            }

            // если задан список, который уже был выбран ранее, то использовать его
            if (codeActivity.CurrentCodeList != null)
            {
                this.CurrentCodeList = codeActivity.CurrentCodeList;
            }
            else
            {
                // An empty list, not null, keeps Exist, Remove, Contains and Add in CodeList and
                // OnOkCommand from failing when the caller passed no earlier selection.
                this.CurrentCodeList = new List<ISuspectOperationRefCodeBase>();
            }
        }

        /// <summary>
        /// Возвращает или устанавливает признак возможности выбора нескольких вариантов.
        /// </summary>
        public bool MultipleSelection
        {
            get
            {
                return m_MultipleSelection;
            }
            set 
            {
                m_MultipleSelection = value;
                RaisePropertyChanged<bool>(() => MultipleSelection);
            }
        }

        /// <summary>
        /// Возвращает коллекцию кодов ПП для выбора.
        /// </summary>
        public RSuspectCodeBaseViewCollection CodeList
        {
            // The list is built once, on first read; later changes to CodeListToShow,
            // CurrentCodeList or MultipleSelection do not rebuild it.
            get
            {
                // список кодов требуется получить только при первой загрузке,
                // при дальнейшем обращении - возвращать загруженные ранее данные
                if (m_bIsFirstCodeListLoad)
                {
                    IList<SuspectCodeBaseViewModel> lstCode;

                    // заполнить список на основе полученных от вызывающей активности данных
                    if (this.CodeListToShow != null && this.CodeListToShow.Count > 0)
                    {
                        lstCode = this.CodeListToShow
                                .Select<ISuspectOperationRefCodeBase, SuspectCodeBaseViewModel>
                                    (delegate(ISuspectOperationRefCodeBase code) { 
                                        SuspectCodeBaseViewModel codeVM = new SuspectCodeBaseViewModel(code, CurrentCodeList.Exist(code));
                                        if (MultipleSelection == false)
                                        {
                                            // In single selection each item is watched so that
                                            // checking one unchecks the others; in multiple
                                            // selection no handler is attached.
                                            codeVM.PropertyChanged += CodeVM_PropertyChanged;
                                        }
                                        return codeVM; 
                                    })
                                .ToList();
                    }

                    // иначе - подгрузить из справочника
                    else
                    {
                        var lstSuspectOperationCode = SuspectOperationCodesReference.SuspectOperationCodes;
                        var lstUnusualOperationCode = SuspectOperationCodesReference.UnusualOperationCodes;
                        var lstOperationBankCriterias = SuspectOperationCodesReference.SuspectOperationBankCriterias;

                        // All three reference lists are merged; the CodeTypeToShow filter in
                        // FilterAndSort decides which of them are visible.
                        IEnumerable<ISuspectOperationRefCodeBase> lstAllCode =
                            lstSuspectOperationCode.Concat<ISuspectOperationRefCodeBase>(lstUnusualOperationCode).Concat(lstOperationBankCriterias);

                        lstCode = lstAllCode
                                    .Select<ISuspectOperationRefCodeBase, SuspectCodeBaseViewModel>
                                        (delegate(ISuspectOperationRefCodeBase code) { 
                                            SuspectCodeBaseViewModel codeVM = new SuspectCodeBaseViewModel(code, CurrentCodeList.Exist(code));
                                            if (MultipleSelection == false)
                                            {
                                                codeVM.PropertyChanged += CodeVM_PropertyChanged;
                                            }
                                            return codeVM;
                                        })
                                    .ToList();
                    }

                    // создать коллекцию ViewModel, упорядочить и применить фильтр
                    m_CodeList = new RSuspectCodeBaseViewCollection(lstCode);
                    // The flag is cleared before FilterAndSort so that any read of CodeList made
                    // during filtering returns this collection instead of building another.
                    m_bIsFirstCodeListLoad = false;

                    FilterAndSort();
                }

                return m_CodeList;
            }
        }

        /// <summary>
        /// Возвращает интерфейс <see cref="ListCollectionView"/> для коллекции <see cref="CodeList"/>.
        /// </summary>
        private RListCollectionView<SuspectCodeBaseViewModel> GetListCollectionView()
        {
            // The cast assumes WPF's default view for this collection is an RListCollectionView;
            // another view type throws here.
            return (RListCollectionView<SuspectCodeBaseViewModel>)CollectionViewSource.GetDefaultView(m_CodeList);
        }

        /// <summary>
        /// Сортирует и фильтрует коллекцию кодов <see cref="CodeList"/>.
        /// </summary>
        private void FilterAndSort()
        {
            // Only the view is filtered, not m_CodeList; hidden codes of other types stay in the
            // collection and are still visited by OnOkCommand.
            GetListCollectionView().GenericFilter = delegate(SuspectCodeBaseViewModel obj) { return obj.RefCode.CodeType == this.CodeTypeToShow; };
            // This adds a sort description on each call, so it relies on FilterAndSort running
            // only once per collection.
            GetListCollectionView().SortDescriptions.Add(new SortDescription("Code", ListSortDirection.Ascending));
        }

        /// <summary>
        /// Возвращает или устанавливает тип показываемого кода.
        /// </summary>
        public SuspectOperationCodeType CodeTypeToShow { get; set; }
        /// <summary>
        /// Возвращает или устанавливает первоначальный список кодов ПП для отображения.
        /// </summary>
        public IList<ISuspectOperationRefCodeBase> CodeListToShow { get; set; }
        /// <summary>
        /// Возвращает или устанавливает текущий список кодов ПП, выбранный ранее.
        /// </summary>
        public IList<ISuspectOperationRefCodeBase> CurrentCodeList { get; set; }

        /// <summary>
        /// Отписывается от событий изменения свойств кодов и закрывает окно.
        /// </summary>
        protected override void OnClose()
        {
            // Handlers are attached only in single selection, but removing a handler that was
            // never attached does nothing, so every item can be unsubscribed.
            if (m_CodeList != null)
            {
                foreach (SuspectCodeBaseViewModel code in m_CodeList)
                {
                    code.PropertyChanged -= CodeVM_PropertyChanged;
                }                            
            }

            base.OnClose();
        }

        /// <summary>
        /// Выполняет операции, необходимые для закрытия окна с возвращением данных вызывающей активности,
        /// на основе результатов, полученных оператором после нажатия на кнопку "ОК".
        /// </summary>
        protected override void OnOkCommand()
        {
            // The caller's CurrentCodeList is edited in place: unchecked codes are removed and
            // checked ones added once, so the caller sees the new selection through its own list.
            foreach (SuspectCodeBaseViewModel code in this.CodeList)
            {
                if (!code.IsChecked)
                {
                    this.CurrentCodeList.Remove(code.RefCode);
                }
                
                if (code.IsChecked == true && !this.CurrentCodeList.Contains(code.RefCode))
                {
                    this.CurrentCodeList.Add(code.RefCode);
                }
            }

            // выбранные коды уже помещены в текущий список -> возвращаем тип показываемого кода
            IActivityResult result = new RActivityResult(ActivityResultStatus.Succeed, this.CodeTypeToShow);
            this.SetResult(result);        

            // закрыть активность
            base.OnOkCommand();
        }

        /// <summary>
        /// Обрабатывает событие смены значения свойства у объекта <paramref name="sender"/>.
        /// </summary>
        /// <param name="sender">Объект, в котором изменилось свойство.</param>
        /// <param name="e">Аргумент, содержащий информацию об обработчике события в формате <see cref="PropertyChangedEventArgs"/>.</param>
        private void CodeVM_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            SuspectCodeBaseViewModel code = (SuspectCodeBaseViewModel)sender;

            // Only a change to checked reacts; the resulting unchecks raise IsChecked with false
            // and stop here, which keeps the handler from recursing endlessly.
            if ((e.PropertyName == "IsChecked") && (code.IsChecked == true))
            {
                // This loops over all codes, including those hidden by the type filter, so a
                // hidden earlier choice is cleared too.
                foreach (SuspectCodeBaseViewModel curCode in this.CodeList)
                {
                    if (curCode != code)
                    {
                        curCode.IsChecked = false;
                        RaisePropertyChanged<RSuspectCodeBaseViewCollection>(() => this.CodeList);
                    }
                }
            }
        }
    }
}
