namespace QUARATOR.Agree.DALDAVEL.Application.ViewModels
{
    using QUARATOR.Common;
    using System.Data;

    /// <summary>
    /// Верификация отсрочки/пролонгации
    /// </summary>
    [RServiceName("CREDIT.GetValidPostponeData", ThisOnly = true, AutoAddErrorParam = false)]
    internal class ValidatePostponeAdapter : RExecServiceAdapter
    {
        /// <summary>
        /// Only the two codes are input; all counts come back through the output parameters.
        /// </summary>
        internal ValidatePostponeAdapter(decimal tpcl, decimal agtp)
        {
            this.Tpcl = tpcl;  
            this.Agtp = agtp;
        }

        [RServiceProperty("P_TPCL")]
        internal decimal Tpcl { get; set; }       // Код типа кредитной линии
        [RServiceProperty("P_AGTP")]
        internal decimal Agtp { get; set; }      // Код типовой схемы погашения

        /// <summary>
        /// Output values are null until the procedure has run, and may stay null if it does not set
        /// them.
        /// </summary>
        [RServiceProperty("P_PPL0", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Number)]
        internal decimal? Ppl0 { get; set; }    // Кол-во записей в Тарифах по ТО для линии                       

        [RServiceProperty("P_PPL1", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Number)]
        internal decimal? Ppl1 { get; set; }    // Кол-во записей в Тарифах по ТО для версии

        [RServiceProperty("P_PPL2", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Number)]
        internal decimal? Ppl2 { get; set; }    // Кол-во записей в Типовых схемах в блоке 3
             
        [RServiceProperty("P_PPL3", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Number)]
        internal decimal? Ppl3 { get; set; }    // Кол-во записей в Типовых схемах возникнов/поступления средств               
                    
        [RServiceProperty("P_PPL4", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Number)]
        internal decimal? Ppl4 { get; set; }    // Кол-во записей в Типовых схемах распределения возникших/поступивших средств
                    
        [RServiceProperty("P_PPL5", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Number)]
        internal decimal? Ppl5 { get; set; }    // Кол-во записей в Типовых схемах распределения ВСДОЗ        
    }
}
