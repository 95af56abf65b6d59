/*
 * Connects a form to its stored view settings. On creation it loads the setting collection for the
 * form name and employee, picks the default setting for the given PHTP, OPTP and PHID, and applies
 * that setting's styles to the form. Routed commands registered on the form then drive the rest.
 * Element changes record old styles into the current setting, creating one on the first change.
 * Save commands write one element or the whole form through a pooled save provider, and the dialog
 * command stores a copy as a new setting. The window's save-setting event triggers the same full
 * save.
 */
using System;
using System.Windows;
using System.Windows.Input;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Interfaces.DataStructures;
using QUARATOR.Controls.Xaml.Settings;
using QUARATOR.Core;
using QUARATOR.Core.ConstructionSpace;
using QUARATOR.Core.OperationEngine;
using QUARATOR.View.Core;
using System.Windows.Controls;

namespace QUARATOR.Controls.Xaml
{
    public class RFormSetting:IDisposable
    {
        public string FormName { get; set; }
        public FrameworkElement Form { get; set; }
        public RSetting Setting;
        /// <summary>
        /// Context values kept for the lazily created setting in SettingChanged; they stay null
        /// until Init runs.
        /// </summary>
        private decimal? PHTP = null;
        private int? PHID = null;
        private decimal? OPTP = null;
        private decimal? EMID = null;
        public RSettingCollection SettingCollection;
        /// <summary>
        /// The int and long arguments widen to decimal in Init, so this overload and the
        /// script-state overload end in the same state.
        /// </summary>
        public RFormSetting(FrameworkElement Form, string FormName, int PHTP, long OPTP, int PHID, decimal EMID)
        {
            Init(Form, FormName,PHTP,OPTP,PHID,EMID);
        }

        /// <summary>
        /// The window's save-setting event is subscribed before Init, so a failing Init still
        /// leaves the event wired, but Setting and SettingCollection may then be null.
        /// </summary>
        public RFormSetting(RForm WindowForm, FrameworkElement Form, string FormName, IScriptState SS)
        {
            WindowForm.SaveSettingEvent += new EventHandler(WindowForm_SaveSettingEvent);
            // The RsForm is either the form itself or its first descendant of that type; when
            // neither exists, no parent window is set.
            RsForm rs = Form as RsForm;
            if (rs == null)
                rs = QUARATOR.View.Core.Helper.FindFirstChildElement<RsForm>(Form);
            if (rs != null)
                rs.ParentWindow = WindowForm;
            try
            {
                Init(Form, FormName,SS.PHTP,SS.OPTP,SS.PHID,SS.EMID);
            }
            catch (Exception ex)
            {
                REnvironment.Current.ShowExceptionMessage(new Exception("Ошибка инициализации настроек \n", ex));
            }
        }

        void WindowForm_SaveSettingEvent(object sender, EventArgs e)
        {
            Save(null);
        }

        /// <summary>
        /// Commands are bound before the collection loads, so they exist even when no stored
        /// setting matches. When FindDefaultSetting returns null, the form keeps its own styles
        /// until a change creates a setting.
        /// </summary>
        void Init(FrameworkElement Form, string FormName, decimal PHTP, decimal OPTP, int PHID, decimal EMID)
        {
            this.Form = Form;
            this.FormName = FormName;
            this.OPTP = OPTP;
            this.PHTP = PHTP;
            this.PHID = PHID;
            this.EMID = EMID;
            AddCommands();
            SettingCollection = new RSettingCollection(FormName, EMID);
            Setting = SettingCollection.FindDefaultSetting(PHTP, OPTP, PHID);
            if (Setting != null)
                Setting.ApplySetting(Form);
        }

        void AddCommands()
        {
            QUARATORCommands.AddCommand(Form, QUARATORCommands.SaveSetting, SaveSettingExecuted, null);
            QUARATORCommands.AddCommand(Form, QUARATORCommands.SettingChanged, SettingChanged, null);
            QUARATORCommands.AddCommand(Form, QUARATORCommands.ApplySetting, ApplySetting, null);
            QUARATORCommands.AddCommand(Form, QUARATORCommands.ShowSettingDialog, ShowSettingDialog, null);
            QUARATORCommands.AddCommand(Form, QUARATORCommands.ResetSetting, ResetSetting, null);
        }

        /// <summary>
        /// The command parameter chooses the scope: a FrameworkElement saves just that element's
        /// style row, while any other value or none becomes null and saves the whole form.
        /// </summary>
        void SaveSettingExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            FrameworkElement RForm = e.Parameter as FrameworkElement;
             
