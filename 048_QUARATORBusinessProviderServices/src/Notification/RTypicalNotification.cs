/*
 * Represents one typical notification setting: it pairs a notification event (the form) with a
 * delivery channel and holds the delivery options, such as priority, output and file format,
 * encryption, archiving, mailbox auto-clean, an exported report and form, a file name template and
 * an actual period. Loading, saving and deletion go through the stored procedures named in the
 * class attributes. The private ID properties marked RSavedProperty carry the raw stored values,
 * and the public properties translate them into collection items, enums and nullable bools. Most
 * getters call CheckLoad before reading a field, and VirtLoad fills the fields either by the
 * event/channel pair or by ID. CreateNotificationForClientConfirmation passes this object to a
 * service that creates a confirmation notification and its code.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Business.CommonDefinitions;
using QUARATOR.Reports;
using QUARATOR.TypeManager.Report;
using QUARATOR.Business.TypeManager.Report;

namespace QUARATOR.Business.ProviderServices.Notification
{
	#region RTypicalNotification class
	/// <summary>
	/// Типовое уведомление
	/// </summary>
	[RLoadProcedure("RNOTIFY.TypicalNotify_GetCRS", AutoAddErrorParam = false)]
	[RSavedProcedure("RNOTIFY.TypicalNotify_Save", CallLoad = false)]
	[RDeleteProcedure("RNOTIFY.TypicalNotify_Delete")]
	[RSavedClassProperty("i18msst", "p_nMSST", "ApplicationStateID")]
	[RSavedClassProperty("i18obid", "p_nOBID", "ID", SavedOraType = DbParameterType.Number, SavedDirection = System.Data.ParameterDirection.InputOutput)]
	[RSavedClassProperty("i18subj", "p_sSUBJ", "Name")]
	[RSavedClassProperty("", "p_bNew", "New", SavedOraType = DbParameterType.Number, SavedDirection = System.Data.ParameterDirection.Input)]
	public class RTypicalNotification : RBusinessObject
	{
		#region private variables
		/// <summary>
		/// Event ID of the form, with 0 meaning no form; VirtLoad uses this and nChannelID to
		/// choose how to look the record up.
		/// </summary>
		private decimal nFormID;
		/// <summary>
		/// Shared by Channel and NotificationChannel, which resolve the same ID through different
		/// lists, so setting either one replaces the other.
		/// </summary>
		private decimal nChannelID;
		private decimal? nPriority;
		private decimal? nReportFormOutputFormatID;
		private decimal? nFileFormatID;
		/// <summary>
		/// Raw auto-clean value: 0 maps to mode 0, a negative value to mode 1, and null or a
		/// positive count to mode 2 in KeepingMessageMode.
		/// </summary>
		private decimal? nAutoCleanID;
		/// <summary>
		/// Cached count for KeepingMessageCount; the first read fills it from a positive
		/// AutoCleanID, and KeepingMessageMode clears it when the value is not positive.
		/// </summary>
		private decimal? keepingMessageCount;
		/// <summary>
		/// Set on the first read of KeepingMessageCount, so later reads return the cache without
		/// copying AutoCleanID again.
		/// </summary>
		private bool isLoadkeepingMessageCount;
		/// <summary>
		/// Stored flag where 1 reads as true and 0 reads as false; any other loaded value reads as
		/// null.
		/// </summary>
		private decimal nIsNeedEncryptionFlag;
		private decimal nNeedArhiveFlagID;
		private decimal? nBodyID;
		private string sReportID;
		private string sReportFormID;
		private string sFileNameTemplate;
		private RDatePeriodDuration actualPeriodDuration;
		#endregion

		#region RTypicalNotification() constructors
		/// <summary>
		/// Инициализация экземпляра класса типового уведомления
		/// </summary>
		public RTypicalNotification()
		{
			Initialization();
		}
		#endregion

		#region RTypicalNotification(RNotificationEvent p_objTypicalNotificationForm, IStandardCollectionItem p_objChannel)
		/// <summary>
		/// Инициализация экземпляра класса типового уведомления
		/// </summary>
		/// <param name="p_objTypicalNotificationForm">Форма уведомлениия</param>
		/// <param name="p_objChannel">канал доставки</param>
		public RTypicalNotification(RNotificationEvent p_objTypicalNotificationForm, IStandardCollectionItem p_objChannel)
			: base(false)
		{
			Initialization();
			Form = p_objTypicalNotificationForm;
			Channel = p_objChannel;
		}
		#endregion

		#region RTypicalNotification(RNotificationForm p_objTypicalNotificationForm, RNotificationChannel p_objChannel)
		/// <summary>
		/// Инициализация экземпляра класса типового уведомления
		/// </summary>
		/// <param name="p_objTypicalNotificationForm">Форма уведомлениия</param>
		/// <param name="p_objChannel">канал доставки</param>
		public RTypicalNotification(RNotificationEvent p_objTypicalNotificationForm, RNotificationChannel p_objChannel)
			: base(false)
		{
			Initialization();
			Form = p_objTypicalNotificationForm;
			NotificationChannel = p_objChannel;
		}
		#endregion

		#region RTypicalNotification(bool bNew)
		/// <summary>
		/// Конструктор объекта
		/// </summary>
		/// <param name="bNew">Признак нового объекта</param>
		public RTypicalNotification(bool bNew)
			: base(bNew)
		{
			Initialization();
			if (bNew)
			{
				// A new object gets an empty duration with RPeriodCode.None, so
				// ActualPeriodDuration is not null before saving; the other constructors leave it
				// null until it is loaded or set.
				this.ActualPeriodDuration = new RDatePeriodDuration(QUARATOR.Core.RPeriodCode.None, null, null);
			}			
		}
		#endregion

		#region RTypicalNotification(decimal iD)
		/// <summary>
		/// Инициализация экземпляра класса типового уведомления по идентификатору экземпляра
		/// </summary>
		/// <param name="iD">Внутренний идентификатор экземпляра</param>
		public RTypicalNotification(decimal iD)
			: base(iD)
		{
			Initialization();
		}
		#endregion

		#region Initialization()
		/// <summary>
		/// Внутренняя инициализация типового уведомления
		/// </summary>
		private void Initialization()
		{
			// Called from every constructor, so each instance carries the typical-notification
			// type code whichever constructor created it.
			this.TypeID = (long)RBusinessObjects.TypicalNotification;
		}    
		#endregion

		#region Create - Создание типового сообщения
		/// <summary>
		/// Создание типового сообщения
		/// </summary>
		public void Create()
		{
			// Only sets the New flag, which is passed to the save procedure as p_bNew.
			this.New = true;
		}

		/// <summary>
		/// Загрузка типового сообщения
		/// </summary>
		protected override void VirtLoad(IRSaveProvider provider)
		{
			// Locking on the provider serializes loads that share the same provider instance.
			lock (provider)
			{
				RCollectionServiceAdapter dataService;

				// Reads the backing fields, not the FormID and ChannelID properties, whose getters
				// call CheckLoad. For example, form 5 with channel 2 loads by that pair, while
				// form 5 with channel 0 loads by ID.
				if (this.nFormID != 0 && nChannelID != 0)
					dataService = new QUARATOR.Business.ProviderServices.Notification.Service.RGetTypicalNotifyService(this.nFormID,this.nChannelID);
				else
					dataService = new QUARATOR.Business.ProviderServices.Notification.Service.RGetTypicalNotifyByIDService(this.ID);

				using (IRDataReader dataReader = dataService.GetDataReader(provider))
				{
					// Only the first row is used; if the reader returns no row, the fields keep
					// their current values.
					if (dataReader.Read())
					{
						base.VirtLoad(dataReader);
					}
				}
			}
		} 
		#endregion

		#region CreateNotificationForClientConfirmation - Отправка уведомления подтверждения операции
		/// <summary>
		/// Выполняет генерацию подтверждения клиента для операции в случае, 
		/// если существует в типовых настройках типовое сообщение. 
		/// При их отсутсвии метод возвращает null
		/// </summary>
		/// <param name="provider">ADO.NET провадер </param>
		/// <param name="scriptState">Состояние выполнения скрипта или операции.</param>
		/// <param name="operationDocumentID">ID операции</param>
		/// <param name="deliveryAddress">адресс доставки сообщения</param>
		/// <param name="confirmationCodeCreationRule">Правило создания кода подтверждения</param>
		/// <param name="confirmationCode">Сгенерированный код подтверждения</param>
		/// <returns>Созданоее уведомление</returns>
		public RNotification CreateNotificationForClientConfirmation(IRSaveProvider provider, QUARATOR.Core.OperationEngine.IScriptState scriptState, decimal operationDocumentID, string deliveryAddress, string confirmationCodeCreationRule, out string confirmationCode)
		{
			RNotification result = null;
			confirmationCode = string.Empty;

			QUARATOR.Business.ProviderServices.Notification.Service.RCreateNotifyForClientConfirmationService createNotifyForClientConfirmationService = new QUARATOR.Business.ProviderServices.Notification.Service.RCreateNotifyForClientConfirmationService(scriptState,operationDocumentID,deliveryAddress, this, confirmationCodeCreationRule);

			RErrorCollection errorCollection = new RErrorCollection();

			try
			{
				createNotifyForClientConfirmationService.Execute(provider);

				// NotificationID is nullable, and null > 0 is false, so a null, zero or negative
				// ID leaves result null.
				if (createNotifyForClientConfirmationService.NotificationID > 0
					&& createNotifyForClientConfirmationService.NotificationID != null)
				{
					// The returned notification is built with only its ID set.
					result = new RNotification();
					result.ID = createNotifyForClientConfirmationService.NotificationID.Value;
				}
				// The confirmation code is taken even when the service returned no notification
				// ID.
				confirmationCode = createNotifyForClientConfirmationService.ConfirmationCode;
			}

			catch (RGeneralException ex)
			{
				// Errors from both catch blocks are gathered and rethrown below as one
				// RGeneralException; other exceptions are wrapped with their ToString text.
				errorCollection.AddRange(ex.ErrorCollection);
			}
			catch (Exception ex)
			{
				errorCollection.Add(new RGeneralException(ex.ToString()));
			}

			if (!errorCollection.IsEmpty)
				throw new RGeneralException(errorCollection);

			return result;
		}
		#endregion

		#region FormID - код формы типового уведомления
		/// <summary>
		/// Код формы типового уведомления
		/// </summary>
		[RSavedProperty("i18nfid", "p_nNFID")]
		private decimal FormID
		{
			get
			{
				CheckLoad();
				return nFormID;
			}
			set
			{
				nFormID = value;
				// Raises the change for Form, because the private ID is only exposed through that
				// property.
				this.NotifyPropertyChanged(() => Form);
			}
		}
		#endregion

		#region Form - Форма типового уведомления
		/// <summary>
		/// Форма типового уведомления
		/// </summary>
		public ITypicalNotificationForm Form
		{
			get
			{
				// Looks up the loaded FormID in the event collection; an ID of 0 is passed to
				// FindByID unchanged.
				return RNotificationCollectionPull.NotificationEvents.FindByID(FormID);
			}
			set
			{
				// Writes the field directly, so setting Form does not trigger CheckLoad; null is
				// stored as 0.
				if (value != null)
				{
					this.nFormID = value.NotifyEventID;
				}
				else
					this.nFormID = 0;

				this.NotifyPropertyChanged(() => Form);
			}
		}
		#endregion

		#region ChannelID - код канала доставки
		/// <summary>
		/// Код канала доставки
		/// </summary>
		[RSavedProperty("i18canl", "p_nCANL")]
		private decimal ChannelID
		{
			get
			{
				CheckLoad();
				return nChannelID;
			}
			set
			{
				nChannelID = value;
				this.NotifyPropertyChanged(() => Channel);
			}
		}
		#endregion

		#region Channel - Канал доставки уведомления
		/// <summary>
		/// Канал доставки уведомления
		/// </summary>
		public IStandardCollectionItem Channel
		{
			get
			{
				// Resolves the ID in the standard collection of sending-channel types, converting
				// it to Int32 for the lookup.
				return RStandardCollectionPull.GetStandardCollection(
					RStandardCollectionTypes.NotificationSendingChannelTypes, true).FindByID(Convert.ToInt32(ChannelID));
			}
			set
			{
				if (value != null)
				{
					this.nChannelID = value.ID;
				}
				else
					this.nChannelID = 0;

				this.NotifyPropertyChanged(() => Channel);
			}
		}

		/// <summary>
		/// Second view of the same nChannelID, resolved through RNotificationChannelList instead of
		/// the standard collection.
		/// </summary>
		public RNotificationChannel NotificationChannel
		{
			get
			{
				return RNotificationChannelList.NotificationChannelList.FindByID(ChannelID);
			}
			set
			{
				if (value != null)
				{
					// Goes through the ChannelID setter, so the Channel change is raised there and
					// again below.
					this.ChannelID = value.ID;
				}
				else
					this.nChannelID = 0;

				this.NotifyPropertyChanged(() => Channel);
			}

		}
		#endregion

		#region Priority - приоритет
		/// <summary>
		/// Приоритет
		/// </summary>
		[RSavedProperty("i18prio", "p_nPRIO")]
		public decimal? Priority
		{
			get
			{
				CheckLoad();
				return nPriority;
			}
			set
			{
				nPriority = value;
				this.NotifyPropertyChanged(() => Priority);
			}
		}
		#endregion

		#region ReportFormOutputFormatID - идентификатор формата результирующего файла
		/// <summary>
		/// Формат результирующего файла
		/// </summary>     
		[RSavedProperty("i18opsm", "p_nOPSM")]
		private decimal? ReportFormOutputFormatID
		{
			get
			{
				CheckLoad();
				return nReportFormOutputFormatID;
			}
			set
			{
				nReportFormOutputFormatID = value;
			}
		}
		#endregion

		#region ReportFormOutputFormat - формат результирующего файла
		public RAvailableExportFormats ReportFormOutputFormat
		{
			get
			{
				CheckLoad();
				// A null stored format reads as RAvailableExportFormats.No.
				if ( this.ReportFormOutputFormatID == null)
					return RAvailableExportFormats.No;

				return (RAvailableExportFormats)ReportFormOutputFormatID.Value;
			}
			set
			{
				// Stores the enum's numeric value first, then replaces it with null for No. No is
				// therefore saved as an empty p_nOPSM, and the getter turns that back into No.
				ReportFormOutputFormatID = (decimal)value;
				if (value == RAvailableExportFormats.No)
				{
					ReportFormOutputFormatID = null;}

				this.NotifyPropertyChanged( () => ReportFormOutputFormat );
			}
		}
		#endregion

		#region FileFormatID - идентификатор формата файла
		[RSavedProperty("i18opft", "p_nOPFT")]
		private decimal? FileFormatID
		{
			get
			{
				CheckLoad();
				return nFileFormatID;
			}
			set
			{
				nFileFormatID = value;
			}
		}
		#endregion

		#region AutoCleanID - Идентификатор автоочистки почтового ящика - 0 - Не очищать Х - храниться последних Х уведомлений, null - храниться указанное кол-во последних елементов
		/// <summary>
		/// Идентификатор автоочистки почтового ящика - 
		/// 0 - Не очищать,
		/// Х - храниться последних Х уведомлений,
		/// Null - храниться указанное кол-во последних елементов
		/// </summary>     
		[RSavedProperty("i18klmn", "p_nKLMN")]
		private decimal? AutoCleanID
		{
			get
			{
				CheckLoad();
				return nAutoCleanID;
			}
			set
			{
				nAutoCleanID = value;
			}
		}
		#endregion

		#region KeepingMessageMode
		/// <summary>
		/// Режим хранения сообщений
		/// </summary>
		public RStandardCollectionItem KeepingMessageMode
		{
			get
			{
				CheckLoad();
				decimal mode;
				// Maps the raw value to a mode ID in NotificationKeepingMessages: 0 gives 0, -5
				// gives 1, and both null and 30 give 2.
				if (nAutoCleanID == 0 && nAutoCleanID !=null)
					mode = 0;
				else if (nAutoCleanID < 0 && nAutoCleanID != null)
					mode = 1;
				else
					mode = 2;

				return RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.NotificationKeepingMessages).FindByID(Convert.ToInt32(mode));
			}
			set
			{
				// Mode 0 stores 0 and mode 1 stores -1; an unknown mode ID falls back to 0.
				if (value.ID == 0)
					this.nAutoCleanID = 0;
				else if (value.ID == 1)
					this.nAutoCleanID = -1;
				else if (value.ID == 2)
				{
					// Mode 2 keeps an existing positive count; a previous 0 or -1 becomes null, so
					// a count can be entered through KeepingMessageCount.
					if( nAutoCleanID <= 0 && nAutoCleanID != null)
					this.nAutoCleanID = null;
				}
				else 
					this.nAutoCleanID = 0;

				// A non-positive or null auto-clean value means no count applies, so the cached
				// KeepingMessageCount is cleared.
				if (AutoCleanID <= 0 || AutoCleanID == null)
				{
					keepingMessageCount = null;
				}


				this.NotifyPropertyChanged(() => KeepingMessageMode);
			}
	    }
		#endregion

		#region KeepingMessageCount - Количество последних уведомлений для хранения
		/// <summary>
		/// Количество последних уведомлений для хранения
		/// </summary>
		public decimal? KeepingMessageCount
		{
			get
			{
				CheckLoad();
				// Example: with AutoCleanID 30, the first read caches and returns 30; with
				// AutoCleanID 0, it returns the cache, which is null unless it was set earlier.
				if (isLoadkeepingMessageCount == false)
				{
					if (AutoCleanID > 0 && AutoCleanID != null)
						keepingMessageCount = AutoCleanID;
				}
				isLoadkeepingMessageCount = true;
				return keepingMessageCount;
			}
			set
			{
				keepingMessageCount = value;
				// Only a positive count is written to AutoCleanID; null or 0 changes the cache but
				// leaves the stored auto-clean value as it was.
				if (keepingMessageCount > 0 && keepingMessageCount != null)
				{
					AutoCleanID = keepingMessageCount;
				}

				this.NotifyPropertyChanged(() => KeepingMessageCount);
			}
		}
		#endregion
		
		#region IsNeedEncryptionFlag - признак шифрования
		/// <summary>
		/// Признак необходимости использования шифрации
		/// </summary>
		[RSavedProperty("i18ench", "p_nENCH")]
		private decimal IsNeedEncryptionFlag
		{
			get
			{
				CheckLoad();
				return nIsNeedEncryptionFlag;
			}
			set
			{
				nIsNeedEncryptionFlag = value;
				this.NotifyPropertyChanged(() => IsNeedEncryption);
			}
		}
		#endregion

		#region IsNeedEncryption - Признак шифрации
		/// <summary>
		/// Признак шифрации
		/// </summary>
		public bool? IsNeedEncryption
		{
			get
			{
				if (this.IsNeedEncryptionFlag == 1m)
				{
					return true;
				}
				else if (this.IsNeedEncryptionFlag == 0m)
				{
					return false;
				}
				else
					return null;
			}
			set
			{
				// Null is stored as 0, so after this setter the property reads back false, not
				// null.
				if (value == null)
					nIsNeedEncryptionFlag = 0;
				else if (value == true)
					nIsNeedEncryptionFlag = 1;
				else
					nIsNeedEncryptionFlag = 0;

				this.NotifyPropertyChanged(() => IsNeedEncryption);
			}
		}
		#endregion

		#region NeedArhiveFlagID - признак архивирования
		/// <summary>
		/// Признак необходимости необходимости архивирования
		/// </summary>
		[RSavedProperty("i18arch", "p_nARCH")]
		private decimal NeedArhiveFlagID
		{
			get
			{
				CheckLoad();
				return nNeedArhiveFlagID;
			}
			set
			{
				nNeedArhiveFlagID = value;
			}
		}
		#endregion

		#region IsNeedArhive - признак архирования
		/// <summary>
		/// Признак архирования
		/// </summary>
		public bool? IsNeedArhive
		{
			get
			{
				if (this.NeedArhiveFlagID == 1m)
				{
					return true;
				}
				else if (this.NeedArhiveFlagID == 0m)
				{
					return false;
				}
				else
					return null;
			}
			set
			{
				// Null and false are both stored as 0; this goes through the NeedArhiveFlagID
				// setter, which raises no change of its own.
				if (value == null)
					NeedArhiveFlagID = 0;
				else if (value == true)
					NeedArhiveFlagID = 1;
				else
					NeedArhiveFlagID = 0;

				this.NotifyPropertyChanged(() => IsNeedArhive);
			}
		}
		#endregion

		#region BodyID - способ доставки
		/// <summary>
		/// Способ доставки
		/// </summary>
		[RSavedProperty("i18body", "p_nBODY")]
		private decimal? BodyID
		{
			get
			{
				CheckLoad();
				return nBodyID;
			}
			set
			{
				nBodyID = value;
			}
		}
		#endregion

		#region EmailDeliveryMode - Способ доставки
		/// <summary>
		/// Способ доставки
		/// </summary>
		public EmailNotificationDeliveryModes EmailDeliveryMode
		{
			get
			{
				CheckLoad();
				EmailNotificationDeliveryModes mode = EmailNotificationDeliveryModes.Unknown;

				// BodyID 0 means attached file and 1 means mail body; null or any other value
				// reads as Unknown.
				if ( BodyID == 0 && BodyID != null)
					mode = EmailNotificationDeliveryModes.AttachedFile;
				else if ( BodyID == 1 && BodyID != null)
					mode = EmailNotificationDeliveryModes.MailBody;

				return mode;
			}
			set
			{
				EmailNotificationDeliveryModes mode = value;
				// Unknown clears BodyID; an enum value not handled here leaves BodyID unchanged.
				if ( mode == EmailNotificationDeliveryModes.Unknown )
					this.BodyID = null;
				else if ( mode == EmailNotificationDeliveryModes.AttachedFile )
						this.BodyID = 0;
				else if ( mode == EmailNotificationDeliveryModes.MailBody )
						this.BodyID = 1;

				this.NotifyPropertyChanged(() => EmailDeliveryMode);
			}
		}
		#endregion
		
		#region ReportID - идентификатор выгружаемого (СВИФТ) / печатаемого отчета (РСБР почта)
		/// <summary>
		/// Идентификатор выгружаемого отчета
		/// </summary>
		[RSavedProperty( "i18reid", "p_sREID" )]
		private string ReportID
		{
			get
			{
				CheckLoad();
				// A null ID is normalized to an empty string, so callers can test it with
				// IsNullOrEmpty.
				if ( this.sReportID == null )
					this.sReportID = string.Empty;
				return sReportID;
			}
			set
			{
				sReportID = value; }
		}

		#region Report - Выгружаемый отчет к форме
		/// <summary>
		/// Выгружаемый отчет к форме
		/// </summary>
		public cutReport Report
		{
			get
			{
				CheckLoad();
				if (!string.IsNullOrEmpty(ReportID))
				{
					try
					{
						// Looks the report up by short name; a missing report yields null instead
						// of an exception.
						return RReportsList.GetByShortName(ReportID);
					}
					catch (RReportNotFoundException)
					{// В случае, если отчет не найден просто возвращается null
						return null;
					}
				}
				else
					return null;
			}
			set
			{
				if (value != null)
				{
					// Only the short name is stored; the report object is looked up again on each
					// read.
					this.ReportID = value.ShortName;
					
				}
				else
					this.ReportID = string.Empty;
				
				this.NotifyPropertyChanged(() => Report);
			}
		}
		#endregion
		#endregion

		#region ReportFormID - имя выгружаемого отчета
		/// <summary>
		/// Имя выгружаемого отчета
		/// </summary>
		[RSavedProperty("i18rfrm", "p_sRFRM")]
		private string ReportFormID
		{
			get 
			{
				CheckLoad();
				if (this.sReportFormID == null)
					this.sReportFormID = string.Empty;
				return sReportFormID;}
			set{
			 sReportFormID = value;}
		}

		/// <summary>
		/// Форма отчета
		/// </summary>
		public RReportForm ReportForm
		{
			get
			{
				CheckLoad();
				// The form is resolved inside the current report, so it reads as null whenever
				// Report does, even when ReportFormID is set.
				if (Report != null && !string.IsNullOrEmpty(ReportFormID))
				{
					return Report.GetFormByName(ReportFormID);
				}
				return null;
			}
			set
			{

				// Null is stored as null, and the ReportFormID getter turns it into an empty
				// string on the next read.
				if (value != null)
				{
					this.ReportFormID = value.Name;
				}
				else
					this.ReportFormID = null;

				this.NotifyPropertyChanged(() => ReportForm);
			}
		}		
		#endregion

		#region FileNameTemplate - шаблон имени файла
		/// <summary>
		/// Шаблон имени файла
		/// </summary>
		[RSavedProperty("i18fnam", "p_sFNAM")]
		public string FileNameTemplate
		{
			get 
			{
				CheckLoad();
				// A null template is normalized to an empty string.
				if (this.sFileNameTemplate == null)
					this.sFileNameTemplate = string.Empty;
				return sFileNameTemplate;
			}
			set { sFileNameTemplate = value;}
		}
		#endregion

		#region RDatePeriodDuration - временной интервал
		/// <summary>
		/// Временной интервал
		/// </summary>
		[RSavedProperty("i18acpc", "p_nACPC", "NumberOfPeriods")]
		[RSavedProperty("i18acpt", "p_sACPT", "PeriodTypeStringID")]
		[RSavedProperty("i18acad", "p_nACAD", "AdditionDays")]
		public RDatePeriodDuration ActualPeriodDuration
		{
			get
			{
				CheckLoad();
				return actualPeriodDuration;
			}
			set
			{
				// The duration is saved as three parameters taken from its NumberOfPeriods,
				// PeriodTypeStringID and AdditionDays members, as declared in the attributes
				// above.
				actualPeriodDuration = value;
				this.NotifyPropertyChanged(() => ActualPeriodDuration);
			}
		}

		#endregion

		#region public override bool Equals(object p_objTypicalNotification)
		/// <summary>
		/// Сравнения с другим типово уведомлением
		/// </summary>
		public override bool Equals(object p_objTypicalNotification)
		{
			if (p_objTypicalNotification == null)
				return false;

			RTypicalNotification tmp = p_objTypicalNotification as RTypicalNotification;
			if (tmp == null)
				return false;
			// Runs after the type check, so an object of another type returns false before
			// identity is tested.
			if (object.ReferenceEquals(this, p_objTypicalNotification))
				return true;
			
			// Each object's DisableAutoLoad value is saved so it can be restored on both return
			// paths below.
			bool bPrevious = this.DisableAutoLoad;
			bool bIsPrevious = tmp.DisableAutoLoad;
			this.DisableAutoLoad = true;
			tmp.DisableAutoLoad = true;
			
			// Two settings are equal when they share the same event and channel pair, or the same
			// ID. When either object has no event or channel, only the IDs are compared.
			if ((this.Form != null && tmp.Form != null && this.Channel != null && tmp.Channel != null
				&& this.Form.NotifyEventID == tmp.Form.NotifyEventID && this.Channel.ID == tmp.Channel.ID) || this.ID == tmp.ID)
			{
				// Restores both objects' flags before returning true.
				this.DisableAutoLoad = bPrevious;
				tmp.DisableAutoLoad = bIsPrevious;
				return true;
			}

			// Restores both objects' flags on the not-equal path.
			this.DisableAutoLoad = bPrevious;
			tmp.DisableAutoLoad = bIsPrevious;
			return false;
		} 
		#endregion

	}

	#endregion
}
