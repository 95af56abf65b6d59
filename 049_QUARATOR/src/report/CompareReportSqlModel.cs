/*
 * Writes the SQL queries of two stored reports into temporary .sql files so they can be compared,
 * watches those files for edits and lets an edited query be saved back to its report. The
 * constructor loads both reports, writes the files, hands them to CompareObjectExt.StartWinMerge
 * and starts the watcher. watcher_Changed sets File1Chanded or File2Chanded, which enables
 * SaveCommand for that side. Clear stops the watching.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Input;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.report
{
    public class CompareReportSqlModel : ObservableObject
    {
        FileSystemWatcher watcher;
        public CompareReportSqlModel(Object ident1, Object ident2)
        {
            // The identifiers are cast to string, so any other type throws here.
            _sqlReport1 = CydaLixReport.LoadReport((string)ident1);
            _sqlReport2 = CydaLixReport.LoadReport((string)ident2);
            Filename1 = SaveSelectIntoTmpFile(_sqlReport1);
            Filename2 = SaveSelectIntoTmpFile(_sqlReport2);
            
            CompareObjectExt.StartWinMerge(Filename1, Filename2);

            watcher = new FileSystemWatcher();
            // A non-recursive watch on the temp folder with a *.sql filter covers where
            // SaveSelectIntoTmpFile writes.
            watcher.Path = System.IO.Path.GetTempPath();
            watcher.Filter = "*.sql";
            watcher.IncludeSubdirectories = false;

            watcher.NotifyFilter = NotifyFilters.LastAccess | NotifyFilters.LastWrite
               | NotifyFilters.FileName | NotifyFilters.Attributes;

            // Add event handlers.
            watcher.Changed += new FileSystemEventHandler(watcher_Changed);

            // Begin watching.
            watcher.EnableRaisingEvents = true;
        }

        void watcher_Changed(object sender, FileSystemEventArgs e)
        {
            // Comparing names alone is enough because both files lie directly in the temp folder;
            // other .sql files there are ignored.
            if (e.Name == Path.GetFileName(Filename1))
                File1Chanded = true;
            if (e.Name == Path.GetFileName(Filename2))
                File2Chanded = true;

        }

        public static String SaveSelectIntoTmpFile(CydaLixReport report)
        {
            // The .tmp extension of a fresh temp name is swapped for the report's file-safe short
            // name plus .sql, e.g. tmp1A2B.tmp becomes tmp1A2BSales.sql when GetCorrectFileName
            // yields "Sales".
            var fn = System.IO.Path.GetTempFileName().Replace(".tmp", FileHelper.GetCorrectFileName(report.ShortName) + ".sql");
            // SaveReport reads with the same code page 1251, so the text round-trips.
            System.IO.File.WriteAllText(fn, report.Query, System.Text.Encoding.GetEncoding(1251));
            return fn;
        }

        private CydaLixReport _sqlReport1;
        public CydaLixReport Report1 { get { return _sqlReport1; } }
        public String Filename1 { get; private set; }
        bool _file1Chanded;
        public bool File1Chanded
        {
            get
            {
                return _file1Chanded;
            }
            private set
            {
                _file1Chanded = value; NotifyPropertyChanged(() => File1Chanded);
            }
        }
        private CydaLixReport _sqlReport2;
        public CydaLixReport Report2 { get { return _sqlReport2; } }
        public String Filename2 { get; set; }
        bool _file2Chanded;
        public bool File2Chanded
        {
            get { return _file2Chanded; }
            set { _file2Chanded = value; NotifyPropertyChanged(() => File2Chanded); }
        }

        private ICommand _saveCommand;
        public ICommand SaveCommand
        {
            get
            {
                if (_saveCommand == null)
                    _saveCommand = new RDelegateCommand(x => Save(x), x=>CanSave(x));
                return _saveCommand;
            }
        }

        private bool CanSave(object x)
        {
            // A side can be saved only after the watcher has seen its file change.
            if (x.ToString() == "1" && File1Chanded)
                return true;
            if (x.ToString() == "2" && File2Chanded)
                return true;
            return false;
        }

        private void Save(object x)
        {
            if (x.ToString() == "1")
            {
                SaveReport(Filename1, Report1);
                File1Chanded = false;
            }
            if (x.ToString() == "2")
            {
                SaveReport(Filename2, Report2);
                File2Chanded = false;
            }

        }

        private static void SaveReport(string filename, CydaLixReport report)
        {
            // The edited file on disk becomes the report's new query.
            var sql = System.IO.File.ReadAllText(filename, System.Text.Encoding.GetEncoding(1251));
            report.Query = sql;
            using (var sp = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                try
                {
                    // Saving runs in one transaction; any exception is shown, then rolled back.
                    sp.BeginTransaction(null);
                    report.Save(sp);
                    sp.Commit();
                }
                catch (System.Exception ex)
                {
                    REnvironment.Current.ShowExceptionMessage(ex);
                    sp.Rollback();
                }
            }
        }

        internal void Clear()
        {
            // Removing a new delegate works because delegates compare equal by target and method.
            watcher.Changed -= new FileSystemEventHandler(watcher_Changed);
            watcher.Dispose();
        }
    }
}
