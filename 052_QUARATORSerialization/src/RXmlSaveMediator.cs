using System.Runtime.Serialization;
using System.ServiceModel;

using QUARATOR.Business.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Common;
using IObjectReference = QUARATOR.Business.Core.IObjectReference;

namespace QUARATOR.Serialization
{
	/// <summary>
	/// Класс, отвечающий за формирование конверта для 
	/// сохранения бизнес-объекта
	/// </summary>
	public class RXmlSaveMediator : IXmlSaveMediator
	{
		/// <summary>
		/// Stays null after the parameterless constructor until SetSerializer is called; the
		/// envelope methods use it without a check.
		/// </summary>
		private IObjectSerializer serializer;

		#region Конструкторы.

		public RXmlSaveMediator()
		{
		}

		public RXmlSaveMediator(IObjectSerializer serializer)
		{
			this.serializer = serializer;
		}

		#endregion
		#region IXmlSaveMediator Members

		/// <summary>
		/// Устанавливает сериализатор
		/// </summary>
		/// <param name="serializer"></param>
		public void SetSerializer(IObjectSerializer serializer)
		{
			this.serializer = serializer;
		}

		/// <summary>
		/// Формирует конверт для запроса сохранения объекта в БД
		/// </summary>
		/// <param name="scriptState"></param>
		/// <param name="objectToSave"></param>
		/// <returns></returns>
		public string getSaveEnvelope(IScriptState scriptState, IBusinessObject objectToSave)
		{
			// Both casts throw InvalidCastException if the caller passes other implementations of
			// the interfaces, so only ScriptState and RBusinessObject instances are accepted.
			SaveEnvelope envelope = new SaveEnvelope { ScriptState = (ScriptState)scriptState, XmlObjects = new[]{(RBusinessObject)objectToSave} };
			return serializer.SerializeObject<SaveEnvelope>(envelope);
		}

		/// <summary>
		/// Формирует конверт для запроса удаления объекта из БД,
		/// передаем ID и TypeID объекта
		/// </summary>
		/// <param name="scriptState"></param>
		/// <param name="objectToSave"></param>
		/// <returns></returns>
		public string getDeleteEnvelope(IScriptState scriptState, IObjectReference objectToSave)
		{
			// The reference must be an IBDObjectReference, since ID and TypeID come only from that
			// interface; any other reference fails the cast before anything is serialized.
			DeleteEnvelope envelope = new DeleteEnvelope { ScriptState = (ScriptState)scriptState, ShortXmlObjects = new []{new ShortXmlObject(((IBDObjectReference)objectToSave).ID, ((IBDObjectReference)objectToSave).TypeID)} };
			return serializer.SerializeObject<DeleteEnvelope>(envelope);
		}

		#endregion
	}
}
