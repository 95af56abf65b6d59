/*
 * Represents one protocol record: message date, process name, error text and level, process type,
 * related bank operation, detailed protocol and owner object. Persisted values sit in backing
 * fields. Each getter calls CheckLoad before returning one, and each setter raises a change
 * notification. TypeProcess, ParentBankOperation and ObjectOwner are not stored themselves. Each
 * is resolved on first read from a stored key (a string tag, an ID, or an ID plus type) and then
 * cached, and its setter writes that key back.
 */
using System;
using System.Data;
using System.Linq;
using QUARATOR.Business.BankOperation;
using QUARATOR.BusinessFactory;
using QUARATOR.Collection;
using QUARATOR.Common;

namespace QUARATOR.Core.Objects
{
	[RSavedClassProperty("p_nProtocolID", "p_nProtocolID", "ID", DeleteName = "p_nA01IDEN",
		LoadOraType = DbParameterType.Decimal, LoadDirection = ParameterDirection.InputOutput,
		SavedOraType = DbParameterType.Decimal, SavedDirection = ParameterDirection.InputOutput)]
	[RLoadProcedure("SERV.GetProtocolInfo", ThisOnly = true)]
	public class RProtocolRecord : RObject
	{
		#region Private fields
		#region Внутренние переменные
		private DateTime _DateMessage;
		private string _NameProcess;
		private string _Message;		
		private string _ErrorLevel;
		private string _TagTypeProcess;
		private IStandardCollectionItem _TypeProcess;
		private decimal _IdBankOperation;
		private IBankOperation _ParentBankOperation;
		private string _DetailedProtocol;
		private decimal _IdObjectOwner;
		private long _TypeObjectOwner;
		private RObject _ObjectOwner;
		#endregion
		#endregion

		#region Constructor
		public RProtocolRecord()
			: base()
		{
			// Инициализация переменных
			_NameProcess = string.Empty;
			_Message = string.Empty;			
            _ErrorLevel = string.Empty;
			_TagTypeProcess = string.Empty;
			// Zero IDs and type mean "no linked object". The lazy getters below rely on this and
			// skip resolution.
			_IdObjectOwner = 0;
			_TypeObjectOwner = 0;
			_IdBankOperation = 0;

			_ParentBankOperation = null;
			// DetailedProtocol starts as null, unlike the other string fields, which start empty.
			_DetailedProtocol = null;
			_ObjectOwner = null;
			// The id constructor runs this() first, so every record gets this TypeID.
			TypeID = 984;
		}

		/// <summary>
		/// Создает объект с заданным ID
		/// </summary>
		/// <param name="id"></param>
		public RProtocolRecord(decimal id)
			: this()
		{
			// The ID is set after the default initialization from this(), so it is not overwritten
			// by it.
			this.ID = id;
		}
		#endregion

		#region Public properties

		#region DateMessage
		/// <summary>
		/// Дата сообщения
		/// </summary>
		[RSavedProperty("A01DATE", "p_nA01DATE")]
		public DateTime DateMessage { 
			get 
			{ 
				// The field is returned only after CheckLoad, so a record created from just an ID
				// gives no stored value before the base class has had its chance to load.
				CheckLoad();
				return _DateMessage;
			} 
			set
			{
				_DateMessage = value;
				NotifyPropertyChanged(() => DateMessage);
			}
		}
		#endregion

		#region NameProcess
		/// <summary>
		/// Название процесса выполнения действия
		/// </summary>
		[RSavedProperty("A01MESS", "p_nA01MESS")]
		public string NameProcess { 
			get 
			{ 
				CheckLoad();
				return _NameProcess;
			}
			set
			{
				_NameProcess = value;
				NotifyPropertyChanged(() => NameProcess);
			}
		}
		#endregion

		#region Message
		/// <summary>
		/// Сообщение об ошибке, в случае если таковая произошла
		/// </summary>
		[RSavedProperty("A01ERRM", "p_nA01ERRM")]
		public string Message
		{
			get 
			{
				CheckLoad();
				return _Message;
			}
			set
			{				
				_Message = value;				
				NotifyPropertyChanged(() => Message);
			}
		}
		#endregion

		#region TagTypeProcess
		/// <summary>
		/// Тип процесса
		/// </summary>
		[RSavedProperty("A01AMOD", "p_nA01AMOD")]
		private string TagTypeProcess
		{
			get
			{
				CheckLoad();
				return _TagTypeProcess;
			}
			set
			{
				_TagTypeProcess = value;				
				NotifyPropertyChanged(() => TagTypeProcess);
			}
		}

