/*
 * Fills an OpenOffice text template with data rows and sends the result to the screen, a printer
 * or a file. ExecuteReport checks that OpenOffice and the template exist. It then exports the
 * whole collection once, or splits it by a file-name column and exports each part to its own file.
 * ExecuteSimple builds the document with MadeOpenOfficeFile and routes it by export direction.
 * MadeOpenOfficeFile opens the template once per row, writes each column's value into the matching
 * text field, saves the filled copy to a temporary file and appends it to one combined document.
 */
using System;
using System.Collections.Generic;

using System.Collections.ObjectModel;
using System.Linq;
using System.IO;
using System.Text.RegularExpressions;

using System.Data;

using QUARATOR.Business.TypeManager.Report;
using d = QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.DataExport;
using QUARATOR.Interfaces;
using QUARATOR.Protocol.Core;
using QUARATOR.Reports;

using unoidl.com.sun.star.container;
using unoidl.com.sun.star.lang;
using unoidl.com.sun.star.text;

public class ROpenOfficeReport
{
    public static void ExecuteReport(CydaLixReport report, d.CYDALIXCollection collection, string templatePath, ProgressRefl progress, string savePath, ExportFormatType formatType, ExportDirection direction, bool fileDivision, int printCopies, bool newWordDocumentForEachRecord, string encoding)
    {
        // TestExistsOpenOffice returns true when OpenOffice is missing, which means stop; by then
        // the reason has been written to progress.
        if (TestExistsOpenOffice(progress)) return;
        if (!File.Exists(templatePath))
        {
            progress.ProgressDescr = string.Format("Не найден файл шаблона '{0}'", templatePath);
            return;
        }

        progress.ProgressDescr = "Стартуем OpenOffice";

        try
        {
            
            if(fileDivision)
            {
                string fileNameColumn;
                // When no file-name column can be determined, the export stops here without
                // writing any file.
                if(!TreeCardRExport.GetFileNameColumn(report, out fileNameColumn, progress, collection.Columns))
                    return ;
                List<string> divName = new List<string>(); 
                // DivCollection fills divName with one name per group, and collList[i] holds the
                // rows for divName[i]. Each name becomes the save path of its part.
                var collList = TreeCardRExport.DivCollection(collection, fileNameColumn, ref divName);
                progress.ProgressMax = divName.Count;
                int i = 0;
                while (i < divName.Count)
                {
                    // Passing null progress makes MadeOpenOfficeFile create a private
                    // ProgressRefl. Per-row progress of a part therefore never reaches the outer
                    // bar, which counts finished files instead.
                    ExecuteSimple(collList[i], templatePath, null, direction, divName[i], formatType, printCopies, newWordDocumentForEachRecord, encoding);
                    progress.Progress++;
                    progress.ProgressDescr = "Файл " + divName[i] + " сохранен";
                    i++;
                }
                progress.Progress = 0;
                progress.ProgressDescr = "Сохранено файлов" + i;
            }
            else
            {
                ExecuteSimple(collection, templatePath, progress, direction, savePath, formatType, printCopies, newWordDocumentForEachRecord, encoding);
            }
        }
        catch (System.Exception e)
        {
            // A failure in either branch ends up here. The message goes to progress, the full
            // exception goes to the debug log, and nothing is rethrown.
            progress.ProgressDescr = "Ошибка" + e.Message;
            REnvironment.Current.Protocol.PutDebugMessage("Ошибка выполнения Word шаблона " + templatePath + " " + e);
        }
    }

    /// <summary>
    /// Проверка наличия open office
    /// </summary>
    private static bool TestExistsOpenOffice(ProgressRefl progress)
    {
        // With a progress object the missing installation is reported and true is returned;
        // without one the method throws instead.
        if (!OpenOfficeWriter.IsOOoInstalled())
        {
            if (progress != null)
            {
                progress.ProgressDescr = "Не установлен OpenOffice";
                progress.Error = true;
            }
            else
            {
                throw new Exception("Не установлен OpenOffice");
            }
            return true;
        }
        return false;
    }

