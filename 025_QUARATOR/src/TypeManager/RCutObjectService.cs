using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.BusinessFactory;
using QUARATOR.Collection.Builder;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.TypeManager
{
    /// <summary>
    /// Объекты базы по типу: список объектов, свободное имя и конфликты загружаемых объектов с объектами базы.
    /// Объекты типа читаются из таблицы O23 (идентификатор, тип и Guid объекта), имена - через фабрику объектов.
    /// </summary>
    public class RCutObjectService : IMetaDataObjectService
    {
        private const string AllObjectsSql = "Select O23OBID, O23OBTP, O23GUID from O23 where O23OBTP = :OBTP";

        #region IMetaDataObjectService

        public string GetNextName(string name, long typ, out bool ok)
        {
            return GetNextNameSt(name, typ, out ok);
        }

        List<ConflictStruct> IMetaDataObjectService.GetObjectConflicts(List<Tuple<object, long, string, string>> obList)
        {
            return GetObjectConflicts(obList);
        }

        List<IBDObjectReference> IMetaDataObjectService.GetAllObjects(long typeId, int maxCount, string sqlWhere)
        {
            return GetAllObjects(typeId, maxCount, sqlWhere);
        }

        public bool IsIdBisy(long typeId, long id)
        {
            return SqlHelper.ExecuteSelectSimpleLong("Select count(*) from O23 where O23OBTP = :OBTP and O23OBID = :OBID",
                new NamedValue(typeId, "OBTP"), new NamedValue(id.ToString(), "OBID")) > 0;
        }

        #endregion

        /// <summary>
        /// Получить все объекты определенного типа (не больше maxCount, если он задан)
        /// </summary>
        public static List<IBDObjectReference> GetAllObjects(long typeId, int maxCount = 0, string sqlWhere = null)
        {
            string sql = AllObjectsSql;
            if (!string.IsNullOrWhiteSpace(sqlWhere))
                sql += " and (" + sqlWhere + ")";
            if (maxCount > 0)
                sql += " and rownum <= :MAXCOUNT";
            RBaseCommand command = new RBaseCommand(sql);
            command.Parameters.Add("OBTP", typeId);
            if (maxCount > 0)
                command.Parameters.Add("MAXCOUNT", maxCount);
            var result = new List<IBDObjectReference>();
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                using (IDataReader rdr = provider.ExecuteReader(command.SQL, command.Parameters))
                {
                    while (rdr.Read())
                        result.Add(CreateReference(Convert.ToString(rdr["O23OBID"]), typeId, Convert.ToString(rdr["O23GUID"])));
                }
            }
            return result;
        }

        /// <summary>
        /// Ссылка на объект по его идентификатору из O23: отчет хранится под кратким именем (оно в Tag).
        /// </summary>
        internal static CutObject CreateReference(string identifier, long typeId, string guid)
        {
            decimal id;
            if (!decimal.TryParse(identifier, out id))
                id = typeId == (long)RObjectStandardTypes.Report ? ReportNameIdCollection.GetId(identifier) : 0;
            return new CutObject(id, typeId, guid) { Tag = identifier };
        }

        /// <summary>
        /// Следующее свободное имя для объекта типа: имя с номером в скобках, которого нет у объектов типа.
        /// isChanged - удалось ли подобрать новое имя.
        /// </summary>
        public static string GetNextNameSt(string name, long typ, out bool isChanged)
        {
            return NextFreeName(name, LoadNames(GetAllObjects(typ, 0, null)).Select(o => o.Name), out isChanged);
        }

        /// <summary>
        /// Первое из имен «имя (1)», «имя (2)» … которого нет среди занятых; номер в скобках у исходного имени заменяется.
        /// </summary>
        internal static string NextFreeName(string name, IEnumerable<string> takenNames, out bool isChanged)
        {
            var taken = new HashSet<string>(takenNames.Where(n => n != null), StringComparer.OrdinalIgnoreCase);
            string baseName = Regex.Replace(name ?? string.Empty, @"\s*\(\d+\)$", string.Empty);
            for (int i = 1; i <= taken.Count + 1; i++)
            {
                string candidate = string.Format("{0} ({1})", baseName, i);
                if (!taken.Contains(candidate))
                {
                    isChanged = true;
                    return candidate;
                }
            }
            isChanged = false;
            return name;
        }

        /// <summary>
        /// Конфликты объектов (идентификатор, тип, имя, Guid) с объектами того же типа в базе.
        /// </summary>
        public static List<ConflictStruct> GetObjectConflicts(List<Tuple<object, long, string, string>> obList)
        {
            var result = new List<ConflictStruct>();
            var storedByType = new Dictionary<long, List<CutObject>>();
            foreach (var ob in obList)
            {
                List<CutObject> stored;
                if (!storedByType.TryGetValue(ob.Item2, out stored))
                {
                    stored = LoadNames(GetAllObjects(ob.Item2, 0, null));
                    storedByType.Add(ob.Item2, stored);
                }
                result.AddRange(FindConflicts(ob, stored));
            }
            return result;
        }

        /// <summary>
        /// По одному конфликту на каждый объект базы, совпавший с объектом по идентификатору, имени или Guid.
        /// </summary>
        internal static List<ConflictStruct> FindConflicts(Tuple<object, long, string, string> ob, IEnumerable<CutObject> stored)
        {
            var result = new List<ConflictStruct>();
            string identifier = Convert.ToString(ob.Item1);
            foreach (var obj in stored)
            {
                RConflictType conflict = RConflictType.None;
                if (!string.IsNullOrEmpty(identifier) && (identifier == obj.Tag || identifier == obj.ID.ToString()))
                    conflict |= RConflictType.SameID;
                if (!string.IsNullOrEmpty(ob.Item3) && string.Equals(ob.Item3, obj.Name, StringComparison.OrdinalIgnoreCase))
                    conflict |= RConflictType.SameName;
                if (!string.IsNullOrEmpty(ob.Item4) && string.Equals(ob.Item4, obj.Guid, StringComparison.OrdinalIgnoreCase))
                    conflict |= RConflictType.SameGuid;
                if (conflict != RConflictType.None)
                    result.Add(new ConflictStruct { ConflictType = conflict, ObjectReference = obj });
            }
            return result;
        }

        /// <summary>
        /// Имена объектов читаются через фабрику; объект, который не читается, остается без имени.
        /// </summary>
        private static List<CutObject> LoadNames(IEnumerable<IBDObjectReference> objects)
        {
            var result = new List<CutObject>();
            foreach (CutObject obj in objects)
            {
                try
                {
                    var loaded = RBusinessObjectFactory.Current.GetObject(obj.ID, obj.TypeID);
                    if (loaded != null)
                        obj.Name = loaded.Name;
                }
                catch (Exception)
                {
                }
                result.Add(obj);
            }
            return result;
        }

        public static void SaveGuidStatic(RObject obj, IRSaveProvider provider)
        {
            GuidService.SaveGuidStatic(obj, provider);
        }

        public static void SaveGuidStatic(string guid, object id, long typ, IRSaveProvider provider)
        {
            GuidService.SaveGuidStatic(guid, id, typ, provider);
        }

        /// <summary>
        /// Отчет о пересекающихся объектах одного типа.
        /// </summary>
        public static CydaLixReport GetObjectReport(long typeId)
        {
            return GetObjectConflictReport(new List<long> { typeId });
        }

        /// <summary>
        /// Отчет об объектах указанных типов, Guid которых есть и у другого объекта.
        /// Тип, которого нет в метаданных, отвергается.
        /// </summary>
        public static CydaLixReport GetObjectConflictReport(List<long> typeIds)
        {
            foreach (long typeId in typeIds)
            {
                if (RTypePull.GetTypeDeclaration(typeId) == null)
                    throw new ArgumentException(string.Format("Тип {0} не найден", typeId));
            }
            // Каждый тип - числовой параметр отчета :TP0, :TP1 ..., значение по умолчанию которого - идентификатор типа.
            var report = new CydaLixReport(true) { Name = "Объекты типов " + string.Join(",", typeIds) };
            var names = new List<string>();
            for (int i = 0; i < typeIds.Count; i++)
            {
                RReportParameter parameter = report.AddParameter(i);
                parameter.Name = "TP" + i;
                parameter.ParameterType = CYDALIXParameterType.Number;
                parameter.DefaultValueExpression = typeIds[i].ToString(CultureInfo.InvariantCulture);
                names.Add(":" + parameter.Name);
            }
            report.ResetParameterMetadata();
            report.Query = "Select O23OBID, O23OBTP, O23GUID from O23 where O23OBTP in (" + string.Join(",", names) + ")" +
                           " and exists (Select 1 from O23 b where b.O23GUID = O23.O23GUID" +
                           " and (b.O23OBTP <> O23.O23OBTP or b.O23OBID <> O23.O23OBID))";
            return report;
        }
    }
}
