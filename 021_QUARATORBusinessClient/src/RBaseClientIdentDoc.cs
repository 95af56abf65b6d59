using System;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.Provider;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.Utils.Logic;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;

namespace QUARATOR.Business.Client
{
	/// <summary>
	/// Базовый класс объекта "Идентификационный документ клиента".
	/// </summary>
	[RLoadProcedure("IDENTDOC.GetDocumentCRS")]
	[RSavedClassProperty("p_nOBID", "ID", LoadDirection = System.Data.ParameterDirection.Input, LoadOraType = DbParameterType.RefCursor,
		SavedDirection = System.Data.ParameterDirection.InputOutput, SavedOraType = DbParameterType.RefCursor)]
	[RSavedClassProperty("TypeID", "TypeID", LoadDirection = System.Data.ParameterDirection.Input, LoadOraType = DbParameterType.RefCursor,
		SavedDirection = System.Data.ParameterDirection.Input, SavedOraType = DbParameterType.RefCursor)]
	[RSavedClassProperty("",
		"p_bNew", "New",
		SavedDirection = System.Data.ParameterDirection.Input, SavedOraType = DbParameterType.RefCursor)]
	public class RBaseClientIdentDoc : RObject, INaturalIdentDoc
	{
		#region Поля базового класса

		private decimal m_nDCTP;
		private RClientIdentDocType objDocType;
		private string sSer; //серия докуимента
		private string sOrganization; //организация, выдавшая документ
		private DateTime? dtEmission; //дата выдачи
		private DateTime? dtExpiry; //дата истечения срока действия
		private string sNumber; //номер документа
		private string sOrganizationCode; //код подразделения, выдавшего документ
		private decimal nActive; //активность документа

		private ROwnerFileObjectCollection attachedFiles;

		#endregion

		#region Конструкторы

		/// <summary>
		/// Создает новый экземпляр объекта <see cref="RBaseClientIdentDoc"/>.
		/// </summary>
		public RBaseClientIdentDoc() : base()
		{
			Initialization();
		}

		/// <summary>
		/// Создает новый экземпляр объекта <see cref="RBaseClientIdentDoc"/>.
		/// </summary>
		/// <param name="bNew">Указывает создавать ли объект как вновь создаваемый или как существующий в базе. Если объект создается как существующий, то загрузка или создание экземпляра объекта БД не происходит.</param>
		public RBaseClientIdentDoc(bool bNew)
			: base(bNew)
		{
			Initialization();
		}

		/// <summary>
		/// Создает новый экземпляр объекта <see cref="RBaseClientIdentDoc"/>.
		/// </summary>
		/// <param name="p_nID">Идентификатор объекта.</param>
		/// <param name="p_nTypeID">Идентификатор типа объекта.</param>
		public RBaseClientIdentDoc(decimal p_nID, long p_nTypeID) : base(p_nID, p_nTypeID, string.Empty)
		{
			Initialization();
		}

		#endregion

		#region Методы

		#region Вспомогательные методы

		/// <summary>
		/// Инициализация полей класса. Вызывается из всех конструкторов.
		/// </summary>
		protected virtual void Initialization()
		{
		}

		#endregion
		/// <summary>
		/// Определяет равенство идентификационных документов по базовым свойствам.
		/// </summary>
		/// <param name="p_objClientIdentDoc">Идентификационный документ.</param>
		/// <returns>True - идентификационные документы равны; иначе - False.</returns>
		public override bool Equals(object p_objClientIdentDoc)
		{
			if (p_objClientIdentDoc == null)
			{
				return false;
			}
			RBaseClientIdentDoc _objClientIdentDoc = p_objClientIdentDoc as RBaseClientIdentDoc;
			if ((object)_objClientIdentDoc == null)
			{
				return false;
			}
			else
			{
				if (ReferenceEquals(this, _objClientIdentDoc))
				{
					return true;
				}

				// Auto-load is switched off on both objects while their properties are read. Each
				// flag is restored to its saved value on every return path, so any new return
				// added here must restore both flags too.
				bool bCurrentAutoLoad = this.DisableAutoLoad, bOtherAutoLoad = _objClientIdentDoc.DisableAutoLoad;
				this.DisableAutoLoad = true;
				_objClientIdentDoc.DisableAutoLoad = true;

				// Two documents with the same non-zero ID are equal whatever their fields hold.
				// Unsaved documents with ID 0 fall through to the field comparison below.
				if (ID == _objClientIdentDoc.ID && ID != 0 && _objClientIdentDoc.ID != 0) // Значащая ситуация при загрузке по ID 
				{
					this.DisableAutoLoad = bCurrentAutoLoad;
					_objClientIdentDoc.DisableAutoLoad = bOtherAutoLoad;
					return true;
				}

				// Field equality looks only at series, number, active flag and type ID. Dates,
				// issuing organisation and its code are ignored. Because the getters turn null
				// into empty, a null series equals an empty one.
				if (Series == _objClientIdentDoc.Series && Number == _objClientIdentDoc.Number && IsActive == _objClientIdentDoc.IsActive
					&& Type != null && _objClientIdentDoc.Type != null &&  Type.ID == _objClientIdentDoc.Type.ID)
				{
					this.DisableAutoLoad = bCurrentAutoLoad;
					_objClientIdentDoc.DisableAutoLoad = bOtherAutoLoad;
					return true;
				}
				this.DisableAutoLoad = bCurrentAutoLoad;
				_objClientIdentDoc.DisableAutoLoad = bOtherAutoLoad;
				return false;
			}
		}

