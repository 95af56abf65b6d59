/*
 * Business object for an XML document stored in a repository table. Its class attributes bind
 * saving, deleting and loading to the XMLREPOSIT procedures and map Name and ID to their
 * parameters. Most getters call CheckLoad before returning their field. The document body is kept
 * out of that load and fetched by a direct query on first use. A snapshot of the fetched or last
 * committed body lets NeedToSave detect text changes alongside the base class's own test.
 * DocumentText and DocumentXML are kept in step, validation demands a type, a name and parseable
 * XML, and check-in and check-out run through service objects that turn returned error text into
 * an exception.
 */
using System;
using System.Xml;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.BusinessFactory;
using QUARATOR.Core.Objects.Services;
using QUARATOR.Business.Core;

namespace QUARATOR.Core.Objects
{
	/// <summary>
	/// Описывает полнотекстовый документ, лежащий в файловом хранилище
	/// </summary>
	[RSavedClassProperty("", "p_nNew", "New", SavedOraType = DbParameterType.Number, SavedDirection = System.Data.ParameterDirection.Input)]
	[RSavedClassProperty("X10NAME", "PNAME", "Name")]
	[RSavedProcedure("XMLREPOSIT.SAVE_CRS", AutoAddErrorParam = true)]
	[RDeleteProcedure("XMLREPOSIT.REMOVE_CRS", AutoAddErrorParam = true)]
	[RLoadProcedure("XMLREPOSIT.GET_CRS", AutoAddErrorParam = false)]
	[RSavedClassProperty("p_nOBID", "POBID", "ID", LoadOraType = DbParameterType.Number, LoadDirection = System.Data.ParameterDirection.Input, SavedOraType = DbParameterType.Number, SavedDirection = System.Data.ParameterDirection.InputOutput, DeleteName="OBID", DeleteOraType = DbParameterType.Number)]
	public class RRepositoryXMLDocument : RObject
	{
		/// <summary>
		/// Cached standard-collection item for tYPE, filled on first read of DocumentType.
		/// </summary>
		private QUARATOR.Collection.RStandardCollectionItem documentType = null;

		/// <summary>
		/// Raw type ID as saved and loaded through TYPE.
		/// </summary>
		private decimal? tYPE = null;

		private string DESC = null;

		private string PNAM = null;

		private DateTime? DTED = null;

		private string USER = null;

		private string CHOI = null;

		private decimal? VERS = null;

		private string FLAG = null;

		private string XDOC = null;

		private decimal? isuser = null;

		/// <summary>
		/// Set by LoadXDOC, even when no row was found, so the body is queried at most once.
		/// </summary>
		private bool isloadXDOC = false;

		/// <summary>
		/// Body text as of the last load or commit. NeedToSave compares the current text with it.
		/// </summary>
		private string xDOConLoad = null;

		/// <summary>
		/// Parsed form of the body. It is reset to null whenever the text changes and is rebuilt by
		/// DocumentXML on demand.
		/// </summary>
		private XmlDocument documentXML = null;

		private decimal? PBID = null;

		private decimal? childID = null;

		public RRepositoryXMLDocument()
			: base()
		{
		}

		public RRepositoryXMLDocument(bool isNew)
			: base(isNew)
		{
		}

		public RRepositoryXMLDocument(decimal id)
			: base(id)
		{
		}

		/// <summary>
		/// Тип документа
		/// </summary>
		[RSavedProperty("x10type", "PTYPE")]
		private decimal? TYPE
		{
			get
			{
				CheckLoad();
				return tYPE;
			}
			set
			{
				tYPE = value;
				// Raises the change under DocumentType, since TYPE itself is private.
				RaisePropertyChanged(() => DocumentType);
			}
		}

