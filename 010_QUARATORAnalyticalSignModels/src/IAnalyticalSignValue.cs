/*
 * Contract for objects exposing two read-write string properties, FieldA and FieldB.
 */
namespace QUARATOR.AnalyticalSign.Models
{
    public interface IAnalyticalSignValue
    {
        string FieldA
        {
            get;
            set;
        }

        string FieldB
        {
            get;
            set;
        }
    }    
}
