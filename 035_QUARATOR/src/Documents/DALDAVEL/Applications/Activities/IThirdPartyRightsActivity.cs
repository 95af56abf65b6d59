using System;
using QUARATOR.Activity.Core;
using QUARATOR.Business.Document;
using QUARATOR.Business.Client;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Documents.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Представляет базовую работу с различными документами, предоставляющими права на распоряжение
    /// имуществом категории "ФЛ".
    /// </summary>
    public interface IThirdPartyRightsActivity: IActivity
    {
        /// <summary>
        /// Рабочий режим.
        /// </summary>
        ViewModelEditMode WorkingMode { get; set; }
        /// <summary>
        /// Идентификатор документа.
        /// </summary>
        Nullable<Decimal> DocumentId { get; set; }
        /// <summary>
        /// Документ.
        /// </summary>
        IDocument Document { get;}
        /// <summary>
        /// Владелец.
        /// </summary>
        IClient Owner { get; set; }
    }
}
