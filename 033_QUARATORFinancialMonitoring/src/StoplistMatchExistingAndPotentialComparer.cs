using System.Collections.Generic;

namespace QUARATOR.FinancialMonitoring
{
	/// <summary>
	/// Компоратор для сравнения текущих и потенциальных совпадений по ИД стоп-листу и номеру вхождения 
	/// Необходим для Linq-Запросов на основе коллекций (булевы, выборка отсутствующих и т.п.)
	/// </summary>
	public class StoplistMatchExistingAndPotentialComparer : IEqualityComparer<IStoplistMatchExtended>
	{
		/// <summary>
		/// Matches are equal by stop list ID and entry number only. Entry ID, member and status are
		/// ignored, so a saved match and a potential match for the same entry compare as equal.
		/// </summary>
		public bool Equals(IStoplistMatchExtended x, IStoplistMatchExtended y)
		{
			// Сравнение по ID стоп-листа и номеру вхожедения
			return x.StoplistID == y.StoplistID && x.StoplistSubjectNumber == y.StoplistSubjectNumber;
		}

		public int GetHashCode(IStoplistMatchExtended obj)
		{
			decimal id = obj.StoplistID;
			// The hash is built from the same two fields as Equals, so equal matches always get
			// equal hashes.
			return (id.ToString() + obj.StoplistSubjectNumber.ToString()).GetHashCode();
		}
	}
}