		/// <summary>
		/// Возвращает строковое представление объекта "Идентификационный документ клиента".
		/// </summary>
		/// <returns>Строковое представление объекта.</returns>
		public override string ToString()
		{
			return FullDocumentInfo;
		}

		/// <summary>
		/// Виртуальный метод проверки перед сохранением объекта в базе данных.
		/// </summary>
		/// <param name="provider">Провайдер сохранения объекта <see cref="IRSaveProvider"/>.</param>
		/// <returns>Ошибки.</returns>
		protected override IErrorCollection VirtValidateBeforeSaving(IRSaveProvider provider)
		{
			return base.VirtValidateBeforeSaving(provider);
		}

		#endregion

		#region Данные

		/// <summary>
		/// ID типового документа клиента.
		/// </summary>
		[RSavedProperty("n37dctp", "p_nDCTP")]
		protected decimal DCTP
		{
			get
			{
				// Loads the object if needed before returning the stored type ID.
				CheckLoad();
				return m_nDCTP;
			}
			set
			{
				m_nDCTP = value;
			}
		}

		/// <summary>
		/// Типовой документ клиента.
		/// </summary>
		public RClientIdentDocType Type
		{
			get
			{
				// The resolved type is cached here, and only the Type setter replaces it.
				// Assigning DCTP alone does not refresh a type that has already been cached.
				if(objDocType == null)
				{
					objDocType = RClientIdentDocTypeCollection.ClientIdentDocTypeCollection.Find(DCTP);
				}

				return objDocType;
			}
			set
			{
				objDocType = value;
				// Clearing the type stores 0 as the type ID and leaves before the change
				// notifications below.
				if (objDocType == null)
				{
					m_nDCTP = 0;
					return;
				}
				else
				{
					m_nDCTP = objDocType.ID;
				}

				RaisePropertyChanged(() => this.Type);
				RaisePropertyChanged(() => this.FullDocumentInfo);
			}
		}

		/// <summary>
		/// Серия документа.
		/// </summary>
		[RSavedProperty("n37pser", "p_sPSER")]
		public string Series
		{
			get
			{
				CheckLoad();
				// Null is returned as empty so that callers and Equals never see null. The same
				// applies to the other string getters.
				if (sSer == null)
				{
					sSer = string.Empty;
				}
				return sSer;
			}
			set
			{
				sSer = value;
				NotifyPropertyChanged("Series");
				NotifyPropertyChanged("FullDocumentInfo");
			}
		}

		/// <summary>
		/// Организация, выдавшая документ.
		/// </summary>
		[RSavedProperty("n37porg", "p_sPORG")]
		public string Organization
		{
			get
			{
				CheckLoad();
				if (sOrganization == null)
				{
					sOrganization = string.Empty;
				}
				return sOrganization;
			}
			set
			{
				sOrganization = value;
				NotifyPropertyChanged("Organization");
				NotifyPropertyChanged("FullDocumentInfo");
			}
		}

		/// <summary>
		/// Дата выдачи документа.
		/// </summary>
		[RSavedProperty("n37pdat", "p_dtPDAT")]
		[RValidateProperty]
		public DateTime? EmissionDate
		{
			get
			{
				CheckLoad();
				return dtEmission;
			}
			set
			{
				dtEmission = value;
				NotifyPropertyChanged("EmissionDate");
				NotifyPropertyChanged("FullDocumentInfo");
			}
		}

		/// <summary>
		/// Срок действия документа.
		/// </summary>
		[RSavedProperty("n37pdex", "p_dtPDEX")]
		[RValidateProperty]
		public DateTime? ExpiryDate
		{
			get
			{
				CheckLoad();
				return dtExpiry;
			}
			set
			{
				dtExpiry = value;
				NotifyPropertyChanged("ExpiryDate");
				NotifyPropertyChanged("FullDocumentInfo");
			}
		}

		/// <summary>
		/// Номер документа.
		/// </summary>
		[RSavedProperty("n37pnum", "p_sPNUM")]
		public string Number
		{
			get
			{
				CheckLoad();
				if (sNumber == null)
				{
					sNumber = string.Empty;
				}
				return sNumber;
			}
			set
			{
				sNumber = value;
				NotifyPropertyChanged("Number");
				NotifyPropertyChanged("FullDocumentInfo");
			}
		}

		/// <summary>
		/// Код подразделения, выдавшего документ.
		/// </summary>
		[RSavedProperty("n37depc", "p_sDEPC")]
		public string OrganizationCode
		{
			get
			{
				CheckLoad();
				if (sOrganizationCode == null)
				{
					sOrganizationCode = string.Empty;
				}
				return sOrganizationCode;
			}
			set
			{
				sOrganizationCode = value;
				NotifyPropertyChanged("OrganizationCode");
				NotifyPropertyChanged("FullDocumentInfo");
			}
		}

