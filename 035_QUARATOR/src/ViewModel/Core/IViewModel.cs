using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

using QUARATOR.Activity.Core;

namespace QUARATOR.ViewModel.Core
{
    /// <summary>
    /// Mode a view model opens in; a view model that sets none is in None, not read-only viewing.
    /// </summary>
    public enum ViewModelEditMode
    {
        /// <summary>
        /// View object properties only. User can't mofify anything
        /// </summary>
        ViewObject = 0,

        /// <summary>
        /// Modify empty new object
        /// </summary>
        NewObject = 1,

        /// <summary>
        /// Modify existing for deleting
        /// </summary>
        DeleteObject = 2,

        /// <summary>
        /// Modify existance object
        /// </summary>
        EditObject = 3,

        /// <summary>
        /// Make copy of existance object
        /// </summary>
        CreateNewAsCopy = 4,
        // No working mode given: nothing is created, edited or deleted
        None = -1,

        // Editing a template again for the dates after the current one; the product group screen reads it
        RepeatEditTemplateAfterCurrData = 5,
        // Opened as a step of a work flow, where the object is loaded by its id; its code is not given in the code
        WorkFlow = -23400,
        // Opened to print the object; its code is not given in the code
        PRINT = -26601,
        // A typical document opened to be made the child of another; its code is not given in the code
        ChildObject = -23502,
        // A new object opened with the add button hidden (the checkbook screens); its code is not given in the code
        PlusButtonHide = -23902,

        // Other names under which the callers use the same modes
        View = ViewObject,
        ReadOnly = ViewObject,
        ViewOnly = ViewObject,
        Read = ViewObject,
        Browse = ViewObject,
        READ = ViewObject,
        VIEW = ViewObject,
        ReadObject = ViewObject,
        ViewingObject = ViewObject,
        ViewMode = ViewObject,
        EditMode = EditObject,
        eView = ViewObject,
        eReadOnly = ViewObject,
        emForReadOnly = ViewObject,
        emForView = ViewObject,
        New = NewObject,
        Create = NewObject,
        Add = NewObject,
        Insert = NewObject,
        CreateNew = NewObject,
        AddNew = NewObject,
        CreateObject = NewObject,
        NEW = NewObject,
        ADD = NewObject,
        eAdd = NewObject,
        emForNew = NewObject,
        Delete = DeleteObject,
        Remove = DeleteObject,
        DELETE = DeleteObject,
        Edit = EditObject,
        ReadWrite = EditObject,
        Modify = EditObject,
        Update = EditObject,
        Edited = EditObject,
        EditingObject = EditObject,
        EDIT = EditObject,
        MODIFY = EditObject,
        eEdit = EditObject,
        emForEditing = EditObject,
        Copy = CreateNewAsCopy,
        CreateCopy = CreateNewAsCopy,
        Copiing = CreateNewAsCopy,
        COPY = CreateNewAsCopy,

        // Card transaction modes whose codes are not in the code: editing with the common fields
        // locked, and the reversal of a transaction
        EditButLockCommon = -24019,
        Reversal = -24020,
        /// <summary>
        /// Opened directly, not from an operation document; editable. Its code is not given; this value matches no real mode.
        /// </summary>
        Direct = -20005,

        /// <summary>
        /// Opened to check the object; read only. Its code is not given; this value matches no real mode.
        /// </summary>
        Check = -20006,

        // The property screen's mode that shows the record of the operation's document without saving it; its code is not given in the code
        emWithoutSave = -26851,
        // The payment order and register matching screen's view of its table ("0-просмотр")
        Table = ViewObject,
    }

    /// <summary>
    /// Base contract of every view model: lifetime, busy state, key bindings and child activities.
    /// </summary>
    public interface IViewModel : INotifyPropertyChanged
    {
        IActivity Activity { get; }

        ICommand CloseCommand { get; }

        void Close();

        /// <summary>
        /// Called after construction to load data.
        /// </summary>
        void Initialize();

        /// <summary>
        /// Result handed back to the activity that started this view model.
        /// </summary>
        IActivityResult GetResult();

        Visibility Visibility { set; get; }

        string Title { set; get; }

        bool IsLongAction { set; get; }

        string LongActionText { set; get; }

        void Activate();

        IList<KeyBinding> InputCommandBindings { get; }

        /// <summary>
        /// Same as StartChildActivity, but shows waitText while the child runs.
        /// </summary>
        void StartChildActivityWithWait(IActivity childActivity, String waitText, IActivityParameters parameters);
        void StartChildActivity(IActivity childActivity, IActivityParameters parameters);

        ViewModelEditMode EditMode { get; set; }
    }
}
