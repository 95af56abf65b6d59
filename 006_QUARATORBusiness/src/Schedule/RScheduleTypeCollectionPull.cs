using System.Linq;
using QUARATOR.BusinessFactory;

namespace QUARATOR.Business.Schedule
{
    /// <summary>
    /// Пулл коллекций для отображения справочников расписаний
    /// </summary>
    public class RScheduleTypeCollectionPull
    {
        static RScheduleTypeCollection allScheduleTypes;

        static RScheduleTypeLinkCollection allLinks;

        /// <summary>
        /// Список всех типов расписаний
        /// </summary>
        public static RScheduleTypeCollection AllScheduleTypes
        {
            get
            {
                // Loaded once and sorted by name; it stays cached until ResetCash.
                if (allScheduleTypes == null)
                {
                    RScheduleTypeCollection col = new RScheduleTypeCollection();
                    col.Load();
                    allScheduleTypes = new RScheduleTypeCollection(col.OrderBy(o => o.Name));
                }
                return allScheduleTypes;
            }
        }

        /// <summary>
        /// Список всех привязок типом расписаний
        /// </summary>
        public static RScheduleTypeLinkCollection AllLinks
        {
            get
            {
                if (allLinks == null)
                {
                    // Kept in load order; callers that need sorting do it themselves.
                    allLinks = new RScheduleTypeLinkCollection();
                    allLinks.Load();
                }
                return allLinks;
            }
        }

        /// <summary>
        /// Список типов расписаний для вида объекта
        /// </summary>
        /// <param name="typeId">ID вида мета-объекта</param>
        /// <returns>Коллекция типов расписаний</returns>
        public static RScheduleTypeCollection GetObjectScheduleTypes(long typeId)
        {
            // Inner join: a schedule type with no link to typeId is left out, and a type linked
            // more than once appears once per link.
            var col = (from p in AllScheduleTypes
                       join pm in AllLinks on p.ID equals pm.ScheduleType.ID
                       where pm.ObjectTypeID == typeId
                       orderby p.Name
                       select p);
            return new RScheduleTypeCollection(col);
        }

        /// <summary>
        /// Список свзязей типа для типа объектов
        /// </summary>
        /// <param name="typeId">Id типа объекта</param>
        /// <returns>Список типов</returns>
        public static RScheduleTypeLinkCollection GetObjectScheduleLinkTypes(long typeId)
        {
            // Sorted by the link's Name, taken from the base object.
            var col = (from pm in AllLinks
                       where pm.ObjectTypeID == typeId
                       orderby pm.Name
                       select pm);
            return new RScheduleTypeLinkCollection(col);
        }

        /// <summary>
        /// Сброс кешированных значений
        /// </summary>
        public static void ResetCash()
        {
            // The next access to either property reloads it from the database; collections already
            // handed out keep their old contents.
            allLinks = null;
            allScheduleTypes = null;
        }
    }
}
