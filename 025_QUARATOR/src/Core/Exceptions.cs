/*
 * Two RGeneralException types with Russian messages: one reports that a given name was not found,
 * the other that a type, shown by its full name, has no public parameterless constructor.
 */
using System;
using System.Windows;

using QUARATOR.Common;

namespace QUARATOR.Core
{
    public class RNameIsNotValidException : RGeneralException
    {
        public RNameIsNotValidException(string name)
            : base("Имя " + name + " не найдено")
        {}
    }

    public class RNotFoundEmptyContructorException: RGeneralException
    {
        public RNotFoundEmptyContructorException(Type type) :
            base(string.Format("В типе {0} не найден общедоступный конструктор без параметров", type.FullName))
        { }
    }
}