		/// <summary>
		/// Тип документа
		/// </summary>
		public QUARATOR.Collection.RStandardCollectionItem DocumentType
		{
			get
			{
				CheckLoad();
				// Looks the item up in the RepositorXMLType standard collection, casting the type
				// with (int), which truncates: 3.7 gives FindByID(3). If nothing is found, the
				// cache stays null and the lookup repeats on the next read.
				if (documentType == null && TYPE != null)
					documentType = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.RepositorXMLType).FindByID((int)TYPE);
				return documentType;
			}
			set
			{
				documentType = value;
				// Writes the raw field directly, not through TYPE. A null item gives a null type.
				tYPE = documentType != null ? (decimal?)documentType.ID : null;
				RaisePropertyChanged(() => DocumentType);
			}
		}

		/// <summary>
		/// Описание документа
		/// </summary>
		[RSavedProperty("x10desc", "PDESC")]
		public string Description
		{
			get
			{
				CheckLoad();
				// Null is replaced by an empty string and stored, so after the first read the
				// field is never null. The same pattern holds for the other string getters here.
				if (String.IsNullOrEmpty(DESC))
					DESC = String.Empty;
				return DESC;
			}
			set
			{
				DESC = value;
				RaisePropertyChanged(() => Description);
			}
		}

		/// <summary>
		/// Имя родителя документа
		/// </summary>
		[RSavedProperty("x10pnam", "PNAM")]
		public string ParentDocumentName
		{
			get
			{
				CheckLoad();
				if (String.IsNullOrEmpty(PNAM))
					PNAM = String.Empty;
				return PNAM;
			}
			set
			{
				PNAM = value;
				RaisePropertyChanged(() => ParentDocumentName);
			}
		}

		/// <summary>
		/// Дата последнего редактирования
		/// </summary>
		[RSavedProperty("x10dted", "")]
		public DateTime? LastEditDate
		{
			get
			{
				CheckLoad();
				return DTED;
			}
			set
			{
				DTED = value;
				RaisePropertyChanged(() => LastEditDate);
			}
		}

		/// <summary>
		/// Имя пользователя который произвел последние редактирование
		/// </summary>
		[RSavedProperty("", DeleteName = "USERN")]
		[RSavedProperty("x10user", "PUSER")]
		public string LastEditUser
		{
			get
			{
				CheckLoad();
				if (String.IsNullOrEmpty(USER))
					USER = String.Empty;
				return USER;
			}
			set
			{
				USER = value;
				RaisePropertyChanged(() => LastEditUser);
			}
		}

		/// <summary>
		/// Имя пользователя который в данный момент заблокировал документ
		/// </summary>
		[RSavedProperty("x10choi", "")]
		public string LockUser
		{
			get
			{
				CheckLoad();
				if (String.IsNullOrEmpty(CHOI))
					CHOI = String.Empty;
				return CHOI;
			}
			set
			{
				CHOI = value;
				RaisePropertyChanged(() => LockUser);
			}
		}

		/// <summary>
		/// Версия документа
		/// </summary>
		[RSavedProperty("x10vers", "")]
		public decimal? RevisionNumber
		{
			// Returns the field without calling CheckLoad, unlike most getters in this class.
			get
			{
				return VERS;
			}
			set
			{
				VERS = value;
				RaisePropertyChanged(() => RevisionNumber);
			}
		}

		/// <summary>
		/// Флаг выделения документа
		/// </summary>
		[RSavedProperty("x10flag", "PFLAG")]
		public string Flag
		{
			get
			{
				CheckLoad();
				if (String.IsNullOrEmpty(FLAG))
					FLAG = String.Empty;
				return FLAG;
			}
			set
			{
				FLAG = value;
				RaisePropertyChanged(() => Flag);
			}
		}

		/// <summary>
		/// Идентификатор объекта, который сохранил докуемент
		/// </summary>
		[RSavedProperty("CHILD_OBID", "")]
		public decimal? ChildDocumentID
		{
			get
			{
				return childID;
			}
			private set
			{
				childID = value;
				RaisePropertyChanged(() => ChildDocumentID);
			}
		}

