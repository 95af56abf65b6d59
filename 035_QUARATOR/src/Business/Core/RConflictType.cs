using System;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Business.Core
{
    /// <summary>
    /// Bit flags, so one conflict can combine reasons, for example SameID | SameName = 3.
    /// </summary>
    [Flags]
    public enum RConflictType
    {
        /// <summary>
        /// None carries an empty display string so that no conflict shows as blank text.
        /// </summary>
        [DisplayString("")]
        None = 0, 
        /// <summary>
        /// Такой же айдишник
        /// </summary>
        [DisplayString("Такой же идентификатор")]
        SameID = 1, 
        /// <summary>
        /// Такое же имя
        /// </summary>
        [DisplayString("Такое же имя")]
        SameName = 1 << 1,
        /// <summary>
        /// Такой же Guid
        /// </summary>
        [DisplayString("Такой же Guid")]
        SameGuid = 1 << 2, 
        /// <summary>
        /// Такой же ConstantName
        /// </summary>
        [DisplayString("Такое же ConstantName")]
        SameSystemName = 1 << 3,
        /// <summary>
        /// Другой тип, но совпал ид об.
        /// </summary>
        [DisplayString("Другой тип")]
        OtherTypeId = 1 << 4,
        /// <summary>
        /// Если был зарезервирован ИД.
        /// </summary>
        [DisplayString("Идентификатор был зарезервирован")]
        RezervedId = 1 << 5,
        /// <summary>
        /// Same identifier as an object in the database that has another name.
        /// </summary>
        [DisplayString("Other name")]
        AnotherName = 1 << 6,
        /// <summary>
        /// The conflicting item is an object of the database itself.
        /// </summary>
        [DisplayString("Object")]
        Object = 1 << 7,
        /// <summary>
        /// Conflict flags of a financial accounting scheme.
        /// </summary>
        [DisplayString("G26")]
        G26_CONFLICT = 1 << 8,
        [DisplayString("G45")]
        G45_CONFLICT = 1 << 9,

        // Other names of the same flags, as the overloader and its views use them.
        NoConflict = None,
        SameId = SameID,
        ID = SameID,
        AnotherID = SameID,
        Name = SameName,
        Guid = SameGuid,
        AnotherGuid = SameGuid,
        SystemName = SameSystemName,
        SameConstantName = SameSystemName,
        AnotherConstant = SameSystemName,
        IdBusyOtherType = OtherTypeId,
        SameNameAndId = SameID | SameName,
    }
}
