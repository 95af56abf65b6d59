/*
 * Describes how report output is mapped onto an external exchange file, and keeps every loaded
 * mapping in a shared static pool. RFileSluiceSetting maps raw database columns onto private
 * properties and exposes them through typed or parsed public properties. Those public properties
 * build enum values, variable collections and member collections from the raw strings and codes on
 * first read and cache them in fields. RFileSluiceSettingCollection reads all settings through one
 * procedure. RFileSluiceSettingCollectionPull holds that collection and the shared dialog report
 * in static fields until Clear resets the collection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using QUARATOR.Business.ExternalSystem;
using QUARATOR.Business.ExternalSystem.Internal.Service;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.ExternalSystem.Services;

namespace QUARATOR.ExternalSystem
{
	#region Class RFileSluiceSetting
    /// <summary>
    /// Настройки сопоставления данных для вывода и ввода данных (сопоставляемыми данным являются
    /// выходная форма отчета и внешний формат файла обмена)
    /// </summary>
	[RSavedProcedure("DUMMY")]
	[RSavedClassProperty("p_nSTFL", "p_nSTFL", "ID", 
		LoadDirection = ParameterDirection.Input, LoadOraType = DbParameterType.NUMBER, 
		SavedDirection = ParameterDirection.InputOutput, SavedOraType = DbParameterType.NUMBER)]
	[RSavedClassProperty("", "p_bNew", "New", SavedDirection = ParameterDirection.Input, SavedOraType = DbParameterType.NUMBER)]
	[RDeleteProcedure("DUMMY", AutoAddErrorParam = false)]
	[RSavedClassProperty("Y02STDS", "p_sSTDS", "Name")]
    [RLoadProcedure("FILE_SLUICE.GetY02_CRS", AutoAddErrorParam = false)]
    public class RFileSluiceSetting : ROverloadedOnServerObject
    {
        /// <summary>
        /// Рабочий конструктор
        /// </summary>
        public RFileSluiceSetting()
        {
        }

        /// <summary>
        /// Конструктор, уточняющий является ли создаваемый объект новым
        /// </summary>
        /// <param name="isNew">True - новый объект</param>
        public RFileSluiceSetting(bool isNew) : base(isNew)
        {
        }

        public RFileSluiceSetting(decimal iD)
            : base(iD)
        {
        }

        #region Properties

        /// <summary>
        /// Код формата обмена. Используется вместе со свойством <see cref="RType.BusinessLevelCode"/>
        /// для поиска в БД формата обмена и загрузки описания самого формата из этой БД.
        /// </summary>
        [RSavedProperty("y02fltp")]
        private string Fltp
        {
            get
            {
                // The getters here call CheckLoad before reading their backing field; code that
                // reads fltp directly does not get this step.
                CheckLoad();

                // A null code is replaced by an empty string and written back to the field, so
                // callers of Fltp never see null.
                if (string.IsNullOrEmpty(fltp))
                {
                    fltp = string.Empty;
                }

                return fltp;
            }
            set
            {
                fltp = value;

                // The change is raised for StandardFile rather than Fltp, because the public file
                // setting is looked up from this code.
                RaisePropertyChanged(() => StandardFile);
            }
        }
        private string fltp = null;

        /// <summary>
        /// Загружаемый форма обмена. При его изменении свойcтво <see cref="RFileSluiceSetting.Fltp"/>
        /// содержит код формата обмена в уточнениие к условиям в перечислении <see cref="RFileSluiceFileFormats"/>
        /// </summary>
        public RExchangeFileTypeSetting StandardFile
        {
            get
            {
                CheckLoad();

                // The lookup runs only while nothing is cached and the code is non-empty; for an
                // empty code the getter returns null without calling the pool.
                if (standardFile == null && !string.IsNullOrEmpty(Fltp))
                {
                    // The literal "B" is passed to the pool together with the format code; the
                    // found setting is cached in standardFile for later reads.
                    standardFile = RExchangeFileTypeSettingCollectionPull.GetByFormatCode("B", Fltp);
                }

                return standardFile;
            }
            set
            {
                standardFile = value;

                RaisePropertyChanged(() => StandardFile);
                // The field is written directly rather than through the Fltp setter, so only one
                // change notification is raised; assigning null stores an empty code.
                fltp = standardFile != null ? standardFile.FileType : string.Empty;
            }
        }
        
        private RExchangeFileTypeSetting standardFile = null;

        /// <summary>
        /// Код кодировки файла
        /// </summary>
        [RSavedProperty("y02scod")]
        private decimal? Scod
        {
            get
            {
                CheckLoad();

                return scod;
            }
            set
            {
                scod = value;

                RaisePropertyChanged(() => Encoding);
            }
        }
        private decimal? scod = null;

        /// <summary>
        /// Кодировка файла
        /// </summary>
        public RFileSluiceEncodings Encoding
        {
            get
            {
                CheckLoad();

                // The stored decimal goes through int into the enum, and a null code falls back to
                // Windows; for example Scod 2 gives the enum member with value 2, and a fractional
                // value such as 2.7 is truncated to 2 by the decimal-to-int cast.
                return Scod != null ? (RFileSluiceEncodings)(int)Scod.Value : RFileSluiceEncodings.Windows;
            }
            set
            {
                // The enum's numeric value is stored as a decimal in scod, the same column read
                // back by the getter above.
                scod = (decimal) (int) value;

                RaisePropertyChanged(() => Encoding);
            }
        }

        /// <summary>
        /// Вид сопоставляемого файла:
        /// 1 - текстовый без разделителей,
        /// 2 - текстовый с разделителями,
        /// 3 - описание XML,
        /// 4 - excel
        /// </summary>
        [RSavedProperty("y02styp")]
        private decimal? Styp
        {
            get
            {
                CheckLoad();

                return styp;
            }
            set
            {
                styp = value;

                RaisePropertyChanged(() => Format);
            }
        }
        private decimal? styp = null;

        /// <summary>
        /// Формат файла обмена
        /// </summary>
        public RFileSluiceFileFormats Format
        {
            get
            {
                CheckLoad();

                // Same conversion as Encoding: a stored 1 gives the member with value 1, and a
                // null type falls back to TextWithSeparator.
                return Styp != null ? (RFileSluiceFileFormats)(int)Styp.Value : RFileSluiceFileFormats.TextWithSeparator;
            }
            set 
            {
                // Writes the field directly, bypassing the Styp setter and its notification; only
                // Format is raised.
                styp = (decimal) (int) value;

                RaisePropertyChanged(() => Format);
            }
        }

        /// <summary>
        /// Символ-разделитель
        /// </summary>
        [RSavedProperty("y02ssep")]
        public string Separator
        {
            get
            {
                CheckLoad();

                // A null separator is normalised to an empty string and kept in the field.
                if (string.IsNullOrEmpty(ssep))
                {
                    ssep = string.Empty;
                }

                return ssep;
            }
            set
            {
                ssep = value;

                RaisePropertyChanged(() => Separator);
            }
        }
        private string ssep = null;

        /// <summary>
        /// Количество пропускаемых вначале файла строк
        /// </summary>
        [RSavedProperty("y02spas")]
        public decimal? FirstRowPassingCount
        {
            get
            {
                CheckLoad();

                // Unlike the string properties, this count is returned as stored, so null passes
                // through to the caller.
                return spas;
            }
            set
            {
                spas = value;

                RaisePropertyChanged(() => FirstRowPassingCount);
            }
        }
        private decimal? spas = null;

        /// <summary>
        /// Заголовок файла
        /// </summary>
        [RSavedProperty("y02shed")]
        private string HeaderString
        {
            get
            {
                CheckLoad();

                if (string.IsNullOrEmpty(shed))
                {
                    shed = string.Empty;
                }

                return shed;
            }
            set
            {
                shed = value;

                RaisePropertyChanged(() => HeaderString);
            }
        }
        private string shed = null;

        /// <summary>
        /// Parsed header variables, built from HeaderString on first read and then cached.
        /// </summary>
        public RFileSluiceVariableValueCollection<string> HeaderVariables
        {
            get
            {
                CheckLoad();

                if (headerVariables == null)
                {
                    // The header string is parsed with the flag true; the result stays in
                    // headerVariables for the object's lifetime.
                    headerVariables = RFileSluiceVariableValueCollection<string>.GetVariablesValueFromString(HeaderString, true);
                }

                return headerVariables;
            }
        }
        private RFileSluiceVariableValueCollection<string> headerVariables = null;

        /// <summary>
        /// Описание формируемых к экспорту записей данных 
        /// </summary>
        [RSavedProperty("y02srow")]
        private string RecordString
        {
            get
            {
                CheckLoad();

                if (string.IsNullOrEmpty(srow))
                {
                    srow = string.Empty;
                }

                return srow;
            }
            set
            {
                srow = value;

                // After the raw string changes, the string change is raised, the cached collection
                // is dropped and its change is raised, so listeners re-reading RecordVariables
                // trigger a fresh parse of the new text.
                RaisePropertyChanged(() => RecordString);
                recordVariables = null;
                RaisePropertyChanged(() => RecordVariables);
            }
        }
        private string srow = null;

        public RFileSluiceVariableValueCollection<string> RecordVariables
        {
            get
            {
                CheckLoad();

                if (recordVariables == null)
                {
                    // Rebuilt from RecordString whenever the cache has been cleared by the setter
                    // above.
                    recordVariables = RFileSluiceVariableValueCollection<string>.GetVariablesValueFromString(RecordString, true);
                }

                return recordVariables;
            }
        }
        private RFileSluiceVariableValueCollection<string> recordVariables = null;

        /// <summary>
        /// Трейлер файла
        /// </summary>
        [RSavedProperty("y02stfl")]
        private string TrailerString
        {
            get
            {
                CheckLoad();

                if (string.IsNullOrEmpty(stfl))
                {
                    stfl = string.Empty;
                }

                return stfl;
            }
            set
            {
                stfl = value;

                RaisePropertyChanged(() => TrailerString);
                // Drops the parsed trailer so the next read of TrailerVariables parses the new
                // text.
                trailerVariables = null;
                RaisePropertyChanged(() => TrailerVariables);
            }
        }
        private string stfl = null;

        public RFileSluiceVariableValueCollection<string> TrailerVariables
        {
            get
            {
                CheckLoad();

                if (trailerVariables == null)
                {
                    // Parsed the same way as the header and record strings.
                    trailerVariables = RFileSluiceVariableValueCollection<string>.GetVariablesValueFromString(TrailerString, true);
                }

                return trailerVariables;
            }
        }
        private RFileSluiceVariableValueCollection<string> trailerVariables = null;

        /// <summary>
        /// Переменные диалога экспорта. Свойство также используется и для конвертации XML в DOC. Этот функционал
        /// однако больше недоступен.
        /// </summary>
        [RSavedProperty("y02vdef")]
        private string VariableString
        {
            get
            {
                CheckLoad();

                if (string.IsNullOrEmpty(vdef))
                {
                    vdef = string.Empty;
                }

                return vdef;
            }
            set
            {
                vdef = value;

                RaisePropertyChanged(() => VariableString);
                // Resets the dialog variables so they are re-read from the new definition string.
                dialogVariables = null;
                RaisePropertyChanged(() => DialogVariables);
            }
        }
        private string vdef = null;

        public RFileSluiceVariableValueCollection<RReportParameter> DialogVariables
        {
            get
            {
                CheckLoad();

                if (dialogVariables == null)
                {
                    // Dialog variables are resolved against DialogVariablesReport, the single
                    // report shared through the pool, so every setting uses the same report.
                    dialogVariables = RFileSluiceVariableValueCollection<RReportParameter>.GetDialogVariablesFromString(VariableString, DialogVariablesReport, true);
                }

                return dialogVariables;
            }
        }
        private RFileSluiceVariableValueCollection<RReportParameter> dialogVariables = null;

        public RFileSluiceTypicalOperationCollection DialogTypicalOperations
        {
            get
            {
                CheckLoad();

                if (dialogTypicalOperations == null)
                {
                    // The collection is given this setting as its owner and loaded once; later
                    // reads return the cached instance.
                    dialogTypicalOperations = new RFileSluiceTypicalOperationCollection(this);
                    dialogTypicalOperations.Load();
                }

                return dialogTypicalOperations;
            }
        }
        private RFileSluiceTypicalOperationCollection dialogTypicalOperations = null;

        /// <summary>
        /// Признак множественности записей в строке экспортируемого файла
        /// </summary>
        [RSavedProperty("y02flag")]
        private string Flag
        {
            get
            {
                CheckLoad();

                if (string.IsNullOrEmpty(flag))
                {
                    flag = string.Empty;
                }

                return flag;
            }
            set
            {
                flag = value;

                // Notifies OutPerInRowCount because that count is read from the first two
                // characters of this flag.
                RaisePropertyChanged(() => OutPerInRowCount);
            }
        }
        private string flag = null;

        /// <summary>
        /// Число записей в строке (на данной момент не обязательно соответствует фактическому значению)
        /// </summary>
        public int OutPerInRowCount
        {
            get
            {
                CheckLoad();

                // The first two characters are read as a number: Flag "03X" gives 3, a flag
                // shorter than two characters gives 1, and non-digit characters make int.Parse
                // throw FormatException.
                return Flag.Length >= 2 ? int.Parse(Flag.Substring(0, 2)) : 1;
            }
            set
            {
                // The count is padded to at least two characters: 5 becomes "05", while 123 stays
                // "123" and only "12" is written below.
                string countStr = value.ToString().PadLeft(2, '0');

                // Each digit character is passed to ByteSet with positions 1 and 2; this works on
                // the field flag, so CheckLoad and the empty-string normalisation in Flag are not
                // applied here.
                flag = flag.ByteSet(1, countStr.Substring(0, 1));
                flag = flag.ByteSet(2, countStr.Substring(1, 1));

                RaisePropertyChanged(() => OutPerInRowCount);
            }
        }

        /// <summary>
        /// Состав механизма сопоставления
        /// </summary>
        public RFileSluiceMemberCollection Members
        {
            get
            {
                CheckLoad();

                if (members == null)
                {
                    // Members are created with this setting as owner and loaded on first access
                    // only.
                    members = new RFileSluiceMemberCollection(this);
                    members.Load();
                }

                return members;
            }
        }
        private RFileSluiceMemberCollection members = null;

        /// <summary>
        /// Отчет - источник переменных диалога
        /// </summary>
        public CydaLixReport DialogVariablesReport
        {
            get
            {
                // Every setting returns the same report instance, which the pool fetches once.
                return RFileSluiceSettingCollectionPull.DialogVariablesCommonReport;
            }
        }

        /// <summary>
        /// Declared in order to use static XMLPath to access a "Name" of the object
        /// in the Clone method (from an XML document).
        /// </summary>
        protected override string XPathToName
        {
            // Lets the base class read the setting's name from an XML document through this XPath.
            get { return "//FileSluiceSetting/@Name"; }
        }

        /// <summary>
        /// Инициализация. Указание типа - сопоставление
        /// </summary>
        protected override void Initialize()
        {
            // TypeID is assigned before the base call, so whatever base.Initialize does already
            // has the type set.
            TypeID = 973;

            base.Initialize();
        }

        /// <summary>
        /// Возвращает член механизма сопоставления по его идентификатору
        /// </summary>
        /// <param name="iD">Идентификатор члена механизма сопоставления</param>
        /// <returns>Член механизма сопоставления</returns>
        public RFileSluiceMember GetMemberByID(decimal iD)
        {
            // Linear search over Members, which loads them on first use; returns null when no
            // member's Member.ID matches.
            return Members.Where(p => p.Member.ID == iD).FirstOrDefault();
        }

        /// <summary>
        /// Словарь всех стандартных переменных
        /// </summary>
        public static Dictionary<string, RPostVariable> AllStandardVariables
        {
            get
            {
                // The dictionary is built once per process from the collection loaded with the "B"
                // argument and reused after that.
                if (allStandardVariables == null)
                {
                    allStandardVariables = new Dictionary<string,RPostVariable>();
                    RPostVariableCollection variables = new RPostVariableCollection("B");
                    variables.Load();
                    
                    foreach (RPostVariable variable in variables)
                    {
                        // Dictionary.Add throws ArgumentException if two loaded variables share a
                        // code.
                        allStandardVariables.Add(variable.Code, variable);
                    }
                }

                return allStandardVariables;
            }
        }
        private static Dictionary<string, RPostVariable> allStandardVariables = null;

        /// <summary>
        /// Словарь всех переменных обмена со сторонними системами
        /// </summary>
        public static Dictionary<string, RPostVariable> AllCustomVariables
        {
            get
            {
                if (allCustomVariables == null)
                {
                    // Custom variables are cached separately from the standard ones, also once per
                    // process.
                    allCustomVariables = new Dictionary<string, RPostVariable>();
                    RPostVariableCollection variables = new RPostVariableCollection();
                    // Replacing the Adapter makes this collection load through
                    // RLoadFileSluiceVariablesService instead of its default source.
                    variables.Adapter = new RLoadFileSluiceVariablesService();
                    variables.Load();

                    foreach (RPostVariable variable in variables)
                    {
                        // As with the standard set, a duplicate code makes Add throw.
                        allCustomVariables.Add(variable.Code, variable);
                    }
                }

                return allCustomVariables;
            }
        }
        private static Dictionary<string, RPostVariable> allCustomVariables = null;

        /// <summary>
        /// Возможная переменная для настроек обмена 
        /// </summary>
        /// <param name="code">Код переменной</param>
        /// <returns>Определение переменной</returns>
        public static RPostVariable GetSluiceVariableByCode(string code)
        {
            // Looks in the custom variables first and falls back to the standard ones, so a code
            // present in both resolves to the custom definition; the result is null when neither
            // has it.
            RPostVariable result = null;

            // The null test is always true at this point; TryGetValue already leaves result null
            // on a miss, so the assignment inside only restates that.
            if (result == null && !AllCustomVariables.TryGetValue(code, out result))
            {
                result = null;
            }

            // Runs only when the custom lookup failed; a null code makes the dictionary lookups
            // throw ArgumentNullException.
            if (result == null && !AllStandardVariables.TryGetValue(code, out result))
            {
                result = null;
            }

            return result;
        }

        /// <summary>
        /// Получение последней сохраненной версии XML настроек сопоставления в БД
        /// </summary>
        /// <returns>Содержимое XML, записанного в БД</returns>
        protected override string GetXML()
        {
            // Reading the saved XML is delegated to an RSluiceSettingXML helper bound to this
            // setting.
            RSluiceSettingXML loader = new RSluiceSettingXML(this);
            return loader.GetXMLClobContent();
        }

        protected override decimal SaveFromXML(QUARATOR.Common.IRSaveProvider pConnection,
            System.Xml.XmlNode loadedFromXMLDocument)
        {
            // Saving from a loaded XML node goes through the same helper, using the caller's save
            // provider; its decimal result is returned as is.
            RSluiceSettingXML saver = new RSluiceSettingXML(this);
            return saver.SaveFromXML(loadedFromXMLDocument, pConnection);
        }

        #endregion
    }
	#endregion

	#region Class RFileSluiceSettingCollection
	/// <summary>
	/// Коллекция Настроек сопоставления данных для вывода и ввода данных (сопоставляемыми данным являются
    /// выходная форма отчета и внешний формат файла обмена)
	/// </summary>
	[RReadCollection("FILE_SLUICE.GetY02_CRS", RReadMethod.Procedure, ColID = "Y02STFL")]
	public class RFileSluiceSettingCollection : RObjectCollection<RFileSluiceSetting>
	{
		/// <summary>
		/// Рабочий конструктор
		/// </summary>
		public RFileSluiceSettingCollection()
		{
		}

		/// <summary>
		/// Builds a collection from an existing sequence of settings, passed straight to the base
		/// constructor.
		/// </summary>
		public RFileSluiceSettingCollection(IEnumerable<RFileSluiceSetting> coll)
			: base(coll)
		{
		}

        /// <summary>
        /// Найти сопоставление в коллекции
        /// </summary>
        /// <param name="sluiceID">Идентификатор сопоставление</param>
        /// <returns>Сопоставление</returns>
        public RFileSluiceSetting GetByID(decimal sluiceID)
        {
            // Linear search by ID; returns null when no setting matches.
            return this.Where(v => v.ID == sluiceID).FirstOrDefault();
        }
	}
	#endregion

    #region Class RFileSluiceSettingCollectionPull
    /// <summary>
    /// Пул сопоставлений
    /// </summary>
    public static class RFileSluiceSettingCollectionPull
    {
        /// <summary>
        /// Коллекция сопоставлений
        /// </summary>
        public static RFileSluiceSettingCollection AllSluices
        {
            get
            {
                // The collection is loaded into a local first and assigned only after Load
                // returns, so a failed Load leaves the field null and the next access tries again.
                if (allSluices == null)
                {
                    RFileSluiceSettingCollection loaded = new RFileSluiceSettingCollection();
                    loaded.Load();
                    allSluices = loaded;
                }

                return allSluices;
            }
        }
        private static RFileSluiceSettingCollection allSluices = null;

        /// <summary>
        /// Получить сопоставления по его идентификатору
        /// </summary>
        /// <param name="sluiceID">Идентификатор сопоставления</param>
        /// <returns>Сопоставления</returns>
        public static RFileSluiceSetting GetByID(decimal sluiceID)
        {
            // The first call triggers loading of every setting through AllSluices.
            return AllSluices.GetByID(sluiceID);
        }

        /// <summary>
        /// Очистка пула сопоставлений
        /// </summary>
        public static void Clear()
        {
            // Only the settings collection is reset; the dialog report and the static variable
            // dictionaries in RFileSluiceSetting keep their cached values.
            allSluices = null;
        }

        /// <summary>
        /// Отчет - источник переменных диалога
        /// </summary>
        public static CydaLixReport DialogVariablesCommonReport
        {
            get
            {
                if (dialogVariablesCommonReport == null)
                {
                    // The "FileSluice" report is fetched on first use and kept for the process
                    // lifetime, since Clear does not reset it.
                    dialogVariablesCommonReport = CydaLixReport.GetReport("FileSluice");
                }

                return dialogVariablesCommonReport;
            }
        }
        private static CydaLixReport dialogVariablesCommonReport = null;
    }
    #endregion
}