		/// <summary>
		/// Содержимое Репозитарии документов
		/// </summary>
		[RSavedProperty("", "PDOC", SavedOraType = DbParameterType.LongVarChar)]
		private string documentTextToSave { get; set; }

		public string DocumentText
		{
			get
			{
				CheckLoad();
				// The body is queried only for saved objects (ID > 0). A new object starts with
				// empty text.
				if (!isloadXDOC && ID > 0)
					LoadXDOC();
				if (String.IsNullOrEmpty(XDOC))
					XDOC = String.Empty;
				return XDOC;
			}
			set
			{
				// Loads before overwriting. Otherwise a later get would still see isloadXDOC false
				// and replace the new text with the stored body. Loading here also fixes the
				// snapshot to the stored body.
				if (!isloadXDOC && ID > 0)
					LoadXDOC();
				XDOC = value;
				// Also copied into the field bound to the PDOC save parameter.
				documentTextToSave = value;
				RaisePropertyChanged(() => DocumentText);
				// Drops the parsed cache so DocumentXML reparses the new text.
				documentXML = null;
				RaisePropertyChanged(() => DocumentXML);
			}
		}

		/// <summary>
		/// Позволяет работать с документом как с структурой XML
		/// </summary>
		public XmlDocument DocumentXML
		{
			get
			{
				// Parses without throwing. For invalid text the cache stays null, so each read
				// parses again.
				if (documentXML == null)
					documentXML = TryParseToXML(false);
				return documentXML;
			}
			set
			{
				// Loads first for the same reason as the DocumentText setter.
				if (!isloadXDOC && ID > 0)
					LoadXDOC();
				documentXML = value;
				RaisePropertyChanged(() => DocumentXML);
				// Rebuilds the text from OuterXml, or empty for null. The PDOC field is not set
				// here, but NeedToSave copies DocumentText into it.
				XDOC = documentXML != null ? documentXML.OuterXml : String.Empty;
				RaisePropertyChanged(() => DocumentText);
			}
		}

		[RSavedProperty("", "USERTYP", SavedOraType = DbParameterType.Number)]
		private decimal? isUser
		{
			get
			{
				return isuser;
			}
			set
			{
				isuser = value;
				RaisePropertyChanged(() => IsUser);
			}
		}

		/// <summary>
		/// Идентификатор родителького объекта. 
		/// Предназначается для того, что бы хранить иерархию документов.
		/// </summary>
		[RSavedProperty("x10pbid", "PBID")]
		public decimal? OwnerID
		{
			get
			{
				CheckLoad();
				return PBID;
			}
			set
			{
				PBID = value;
				RaisePropertyChanged(() => OwnerID);
			}
		}

		/// <summary>
		/// Определяет действие пользовательской ли это функции
		/// </summary>
		public bool IsUser
		{
			get
			{
				CheckLoad();
				// When no value is known yet, it is derived from the ID and stored: ID 10500 gives
				// 1 (true), ID 500 gives 0 (false).
				if (isUser == null)
					isuser = (ID > 10000) ? 1 : 0;
				return isuser == 1 && isuser != null;
			}
			set
			{
				isuser = (value) ? 1 : 0;
				RaisePropertyChanged(() => IsUser);
			}
		}

		/// <summary>
		/// Проверить документ на корректность XML данных и получить результирующую переменную XMLDocument
		/// </summary>
		public XmlDocument TryParseToXML(bool throwException)
		{
			XmlDocument result = new XmlDocument();
			// With no resolver, external resources referenced by the document are not fetched
			// while loading.
			result.XmlResolver = null;
			try
			{
				// Reading DocumentText may trigger the lazy body query. Empty text fails to parse
				// and yields null.
				result.LoadXml(this.DocumentText);
			}
			catch (XmlException e)
			{
				result = null;
				// Rethrown as RGeneralException with the parser's message only when requested. The
				// validation step passes false.
				if (throwException)
					throw new RGeneralException(e.Message);
			}
			return result;
		}

