/*
 * Declares password services: an MD5 hash helper, the parameter list and rules text, and
 * validation in a void form and a Try form returning an error collection.
 */
namespace QUARATOR.Business.TypeManager
{
    using QUARATOR.Collection;
    using QUARATOR.Core;

    public interface ISystemPasswordManager
    {
        string PasswordRulesText { get; }
        string CalculateMD5Hash(string str);

        IStandardCollection GetPasswordParametersList();

        void ValidatePassword(string p_sPassword);

        IErrorCollection TryValidatePassword(string p_sPassword);
    }
}