		/// <summary>
		/// Активность документа (должен быть только один активный по бизнес-правилам).
		/// </summary>
		[RSavedProperty("Active", "p_nActive")]
		protected decimal Active
		{
			get
			{
				CheckLoad();
				return nActive;
			}
			set
			{
				nActive = value;
				NotifyPropertyChanged("Active");
			}
		}

		/// <summary>
		/// Является ли документ активным.
		/// </summary>
		public bool IsActive
		{
			get
			{
				// Only the stored value 1 counts as active. Any other value, for example 2, reads
				// as inactive. The setter only ever writes 1 or 0.
				return Active == 1 ? true : false;
			}
			set
			{
				Active = value ? 1 : 0;
				NotifyPropertyChanged("IsActive");
			}
		}

		#endregion
		#region Информация о документе

		/// <summary>
		/// Информация о документе.
		/// </summary>
		public string FullDocumentInfo
		{
			get
			{
				// Each part is appended only when it has a value, in a fixed order. For example,
				// series "12 34", number "567890" and nothing else gives "<type name>, серия 12
				// 34, № 567890".
				StringBuilder stbInfo = new StringBuilder(100);
				stbInfo.Append(Type != null ? Type.Name : string.Empty);
				if (!string.IsNullOrEmpty(Series))
				{
					stbInfo.Append(", серия ");
					stbInfo.Append(Series);
				}
				if (!string.IsNullOrEmpty(Number))
				{
					stbInfo.Append(", № ");
					stbInfo.Append(Number);
				}
				if (EmissionDate.HasValue)
				{
					stbInfo.Append(", выдан ");
					// The custom format with literal dots gives the same day.month.year layout
					// whatever the current culture is.
					stbInfo.Append(EmissionDate.Value.ToString("dd.MM.yyyy"));
					stbInfo.Append("г.");
				}
				if (ExpiryDate.HasValue)
				{
					stbInfo.Append(", действ. до ");
					stbInfo.Append(ExpiryDate.Value.ToString("dd.MM.yyyy"));
					stbInfo.Append("г.");
				}
				if (!string.IsNullOrEmpty(Organization))
				{
					stbInfo.Append(", ");
					stbInfo.Append(Organization);
				}
				if (!string.IsNullOrEmpty(OrganizationCode))
				{
					stbInfo.Append(", код подр. ");
					stbInfo.Append(OrganizationCode);
				}
				return stbInfo.ToString();
			}
		}

		#endregion
		#region Прикрепленные файлы

		/// <summary>
		/// Коллекция имен файлов, связанных с идентификационным документом клиента.
		/// </summary>
		public ROwnerFileObjectCollection AttachedFiles
		{
			get
			{
				CheckLoad();
				if (attachedFiles == null)
				{
					// The collection is created lazily, with this document as its owner.
					attachedFiles = new ROwnerFileObjectCollection(this, false);
				}
				return attachedFiles;
			}
		}

		/// <summary>
		/// Сохраняет прикрепленные свободные файлы в типовых связях.
		/// </summary>
		/// <param name="user">Пользователь.</param>
		public void SaveAttachedFilesToLinks(QUARATOR.Business.BankTopology.IUser user)
		{
			// The check uses the field, not the property, so nothing is linked unless the file
			// collection was already created on this object.
			if (attachedFiles != null)
			{
				ITypicalLink typicalLink = RTypicalLink.GetTypicalLink(157);

				ITypicalLinkMemberCollection members = typicalLink.MemberCollection;
				// The first link member whose primary or secondary type matches this object's
				// TypeID is used. If no member matches, no links are made.
				ITypicalLinkMember member = members.Where(linkMember => linkMember.PrimaryMemberTypeID == TypeID
					|| linkMember.SecondaryMemberTypeID == TypeID).FirstOrDefault();
				if (member != null)
				{
					AttachedFiles.MakeLinksOnSaveOwner((int)member.ID, user);
				}
			}
		}
		#endregion

		#region VirtDelete

		/// <summary>
		/// Удаляет объект из системы.
		/// </summary>
		/// <param name="provider">Поставщик удаления.</param>
		protected override void VirtDelete(IRSaveProvider provider)
		{
			// The AttachedFiles getter creates the collection if needed. Each file is deleted
			// through the same provider before the document itself is deleted.
			if (AttachedFiles.Count() > 0)
			{
				foreach (RFileObject attachedFile in AttachedFiles)
				{
					attachedFile.Delete(provider);
				}
			}
			base.VirtDelete(provider);
		}
		#endregion
		#region INaturalDocIdent Members
		/// <summary>
		/// Exposes the class's own Type through the interface.
		/// </summary>
		INaturalIdentDocType INaturalIdentDoc.Type
		{
			get
			{
				return this.Type;
			}
		}
		#endregion
	}
}