		/// <summary>
		/// Тип процесса
		/// </summary>
		public IStandardCollectionItem TypeProcess
		{
			get
			{
				// The lookup runs only while nothing is cached and the tag is non-empty. For
				// example, with tag "X" it scans the ProtocolType standard collection for StringID
				// "X". If none matches, the cache stays null, so the scan repeats on the next
				// read.
				if (_TypeProcess == null && !string.IsNullOrEmpty(TagTypeProcess))
				{
					IStandardCollection sc = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.ProtocolType);
					_TypeProcess = (from i in sc where i.StringID.Equals(this.TagTypeProcess) select i).FirstOrDefault();
				}

				return _TypeProcess;
			}
			set
			{
				TagTypeProcess = value.StringID;
				// The cache is cleared rather than set to value, so the next read resolves the
				// item again from the new tag.
				_TypeProcess = null;
				NotifyPropertyChanged(() => TypeProcess);
			}
		}
		#endregion

		#region ErrorLevel
		/// <summary>
		/// Код выполнения (результат выполнения бизнес-процесса)
		/// </summary>
		[RSavedProperty("A01LEVL", "p_nA01LEVL")]
		public string ErrorLevel
		{
			get
			{
				CheckLoad();
				return _ErrorLevel;
			}
			set
			{
				_ErrorLevel = value;				
				NotifyPropertyChanged(() => ErrorLevel);
			}
		}
		#endregion

		#region ParentBankOperation
		/// <summary>
		/// ID документа
		/// </summary>
		[RSavedProperty("A01OPID", "p_nA01OPID")]
		private decimal IdBankOperation
		{
			get
			{
				CheckLoad();
				return _IdBankOperation;
			}
			set
			{
				_IdBankOperation = value;				
				NotifyPropertyChanged(() => IdBankOperation);
			}
		}

		/// <summary>
		/// Документ, в котором произошла ошибка
		/// </summary>
		public IBankOperation ParentBankOperation
		{
			get
			{
				// An ID of 0 means there is no operation. Otherwise the factory fetches the object
				// once by ID and interface type. If the result is not an IBankOperation, the as
				// cast gives null and the fetch is retried on later reads.
				if (_ParentBankOperation == null && this.IdBankOperation != 0)
				{
					_ParentBankOperation = RBusinessObjectFactory.Current.GetObject(IdBankOperation, typeof(IBankOperation)) as IBankOperation;
				}

				return _ParentBankOperation;
			}
			set
			{
				_ParentBankOperation = value;
				// Null maps to ID 0, which matches the getter's test for "no operation".
				IdBankOperation = (value == null) ? 0 : value.ID;
				NotifyPropertyChanged(() => ParentBankOperation);
			}
		}
		#endregion

		#region DetailedProtocol
		/// <summary>
		/// Детальный протокол ошибки
		/// </summary>
		[RSavedProperty("A01PROT", "p_nA01PROT")]
		public string DetailedProtocol
		{
			get
			{
				CheckLoad();
				return _DetailedProtocol;
			}
			set
			{
				_DetailedProtocol = value;				
				NotifyPropertyChanged(() => DetailedProtocol);
			}
		}
		#endregion

		#region ObjectOwner
		/// <summary>
		/// ID объекта, над которым выполнение вызвало сообщение
		/// </summary>
		[RSavedProperty("A01OBID", "p_nA01OBID")]
		private decimal IdObjectOwner
		{
			get
			{
				CheckLoad();
				return _IdObjectOwner;
			}
			set
			{
				_IdObjectOwner = value;				
				NotifyPropertyChanged(() => IdObjectOwner);
			}
		}

		/// <summary>
		/// Тип владельца объекта
		/// </summary>
		[RSavedProperty("A01MBST", "p_nA01MBST")]
		private long TypeObjectOwner
		{
			get
			{
				CheckLoad();
				return _TypeObjectOwner;
			}
			set
			{
				_TypeObjectOwner = value;
				NotifyPropertyChanged(() => TypeObjectOwner);
			}
		}

		/// <summary>
		/// объект, над которым выполнение вызвало сообщение
		/// </summary>
		public RObject ObjectOwner
		{
			get
			{
				// Resolution depends on the owner type being non-zero, not on the ID.
				if (_ObjectOwner == null && this.TypeObjectOwner != 0)
				{
					// The stored ID and type are passed to the factory. Anything that is not an
					// RObject ends up as null.
					_ObjectOwner = RBusinessObjectFactory.Current.GetObject(IdObjectOwner, TypeObjectOwner) as RObject;
				}

				return _ObjectOwner;
			}
			set
			{
				_ObjectOwner = value;
				// Both ID and TypeID are stored so the getter can rebuild the owner through the
				// factory. Null clears both to 0.
				IdObjectOwner = (value == null) ? 0 : value.ID;
				TypeObjectOwner = (value == null) ? 0 : value.TypeID;
				NotifyPropertyChanged(() => ObjectOwner);
			}
		}
		#endregion

		#endregion
	}
}