		/// <summary>
		/// Сделать операцию check out для документа
		/// </summary>
		public void CheckOutDocument(IRSaveProvider connection, string user)
		{
			RRepositoryXMLCheckOutService service = new RRepositoryXMLCheckOutService(this, user);
			service.Execute(connection);
			// Any non-empty error text from the service becomes an exception carrying the
			// service's parameters. CheckInDocument follows the same rule.
			if (!String.IsNullOrEmpty(service.Errors))
				throw new RGeneralException(service.Errors, service.ErrorPatameters);
		}

		/// <summary>
		/// Сделать операцию check in для документа
		/// </summary>
		public void CheckInDocument(IRSaveProvider connection, string user)
		{
			RRepositoryXMLCheckInService service = new RRepositoryXMLCheckInService(this, user);
			service.Execute(connection);
			if (!String.IsNullOrEmpty(service.Errors))
				throw new RGeneralException(service.Errors, service.ErrorPatameters);
		}

		/// <summary>
		/// Загрузка документа из базы данных
		/// </summary>
		private void LoadXDOC()
		{
			// Takes a provider from the pool for this one query and disposes it afterwards.
			using (IRSaveProvider connetion = REnvironment.Current.SaveProviderPool.GetProvider())
			{
				string comandText = "select x10xdoc from x10 where x10obid = :nOBID";
				var cmd = new RBaseCommand(comandText);
				cmd.Parameters.Add("nOBID", ID);
				using (var reader = connetion.ExecuteReader(cmd.SQL, cmd.Parameters))
				{
					// A DBNull value leaves XDOC unchanged. If several rows matched, the last
					// non-null one would win.
					while (reader.Read())
					{
						var loadValue = reader["X10XDOC"];
						if (!DBNull.Value.Equals(loadValue))
							XDOC = Convert.ToString(loadValue);
					}
				}
				isloadXDOC = true;
				xDOConLoad = XDOC;
				// Normalized to empty so the comparison in NeedToSave has a string to compare
				// against.
				if (String.IsNullOrEmpty(xDOConLoad))
					xDOConLoad = String.Empty;
			}
		}

		public override bool NeedToSave
		{
			get
			{
				// This getter has side effects: it copies the current text (possibly loading it)
				// into the save field. For a saved, non-user document with a child ID, it also
				// clears ParentDocumentName.
				documentTextToSave = DocumentText;
				if (!New && !IsUser)
				{
					if (this.ChildDocumentID != null)
						this.ParentDocumentName = String.Empty;
				}
				// The object is dirty if the base class says so or if the text differs from the
				// snapshot taken at load or commit.
				return base.NeedToSave || !xDOConLoad.Equals(documentTextToSave);
			}
		}

		protected override void VirtOnCommit()
		{
			base.VirtOnCommit();
			// Refreshes the snapshot so a committed, unchanged body no longer counts as a pending
			// save.
			xDOConLoad = DocumentText;
		}

		/// <summary>
		/// Проверка на корректность перед сохранением
		/// </summary>
		/// <param name="provider"></param>
		protected override IErrorCollection VirtValidateBeforeSaving(IRSaveProvider provider)
		{
			IErrorCollection retValue = base.VirtValidateBeforeSaving(provider);
			if (DocumentType == null)
				retValue.Add(new RError("Не задан тип документа"));
			if (String.IsNullOrEmpty(Name))
				retValue.Add(new RError("Не задано имя документа"));
			// Empty text and unparseable text are alternatives, so at most one content error is
			// added.
			if (String.IsNullOrEmpty(DocumentText))
				retValue.Add(new RError("Не задано содержимое документа"));
			else if (TryParseToXML(false) == null)
				retValue.Add(new RError("Содержимое документа не является XML документом"));
			return retValue;
		}
	}
}
