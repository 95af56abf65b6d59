/*
 * Groups the files received through a file sluice, taken from the script's operation documents,
 * into entries keyed by sluice and receiver. For each entry it builds a parameter string for the
 * sluice's dialog report and a variable string that is passed on. The collection constructor reads
 * SluiceID, ReceiverID and InputFileName from each document. It drops documents that are
 * incomplete or whose sluice has neither dialog variables nor typical operations, and when
 * grouping it merges documents that share the same sluice and receiver. Each entry derives Sluice,
 * Receiver, Report and TypicalOperations lazily from its first file. ReportParameters is parsed by
 * AllReportParameters, mapped to variable codes by SluiceDialogVariable, and joined with "^" by
 * SluiceDialogVariableToString.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using QUARATOR.BankOperation;
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Collection;
using QUARATOR.Collection.Builder;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;

namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Описывает переменные по входным файлам.
    /// </summary>
    public class RFileSluiceInputVariable : RBaseObject
    {
        #region Field

        /// <summary>
        /// Sluice, Receiver, Report and TypicalOperations are all read from Files[0] and cached on
        /// first non-null read, so later changes to Files do not refresh them.
        /// </summary>
        private RReceivingExchangeFileCollection files;

        private String reportParameters;

        private CydaLixReport report;

        private RFileSluiceTypicalOperationCollection typicalOperations;

        private RFileSluiceSetting sluice;
        private RObject receiver;

        /// <summary>
        /// Stays null until HiddenReportParameters builds it once; ReportParameters tests this null
        /// to decide whether to replace its stored value.
        /// </summary>
        private String hiddenReportParameters;

        private RFileSluiceTypicalOperation typicalOperation;

        private ROperationDocumentsCollection operationDocuments;

        #endregion Field


        public RFileSluiceInputVariable()
            : base(true)
        {
        }

        
       
        /// <summary>
        /// Операционный документ.
        /// </summary>
        public ROperationDocumentsCollection OperationDocuments
        {
            get
            {
                if (operationDocuments == null)
                {
                    operationDocuments = new ROperationDocumentsCollection();
                }
                return operationDocuments;
            }
        }

        /// <summary>
        /// Участник УОД по которой формируетс кошелек.
        /// </summary>
        public RFileSluiceSetting Sluice
        {
            get
            {
                // Returns null while there are no files, and the value is cached only once a file
                // exists.
                if (sluice == null && Files.Count > 0)
                {
                    sluice = Files[0].SluiceMember.Sluice; 
                }
                return sluice;
            }
        }

        /// <summary>
        /// Получате файла по которому формируетс кошелек.
        /// </summary>
        public RObject Receiver
        {
            get
            {
                if (receiver == null && Files.Count > 0)
                {
                    receiver = Files[0].Sender;
                }
                return receiver;
            }
        }



    #region File
        public RReceivingExchangeFileCollection Files
        {
            get
            {
                if (files == null) { files = new RReceivingExchangeFileCollection(); }
                return files;
            }
            set
            {
                // Replacing the list does not reset the values already cached from the previous
                // first file.
                files = value;
                RaisePropertyChanged(() => Files);
            }
        }
        #endregion File

        #region Report
        public CydaLixReport Report
        {
            get
            {
                if (report == null && Files.Count > 0)
                {
                    report = Files[0].SluiceMember.Sluice.DialogVariablesReport;
                }
                return report;
            }
        }
        #endregion Report

        #region ParamReport
        /// <summary>
        /// Строка параметров которые указаны в операции формирования кошелька.
        /// </summary>
        public String ReportParameters
        {
            get
            {
                // A null stored value becomes an empty string before the check below.
                if (String.IsNullOrEmpty(reportParameters))
                {
                    reportParameters = String.Empty;
                }
                // Until the generated string exists, it overrides whatever was stored, so a value
                // set before the first read is discarded. After the first read, values set through
                // the setter are kept.
                if (hiddenReportParameters == null)
                {
                    reportParameters = HiddenReportParameters;
                }
                return reportParameters;
            }
            set
            {
                reportParameters = value;
                RaisePropertyChanged(() => ReportParameters);
            }
        }
        /// <summary>
        /// Словарь для агрегации значений по умолчанию используемых при определении параметров по умолчанию.
        /// ключ - имя параметра.
        /// </summary>
        Dictionary<string, NamedValue> usedDefaultParameters;
        /// <summary>
        /// Cache of resolved defaults keyed by parameter name. A null value records that the name
        /// was evaluated but had no single possible value, so it is not queried again.
        /// </summary>
        Dictionary<string, NamedValue> UsedDefaultParameters
        {
            get
            {
                if (usedDefaultParameters == null)
                {
                    usedDefaultParameters = new Dictionary<string, NamedValue>();
                }
                return usedDefaultParameters;
            }
        }

        private CYDALIXCollection sQLReportCollection;

        private CYDALIXCollection SQLReportCollection
        {
            get
            {
                if (sQLReportCollection == null)
                {
                    // Built once from Report, so Report must already be available, meaning files
                    // must be present, when this is first used.
                    sQLReportCollection = new CYDALIXCollection(Report);
                }

                return sQLReportCollection;
            }
        }

        private CydaLixParameterCollection SQLReportParameters
        {
            get
            {
                return SQLReportCollection.Parameters;
            }
        }


        /// <summary>
        /// Resolves the parameters that par depends on, deepest first, so that each dependency's
        /// default is already in UsedDefaultParameters when a dependent parameter's possible values
        /// are queried. Names that are already cached are skipped.
        /// </summary>
        private void GetDefaultParameters(CydaLixParameterMetaData par)
        {
            NamedValue namedValue;
            foreach (var dep in par.DependsOnParameters)
            {
                if (!UsedDefaultParameters.TryGetValue(dep.ParameterMetaData.Name, out namedValue))
                {
                    CydaLixParameterMetaData metaDataDep = this.Report.Parameters
                        .Where(p => p.ParameterMetaData.Name == dep.ParameterMetaData.Name)
                        .FirstOrDefault().ParameterMetaData;

                    // Only dependencies that have possible values are resolved; the others add
                    // nothing to the cache.
                    if (metaDataDep != null && metaDataDep.HasPossibleValues)
                    {
                        GetDefaultParameters(metaDataDep);

                        GetParameterPossibleValues(metaDataDep);
                    }
                }
            }
        }

        private NamedValue GetParameterPossibleValues(CydaLixParameterMetaData cur)
        {
            NamedValue namedValue = null;
            // A cached result is returned as is, including a cached null.
            if (UsedDefaultParameters.TryGetValue(cur.Name, out namedValue))
            {
                return namedValue;
            }
            ICollection<INamedValue> nvs = new NamedValueCollection();
            // If the report has no parameter of this name, nothing is cached and null is returned,
            // so the lookup repeats on the next call.
            CydaLixParameter pr = this.SQLReportParameters[cur.Name];
            if (pr != null)
            {
                pr.LoadAllPossibleValues = true;
                INamedValueCollection input = new NamedValueCollection();
                // Every non-null default resolved so far is passed as input, which is how the
                // dependency defaults filled by GetDefaultParameters narrow this parameter's
                // possible values.
                foreach (var v in UsedDefaultParameters)
                {
                    if (v.Value != null)
                    {
                        input.Add(v.Value);
                    }
                }


                nvs = pr.ParameterMetaData.GetPossibleValues(pr, input);

                // Если только одно значение, то делаем его параметром по умолчанию
                if (nvs.Count == 1)
                {
                    // Example: a single possible value becomes the default; with none or with two
                    // or more, namedValue stays null and that null is cached below.
                    namedValue = new NamedValue(nvs.First().Value, cur.Name);
                }
                // A parameter that already has an entry is returned from the dictionary above,
                // so each name is added only once.
                UsedDefaultParameters.Add(cur.Name, namedValue);
            }
            return namedValue;
        }

        /// <summary>
        /// Built once as a semicolon-separated list over every report parameter. A parameter not
        /// bound to a dialog variable is written as "name^H=;", except CMPC, which gets the
        /// receiver ID. For a bound parameter, CMPC is written as "CMPC=&lt;receiver ID&gt;;", and
        /// one with possible values is written only when exactly one value exists. Example: CMPC
        /// unbound, P1 bound with the single value X, P2 bound with two values, receiver 7 gives
        /// "CMPC^H=7;P1=X;".
        /// </summary>
        private String HiddenReportParameters
        {
            get
            {
                if (hiddenReportParameters == null)
                {
                    StringBuilder sb = new StringBuilder();
                    foreach (var rp in Report.Parameters)
                    {
                        // A parameter counts as bound when any dialog variable's Value has
                        // metadata with the same name.
                        if (Sluice.DialogVariables.Where(v => v.Value != null && v.Value.ParameterMetaData.Name.Equals(rp.ParameterMetaData.Name)).FirstOrDefault() == null)
                        {
                            if (rp.ParameterMetaData.Name.Equals("CMPC"))
                            {
                                sb.Append(rp.ParameterMetaData.Name + "^H=" + Receiver.ID.ToString() + ";");
                            }
                            else
                            {
                                sb.Append(rp.ParameterMetaData.Name + "^H=;");
                            }
                        }
                        else
                        {
                            if (rp.ParameterMetaData.Name.Equals("CMPC"))
                            {
                                sb.Append(rp.ParameterMetaData.Name + "=" + Receiver.ID.ToString() + ";");
                            }


                            if (rp.ParameterMetaData.HasPossibleValues)
                            {
                                // Metadata that reports possible values but does not implement
                                // IHavePossibleValues contributes nothing.
                                IHavePossibleValues n = rp.ParameterMetaData as IHavePossibleValues;
                                if (n != null)
                                {
                                    // Заполняем значения по умолчанию в словарь
                                    GetDefaultParameters(rp.ParameterMetaData);
                                    // Получаем значения из возможных
                                    NamedValue namedValue = GetParameterPossibleValues(rp.ParameterMetaData);

                                    if (namedValue != null)
                                    {
                                        sb.Append(rp.ParameterMetaData.Name + "=" + namedValue.Value.ToString() + ";");
                                    }
                                }
                            }
                        }
                    }
                    hiddenReportParameters = sb.ToString();
                }
                return hiddenReportParameters;
            }
        }
        #endregion ParamReport

        #region TypicalOperation
        /// <summary>
        /// Список типовых операций.
        /// </summary>
        public RFileSluiceTypicalOperationCollection TypicalOperations
        {
            get
            {
                if (typicalOperations == null && Files.Count > 0)
                {
                    typicalOperations = Files[0].SluiceMember.Sluice.DialogTypicalOperations;

                    // A single typical operation is selected automatically; with several,
                    // TypicalOperation stays null until it is set.
                    if (typicalOperations.Count == 1)
                    {
                        // Единственную типовую операцию выбираем сразу.
                        TypicalOperation = typicalOperations[0];
                    }
                }
                return typicalOperations;
            }
        }

        /// <summary>
        /// Типовая операция.
        /// </summary>
        public RFileSluiceTypicalOperation TypicalOperation
        {
            get
            {
                return typicalOperation;
            }
            set 
            {
                typicalOperation = value;
                RaisePropertyChanged(() => TypicalOperation);
            }
        }

        #endregion TypicalOperation

        public bool IsFind(Decimal sluiceID, Decimal receiverID)
        {
            // True if any file in this entry has this sluice ID and this sender ID.
            return Files.Where(v => v.SluiceMember.Sluice.ID == sluiceID && v.Sender.ID == receiverID).FirstOrDefault() != null;
        }

        /// <summary>
        /// Параметры для отчета.
        /// </summary>
        public NamedValueCollection AllReportParameters
        {
            get
            {
                NamedValueCollection list = new NamedValueCollection();
                // Example: "A=1;B=;C;" gives A="1", B="" and C="". The empty segment after the
                // last ";" has no name and is skipped. For "A=x=y", only "x" is kept as the value.
                var arrSet = ReportParameters.Split(";".ToCharArray());
                foreach (var c in arrSet)
                {
                    String parName = string.Empty;
                    String parValue = string.Empty;
                    var prs = c.Split("=".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                    if (prs.Length >= 1)
                    {
                        parName = prs[0];
                    }
                    if (prs.Length >= 2)
                    {
                        parValue = prs[1];
                    }
                    if (!String.IsNullOrEmpty(parName))
                    {
                        list.Add(new NamedValue(parValue, parName));
                    }
                }
                return list;
            }
        }

        /// <summary>
        /// Значения переменных.
        /// </summary>
        public NamedValueCollection SluiceDialogVariable
        {
            get
            {
                NamedValueCollection list = new NamedValueCollection();
                NamedValueCollection allParameters = AllReportParameters;
                // Produces one entry per dialog variable, named by the variable's Code. The value
                // comes from the first parameter whose name matches the variable's Value name; an
                // unbound or unmatched variable gets an empty string. Names written in the "^H"
                // form from HiddenReportParameters do not match plain names.
                foreach (var rp in Sluice.DialogVariables)
                {
                    INamedValue nv = allParameters.Where(v => rp.Value != null && v.Name == rp.Value.Name).FirstOrDefault();
                    String valueText = nv != null ? nv.Value.ToString() : String.Empty;
                    list.Add(new NamedValue(valueText, rp.Variable.Code));
                }
                return list;
            }
        }

        /// <summary>
        /// Переводит имя-значение переменных в строку.
        /// </summary>
        /// <returns>строка имя-значение</returns>
        public String SluiceDialogVariableToString
        {
            get
            {
                // Format is "code^value^" for each variable, then "OPTP^<id>^" when the sluice has
                // typical operations. Example: V1="10", V2="" and operation 5 give
                // "V1^10^V2^^OPTP^5^". This requires a typical operation to be chosen whenever any
                // are offered.
                StringBuilder sb = new StringBuilder();
                NamedValueCollection list = SluiceDialogVariable;
                foreach (NamedValue par in list)
                {
                    sb.Append(par.Name);
                    sb.Append("^");
                    sb.Append(par.Value.ToString());
                    sb.Append("^");
                }
                if (TypicalOperations.Count > 0)
                {
                    sb.Append("OPTP^");
                    sb.Append(TypicalOperation.TypicalOperation.ID.ToString());
                    sb.Append("^");
                }
                return sb.ToString();
            }
        }
    }

    /// <summary>
    /// Переменные по входным файлам.
    /// </summary>
    public class RFileSluiceInputVariableCollection : RBaseObjectCollection<RFileSluiceInputVariable>
    {
        /// <summary>
        /// Documents are processed in ScriptState order, so entries and their files keep that
        /// order.
        /// </summary>
        public RFileSluiceInputVariableCollection(IScriptState ScriptState, Boolean groupBySluice)
        {
            Clear();
            foreach (ROperationDocument doc in ScriptState.OperationDocuments)
            {
                IDataWrapper data = doc["SluiceID"];
                // The stored value is parsed through its string form, and text that is not numeric
                // makes Decimal.Parse throw.
                Decimal? sluiceId = data.IsNull ? default(Decimal?) : Decimal.Parse(data.GetValue().ToString());
                data = doc["ReceiverID"];
                Decimal? receiverId = data.IsNull ? default(Decimal?) : Decimal.Parse(data.GetValue().ToString());

                data = doc["InputFileName"];
                String fileName = data.IsNull ? String.Empty : data.GetValue().ToString();

                if (sluiceId.HasValue && receiverId.HasValue && !String.IsNullOrEmpty(fileName))
                {
                    FileInfo info = new FileInfo(fileName);
                    // The receiver object is created here with only its ID set.
                    RObject rec = new RObject(true);
                    rec.ID = receiverId.Value;
                    RFileSluiceMember mem = new RFileSluiceMember(RFileSluiceSettingCollectionPull.GetByID(sluiceId.Value), rec);
                    RReceivingExchangeFile rFile = new RReceivingExchangeFile(info, mem, receiverId.Value, String.Empty);

                    // Documents whose sluice has neither dialog variables nor typical operations
                    // are dropped.
                    if (mem.Sluice.DialogVariables.Count > 0 || mem.Sluice.DialogTypicalOperations.Count > 0)
                    {
                        RFileSluiceInputVariable rFanVar = null ;
                        // Grouping gives one entry per sluice and receiver pair, otherwise one
                        // entry per document. Example: two documents for sluice 1/receiver 2 and
                        // one for sluice 1/receiver 3 give two entries when grouped (the first
                        // holding two files) and three when not grouped.
                        if (groupBySluice)
                        {
                            rFanVar = Find(sluiceId.Value, receiverId.Value);
                        }
                        if (rFanVar == null)
                        {
                            rFanVar = new RFileSluiceInputVariable();
                            Add(rFanVar);
                        }
                        // The file and its document are added in step, so within the constructor
                        // both lists keep the same order.
                        rFanVar.Files.Add(rFile);
                        rFanVar.OperationDocuments.Add(doc);
                    }
                }
            }
        }

        public RFileSluiceInputVariable Find(Decimal sluiceID, Decimal receiverID)
        {
            // A linear scan that returns the first entry holding a file with this sluice and
            // sender pair, or null.
            return this.Where(v => v.IsFind(sluiceID, receiverID)).FirstOrDefault();
        }
    }
}
