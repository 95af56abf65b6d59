/*
 * Collection type that holds the schema wrappers listed for each tariff row.
 */
namespace QUARATOR.Agree.DALDAVEL {
  public class _RAgreeAcountSchemaWrapperCollection : Common.RBaseObjectCollection<_RAgreeAcountSchemaWrapper> {
  }
}