    public static void ExecuteSimple(ObservableCollection<d.CYDALIXDataRowWrapper> collection, string templatePath, ProgressRefl progress, ExportDirection direction, string savePath, ExportFormatType formatType, int printCopies, bool newWordDocumentForEachRecord, string encoding)
    {
        // The document is made visible only for screen output; printing and saving work on a
        // hidden document.
        var application = MadeOpenOfficeFile(collection, templatePath, ref progress, newWordDocumentForEachRecord, direction.TypeName == ExportDirection.DirectionType.Screen);
        
        switch (direction.TypeName)
        {
            case ExportDirection.DirectionType.Screen:
                progress.ProgressDescr = "Отчет выполнен";
                break;
            case ExportDirection.DirectionType.Printer:
                progress.ProgressDescr = "Отчет печатается\u00AD";
                OpenOfficeWriter.PrintDocumentOnTray(application, printCopies);
                progress.ProgressDescr = "Отчет отправлен на печать";
                break;
            case ExportDirection.DirectionType.File:
                progress.ProgressDescr = "Сохранен файл";
                try
                {
                    // Save failures are caught, reported and logged as errors without ending the
                    // method, so the progress bar is still reset below.
                    OpenOfficeWriter.SaveAsAndClose(application, savePath, formatType.Value, encoding);
                    progress.ProgressDescr = "Файл сохранен " + savePath;
                }
                catch (Exception e)
                {
                    progress.ProgressDescr = "Ошибка сохранения\u00AD " + e.Message;
                    REnvironment.Current.Protocol.PutMessage(RProtocolMessageTypes.Error, "Ошибка сохранения\u00AD " + savePath + "\n" + e);
                    
                }
                
                break;
            default:
                progress.ProgressDescr = "Не задано направление вывода";
                // An unknown direction is the only case that throws, and progress keeps its
                // current value.
                throw new Exception("Не задано направление вывода");
        }
        progress.Progress = 0;
    }


    public static XComponent MadeOpenOfficeFile(ObservableCollection<d.CYDALIXDataRowWrapper> collection, string templatePath, ref ProgressRefl progress, bool newWordDocumentForEachRecord, bool visible)
    {
        // ExecuteSimple may pass null, as the file-division path does. The new object is written
        // back through ref, so the caller's later status writes go to it.
        if (progress == null)
            progress = new ProgressRefl(null);

        // GetTempFileName reserves a unique temporary name and ".odt" is appended to it. Every row
        // is saved to this one path and appended to finalFile before the next row is saved.
        string fileName = Path.GetTempFileName() + ".odt";
        
        var finalFile = OpenOfficeWriter.NewFile(visible);

        // Создаем файлы по строкам во временный каталог
        int i = 0;
        // Progress advances once per column per row, so 3 rows of 5 columns give a maximum of 15.
        // An empty collection leaves the maximum unchanged, and finalFile is returned with nothing
        // appended.
        if (collection.Count != 0)
            progress.ProgressMax = collection[0].Row.ItemArray.Length * collection.Count;


        progress.ProgressDescr = "Заполняем поля";
        // The collection is locked during enumeration, so other code that locks it cannot change
        // it under the loop.
        lock (collection)
            foreach (var Row in collection)
            {

                XComponent document = OpenOfficeWriter.OpenFile(templatePath);
                var textDocument = document as XTextFieldsSupplier;
                XEnumerationAccess ntextFields = textDocument.getTextFields();
                XEnumeration textFields = ntextFields.createEnumeration();

                try
                {
                    foreach (System.Data.DataColumn column in Row.Row.Table.Columns)
                    {
                        // A UNO enumeration is read forward only once, so a fresh one is created
                        // for each column.
                        textFields = ntextFields.createEnumeration();

                        while (textFields.hasMoreElements())
                        {
                            uno.Any unoField = textFields.nextElement();
                            if (unoField.Value is XTextField)
                            {
                                string presentation = ((XTextField)unoField.Value).getPresentation(true);

                                // A field matches when its command text contains a space, the
                                // column name, optional whitespace and "=". For example, for
                                // column NAME the presentation " NAME = ..." matches. The column
                                // name goes into the pattern unescaped, so regex characters in it
                                // keep their regex meaning.
                                string searchstring = " " + column.ColumnName + "\\s*=";
                                Match match = Regex.Match(presentation, searchstring);
                                if (match.Success)
                                {
                                    string val = (string)Row[column.ColumnName].ToString();
                                    ((XTextField)unoField.Value).getAnchor().setString(val);
                                    REnvironment.Current.Protocol.PutDebugMessage("Установлено поле " + presentation + val);
                                    // Only the first matching field is filled for each column;
                                    // later fields with the same name keep their template text.
                                    break;
                                }
                            }
                        }
                        progress.Progress++;
                    }

                    OpenOfficeWriter.SaveAsAndClose(document, fileName);

                    OpenOfficeWriter.AddDocument(finalFile, fileName);
                    i++;

                }

                catch (Exception e)
                {
                    QUARATOR.Common.REnvironment.Current.Protocol.PutDebugMessage(e.ToString());
                    progress.ProgressDescr = e.Message;
                    // An error in one row stops the loop, and the rows merged so far are still
                    // returned.
                    break;
                }
            }

        return finalFile;
    }  
}
