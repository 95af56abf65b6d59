using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Business.Agree.LegalAgree
{
    /// <summary>
    /// Маршрутная квитанция, представляет собой квитанцию на перевод
    /// денежных средств в рамках соглашения.
    /// </summary>
    [RDeleteProcedure("LEGAL_PAYMENT.DELETE_n62", AutoAddErrorParam = false)]
    [RSavedProcedure("AGREEND.RoutePaymentSaveN62", CallLoad = false)]
    [RSavedClassProperty("p_nOBID", "p_nOBID", "ID", SavedOraType = DbParameterType.Number, SavedDirection = System.Data.ParameterDirection.InputOutput,
        LoadOraType = DbParameterType.Number, LoadDirection = System.Data.ParameterDirection.Input, DeleteName = "p_nOBID")]
    [RLoadProcedure("LEGAL_PAYMENT.GetKindOfPayment", AutoAddErrorParam = false)]
    public class RRouteUtilityPayment :RObject
    {
        /// <summary>
        /// создает новый объект
        /// </summary>
        public RRouteUtilityPayment() : base(false)
        {

        }

        /// <summary>
        /// создает объект
        /// если bNew == true, генериться новый guid
        /// </summary>
        /// <param name="bNew">если bnew == true, генерируется новый GUID</param>
        public RRouteUtilityPayment(bool bNew)
            : base(bNew)
        {
        }

        /// <summary>
        /// создает объект с указанным идентификатором и типом
        /// </summary>
        /// <param name="id">идентификатор</param>
        /// <param name="type">класс объекта</param>
        public RRouteUtilityPayment(decimal id, long type)
            : base(id, type, string.Empty)
        {

        }

        /// <summary>
        /// создает объект с указанным guid
        /// </summary>
        /// <param name="id">id нового объекта</param>
        public RRouteUtilityPayment(decimal id)
            : base(id)
        {

        }

      



        /// <summary>
        /// определяет идентификатор во внешней системе 
        /// </summary>
        decimal? nExternalAgreeID;

        
        /// <summary> 
        ///  Идентификатор сервиса(в поле N62MRBR) 
        /// </summary> 
        [QUARATOR.Core.Metadata.Reflection.RValidateProperty]
        [QUARATOR.Common.RSavedProperty("n62mrbr", "p_nMRBR")]
        public decimal? ExternalAgreeID
        {
            // CheckLoad runs before the field is returned, as in the other saved properties of
            // this class.
            get
            {
                CheckLoad();
                return nExternalAgreeID;
            }
            set
            {
                nExternalAgreeID = value;
            }
        }

        /// <summary>
        /// Stays 0 until assigned. RRoutingUtilityPayments.CreateNewElement fills it from the
        /// owner's ID.
        /// </summary>
        decimal agreeId;

        
        /// <summary> 
        ///  Идентификатор соглашения(в поле N62AGID) 
        /// </summary> 
        [QUARATOR.Common.RSavedProperty("n62agid", "p_nAGID")]
        public decimal AgreeId
        {
            get
            {
                CheckLoad();
                return agreeId;
            }
            set
            {
                agreeId = value;
                // Only AgreeId raises a change notification from its setter; ExternalAgreeID does
                // not.
                NotifyPropertyChanged("AgreeId");
            }
        }


        /// <summary>
        /// вызывает контроль значения свойства
        /// </summary>
        /// <param name="propName">имя свойства</param>
        /// <param name="propValue">значение</param>
        ///<returns>Возвращает список ошибок</returns>
        protected override QUARATOR.Core.IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            // Errors from the base check are kept, and this method adds its own to the same
            // collection.
            QUARATOR.Core.IErrorCollection errColl = base.VirtCheckValue(propName, propValue);

            switch (propName)
            {
                case "ExternalAgreeID":
                    {
                        // Only null fails here; zero counts as a set identifier. Uniqueness across
                        // items is checked by the collection before saving.
                        if (!this.ExternalAgreeID.HasValue)
                            errColl.Add(new RError("Не задан идентификатор в системе "  + "{ONLINE:Codes}" + "".ToLower()));
                        break;
                    }
                // Other properties get only the base checks.
                default: break; 
            }

            return errColl;
        }



    }
}
