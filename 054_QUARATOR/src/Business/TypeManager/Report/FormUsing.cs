/*
 * The purpose of a form. Filter is 0, so it is the default value of an unset field.
 */
namespace QUARATOR.Business.TypeManager.Report
{
    public enum FormUsing
    {
        Filter = 0,
        Form = 1,
        Table = 2,
        Other = 3,
    }
}
