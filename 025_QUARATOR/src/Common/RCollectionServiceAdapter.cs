/*
 * Wraps each read in two steps: GetAdapterPropertys runs with the provider before the base query,
 * and SetAdapterPropertys runs after it, before the result returns.
 */
using System;
using System.Data;


namespace QUARATOR.Common
{
  /// <summary>
  /// ExecuteReader is not overridden, so it runs without this wrapping.
  /// </summary>
  public class RCollectionServiceAdapter : RBaseCollectionServiceAdapter
  {
    public RCollectionServiceAdapter()
      : base()
    {
    }

    public RCollectionServiceAdapter(Type proxy, string servicename) : 
      base(proxy, servicename)
    {
    }

    public override DataTable ReadCollection(IRSaveProvider provider)
    {
      GetAdapterPropertys(provider);
      var result = base.ReadCollection(provider);
      // Skipped if the base read throws, because no try/finally surrounds the call.
      SetAdapterPropertys();
      return result;
    }

    public override IRDataReader GetDataReader(IRSaveProvider provider)
    {
      GetAdapterPropertys(provider);
      var result = base.GetDataReader(provider);
      SetAdapterPropertys();
      return result;
    }
  }
}
