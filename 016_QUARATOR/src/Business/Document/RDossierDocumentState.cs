using QUARATOR.ViewModel.Core;

namespace QUARATOR.Business.Document
{
    public enum RDossierDocumentState
    {
        /// <summary>
        /// Не задано значение
        /// </summary>
        UserDefined = -1,
        
        /// <summary>
        /// Новый
        /// </summary>
        New = 0,
        
        /// <summary>
        /// Действующий
        /// </summary>
        Active = 1,
        
        /// <summary>
        /// Утративший актуальность
        /// </summary>
        NonActual = 2
    }
}
