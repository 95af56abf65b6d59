using QUARATOR.Business.Agree;
using QUARATOR.Business.Client;
using QUARATOR.Common;
using QUARATOR.Business.Core;
using QUARATOR.ExecService;

namespace QUARATOR.Agree.Services
    {
    /// <summary>
    /// Сервис для изменения Типа документа связанного с договором
    /// </summary>
    [RServiceName("AGREE.CHANGE_AGREE_DCTP", AutoAddErrorParam = false)]
    public class RChangeAgreeDocumentType : RExecServiceAdapter
        {
        /// <summary>
        /// Сервис для изменения Типа документа связанного с договором
        /// </summary>
        public RChangeAgreeDocumentType(IBaseAgree agree, INaturalIdentDocType newDocumentType)
            {
            // Both arguments are stored as given; AGID and DCTP read their ID properties only when
            // the service parameters are built, so a null here fails then rather than now.
            Agree = agree;
            NewDocumentType = newDocumentType;
            }

        /// <summary>
        /// Изменяемый договор
        /// </summary>
        [RNonServiceProperty]
        public IBaseAgree Agree { get; private set; }

        /// <summary>
        /// Новый тип документа
        /// </summary>
        [RNonServiceProperty]
        public INaturalIdentDocType NewDocumentType { get; private set; }

        /// <summary>
        /// Идентификатор договора
        /// </summary>
        [RServiceProperty("p_nAGID")]
        private decimal AGID { get { return Agree.ID; } }

        /// <summary> 
        /// Новый Тип документа связанного с договором
        /// </summary>
        [RServiceProperty("p_nDCTP")]
        private decimal DCTP { get { return NewDocumentType.ID; } }
        }
    }
