/*
 * Wraps a natural client for binding, together with the identity document to show and a read-only
 * flag. Changes to these raise PropertyChanged. The document is chosen lazily on first read,
 * either by a fixed document type or from the client's active documents. Instances sort by the
 * client's full name.
 */
using System;
using System.Linq;
using QUARATOR.Business.Client;
using QUARATOR.Core;

namespace QUARATOR.Documents.DALDAVEL.Applications.ViewModels
{
    public class ThirdPartyViewModel : ObservableObject, IComparable<ThirdPartyViewModel>, IComparable
    {
        /// <summary>
        /// Zero means no fixed document type.
        /// </summary>
        int m_nDocumentTypeID;
        private INatural m_ThirdParty;
        private INaturalIdentDoc m_SelectedIdentDoc;
        private bool m_bIsReadOnly;

        public ThirdPartyViewModel(INatural client, int nDocumentTypeID, bool bIsReadOnly)
        {
            ThirdParty = client;
            m_nDocumentTypeID = nDocumentTypeID;
            IsReadOnly = bIsReadOnly;
        }

        public INatural ThirdParty
        {
            get { return m_ThirdParty; }
            set
            {
                m_ThirdParty = value;
                RaisePropertyChanged(() => ThirdParty);
            }
        }

        public INaturalIdentDoc SelectedIdentDoc
        {
            get 
            {
                // The lookup runs only while nothing is stored. If no document matches, the value
                // stays null and the lookup repeats on the next read. A document chosen here
                // raises no PropertyChanged.
                if (null == m_SelectedIdentDoc)
                {
                    if (0 != m_nDocumentTypeID)
                        m_SelectedIdentDoc = ThirdParty.IdentDocs.Where(doc => doc.Type.ID == m_nDocumentTypeID).FirstOrDefault();
                    else
                        m_SelectedIdentDoc = ThirdParty.ActiveIdentDocs.FirstOrDefault(); // первый документ из списка документов, действительных на текущий день   
                }
                return m_SelectedIdentDoc; 
            }
            set
            {
                m_SelectedIdentDoc = value;
                RaisePropertyChanged(() => SelectedIdentDoc);
            }
        }

        public bool IsReadOnly
        {
            get { return m_bIsReadOnly; }
            set
            {
                m_bIsReadOnly = value;
                RaisePropertyChanged(() => IsReadOnly);
            }
        }

        public int CompareTo(ThirdPartyViewModel other)
        {
            // A null other sorts first, so this instance compares greater.
            if (null == other) return 1;
            // Uses string.CompareTo, which is culture-sensitive.
            return ThirdParty.FullName.CompareTo(other.ThirdParty.FullName);
        }

        public int CompareTo(object obj)
        {
            // A value that is not a ThirdPartyViewModel becomes null through the as cast, so the
            // result is 1.
            return CompareTo(obj as ThirdPartyViewModel);
        }
    }
}
