/*
 * Loads a Crystal Reports template, binds query results to it and its subreports, and sends the
 * output to a printer, a matrix printer, a file, a set of text files cut out of one text export,
 * or one file per group of rows. Run checks the template, loads it, binds data through setDataSet
 * and then either hands off to fileDivis or picks an output by direction type. Bindings made
 * through setDataSet go through SetDataSourse, which converts the table into a Crystal data set
 * with date fields retyped whenever the template's first table has a date field. Messages and
 * errors go to the ProgressRefl object when one is given.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Text;
using System.Text.RegularExpressions;

using QUARATOR.BankOperation.Operation.Data.Report;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.TypeManager.Data;
using QUARATOR.Business.TypeManager.Print;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Collection;
using QUARATOR.Collection.Builder;
using QUARATOR.Common;
using QUARATOR.Configuration.Core;
using QUARATOR.Controls;
using QUARATOR.Controls.Xaml;
using QUARATOR.Core;
using QUARATOR.Datalayer;
using QUARATOR.Datalayer.Data;
using QUARATOR.Print;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.ReportAppServer.DataSetConversion;
using CrystalDecisions.Shared;
using QUARATOR.Protocol.Core;
using CrystalDecisions.ReportAppServer.DataDefModel;
using QUARATOR.Reports;
using ExportFormatType = QUARATOR.Reports.ExportFormatType;

namespace QUARATOR.CoreActivities.DataExport.Crystall
{   
    /// <summary>
    /// Holds no fields, so each call works only on its arguments and calls for different reports
    /// share nothing here.
    /// </summary>
    public static class RCrystalReportHelper
    {
        /// <summary>
        /// Errors before the try block propagate to the caller: a missing template, a failed load,
        /// the first binding or a missing division column. Errors inside the try block are caught
        /// and not rethrown. They are reported through progress, or shown as a message when
        /// progress is null. A printCopies of 0 sends nothing to a matrix printer.
        /// </summary>
        public static void Run(CydaLixReport report,CYDALIXCollection sqlCollection,string reportPath,ProgressRefl progress,string savePath,ExportFormatType formatType,ExportDirection direction,bool fileDivision,int printCopies)
        {

            if(!System.IO.File.Exists(reportPath))
            {
                throw new Exception("Не найден шаблон отчета\n"+reportPath);
            }

            RReportDocument reportDocument = ReportDocumentLoad(reportPath, progress);


            setDataSet(reportDocument,report,sqlCollection,progress);

            // With fileDivision set, only the File direction produces output; any other direction
            // returns here without printing, saving or a progress message.
            if(fileDivision)
            {
                if (direction.TypeName == ExportDirection.DirectionType.File)
                {
                    string divName = string.Empty;
                    // The division column is looked up from the report and the result columns;
                    // without it no split is possible, so the export stops with an exception
                    // before anything is written.
                    if (fileDivision && !TreeCardRExport.GetFileNameColumn(report, out divName, progress, sqlCollection.Columns))
                    {
                        throw new Exception("установлен метод деления на файлы, а в отчете не опеределена такая колонка");
                    }
                    fileDivis(reportDocument, divName, sqlCollection, progress, formatType);
                } 
                else
                {
                    return;                    
                }
            }
            else
            {
              
           
             ReportExportTool.SetDiscr(progress, "Загружаем отчет");

                try
                {
                    // The data is bound again here, inside the try block, so a binding failure at
                    // this point is reported through progress instead of propagating.
                    setDataSet(reportDocument, report, sqlCollection, progress);

                    switch (direction.TypeName)
                    {
                        case ExportDirection.DirectionType.Printer:

                            // After the copy count come collation off and a page range of 0 to 0,
                            // which prints all pages.
                            reportDocument.PrintToPrinter(printCopies, false, 0, 0);
                            ReportExportTool.SetDiscr(progress, $"Документ отправлен на принтер копий '{printCopies}'");
                            break;


                        case ExportDirection.DirectionType.MatrixPrinter:
                        case ExportDirection.DirectionType.MatrixPrinterSlip:

                            ReportExportTool.SetDiscr(progress, $"печать на матричный принтер");

                            // The report is exported with Crystal format code 9 into a temporary
                            // file and read back as a Windows-1251 string; that string is what
                            // sendTextToLPT1 receives.
                            var textFormat                           = CrystalExportFormatTypes.GetFormat(9);
                            var textFilePath                         = System.IO.Path.GetTempFileName();
                            reportDocument.ExportToDisk(textFormat, textFilePath);
                            var  document                   = System.IO.File.ReadAllText(textFilePath, Encoding.GetEncoding(1251));
                            ReportExportTool.SetDiscr(progress, $"успешно создали временный файл {textFilePath}");
                            // Only MatrixPrinter and MatrixPrinterSlip reach here, so
                            // addPageBreaks is false for the first and true for the second.
                            var  addPageBreaks      = direction.TypeName !=  ExportDirection.DirectionType.MatrixPrinter;
                            // Each copy sends the whole text again; a printCopies of 3 sends it
                            // three times.
                            for (int n = 0; n < printCopies; ++n)
                            {
                                PrintFactory.sendTextToLPT1(document,addPageBreaks);
                            }
                            ReportExportTool.SetDiscr(progress, $"отправили  временный файл {textFilePath} на принтер {printCopies} копий");
                            // The temporary file is removed only after every copy has been sent.
                            System.IO.File.Delete(textFilePath);
                            break;


                        case ExportDirection.DirectionType.File:

                            if (string.IsNullOrEmpty(savePath))
                                throw new Exception("Не задано имя файла");

                            var saveFullPath                                      = System.IO.Path.GetFullPath( savePath);
                            var saveName                                          = System.IO.Path.GetFileName( savePath);
                            // The directory is the full path with the file name text removed:
                            // savePath out\r.pdf under working directory C:\work gives
                            // C:\work\out\r.pdf, then C:\work\out\.
                            var saveDir                                             =  saveFullPath.Replace(saveName, "");

                            // Missing directories are created first, so export to a new folder
                            // does not fail.
                            if (!System.IO.Directory.Exists(saveDir))    System.IO.Directory.CreateDirectory(saveDir);

                            // formatType.Value is mapped to the Crystal format; ExportToDisk then
                            // applies the configured text options when that format is Text.
                            var sharedExportFormatType              = CrystalExportFormatTypes.GetFormat(formatType.Value);

                           ExportToDisk(savePath, reportDocument, sharedExportFormatType);

                            ReportExportTool.SetDiscr(progress, $"Документ сохранен '{savePath}'");
                            break;
 
                        // Here savePath is a directory, not a file: the report is exported once as
                        // text, and that text is cut into several files by markers written in the
                        // report output itself.
                        case ExportDirection.DirectionType.ToAsc2File:

                            if (string.IsNullOrEmpty(savePath)) throw new Exception("Не задано имя файла");

                            var dirName                                            = System.IO.Path.GetFullPath(savePath);

                            // The trailing separator is removed, so the later join adds exactly
                            // one: C:\out\ becomes C:\out and files are written as C:\out\name.
                            var trimer                                                = dirName.TrimEnd(System.IO.Path.DirectorySeparatorChar);

                            if (!System.IO.Directory.Exists(trimer))      System.IO.Directory.CreateDirectory(trimer);

                            var tempFileName                               = System.IO.Path.GetTempFileName();

                            var textFormatOptions                       = new TextFormatOptions();
                            // No lines per page and 50 characters per inch are fixed here,
                            // independent of the Reports configuration read by ExportToDisk.
                            textFormatOptions.LinesPerPage  = 0;
                            textFormatOptions.CharactersPerInch= 50;

                            var diskFileDestinationOptions    =new DiskFileDestinationOptions();
                            var exportOptions                              =  reportDocument.ExportOptions;

                            // These settings are written onto the document's own ExportOptions
                            // object, so they remain on reportDocument after this case.
                            exportOptions.ExportFormatType     = CrystalExportFormatTypes.GetFormat(9);
                            exportOptions.FormatOptions         = textFormatOptions;
                            exportOptions.ExportDestinationType = ExportDestinationType.DiskFile;
                            diskFileDestinationOptions.DiskFileName = tempFileName;
                            exportOptions.DestinationOptions        = diskFileDestinationOptions;
                            reportDocument.Export();

                          
                            var asc2File                                            = System.IO.File.ReadAllText(tempFileName, Encoding.GetEncoding(1251));

                            // Each piece after the literal marker 'ToASCIIFile is one block; text
                            // before the first marker is kept only if it too starts with a header
                            // matching the pattern below.
                            var toASCIIFiles                                     = Regex.Split(asc2File, @"'ToASCIIFile") ;

                            var fileLinesDictornary                         =new Dictionary<string, string>();
                            foreach (var asCiisFile in toASCIIFiles)
                            {
                                // A block must start, after optional whitespace, with %name%'; the
                                // lazy group takes the name up to the first %' pair, and blocks
                                // without such a header are skipped.
                                var match = Regex.Match(asCiisFile, @"^\s*%(.*?)%'");

                                if (match.Success)
                                {
                                    var temp = asCiisFile.Remove(0, match.Length);
                                    temp = temp.Trim( '\n','\r' );
                                    var fileName                         =  trimer + System.IO.Path.DirectorySeparatorChar + match.Groups[1].Value.TrimStart('!');
 
                                    // Worked example: blocks " %a.txt%'\r\nline1\r\n" and "
                                    // %!a.txt%'line2" both give the key dir\a.txt, because a
                                    // leading ! is stripped. The first stores line1 after trimming
                                    // CR and LF, and the second is appended after a newline, so
                                    // a.txt holds line1 then line2.
                                    if (fileLinesDictornary.ContainsKey(fileName))
                                    {
                                        fileLinesDictornary[fileName] +=  (Environment.NewLine + temp);
                                    }
                                    else
                                    {
                                        fileLinesDictornary.Add(fileName,temp);
                                    }
                                }
                            }

                            // Counts distinct target files, not blocks; two blocks for one name
                            // count once.
                            int creatAscIIFileCount = 0;

                            foreach (var fileName in fileLinesDictornary)
                            {
                                // Each file is written whole in Windows-1251, so a file of the
                                // same name from an earlier run is replaced, not extended.
                                System.IO.File.WriteAllText(fileName.Key, fileName.Value, Encoding.GetEncoding(1251));
                              
                                creatAscIIFileCount++;

                            }

                            ReportExportTool.SetDiscr(progress, $"в директорию {trimer} сохранено тестовых файлов  '{creatAscIIFileCount}' ");

                            break;

                        case ExportDirection.DirectionType.Screen:

                            // Screen output never runs through this helper; reaching it throws,
                            // and the catch below turns that into a progress error.
                            throw new Exception("Вывод на экран должен был пойти иным путем!!!");



                        default:

                            throw new Exception("Инструмент Сrystal не работает в режиме "+  direction.TypeName);
                    }

                }
                catch (Exception ex)
                {
                    
                    // Output failures end here: with progress they become its error state,
                    // otherwise they are shown through REnvironment wrapped with the original as
                    // inner exception; Run then returns normally.
                    if (progress != null)
                    {
                        progress.ProgressDescr = ex.Message;
                        progress.IsIndeterminate = false;
                        progress.Error = true;

                    }
                    else
                    {
                        REnvironment.Current.ShowExceptionMessage(new Exception("Ошибка   ", ex));
                    }
                                   
                } 
            }
        }

       

        /// <summary>
        /// Text exports read CharactersPerInch and LinesPerPage from the Reports section of the
        /// configuration file and fall back to 16 and 0 when a value does not parse as a long; 12.5
        /// fails long.TryParse and gives 16. Every other format goes straight to the document's
        /// ExportToDisk.
        /// </summary>
        private static void ExportToDisk(string savePath, RReportDocument reportDocument, CrystalDecisions.Shared.ExportFormatType sharedExportFormatType)
        {
            
            //To Text format
            if (sharedExportFormatType == CrystalDecisions.Shared.ExportFormatType.Text)
            {
                var diskFileDestinationOptions = new DiskFileDestinationOptions();
                diskFileDestinationOptions.DiskFileName = savePath;
                reportDocument.ExportOptions.ExportFormatType = sharedExportFormatType;
                var textFormatOptions = ExportOptions.CreateTextFormatOptions();
                var charactersPerInchStr = RConfigurationManager.GetConfigFileProperty("Reports", "CharactersPerInch");
                long charactersPerInch;
                if (!long.TryParse(charactersPerInchStr, out charactersPerInch))
                {
                    charactersPerInch = 16;
                }
                textFormatOptions.CharactersPerInch = charactersPerInch;
                var linesPerPageStr = RConfigurationManager.GetConfigFileProperty("Reports", "LinesPerPage");
                long numberLinesPerPage;
                if (!long.TryParse(linesPerPageStr, out numberLinesPerPage))
                {
                    numberLinesPerPage = 0;//Backward-compatibility
                }
                textFormatOptions.LinesPerPage = numberLinesPerPage;

                reportDocument.ExportOptions.ExportDestinationType = ExportDestinationType.DiskFile;
                reportDocument.ExportOptions.FormatOptions = textFormatOptions;
                reportDocument.ExportOptions.DestinationOptions = diskFileDestinationOptions;
                reportDocument.Export();
            }
            else
            {
      
                
                reportDocument.ExportToDisk(sharedExportFormatType, savePath);
  
            }
        }

        /// <summary>
        /// Any load failure is wrapped in an exception whose message contains the path and whose
        /// inner exception is the Crystal error; the returned document has no data bound yet.
        /// </summary>
        internal static RReportDocument ReportDocumentLoad(string reportPath, ProgressRefl progress)
        {
            ReportExportTool.SetDiscr(progress, " Crystal " + reportPath);

            var reportDocument = new RReportDocument();
 
           try
            {
                reportDocument.Load(reportPath);
            }
            catch (Exception ex)
            {
                throw new Exception("Ошибка загрузки (" + reportPath + ")", ex);
            }

            return reportDocument;
        }
        /// <summary>
        /// A template without subreports gets the result table directly. Otherwise the main table
        /// and each subreport's first table are bound by matching upper-case table names. A
        /// subreport whose table name is already bound reuses that DataTable. Otherwise it is
        /// filled by running the SQL of the matching RReport2ReportTransition with the main
        /// collection's parameters. A failing subreport query marks progress and throws; a
        /// subreport with no matching transition only logs a warning.
        /// </summary>
        internal static void setDataSet(ReportDocument reportDocument,CydaLixReport report,CYDALIXCollection collection, ProgressRefl progress)
        {
            // Only a non-null, empty Subreports collection takes this shortcut, and it binds on
            // the document itself, without the date conversion done by SetDataSourse.
            if (reportDocument.Subreports!=null &&  reportDocument.Subreports.Count==0) {
            reportDocument.SetDataSource(collection.ResultTable);
            return;
            }

            List< DataTable> dataTables=new List<DataTable>();
            // The main table is renamed to the template's first table name in upper case, so
            // subreports based on the same table find it by name; template table Orders makes the
            // ResultTable ORDERS.
            collection.ResultTable.TableName =  reportDocument.Database.Tables[0].Name.ToUpper();
            SetDataSourse(reportDocument.Database, collection.ResultTable);
            dataTables.Add(collection.ResultTable);
            

            foreach (ReportDocument subRep in reportDocument.Subreports)
            {
                var subReportTableName = subRep.Database.Tables[0].Name.ToUpper();
                // Both sides are upper-cased before the exact comparison, so a subreport on table
                // orders reuses ORDERS without another query.
                DataTable dt= ElementExist(dataTables, subReportTableName);

                if (dt != null)
                {
                    setDataSource(progress, subRep, subReportTableName, dt);
                    continue;
                }

                // Only report-to-report transitions count; the first whose upper-cased target name
                // equals the subreport table name is used, and the break below ends the search
                // after it.
                foreach (RReportTransition transition in report.Transitions)
                {
                    var reportTransition = transition as RReport2ReportTransition;
                    if (reportTransition == null) continue;

                    var tableName = reportTransition.TargetReportName.ToUpper();
                    if (subReportTableName != tableName ) continue;

                    // The main collection's parameters are taken as a string and parsed into a new
                    // collection built from the target report's SQL, so the subreport query
                    // receives the main report's parameters.
                    var subRepParametersString = ParameterExt.GetParametersString(collection);
                   
                    var subRepSqlCollection = new CYDALIXCollection(reportTransition.TargetReport.SqlExpression);
                    ParameterExt.ParseParametersString(subRepSqlCollection, subRepParametersString, true);

                    // The subreport stage is reported through progress, as in Run.
                    ReportExportTool.SetDiscr(progress, $"Выполнение подотчета {reportTransition.TargetReport.ShortName}");
                    try
                    {
                        subRepSqlCollection.Fill();
                    }
                    catch (Exception ex)
                    {
                        string descr = $"Ошибка подотчета c параметрами {subRepParametersString} {ex.Message}";
                        if (progress != null)
                        {
                            progress.ProgressDescr = descr;
                            progress.Error = true;
                        }
                        throw new Exception(descr);
                    }
                    // A failure stored in FillException after Fill returns is reported the same
                    // way as a thrown one.
                    if (subRepSqlCollection.FillException != null)
                    {
                        string descr = $"Ошибка подотчета c параметрами {subRepParametersString} {subRepSqlCollection.FillException}";
                        if (progress != null)
                        {
                            progress.ProgressDescr = descr;
                            progress.Error = true;
                        }
                        throw new Exception(descr);
                    }
                    // The filled table gets the subreport's table name and joins the list, so a
                    // later subreport on the same table reuses it instead of querying again.
                    subRepSqlCollection.ResultTable.TableName = tableName;
                    dt = subRepSqlCollection.ResultTable;
                    dataTables.Add(dt);

                    setDataSource(progress, subRep, tableName, subRepSqlCollection.ResultTable);
                    break;
                }
                // dt is still null only when no transition matched, because a failing query throws
                // above; that subreport is left without data and only a protocol warning is
                // written.
                if (dt == null)
                {
                    REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.TypeWarning,
                        $"В шаблоне '{reportDocument.Name}' существует подотчет '{subReportTableName}', который не описан в отчете '{report.ShortName}'");
                }
            }
        }

        /// <summary>
        /// Only the first table of the database is checked and bound. Without date fields it gets
        /// the DataTable as is; with any date field it gets a converted ISCRDataSet whose field
        /// lengths CorrectFieldLen has widened.
        /// </summary>
        internal static void SetDataSourse(CrystalDecisions.CrystalReports.Engine.Database database, DataTable resultTable)
        {
            if (!NeedToConvertTable(database.Tables[0]))
            {
                database.Tables[0].SetDataSource(resultTable);
                return;
            }
            
            ISCRDataSet isTDataSet = Convert(database, resultTable);
            
            CorrectFieldLen(isTDataSet);
            database.Tables[0].SetDataSource(isTDataSet);
        }
 

        /// <summary>
        /// A binding error marks progress as an error when it is present and is rethrown as a new
        /// exception carrying only the message; on success the row count goes to the protocol debug
        /// log.
        /// </summary>
        private static void  setDataSource(ProgressRefl progress, ReportDocument subRep, string subReportTableName, DataTable dt)
        {
            try
            {
                SetDataSourse(subRep.Database, dt);
            }
            catch (Exception ex)
            {
                string descr = $"Ошибка подотчета   {ex.Message} ";
                if (progress != null)
                {
                    progress.ProgressDescr = descr;
                    progress.Error = true;
                }
                throw new Exception(descr);
            }
            REnvironment.Current.Protocol.PutDebugMessage($"Добавили таблицу подотчета {subReportTableName} count={dt.Rows.Count}");


             
        }
       
 


        /// <summary>
        /// Linear search by exact TableName; returns the first match or null, so with duplicate
        /// names the earliest added table wins.
        /// </summary>
        private static DataTable ElementExist(List<DataTable> dataTables, string tableName)
        {
           foreach (var table in dataTables)
           { 
            if (table.TableName == tableName) return table;
           }

            return null;
        }

        #region Convert Oracle - Crystal DataSet
        /// <summary>
        /// Определяет, есть ли DataColunm,
        /// которые необходимо поменять на Date
        /// </summary>
        /// <param name="tbl">Table - с которой работаем</param>
        /// <returns></returns>
        internal  static bool NeedToConvertTable(CrystalDecisions.CrystalReports.Engine.Table tbl)
        {
            // Becomes true at the first date field found; a table with no fields gives false.
            bool bChanged = false;
            foreach (DatabaseFieldDefinition dtf in tbl.Fields)
            {
                if (dtf.ValueType == FieldValueType.DateField)
                {
                    bChanged = true;
                    break;
                }
            }
            return bChanged;
        }

        /// <summary>
        /// Adds 2 to every positive field length in every table, so 10 becomes 12; lengths of 0 or
        /// less stay unchanged. SetDataSourse calls it after Convert and before binding.
        /// </summary>
        internal static void CorrectFieldLen(ISCRDataSet crdt)
        {
            foreach (CrystalDecisions.ReportAppServer.DataDefModel.Table tbl in crdt.Tables)
            {
                //проходим по всем ISField
                foreach (DBField field in tbl.DataFields)
                {
                    int iFieldLen = field.Length;
                    if (iFieldLen > 0)
                        field.Length = iFieldLen + 2;
                }
            }
        }

        /// <summary>
        /// Dataset Convert - Метод конвертирует DataSet объект в ISCRDataSet
        /// производя при этом требуемые действия связанные с конвертацией поля
        /// даты и времени в поле даты
        /// </summary>
        /// <param name="database">Crystal database description</param>
        /// <param name="dataSet">DataSet</param>
        /// <returns></returns>
        internal static ISCRDataSet Convert(CrystalDecisions.CrystalReports.Engine.Database database, System.Data.DataSet dataSet)
        {
            if (dataSet == null) throw new System.ArgumentNullException("dataSet");

            //выполняем преобразование в колекцию ISCRDataSet объектов
            CrystalDecisions.ReportAppServer.DataDefModel.ISCRDataSet scrDataSet = DataSetConverter.Convert(dataSet);

            //запускаем цикл по коллекции таблиц
            foreach (CrystalDecisions.CrystalReports.Engine.Table tblField in database.Tables)
            {
                // The converted table is found by the Crystal table's Location, then by its Name,
                // the same two values the DataTable overload uses to set TableName.
                CrystalDecisions.ReportAppServer.DataDefModel.ISCRTable scrtable = scrDataSet.Tables.FindTableByAlias(tblField.Location);
                if (scrtable == null)
                    scrtable = scrDataSet.Tables.FindTableByAlias(tblField.Name);
                if (scrtable != null)
                {
                    foreach (DatabaseFieldDefinition dtf in tblField.Fields)
                    {
                        if (dtf.ValueType == FieldValueType.DateField)
                        {
                            // Only fields the template declares as dates are retyped, looked up by
                            // name; a field that cannot be found keeps its converted type.
                            ISCRField f = scrtable.DataFields.FindField(dtf.Name, CrFieldDisplayNameTypeEnum.crFieldDisplayNameName, CeLocale.ceLocaleUserDefault);

                            if (f != null)
                            {
                                f.Type = CrFieldValueTypeEnum.crFieldValueTypeDateField;
                            }
                        }
                    }
                }
            }
            return scrDataSet;
        }
        /// <summary>
        /// Wraps one table in a new DataSet for the DataSet overload. In .NET a table owned by one
        /// DataSet cannot be added to another, so an owned table is copied. A free table is used
        /// itself, and its TableName is then changed in place, which the caller sees.
        /// </summary>
        internal static ISCRDataSet Convert(CrystalDecisions.CrystalReports.Engine.Database database, System.Data.DataTable dataTable)
        {
            var tempDS = new System.Data.DataSet();
            DataTable table = null;

            if (dataTable.DataSet != null)
            {
                table = dataTable.Copy();
            }
            else
            {
                table = dataTable;
            }
            if (database.Tables.Count > 0)
            {
                CrystalDecisions.CrystalReports.Engine.Table tableSchema = database.Tables[0];
                // Location takes precedence over Name: Location ORDERS_V with Name Orders names
                // the table ORDERS_V. A database with no tables leaves the name unchanged.
                if (string.IsNullOrWhiteSpace(tableSchema.Location))
                    table.TableName = tableSchema.Name;
                else
                    table.TableName = tableSchema.Location;

            }

            tempDS.Tables.Add(table);
            return Convert(database, tempDS);
        }

        #endregion//Convert Oracle - Crystal DataSet

        #region Deletion file recording
        /// <summary>
        /// Сохраняем части отечета по каждой выделенной таблице
        /// Предварительно определный колонкой
        /// </summary>
        private static void fileDivis(RReportDocument reportDocument,string divName,  CYDALIXCollection collection, ProgressRefl progress, ExportFormatType exportFormatType)
        {
            // DivCollection returns the row groups and fills fileName, and the loop pairs them by
            // index, so both lists must have the same length; progress must be non-null on this
            // path.
            List<string> fileName = new List<string>();
            List<ObservableCollection<CYDALIXDataRowWrapper>> divcoll = QUARATOR.Reports.TreeCardRExport.DivCollection(collection, divName, ref fileName);
            progress.ProgressMax = fileName.Count;
            // Each group rebinds the same document and exports it. An exception stops the loop,
            // keeps files already written and is only reported through progress, not rethrown.
            try
            {
                int i = 0;

                for (i = 0; i < fileName.Count; i++)
                {
                    Export(reportDocument,divcoll[i], fileName[i], exportFormatType, collection);
                    progress.Progress += 1;
                    ReportExportTool.SetDiscr(progress, " Файл " + fileName[i] + " сохранен!");
                }
                progress.Progress = 0;
                // After a full loop i equals fileName.Count, so 4 groups report 4 saved files;
                // progress is reset to 0 on success and on error.
                ReportExportTool.SetDiscr(progress, $"Сохранено файлов { i}");
            }
            catch (Exception ex)
            {
                progress.Progress = 0;
                ReportExportTool.SetDiscr(progress, "Ошибка " + ex.Message);
                progress.Error = true;


            }
        }
        /// <summary>
        /// Сохраняет часть отчета в файл
        /// </summary>
        /// <param name="collection"></param>
        /// <param name="collectionBase"></param>
        private static void Export(RReportDocument reportDocument, ObservableCollection<CYDALIXDataRowWrapper> collection, string savePath, ExportFormatType exportFormatType, CYDALIXCollection collectionBase)
        {
            
            // The whole document is rebound to this group's rows, converted by ReportHelper using
            // the base ResultTable; subreports are not rebound and no date conversion is applied.
            reportDocument.SetDataSource(ReportHelper.CYDALIXCollection_ToDataTable(collection, collectionBase.ResultTable));
            var sharedExportFormatType = CrystalExportFormatTypes.GetFormat(exportFormatType.Value);
            // The file is written at the path GetRealPath returns for this format, not at the
            // group name as given.
            savePath = exportFormatType.GetRealPath(savePath);



            ExportToDisk(savePath, reportDocument, sharedExportFormatType);
            
        }

        #endregion//Deletion file recording
    }
}
