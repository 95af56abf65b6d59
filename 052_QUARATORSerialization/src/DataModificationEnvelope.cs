/*
 * Defines data contracts for save and delete request envelopes. Both inherit a serialized script
 * state; the save envelope adds full business objects, while the delete envelope carries only ID
 * and TypeID pairs.
 */
using System.Runtime.Serialization;
using System.ServiceModel;

using QUARATOR.Business.Core;
using QUARATOR.Common;
using QUARATOR.Core.OperationEngine;


namespace QUARATOR.Serialization
{
	#region DataModificationEnvelope

	[DataContract]
	public class DataModificationEnvelope
	{
		#region Поля и свойства

		[DataMember]
		internal ScriptState ScriptState { get; set; }

		#endregion
	}

	#endregion

	#region SaveEnvelope

	/// <summary>
	/// DataContractSerializer rejects derived types it has not been told about, so each document
	/// subclass placed in XmlObjects must be listed here.
	/// </summary>
	[DataContract]
	[KnownType(typeof(Business.Document.RTrust))]
	[KnownType(typeof(Business.Document.RTestament))]
	[KnownType(typeof(Business.Document.RProbateCaseDocument))]
	[KnownType(typeof(Business.Document.RNotarialTestamentDocument))]
	public class SaveEnvelope : DataModificationEnvelope
	{
		[DataMember]
		public RBusinessObject[] XmlObjects { get; set; }
	}

	#endregion

	#region DeleteEnvelope

	[DataContract]
	public class DeleteEnvelope : DataModificationEnvelope
	{
		[DataMember]
		public ShortXmlObject[] ShortXmlObjects { get; set; }
	}

	#endregion

	#region ShortXmlObject

	[DataContract]
	public class ShortXmlObject
	{
		#region Конструктор

		public ShortXmlObject(decimal id, decimal typeID)
		{
			ID     = id;
			TypeID = typeID;
		}

		#endregion

		#region Поля и свойства

		/// <summary>
		/// Private members are still serialized because they carry DataMember; their values are set
		/// only through the constructor.
		/// </summary>
		[DataMember]
		private decimal ID { get; set; }
		[DataMember]
		private decimal TypeID { get; set; }

		#endregion
	}

	#endregion
}
