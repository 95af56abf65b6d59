/*
 * Wraps one probate case document in an observable object, so lists can bind to it and are
 * notified when the wrapped document is replaced.
 */
using System.Windows;
using QUARATOR.Business;
using QUARATOR.Business.Activities;
using QUARATOR.Business.Client;
using QUARATOR.Business.Core;
using QUARATOR.Business.Document;
using QUARATOR.Business.Document.Collections;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.TypeManager.Inheritance;
using QUARATOR.Core;
using QUARATOR.Documents.DALDAVEL.Sections.ViewModel;
using QUARATOR.DocumentFlow;
using QUARATOR.View.Core.CalcBinding;

namespace QUARATOR.Documents.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Короткий формат дела о наследств для списков
    /// </summary>
    public class ProbateCaseShortViewModel : ObservableObject
    {
        private RProbateCaseDocument m_ProbateCaseDocument;

        public ProbateCaseShortViewModel(RProbateCaseDocument probateCaseDocument)
        {
            ProbateCaseDocument = probateCaseDocument;
        }

        public RProbateCaseDocument ProbateCaseDocument
        {
            get { return m_ProbateCaseDocument; }
            set
            {
                // Every assignment raises the notification, even for the same document, because no
                // equality check is made; the constructor also goes through this setter.
                m_ProbateCaseDocument = value;
                NotifyPropertyChanged(() => this.ProbateCaseDocument);
            }
        }
    }
}
