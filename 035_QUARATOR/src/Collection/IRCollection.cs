/*
 * A collection that loads from its default source, a save provider or a data reader, saves or
 * deletes through a provider, and reports whether it has changed.
 */
using System.Data;
using QUARATOR.Common;
namespace QUARATOR.Collection
{
	public interface IRCollection
	{
		void Load();
		void Load(IRSaveProvider provider);
		void Load(IDataReader reader);

		void Save(IRSaveProvider provider);
		void Delete(IRSaveProvider provider);


		bool Changed { get; }
	}
}