            Save(RForm);
        }

        /// <summary>
        /// Without a setting, a form implementing IRSaveSetting gets one built from its own old
        /// style through SettingChanged; any other form only gets a message and nothing is saved.
        /// Database save errors show their collected text, and other exceptions show their full
        /// text. The provider is then returned to the pool.
        /// </summary>
        public void Save(FrameworkElement element)
        {
            if (Setting == null && Form != null)
            {
                IRSaveSetting RSaveSetting = Form as IRSaveSetting;
                if (RSaveSetting != null) SettingChanged(RSaveSetting, Form);
                else
                {
                    MessageBox.Show("Нет изменений и не чего сохранять в настройках элемента");
                    return;
                }
                    
            }
            IRSaveProvider pConnection = REnvironment.Current.SaveProviderPool.GetProvider();
            try
            {
                if (element == null)
                    Setting.SaveAllSetting(pConnection, Form);
                else Setting.SaveSetting(pConnection, element);
            }
            catch (RDBSavedException ex)
            {
                REnvironment.Current.ShowExceptionMessage(ex.ErrorCollection.Text);
            }
            catch (Exception e)
            {
                REnvironment.Current.ShowExceptionMessage(new Exception( e.ToString()));
            }
            REnvironment.Current.SaveProviderPool.ReleaseProvider(pConnection);
            
        }

        /// <summary>
        /// The same command parameter is cast both ways, so one object must be both the
        /// IRSaveSetting and the named FrameworkElement.
        /// </summary>
        void SettingChanged(object sender, ExecutedRoutedEventArgs e)
        {
            IRSaveSetting RStyle = e.Parameter as IRSaveSetting;
            FrameworkElement Element = e.Parameter as FrameworkElement;
            SettingChanged(RStyle, Element);
        }

        /// <summary>
        /// Both conditions are needed because style rows are found by element Name; an unnamed
        /// element or one without IRSaveSetting is only logged as information.
        /// </summary>
        void SettingChanged(IRSaveSetting RStyle, FrameworkElement Element)
        {
            if (RStyle != null && !string.IsNullOrEmpty(Element.Name))
                SettingChanged(Element, RStyle.OldStyle);
            else REnvironment.Current.Protocol.PutMessage(QUARATOR.Protocol.Core.RProtocolMessageTypes.Information, "Для применения настройки у элемента должно быть имя и он должен поддерживать интерфейс IRSaveSetting");
        }

        /// <summary>
        /// The first recorded change creates the setting with ID 0, name "Default", the stored
        /// context and FLAG 1, with a comment carrying today's long date. A row is added only when
        /// no row yet exists for the element's name.
        /// </summary>
        public void SettingChanged(FrameworkElement Element,Style OldStyle)
        {
            if (Setting == null)
            {
                Setting = new RSetting(0, "Default", FormName, PHTP, OPTP, PHID, EMID, 1,
                    "Новая настройка " + DateTime.Now.ToLongDateString());
            }
            RStyle StyleInList = Setting.StyleList.Find(Element.Name);
            if (StyleInList == null)
            {
                StyleInList = new RStyle(Element.Name, OldStyle);
                Setting.StyleList.Add(StyleInList);
            }
            else
            {
                StyleInList = new RStyle(Element.Name, OldStyle);
            }
        }

        /// <summary>
        /// Reapplies every style row of the current setting to the form; it does nothing when there
        /// is no setting.
        /// </summary>
        void ApplySetting(object sender, ExecutedRoutedEventArgs e)
        {
            if (Setting != null) Setting.ApplySetting(Form);
        }

        /// <summary>
        /// The dialog opens with no owner window and receives the current setting, which may be
        /// null, and the collection the new setting is added to.
        /// </summary>
        void ShowSettingDialog(object sender, ExecutedRoutedEventArgs e)
        {
            NewSettingDialogController DialogController = new NewSettingDialogController(null, Form, Setting, SettingCollection);
            DialogController.Closing += new EventHandler(DialogController_Closing);
        }

        void DialogController_Closing(object sender, EventArgs e)
        {
        }

        void ResetSetting(object sender, ExecutedRoutedEventArgs e)
        {

        }

        #region IDisposable Members

        /// <summary>
        /// Drops the references to the setting, collection and form so later calls on this object
        /// no longer reach them.
        /// </summary>
        public void Dispose()
        {
            Setting=null;
            SettingCollection=null;
            Form = null;
        }

        #endregion

        ~RFormSetting()
        {
        }
    }
}
