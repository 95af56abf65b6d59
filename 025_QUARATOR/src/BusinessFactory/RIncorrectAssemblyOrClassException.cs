/*
 * Exception reported when the type manager's declaration for a type ID has a blank assembly or
 * class name; the message shows the ID as a whole number.
 */
using System;
using QUARATOR.Core;

namespace QUARATOR.BusinessFactory {
    public class RIncorrectAssemblyOrClassException : SystemException {
        public RIncorrectAssemblyOrClassException(decimal typeID, string assembly, string className) : base(String.Format("Для типа с идентификатором {0} некорректно указана сборка: {1} или класс: {2}", Convert.ToInt64(typeID), assembly, className)) { }
    }
}
