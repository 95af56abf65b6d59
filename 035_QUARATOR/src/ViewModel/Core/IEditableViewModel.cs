/*
 * Editable screen model that adds an OK command and error handling. It extends IDataErrorInfo for
 * binding validation, and it records errors and warnings given by code, with or without a
 * parameters string, or as a ready IError.
 */
using System.ComponentModel;
using System.Windows.Input;
using QUARATOR.Core;

namespace QUARATOR.ViewModel.Core
{
    public interface IEditableViewModel : IViewModel, IDataErrorInfo
    {
        ICommand OkCommand { get; }
        IErrorCollection ErrorCollection { get; }
        void SetWarning(string errorCode, string errorParams);
        void SetWarning(string errorCode);
        void SetError(string errorCode, string errorParams);
        void SetError(string errorCode);
        void SetErrorOrWarning(IError error);
    }
}
