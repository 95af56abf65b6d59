using QUARATOR.Business.Payment;
using QUARATOR.Payment.DALDAVEL.Applications.ViewModels;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Activity.Core;

using QUARATOR.Payment.DALDAVEL.Presentation;

namespace QUARATOR.Payment.DALDAVEL.Applications.Activities
    {
    /// <summary>
    /// Активность, для фазы ввода коммунального платежа
    /// </summary>
    public class CommunalPaymentActivity : RBaseOperPhaseActivity
        {
        #region Конструктор

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="scriptState">Экземпляр интерфейса скрипта состояния операции</param>
        public CommunalPaymentActivity( IScriptState scriptState )
            : base( scriptState )
            {
            }// CommunalPaymentActivity( IScriptState scriptState )

        #endregion Конструктор

        #region Методы базового класса

        /// <summary>
        /// 
        /// Создает соответствующую модель связывания для вида <see cref="QUARATOR.Payment.DALDAVEL.Presentation.CommunalPaymentView"/>.
        /// 
        /// </summary>
        /// <returns>Новая модель вида для связывания.</returns>
        protected override QUARATOR.ViewModel.Core.IViewModel OnGetViewModel()
            {
            // The parameters come from this activity, its RBaseOperPhaseActivity and
            // RCommonBaseOperPhaseActivity bases.
            return new CommunalPaymentViewModel( this );
            } // OnGetViewModel()

        /// <summary>
        /// Метод возвращает вид, с которым взаимодействует активность
        /// </summary>
        /// <returns>Ссылку на вид, с которым взаимодействует активность</returns>
        protected override QUARATOR.View.Core.IView OnGetView()
            {
            return new CommunalPaymentView();
            } // OnGetView()

        /// <summary>
        /// Обработка перед запуском
        /// Вызывается при запуске активности.
        /// </summary>
        protected override void OnStarting( IActivityParameters activityParameters )
            {
            // There are no extra checks; starting is left entirely to the base class.
            base.OnStarting( activityParameters );
            }//OnStarting(IActivityParameters activityParameters)
		
        #endregion Методы базового класса

        #region Параметры активности
        /// <summary>
        /// Использовать сканер штрихкода.
        /// </summary>
        /// <value> true - внешний запуск фазы с установлением признаков отображения клиента и признаком 
        /// запуска сканера штрих-кода при запуске фазы. Для отображения фазы в данном случае будет использоваться тип
        /// отображения клиента "Клиент в центре экрана"; false - все остальные случаи запуска фазы</value>
        [ActivityParameter( AlternativeName = "ИспользоватьСканерШтрихКода" )]
        public BoolWrapper UseBarCodeScaner { get; set; }

        /// <summary>
        /// Используется для доступа к параметрам платежа.
        /// </summary>
        [ActivityParameter( AlternativeName = "ПараметрыПлатежа" )]
        public StringWrapper SerializedParameters { get; set; }
        #endregion Параметры активности
        }//class CommunalPaymentActivity
    
    /// <summary>
    /// Активность, для фазы ввода коммунального платежа.
    /// <remarks>Данная фаза реализует работу с визуальными объектами, необходимо создавать всю информацию об операции внутри неё (формирование документа и т.п.)
    /// Каждый раз, при запуске фазы, будет создаваться новый объект с информацией об операционном документе.</remarks>
    /// </summary>
    public class CommunalPaymentVisualActivity : RBaseEditableVisualActivity
        {
        /// <summary>
        /// 
        /// Создает соответствующую модель связывания для вида <see cref="QUARATOR.Payment.DALDAVEL.Presentation.CommunalPaymentView"/>.
        /// 
        /// </summary>
        /// <returns>Новая модель вида для связывания.</returns>
        protected override QUARATOR.ViewModel.Core.IViewModel OnGetViewModel()
            {
            // The visual variant passes all its preset values explicitly instead of reading phase
            // parameters. The literal false sits between PresetRollbackOnClose and
            // UseBarCodeScaner, and changing the argument order would misbind them.
            return new CommunalPaymentViewModel( this, this.OperationDocument, this.ScriptState, this.PresetClient, this.PresetRollbackOnClose,false, this.UseBarCodeScaner, this.PresetKindOfPayment, this.PresetClientIdentDoc, this.PresetConfirmSaveTemplate );
            }// protected override IViewModel OnGetViewModel()
        /// <summary>
        /// Метод возвращает вид, с которым взаимодействует активность
        /// </summary>
        /// <returns>Ссылку на вид, с которым взаимодействует активность</returns>
        protected override QUARATOR.View.Core.IView OnGetView()
            {
            // Both communal activities share one view, so the view must work with either
            // constructor of the view model.
            return new CommunalPaymentView();
            }// IView OnGetView()

        /// <summary>
        /// Идентификатор до начала выполнения.
        /// </summary>
        /// <value>Идентификатор до начала выполнения.</value>
        public BankOperation.ROperationDocument OperationDocument { get; set; }

        /// <summary>
        /// Окружение бизнес-сценария.
        /// </summary>
        /// <value>Окружение бизнес-сценария.</value>
        public Core.OperationEngine.IScriptState ScriptState { get; set; }

        /// <summary>
        /// Свойство, использовать сканер штрихкода
        /// </summary>
        /// <value>true - внешний запуск фазы с установлением признаков отображения клиента и признаком 
        /// запуска сканера штрих-кода при запуске фазы. Для отображения фазы в данном случае будет использоваться тип
        /// отображения клиента "Клиент в центре экрана"; false - все остальные случаи запуска фазы</value>
        public bool UseBarCodeScaner { get; set; }

        /// <summary>
        /// Свойство, устанавливающее предопределённого клиента. Если свойство установлено, клиент не вводится, а берётся из свойства.
        /// </summary>
        /// <value>Предопределённый клиент.</value>
        public Business.Client.RHistoricalClient PresetClient { get; set; }

        /// <summary>
        /// Свойство, устанавливающее предопределённый документ, удостоверяющий личность клиента.
        /// </summary>
        /// <value>Предопределённый документ, удостоверяющий личность клиента.</value>
        public Business.Client.RHistoricalClientIdentDoc PresetClientIdentDoc { get; set; }

        /// <summary>
        /// Зафиксированный от внешнего источника вид платежа, которую будет обрабатывать активность.
        /// </summary>
        public Business.Payment.RKindOfLegalPayment PresetKindOfPayment { get; set; }

        /// <summary>
        /// Свойство, устанавливающее предопределённое поведение закрытия окна при закрытии с использованием отката.
        /// </summary>
        /// <value>Вернёт <b>true</b>, если при закрытии с использованием отката сразу релизуется объект операции, иначе вернёт <b>false</b>.</value>
        public bool PresetRollbackOnClose { get; set; }

        /// <summary>
        /// Свойство, устанавливающее предопределённое поведение бизнес-сценария при сохранении шаблона.
        /// </summary>
        /// <value>Вернёт <b>true</b>, если при сохранении шаблона после закрытия окна фаза ожидает подтверждения от пользователя, иначе вернёт <b>false</b>.</value>
        public bool PresetConfirmSaveTemplate { get; set; }
        }// class CommunalPaymentVisualActivity
    }//namespace QUARATOR.Payment.DALDAVEL.Applications.Activities
