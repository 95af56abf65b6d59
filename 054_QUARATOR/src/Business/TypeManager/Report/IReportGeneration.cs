/*
 * Contract for producing a report. Parameters holds its inputs, Generate returns the result as an
 * object, and GenerateToXML takes a save provider and returns a large string object.
 */
using QUARATOR.Common;
using QUARATOR.Business.Commands;
using QUARATOR.Cache.Script;
using QUARATOR.Cache.Script.Ado;
using QUARATOR.Cache.Script.Xaml;
using QUARATOR.Collection.Builder;

namespace QUARATOR.Business.TypeManager.Report
{
    public interface IReportGeneration
    {
        CydaLixParameterCollection Parameters { get; }

        object Generate();
        RLargeStringObject GenerateToXML(IRSaveProvider prov);
    }
}
