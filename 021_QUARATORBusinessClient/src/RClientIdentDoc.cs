using System;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Client;
using QUARATOR.Business.Core;
using QUARATOR.Business.Utils.Logic;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;

namespace QUARATOR.Business.Client
{
	/// <summary>
	/// Идентификационный документ клиента.
	/// </summary>
	[RSavedClassProperty("p_nOBID", "ID", LoadDirection = System.Data.ParameterDirection.Input, LoadOraType = DbParameterType.RefCursor,
		SavedDirection = System.Data.ParameterDirection.InputOutput, SavedOraType = DbParameterType.RefCursor, DeleteName="p_nOBID")]
	[RSavedClassProperty("",
		"p_bNew", "New",
		SavedDirection = System.Data.ParameterDirection.Input, SavedOraType = DbParameterType.RefCursor)]
	[RContextParameter(RContextParameter.OPID, "p_nOPID", "p_nOPID")]
	[RContextParameter(RContextParameter.PHID, "p_nPHID", "p_nPHID")]
	[RContextParameter(RContextParameter.SEID, "p_nSEID", "p_nSEID")]
	[RSavedProcedure("IDENTDOC.saveDocument", CallLoad = false, ThisOnly = true)]
	[RDeleteProcedure("IDENTDOC.Document_Delete", AutoAddErrorParam = false, ThisOnly = true)]
	public class RClientIdentDoc : RBaseClientIdentDoc
	{
		private RClient objClient;

		#region Конструкторы

		/// <summary>
		/// Создает новый экземпляр объекта <see cref="RClientIdentDoc"/>.
		/// </summary>
		public RClientIdentDoc() : base()
		{
			Initialization();
		}


		/// <summary>
		/// Создает новый экземпляр объекта <see cref="RClientIdentDoc"/>.
		/// </summary>
		/// <param name="bNew">Указывает создавать ли объект как вновь создаваемый или как существующий в базе. Если объект создается как существующий, то загрузка или создание экземпляра объекта БД не происходит.</param>
		public RClientIdentDoc(bool bNew)
			: base(bNew)
		{
			Initialization();
		}

		/// <summary>
		/// Создает новый экземпляр объекта <see cref="RClientIdentDoc"/>.
		/// </summary>
		/// <param name="p_bIsActive">Характеризует документ, активный или не активный.</param>
		/// <param name="p_objOwner">Ссылка на объект, которому принадлежит данный идентификационный документ клиента.</param>
		public RClientIdentDoc(bool p_bIsActive, RClient p_objOwner): this(true)
		{
			IsActive = p_bIsActive;
			Owner = p_objOwner;
		}

		/// <summary>
		/// Создает новый экземпляр объекта <see cref="RClientIdentDoc"/>.
		/// </summary>
		/// <param name="p_objTypicalIdentDoc">Ссылка на объект типового документа клиента.</param>
		/// <param name="p_bIsActive">Характеризует документ, активный или не активный.</param>
		/// <param name="p_objOwner">Ссылка на объект, которому принадлежит данный идентификационный документ клиента.</param>
		public RClientIdentDoc(RClientIdentDocType p_objTypicalIdentDoc, bool p_bIsActive, RClient p_objOwner)
			: this(p_bIsActive, p_objOwner)
		{
			// The type is assigned after the owner, so both the type ID and the type object are
			// set on the new document.
			Type = p_objTypicalIdentDoc;
		}

		#endregion

		#region Методы

		#region Вспомогательные методы

		/// <summary>
		/// Инициализация данных объекта
		/// </summary>
		protected override void Initialize()
		{
			base.Initialize();
			// A zero TypeID is replaced with this class's fixed type ID, so a new document always
			// carries a type ID. An ID already assigned is kept.
			if (TypeID == 0)
			{
				TypeID = (long)RObjectStandardTypes.Client_Identity_Card;
			}
		}

		/// <summary>
		/// Виртуальный метод проверки свойства объекта на корректность значения.
		/// </summary>
		/// <param name="propName">Имя свойства.</param>
		/// <param name="propValue">Значение свойства.</param>
		/// <returns>Ошибки, которые могут возникнуть при проверке.</returns>
		protected override IErrorCollection VirtCheckValue(string propName, object propValue)
		{
			IErrorCollection errors = base.VirtCheckValue(propName, propValue);

			// Without a document type, no series or number checks run, and only the base errors
			// are returned.
			if (Type != null)
			{
				if (propName == "Series")
				{
					string _sValue = propValue == null ? string.Empty : propValue.ToString();
					// A missing series is only a warning, and no warning is given when the type
					// marks the series as unused. An empty series skips all format checks.
					if (string.IsNullOrEmpty(_sValue) && !Type.IsSerialNotUsed)
					{
						errors.Add(new RWarning("TEXT", "Не задана серия документа"));
					}
					else
					{
						// The input mask takes precedence over the regex. When the type defines a
						// non-empty mask, the regex is never checked, even if it is also defined.
						if (!string.IsNullOrEmpty(_sValue) && !string.IsNullOrEmpty(Type.SerialInputMask))
						{
							RBaseMask _oSerialMask = new RBaseMask(Type.SerialInputMask);
							if (_oSerialMask.IsCorrectForMask(_sValue) == false)
							{
								errors.Add(new RError("TEXT", "Серия документа не соответствует маске ввода"));
							}
						}
						else
						{
							if (!string.IsNullOrEmpty(_sValue) && Type.SerialValidationRegexExpression != null)
							{
								if(Type.SerialValidationRegexExpression.IsMatch(_sValue) == false)
								{
									errors.Add(new RError("TEXT", "Серия документа не удовлетворяет правилам проверки"));
								}
							}
						}
					}
				}
				else if (propName == "Number")
				{
					string _sValue = propValue == null ? string.Empty : propValue.ToString();
					// Number checks follow the same rules as series: a warning when empty and
					// used, then the mask if one is set, otherwise the regex.
					if (string.IsNullOrEmpty(_sValue) && !Type.IsNumberNotUsed)
					{
						errors.Add(new RWarning("TEXT", "Не задан номер документа"));
					}
					else
					{
                        if (!string.IsNullOrEmpty(_sValue) && !string.IsNullOrEmpty(Type.NumberInputMask))
                        {
                            RBaseMask _oNumberMask = new RBaseMask(Type.NumberInputMask);
                            if (_oNumberMask.IsCorrectForMask(_sValue) == false)
                            {
                                errors.Add(new RError("TEXT", "Номер документа не соответствует маске ввода"));
                            }
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(_sValue) && Type.NumberValidationRegexExpression != null)
                            {
                                if (Type.NumberValidationRegexExpression.IsMatch(_sValue) == false)
                                {
                                    errors.Add(new RError("TEXT", "Номер документа не удовлетворяет правилам проверки"));
                                }
                            }
                        }
					}
				}
			}
			
			return errors;
		}
		#endregion
		#endregion

		#region Данные

		/// <summary>
		/// Владелец идентификационного документа клиента.
		/// </summary>
		[RSavedProperty("n37clid", "p_nCLID", "ID")]
		public RClient Owner
		{
			get
			{
				CheckLoad();
				// The owner is fetched once through StdGet and then cached. It can only be set
				// from the constructors.
				if (objClient == null)
				{
					objClient = (RClient)base.StdGet(objClient, "Owner");
				}
				return objClient;
			}
			private set
			{
				objClient = value;
				NotifyPropertyChanged("Owner");
			}
		}

		#endregion
	}
}
