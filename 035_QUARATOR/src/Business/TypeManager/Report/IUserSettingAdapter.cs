/*
 * Exposes commands that save and set user settings; Init binds it to a unique name, an activity
 * and a callback that takes a setting item.
 */
namespace QUARATOR.Business.TypeManager.Report
{
    using System;
    using System.Windows.Input;

    using QUARATOR.Activity.Core;

    public interface IUserSettingAdapter
    {
        ICommand SaveUserSettingCommand { get; }
        
        ICommand SetUserSettingCommand { get; }

        void Init(string unicName, Action<IUserSettingItem> execFuntion, IActivity activity, bool setDefaultOnStart);

        bool EnableRunWithOutFilter { get; set; }
    }
}
