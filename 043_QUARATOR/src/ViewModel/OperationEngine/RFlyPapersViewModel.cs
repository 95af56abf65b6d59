using System;
using System.Windows;
using QUARATOR.Activity.Core;
using QUARATOR.Common;
using QUARATOR.Core.Collections;
using QUARATOR.Core.Entity;
using QUARATOR.Core.OperationEngine;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.ViewModel.OperationEngine
{
    /// <summary>
    /// Модель представления активности-заглушки "Летящие бумажки"
    /// </summary>
    internal class RFlyPapersViewModel : QUARATOR.ViewModel.Core.RBaseViewModel
    {
        #region << Private and protected >>

        private System.Timers.Timer m_Timer;

        private string m_sElapsedTime;

        private DateTime m_StartTime;

        private string m_sPhaseName;
        private string m_sOperationName;

        #endregion << Private and protected >>

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="RFlyPapersViewModel"/>.
        /// </summary>
        /// <param name="activity">Активность, с которой связывается данная модель представления</param>
        public RFlyPapersViewModel(IActivity activity)
            : base(activity)
        {
            this.ElapsedTime = string.Empty;
        }

        /// <summary>
        /// Возможность выполнить команду "Закрыть"
        /// В данном случае закрывать окно запрещено
        /// </summary>
        /// <returns>Всегда false</returns>
        protected override bool OnCanCloseCommand()
        {
            // Returning false blocks the user from closing the waiting screen; it closes only
            // through the activity.
            return false;
        }

        /// <summary>
        /// Прошедшее время
        /// </summary>
        public string ElapsedTime
        {
            get
            {
                return this.m_sElapsedTime;
            }

            private set
            {
                this.m_sElapsedTime = value;
                // Called from the timer's worker thread as well as from the constructor and
                // OnInitialize.
                this.RaisePropertyChanged(() => ElapsedTime);
            }
        }

        /// <summary>
        /// Описание этапа
        /// </summary>
        public string PhaseName
        {
            get
            {
                return this.m_sPhaseName;
            }
            set
            {
                this.m_sPhaseName = value;
                this.RaisePropertyChanged(() => PhaseName);
            }
        }

        /// <summary>
        /// Описание операции
        /// </summary>
        public string OperationName
        {
            get
            {
                return this.m_sOperationName;
            }
            set
            {
                this.m_sOperationName = value;
                this.RaisePropertyChanged(() => OperationName);
            }
        }

        /// <summary>
        /// Закрытие.
        /// </summary>
        protected override void OnClose()
        {
            // Окончательно убиваем таймер
            System.Timers.Timer oTimer = System.Threading.Interlocked.Exchange(ref this.m_Timer, null);
            // The Exchange makes sure only one caller disposes the timer, even if OnClose runs
            // twice; the handler is detached before disabling so that no late tick updates a
            // closed model.
            if (oTimer != null)
            {
                oTimer.Elapsed -= this.OnTimedEvent;
                oTimer.Enabled = false;
                oTimer.Close();
            }

            base.OnClose();
        }

        /// <summary>
        /// Инициализация модели представления
        /// </summary>
        protected override void OnInitialize()
        {
            // DateTime.Now is local time, so a clock change while the screen is shown changes the
            // displayed value.
            this.m_StartTime = DateTime.Now;

            // The span is always zero, so the first value shown is "00:00:00" before the first
            // tick.
            TimeSpan span = this.m_StartTime - this.m_StartTime;
            this.ElapsedTime = span.ToString();

            // Таймер для электронных часов
            this.m_Timer = new System.Timers.Timer(1000);
            this.m_Timer.Elapsed += this.OnTimedEvent;
            this.m_Timer.Enabled = true;

            base.OnInitialize();
        }

        /// <summary>
        /// Обработчик таймера
        /// </summary>
        /// <param name="sender">Объект таймера</param>
        /// <param name="e">Информация о событии</param>
        private void OnTimedEvent(object sender, System.Timers.ElapsedEventArgs e)
        {
            TimeSpan span = e.SignalTime - this.m_StartTime;
            // Only hours, minutes and seconds are shown: after 25 hours 3 minutes the clock reads
            // "01:03:00", because days are dropped.
            this.ElapsedTime = string.Format("{0}:{1}:{2}", span.Hours.ToString("00"), span.Minutes.ToString("00"), span.Seconds.ToString("00"));
        }
    }
}
