using QUARATOR.Common;
using QUARATOR;

namespace QUARATOR.Business.BankTopology
{
	/// <summary>
	/// Назначение: Коллекция данных о pos
	/// </summary>
   public class POSDataCodeCollection : RObjectCollection<POSDataCode>
   {
      public POSDataCodeCollection()
      {
      }

      #region RWeb

      /// <summary>
      /// Загрузка информации о пос с использованием RWeb
      /// </summary>
      /// <param name="provider">мост между клиентом и сервером</param>
      public override void Load(IRSaveProvider provider)
      {
         // Clears first so that repeated loads replace the items and do not append duplicates.
         this.Clear();
          // Every K06 row is read, ordered by the K06POSD name column.
          string cmdText = "select K06.* from K06 ORDER BY K06POSD"; 
          RBaseCommand command = new RBaseCommand(cmdText);
          using (IRDataReader rec = provider.ExecuteReader(command.SQL, command.Parameters))
              Load(rec);
      }


      #endregion

      /// <summary>
      /// Each row becomes a new POSDataCode filled through its record overload of Load.
      /// </summary>
      protected override POSDataCode CreateObject(System.Data.IDataRecord reader)
      {
          POSDataCode posDatacode = new POSDataCode();
          posDatacode.Load(reader);
          return posDatacode;
      }
   }
}
