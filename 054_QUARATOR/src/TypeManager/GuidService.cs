/*
 * Maps object types and identifiers to GUIDs and hands out new numeric ids by running Oracle-style
 * "select ... from dual" queries. A request for a new id uses a per-type definition. These
 * definitions are parsed once from the embedded NextIdFunctions.xml resource into a static
 * dictionary. A definition either calls a stored function with an IsStandart flag or reads a
 * sequence's NEXTVAL. GUID lookup, creation and reverse lookup each take a provider from the
 * current environment's pool, call a function of the export_object_xml package and read the first
 * column of the first row. Saving a GUID instead runs an anonymous PL/SQL block on a provider the
 * caller passes in.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml;
using QUARATOR.Business.Core;
using System.Windows;
using QUARATOR.Common;
using QUARATOR.Core.Extensions;
using QUARATOR.Core;

namespace QUARATOR.TypeManager
{
    public  class GuidService : IGuidService
    {
        /// <summary>
        /// Filled on first use by NextIdFunctionList and shared by all instances, so errors
        /// recorded on an entry stay for the life of the process.
        /// </summary>
        private static Dictionary<long, NextIdFunction> _nextIdFunctionList;

        /// <summary>
        /// Returns the next id for type typ, or -1 if the query yields no row. Throws when typ has
        /// no definition or its definition carries an error.
        /// </summary>
        long IGuidService.GetNextId(long typ, bool standart)
        {
            Int64 nextId = -1;
            if (!NextIdFunctionList.ContainsKey(typ))
            {
                throw new Exception(string.Format("В Файле {0} не найдено опеределение функции получения идентификатора для типа {1}", ("NextIdFunctions.xml"), typ));
            }
            NextIdFunction function =   NextIdFunctionList[typ];
            // Errors recorded while parsing (unknown RealizationType, duplicate TypeId) or by an
            // earlier failed call stop the type here, without a database round trip.
            if (!string.IsNullOrEmpty(function.Error))
            {
                throw new Exception(string.Format("Oшибка определения идентификатора {0} для типа {1}",  function.Error, typ));
            }
            
             string functionSql =   function.Function;
             // Example: a Function entry with text F becomes "Select F(:IsStandart) from dual".
             // Any other kind, with text S, becomes "Select S.NEXTVAL from dual".
             if (function.Tup == NextIdFunctionTypes.Function)
             {
                 functionSql += "(:IsStandart)";
             }
             else
             {
                 functionSql += ".NEXTVAL";
             }
            string sql = "Select " + functionSql + "  "
                              + " from dual ";
            RBaseCommand command = new RBaseCommand(sql);
            // The flag is bound only when the SQL contains the :IsStandart placeholder.
            if (function.Tup == NextIdFunctionTypes.Function)
            {
                command.Parameters.Add("IsStandart", standart);
            }

            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                try
                {
                    using (IDataReader rdr = provider.ExecuteReader(command.SQL, command.Parameters))
                    {
                        if (rdr.Read())
                        {
                            nextId = Convert.ToInt64(rdr[0]);
                        }
                    }
                }
                catch (Exception ex) 
                {
            
                    // The message is stored on the shared definition, so every later call for this
                    // type fails at the check above.
                    function.Error =  ex.Message;
                    throw new Exception (string.Format("Oшибка определения идентифкикатора {0} для типа {1}", function.Error, typ));
                } 
                
            }
            return nextId;
        }


        /// <summary>
        /// Each Object node gives one entry. TypeId is the key, RealizationType is parsed into
        /// NextIdFunctionTypes with Enum.TryParse, which is case-sensitive and also accepts numeric
        /// text, and the node's inner text is the function or sequence name. An unparsed kind
        /// leaves Function unset and records an error instead.
        /// </summary>
        internal static Dictionary<long, NextIdFunction> NextIdFunctionList 
        {
            get 
            {
                 if (_nextIdFunctionList == null)
                 {
                     _nextIdFunctionList = new Dictionary<long, NextIdFunction>();
                     string nextIdFilePath = LoadResources.GetStringFromResource("NextIdFunctions.xml");
                     XmlDocument nextIdDocument = new XmlDocument();
                     nextIdDocument.LoadXml(nextIdFilePath);
                     XmlNodeList nextIdFunctions = nextIdDocument.SelectNodes("//Object");
                     foreach (XmlNode nextIdFunctionNode in nextIdFunctions)
                     {
                         Int64 typ = Convert.ToInt64(QUARATOR.Core.XMLHelper.GetAttrSafety(nextIdFunctionNode, "TypeId"));
                         NextIdFunction nextIdFunction = new NextIdFunction();
                         string tupStr = XMLHelper.GetAttrSafety(nextIdFunctionNode, "RealizationType");
                         NextIdFunctionTypes tup;
                         if (Enum.TryParse(tupStr, out tup))
                         {
                            nextIdFunction.Tup = tup;
                            nextIdFunction.Function = nextIdFunctionNode.InnerText;
                         }
                         else
                         {
                             nextIdFunction.Error = string.Format("В Файле {0}  найдено опеределение функции  получения идентификатора для типа {1} с неизвестным значением атрибута TypeId={2} ", ("NextIdFunctions.xml"), typ, tupStr); ;
                         }
                         // For a duplicate TypeId, the first definition is kept but marked with an
                         // error, so that type can no longer get ids. The later definitions are
                         // dropped.
                         if (_nextIdFunctionList.ContainsKey(typ))
                         {
                             _nextIdFunctionList[typ].Error = string.Format("В Файле {0}  найдено больше одного опеределениия функций получения идентификатора для типа {1}", ("NextIdFunctions.xml"), typ);
                         }
                         else
                         {
                             _nextIdFunctionList.Add(typ, nextIdFunction);
                         }
                     }
                 }
                 return _nextIdFunctionList;
            }
        }

        /// <summary>
        /// Converts the numeric id to its text form and reuses the string overload.
        /// </summary>
        public string FindGuidByIdentifier(Int64 id,long typ)
        {
            return FindGuidByIdentifier(id.ToString(), typ);
        }

        /// <summary>
        /// Calls FindGuidById with the identifier as text and the type number. Returns null when no
        /// row comes back, otherwise the first column converted to a string.
        /// </summary>
        public string FindGuidByIdentifier(string identifier, long typ)
        {
          
            string result = null;
            string sql = "Select export_object_xml.FindGuidById(:OBID, :OBTP) from dual ";
            RBaseCommand command = new RBaseCommand(sql);
            command.Parameters.Add("OBID", identifier);
            command.Parameters.Add("OBTP",typ);
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                using (IDataReader rdr = provider.ExecuteReader(command.SQL, command.Parameters))
                {
                    if (rdr.Read())
                    {
                       result=  rdr[0].ToString();
                    }
                    
                }
            }
            return result;
        }


        /// <summary>
        /// For type 616 the identifier comes from ReportNameIdCollection.GetShortName. For other
        /// types the "####" format gives the digits with the fraction rounded away: 42m gives "42",
        /// 42.7m gives "43".
        /// </summary>
        public string GetGuid(Decimal id, long typ)
        {
            string identId;
            if (typ == 616)
            {
                identId = ReportNameIdCollection.GetShortName(id);
            }
            else
            {
                identId = id.ToString("####");
            }
            
            return GetGuid(identId, typ);
        }
        /// <summary>
        /// Same pattern as FindGuidByIdentifier but calls Get_Guid. Returns null when no row comes
        /// back.
        /// </summary>
        public string GetGuid(string identifier, long typ)
        {

            string result = null;
            string sql = "Select export_object_xml.Get_Guid(:OBID, :OBTP) from dual ";
            RBaseCommand command = new RBaseCommand(sql);
            command.Parameters.Add("OBID", identifier);
            command.Parameters.Add("OBTP", typ);
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                using (IDataReader rdr = provider.ExecuteReader(command.SQL, command.Parameters))
                {
                    if (rdr.Read())
                    {
                        result = rdr[0].ToString();
                    }

                }
            }
            return result;
        }

        /// <summary>
        /// Reverse lookup through Get_ref_by_Guid. Returns null when there is no row or when the
        /// value's text does not parse as Int64, for example "12.5".
        /// </summary>
        public long? GetIdByGuid(string guid, long typ)
        {

            long? result = null;
            string sql = "Select export_object_xml.Get_ref_by_Guid(:GUID, :OBTP) from dual ";
            RBaseCommand command = new RBaseCommand(sql);
            command.Parameters.Add("GUID", guid);
            command.Parameters.Add("OBTP",typ);
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                using (IDataReader rdr = provider.ExecuteReader(command.SQL, command.Parameters))
                {
                    if (rdr.Read())
                    {
                        string idStr = rdr[0].ToString();
                        long id;
                        if (Int64.TryParse(idStr, out id))
                        {
                            result = id;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Saves the object's own Guid, IdentifierObject and TypeID.
        /// </summary>
        public static void SaveGuidStatic(RObject obj, IRSaveProvider provider)
        {
            SaveGuidStatic(obj.Guid, obj.IdentifierObject, obj.TypeID,provider);
        }

        /// <summary>
        /// Instance entry for the interface, so both instance and static callers go through one
        /// static implementation.
        /// </summary>
        public void SaveGuid(string guid, object id, long typ, IRSaveProvider provider)
        {
            GuidService.SaveGuidStatic(guid, id, typ, provider);
        }


            /// <summary>
            /// The id is turned into text, so numeric and string identifiers are both bound as
            /// Varchar2. The block runs on the caller's provider rather than on one taken from the
            /// pool, as the lookups do. Any failure is rethrown with the original exception kept as
            /// the inner exception.
            /// </summary>
            public static void SaveGuidStatic(string guid, object id, long typ, IRSaveProvider provider)
        {
            string script = " begin export_object_xml.Save_Guid(:guid, :id, :typ); end;";
            List<ISavedParam> paramList = new List<ISavedParam>();
            createParam("guid", guid,  paramList, DbParameterType.Varchar2);
            createParam("id", id.ToString(), paramList, DbParameterType.Varchar2);
            createParam("typ", typ, paramList, DbParameterType.Decimal);
            RPLSQLAnonumousBlockAdapter adapter = new RPLSQLAnonumousBlockAdapter(script, false, paramList);
            try
            {
                adapter.Execute(provider);
            }
            catch (Exception ex)
            { 
                throw new Exception ("Существует  ", ex);
            }
        }

        /// <summary>
        /// Appends one input parameter with the given Oracle type. The argument named guid carries
        /// whatever value is being bound.
        /// </summary>
        private static void createParam(string name, object guid, List<ISavedParam> paramList, DbParameterType t)
        {
            RSavedParam param = new RSavedParam();
            param.Name = name;
            param.Direct = System.Data.ParameterDirection.Input;
            param.OraType = t;
            param.Value = guid;
            paramList.Add(param);
        }
    }
}
