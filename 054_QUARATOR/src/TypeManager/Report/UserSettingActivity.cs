using QUARATOR.Common;
using QUARATOR.Activity.Core;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.TypeManager.Report;

namespace QUARATOR.TypeManager.Report
{
    /// <summary>
    /// Активность для rеализации принципов безопасной работы с активностью в VSА
    /// </summary>
    public class UserSettingActivity : RBaseActivity
    {
        /// <summary>
        /// конструктор
        /// </summary>
        public UserSettingActivity()
        { 

        }

        /// <summary>
        /// Деиствия при запуске
        /// </summary>
        protected override void OnStarted()
        {
            base.OnStarted();
            ThemeHelper.SetThemeFromConfigFile();
        }

        /// <summary>
        /// Қогда идет завершения активности
        /// </summary>
        protected override void OnTerminating()
        {
            // Writes every setting cached during the session in one transaction when the activity
            // ends; no script state is passed.
            UserSettingPull.SaveSetting(null);
        }
    }
}
