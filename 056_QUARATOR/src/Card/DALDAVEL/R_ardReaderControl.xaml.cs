/*
 * Shows a smartcard reader's status text and the UID of the inserted card. The first read of
 * ReaderState creates the reader through the business object factory and starts a BackgroundWorker
 * that runs the reader's WaitingChangeStatus. The reader's PropertyChanged events are re-sent to
 * the UI thread when they arrive from elsewhere. There the State value is mapped to a status text,
 * and on insertion the card parameters are read and the UID is pulled out into CardUId. Read
 * errors are recorded against ReaderState in the control's error list.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;

using QUARATOR.View.Core;
using QUARATOR.Core;
using QUARATOR.Activity.Core;
using QUARATOR.Collection;
using System.Windows.Controls.Primitives;
using System.ComponentModel;
using QUARATOR.Business.Card;
using QUARATOR.Common;
using QUARATOR.BusinessFactory;


namespace QUARATOR.Card.DALDAVEL
{
	/// <summary>
	/// Interaction logic for RSmartcardReaderControl.xaml
	/// </summary>
	public partial class RSmartcardReaderControl : RObservableContentControl
	{
		#region Constructor

		public RSmartcardReaderControl()
		{
			this.InitializeComponent();
		}
		#endregion

		#region DependencyProperty CardUId

		/// <summary>
		/// Holds the hex UID text built in Reader_PropertyChanged; it is set to an empty string
		/// when reading the card parameters fails.
		/// </summary>
		public String CardUId
		{
			get
			{
				return (String)GetValue(CardUIdProperty);
			}
			set
			{
				SetValue(CardUIdProperty, value);
			}
		}

		public static readonly DependencyProperty CardUIdProperty
			= DependencyProperty.Register("CardUId", typeof(String), typeof(RSmartcardReaderControl), null); 
		#endregion


		#region Property SmartCardReader

		private ISmartcardReader objSmartCardReader;

		/// <summary>
		/// Created on first access and reused afterwards; StartListen reaches it first, so the null
		/// check in the ReaderState getter turns false once listening has begun.
		/// </summary>
		public ISmartcardReader SmartCardReader
		{
			get
			{
				if (objSmartCardReader == null)
				{
					objSmartCardReader = RBusinessObjectFactory.Current.CreateObject<ISmartcardReader>();
				}
				return objSmartCardReader;
			}
		}
		#endregion

		#region Property BackgroundProcess
		BackgroundWorker objBackgroundProcess;

		private BackgroundWorker BackgroundProcess
		{
			get
			{
				if (objBackgroundProcess == null)
				{
					objBackgroundProcess = new BackgroundWorker();
				}
				return objBackgroundProcess;
			}
		}
		#endregion

		#region Property ReaderState

		/// <summary>
		/// Изменяемое поле объекта
		/// </summary>
		private String sReaderState;

		/// <summary>
		/// Свойство доступа к состоянию устройства
		/// </summary>
		public String ReaderState
		{
			get
			{
				// Listening starts from here at most once: StartListen creates the reader and
				// sReaderState becomes non-empty, so later reads just return the cached text.
				if (objSmartCardReader == null && String.IsNullOrEmpty(sReaderState))
				{
					sReaderState = ("Ожидание карты");
					//Пытаемся подключиться к считывателю
					StartListen();
				}
				return sReaderState;
			}
			// Raises PropertyChanged so bound status text updates; Reader_PropertyChanged only
			// sets it on the UI thread.
			private set
			{
				sReaderState = value;
				this.RaisePropertyChanged(() => this.ReaderState);
			}
		}
		#endregion

		#region Methods

		#region Методы которые выполняются в Background потоке

		#region Delegates
		public delegate void Set_ReaderPropertyChanged_Handler(object sender, PropertyChangedEventArgs e);
		#endregion

		#region Methode StartListen()
		/// <summary>
		/// Подключение к считывателю: the reader's state changes are watched in the background
		/// until StopListen.
		/// </summary>
		void StartListen()
		{
			// Subscribing before starting the worker means state changes raised as soon as
			// WaitingChangeStatus runs are seen; a reader without INotifyPropertyChanged still
			// runs on the worker, but no state reaches this control.
			INotifyPropertyChanged reader = this.SmartCardReader as INotifyPropertyChanged;
			if (reader != null)
				reader.PropertyChanged += Reader_PropertyChanged;
			// Required for the CancelAsync call in StopListen, which throws
			// InvalidOperationException on a worker that does not support cancellation.
			BackgroundProcess.WorkerSupportsCancellation = true;
			BackgroundProcess.DoWork += this.SmartCardReader.WaitingChangeStatus;
			BackgroundProcess.RunWorkerAsync();
		}
		#endregion

		#region Methode StopListen()
		/// <summary>
		/// Закрытие соединения и освобождение устойства для последующих соединений
		/// </summary>
		void StopListen(object sender, RoutedEventArgs e)
		{
			// CancelAsync only sets CancellationPending, so WaitingChangeStatus has to check it
			// for listening to end; StartListen must have enabled cancellation on the worker
			// before this runs.
			BackgroundProcess.CancelAsync();
		} 
		#endregion

		#region Methode Reader_PropertyChanged()
		/// <summary>
		/// Перехватчик события изменения состояния объекта класса Quarator.CardCommon.SmardReader
		/// </summary>
		private void Reader_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// CheckAccess is false when the event comes from another thread such as the background
			// worker; the else branch re-invokes this handler synchronously through the
			// Dispatcher, so properties are only touched on the UI thread.
			if (this.CheckAccess())
			{
				if (e.PropertyName == "State")
				{
					// Ejected and None both map to the waiting text and clear errors; CardUId
					// keeps its last value here.
					if (this.SmartCardReader.State == ReaderSmartcardState.Ejected
						|| this.SmartCardReader.State == ReaderSmartcardState.None)
					{
						this.ReaderState = ("Ожидание карты");
						this.ClearErrors();
					}
					else if (this.SmartCardReader.State == ReaderSmartcardState.Inserted)
					{
						this.ReaderState = ("Карта присутствует");
						//Получаем данные карты
						try
						{
							var listParams = this.SmartCardReader.GetSmartcardParams();

							#region Все хорошо

							foreach (IReadedSmartcardParams param in listParams)
							{
								#region Получаем UID карты
								// Only parameters named UID feed CardUId, and if several are
								// returned the last one wins. Elements are appended up to the
								// first "90", e.g. ["04","A1","B2","90","00"] gives "04A1B2"; with
								// no "90" all elements are joined.
								if (param.CommandShortName == "UID")
								{
									StringBuilder sbCardUId = new StringBuilder();
									for (int i = 0; i < param.HexResponse.Count(); i++)
									{
										if (param.HexResponse[i] == "90")//Если текущий байт равен 90, значит далее идут не UID карты, поэтому останавливаемся в считывании
											break;
										else
											sbCardUId.Append(param.HexResponse[i]);
									}
									//Устанавливаем значение в UID равное результату выполнения команды
									this.CardUId = sbCardUId.ToString();
								}
								#endregion
							}

							#endregion

							this.ClearErrors();
						}
						catch (RGeneralException ex)
						{
							#region Есть ошибки
							// Only RGeneralException is handled: its text is attached to
							// ReaderState in the error list and the UID is cleared, while other
							// exceptions propagate out of the handler.
							this.AddError("ReaderState", ex.ErrorCollection.Text);
							this.CardUId = String.Empty;
							#endregion
						}

					}
					else
					{
						// Any other State value yields the unknown-state text and leaves errors
						// and CardUId unchanged.
						this.ReaderState = ("Неизвестное состояние");
					}
				}
			}
			else
			{
				Set_ReaderPropertyChanged_Handler d = new Set_ReaderPropertyChanged_Handler(Reader_PropertyChanged);
				this.Dispatcher.Invoke(DispatcherPriority.Normal, d, sender, e);
			}
		} 
		#endregion


		#endregion

		#endregion
	}
}
