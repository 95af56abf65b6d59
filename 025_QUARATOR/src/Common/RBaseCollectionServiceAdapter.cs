/*
 * Base adapter for services that return rows. Each constructor sets MaxRows to long.MaxValue, and
 * each read method passes ServiceName and Parameters to an IRSaveProvider; the three methods
 * differ in how the parameters are converted and in what they return.
 */
using System;
using System.Data;


namespace QUARATOR.Common
{
  public class RBaseCollectionServiceAdapter : RServiceAdapter
  {
    public RBaseCollectionServiceAdapter()
      : base()
    {
      this.MaxRows = long.MaxValue;
    }

    public RBaseCollectionServiceAdapter(string servicename)
      : base(servicename, false)
    {
      this.MaxRows = long.MaxValue;
    }

    public RBaseCollectionServiceAdapter(Type proxy, string servicename)
      : base((Type)null, servicename, false)
    {
      this.MaxRows = long.MaxValue;
      // With a proxy type, default parameters are built from it and split into this adapter, while
      // the base constructor itself receives a null type.
      SplitParam(CreateDefParams(proxy));
    }

    [RNonServiceProperty]
    public long MaxRows { get; set; }

    public virtual DataTable ReadCollection(IRSaveProvider provider)
    {
      // Parameters go through ConvertToSP before the provider builds a DataTable.
      return provider.GetCollection(this.ServiceName, ConvertToSP(this.Parameters));
    }

    public virtual IRDataReader GetDataReader(IRSaveProvider provider)
    {
      return provider.GetDataReader(this.ServiceName, this.Parameters);
    }

		public virtual IRDataReader ExecuteReader(IRSaveProvider provider)
		{
			// Unlike GetDataReader, this path converts the parameters with ConvertToDP first.
			var result = provider.ExecuteReader(this.ServiceName, ConvertToDP(this.Parameters));
			return result;
		}
  }
}
