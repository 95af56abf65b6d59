using System.Collections.Generic;

namespace QUARATOR.FinancialMonitoring.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Аргументы события изменения локального словаря 
    /// </summary>
    public class LocalVocabularyChangedEventArgs : System.EventArgs
    {
        /// <summary>
        /// Keeps the caller's list reference; it is not copied.
        /// </summary>
        private IList<string> m_newVocabulary;

        /// <summary>
        /// Конструктор, созаёт аргументы для события
        /// </summary>
        /// <param name="newVocabulary">Новый локальный словарь</param>
        public LocalVocabularyChangedEventArgs(IList<string> newVocabulary)
        {
            this.m_newVocabulary = newVocabulary;
        }

        /// <summary>
        /// Возвращает новый обновлённый локальный словарь
        /// </summary>
        public IList<string> NewVocabulary
        {
            get { return this.m_newVocabulary; }
        }
    }
}
