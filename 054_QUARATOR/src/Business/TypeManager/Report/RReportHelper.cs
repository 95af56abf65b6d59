using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Common;
using QUARATOR.Interfaces;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Business.TypeManager.Report
{
    /// <summary>
    /// Уровень от RReport для получения по отчету экземпляра либо RTableReport либо CydaLixReport
    /// 
    /// Цель: Сделать возможным сохранять и инициализировать  только эту сущность.
    /// 
    /// </summary>
    public class RReportHelper : IReportHelper
    {
        /// <summary>
        /// Always delegates to CydaLixReport, whatever kind of object is passed in; the result is
        /// whatever CydaLixReport.GetReport returns for it.
        /// </summary>
        public IReport GetReport(object obj)
        {
           
            return CydaLixReport.GetReport(obj  );
        }

        /// <summary>
        /// Формируется Xaml конец фильтра
        /// </summary>
        public string XamlFilterContent(IReport report, bool addCheckBox)
        {
            return XamlBuilder.XamlFilterContent(report.Parameters, addCheckBox);
        }
        /// <summary>
        /// Формируется Xaml конец фильтра
        /// </summary>
        public string XamlFilterContent(System.Collections.Generic.IEnumerable<IReportParameter> parameterCollection , bool addCheckBox)
        {
            return XamlBuilder.XamlFilterContent(parameterCollection, addCheckBox );
        }

        /// <summary>
        /// GetReportTransitionService
        /// 
        ///  Для перевода в редактор
        /// </summary>
        public IReportTransitionService GetReportTransitionService(IViewModel viewModel)
        {
            // A fresh service is resolved from the locator and bound to the given view model
            // before it is handed back, so callers never see it without a view model.
            var retVl = QUARATOR.Unity.Core.ServiceLocator.Instance.Resolve<IReportTransitionService>();
            retVl.SetViewModel(viewModel);
            return retVl;
        }

        /// <summary>
        /// GetSignReportParameter
        /// </summary>
        public IReportParameter GetSignReportParameter(IReportParameter parameter)
        {
            var rRep = parameter as RReportParameter;
            // Only RReportParameter carries a sign parameter; any other IReportParameter
            // implementation, or null, yields null.
            if (rRep == null)
            {
                return null;
            }


            return rRep.SignParameter;

        }

        /// <summary>
        /// Returns null when the parameter has no labels. Otherwise the name is built from the
        /// parameter name, the virtual-parameter separator and the first label's name, then passed
        /// through GetValidName so it can be used in a binding path.
        /// </summary>
        public static string GetSignName(RReportParameter param)
        {
            if (param.ParameterLabelCollection.Count == 0)
            {
                return null;
            }
           var paramRel = param.ParameterLabelCollection[0]; 

            return (param.Name + QUARATOR.Common.ParameterExt.VirtualParameterSign + paramRel.Name).GetValidName();
        }

    }
}
