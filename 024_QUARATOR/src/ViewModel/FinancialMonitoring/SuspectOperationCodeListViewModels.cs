/*
 * View models for one reference code shown with a check box, plus the collection that holds them.
 * SuspectCodeBaseViewModel exposes the wrapped code's Code, Description, CodeType and IsChapter,
 * and adds a checkable state. The collection supplies an RListCollectionView as its view so that
 * consumers can sort it.
 */
using System.Collections.Generic;
using QUARATOR.Collection;
using QUARATOR.Core;
using QUARATOR.FinancialMonitoring.Oes;

namespace QUARATOR.ViewModel.FinancialMonitoring
{
    public class SuspectCodeBaseViewModel : ObservableObject
    {
        private bool m_bIsChecked;

        private ISuspectOperationRefCodeBase m_RefCode;

        public SuspectCodeBaseViewModel(ISuspectOperationRefCodeBase refCode, bool bIsChecked)
        {
            RefCode = refCode;
            IsChecked = bIsChecked;
        }

        public bool IsChecked
        {
            get { return m_bIsChecked; }
            // Raises PropertyChanged on every assignment, even when the value is unchanged.
            // Listeners that mirror IsChecked into a document rely on that notification.
            set
            {
                m_bIsChecked = value;
                RaisePropertyChanged(() => IsChecked);
            }
        }

        public ISuspectOperationRefCodeBase RefCode
        {
            get { return m_RefCode; }
            // The private setter means the wrapped code is fixed after construction; the
            // pass-through properties read it on every call.
            private set
            {
                m_RefCode = value;
                RaisePropertyChanged(() => RefCode);
            }
        }

        public bool IsChapter
        {
            get { return RefCode.IsChapter; }
        }

        public SuspectOperationCodeType CodeType
        {
            get { return RefCode.CodeType; }
        }

        public string Code
        {
            get { return RefCode.Code; }
        }

        public string Description
        {
            get { return RefCode.Description; }
        }

        /// <summary>
        /// Produces "Code - Description", for example "1001 - text" for code 1001.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} - {1}", Code, Description);
        }
    }


    public class RSuspectCodeBaseViewCollection : ObservableCollectionWithViewFactory<SuspectCodeBaseViewModel>
    {
        public RSuspectCodeBaseViewCollection()
            : base()
        { }

        public RSuspectCodeBaseViewCollection(IList<SuspectCodeBaseViewModel> collection)
            : base(collection)
        { }

        /// <summary>
        /// Makes views of this collection RListCollectionView instances, which is the type
        /// ROperdocSuspectCodeList casts its default views to.
        /// </summary>
        protected override System.ComponentModel.ICollectionView VirtCreateView()
        {
            return new RListCollectionView<SuspectCodeBaseViewModel>(this);
        }
    }
}
