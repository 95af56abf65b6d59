using QUARATOR.Activity.Core;
using QUARATOR.Activity.Event;
using QUARATOR.TypeManager.Report;
using System.Runtime.InteropServices;
namespace QUARATOR.Activity.Application
{
    /// <summary>
    /// Root activity of the client: starts the event manager and the user-settings activity as
    /// children, both with this activity's own parameters.
    /// </summary>
    [ComVisible(false)]
    internal class RApplicationActivity : RBaseActivity, IApplicationActivity
    {
        private IActivity m_EventActivity;
        /// <summary>
        /// Состояния пользователя : Операции WEB APPLICATION
        /// </summary>
        private IActivity _userSettingActivity;
        public RApplicationActivity()
        {

        }

        protected override void OnStarted()
        {
            // The event manager is created and started before the user-settings activity, and both
            // are started before base.OnStarted runs.
            m_EventActivity = RActivityFactory.Current.CreateActivity<REventManagerActivity>(this);
            m_EventActivity.Start(this.Parameters);
            // Состояния пользователя : Операции WEB APPLICATION
            // Добавление обработки глобальных активностей WEB APPLICATION
            _userSettingActivity = RActivityFactory.Current.CreateActivity<UserSettingActivity>(this);
            _userSettingActivity.Start(this.Parameters);
            //---------------------------------------------------------------------------------
            base.OnStarted();
        }

        /// <summary>
        /// Clears the stored reference to whichever child ended, so it is not used after
        /// termination. Always returns false, so a child ending never terminates this activity.
        /// </summary>
        protected override bool CanTerminateOnTerminateChildActivity(IActivity activity)
        {
            if (activity == m_EventActivity)
                m_EventActivity = null;
            //Состояния пользователя : Операции WEB APPLICATION
            //Отработка стандартного завершения глобальных активностей WEB APPLICATION
            else if (activity == _userSettingActivity)
                _userSettingActivity = null;
            return false;
        }

    }
}
