/*
 * Attribute roles numbered 0 to 4, each with a Russian display string; NoRole is 0, so it is also
 * the default value.
 */
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Business.TypeManager
{
    public enum AttributeRole
    {
        [DisplayString("<Нет>")]
        NoRole             =0,
        /// <summary>
        /// Идентификатор объекта.
        /// </summary>
        [DisplayString("Идентификатор объекта")]
        ObjectIdentifier   =1,
        [DisplayString("Тип объекта")]
        ObjectType         =2,
        [DisplayString("Состояние объекта")]
        ObjectState        =3,
        [DisplayString("Наименование объекта")]
        ObjectName         =4
    }
}
