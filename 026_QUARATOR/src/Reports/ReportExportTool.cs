/*
 * View model for one report export tool and the output directions it offers. Setting TypeName
 * fills ExportDirectionCollection with the directions for that tool, gives the File direction the
 * matching set of format types, and picks the tool's icon for Image; both properties raise change
 * notifications for binding. The constructor sets TypeName, so a new instance is ready with its
 * directions. SetDiscr is a shared helper that writes a description to a progress object and logs
 * it to the protocol.
 */
using System;
using System.Windows;
using QUARATOR.ViewModel.Core;
using QUARATOR.Controls;
using System.Windows.Media;
using CrystalDecisions.CrystalReports.Engine;
using QUARATOR.DataExport;
using Microsoft.Office.Interop.Excel;
using QUARATOR.Business.TypeManager.Report;
using System.Collections.ObjectModel;
using System.IO;
using QUARATOR.ReportSetting.Report;
using QUARATOR.TypeManager.DataExchanger.RExport;
using QUARATOR.TypeManager.BankOperations.ObjectTypes;
using Application = Microsoft.Office.Interop.Excel.Application;
using MessageBox = System.Windows.MessageBox;
using QUARATOR.Common;


namespace QUARATOR.Reports
{
    /// <summary>
    /// Инструмент экспорта отчета и доступные для него способы вывода
    /// </summary>
    public class ReportExportTool : RBaseViewModel
    {
        #region Свойства
        /// <summary>
        /// The enum member's name, for example "Excel".
        /// </summary>
        public string Name
        {
            get
            {
                return TypeName.ToString();
            }
        }

        //вид используемого инструмента
        private ExportToolType typeName;



        public ExportToolType TypeName
        {
            get
            {
                return typeName;
            }
            // The setter appends to the current collection and does not clear it, so assigning
            // TypeName again adds a second set of directions. The order of the Add calls is the
            // order in the list.
            set
            {
                //Заполняем коллекцию часто используемых способов вывода
                typeName = value;
                switch (typeName)
                {
                    // The only tool that offers ExcelScreen.
                    case ExportToolType.ЗCardR:
                        {
                            ExportDirectionCollection.Add(
                            new ExportDirection(ExportDirection.DirectionType.Screen));
                            ExportDirectionCollection.Add(
                            new ExportDirection(ExportDirection.DirectionType.ExcelScreen));
                            ExportDirectionCollection.Add(
                            new ExportDirection(ExportDirection.DirectionType.File, new ThreeCardRExportFormatTypes()));
                            ExportDirectionCollection.Add(
                            new ExportDirection(ExportDirection.DirectionType.MatrixPrinter));
                            Image = Images.Monitor32X32BitmapImage;
                        }
                        break;

                    case ExportToolType.Excel:
                        {
                            ExportDirectionCollection.Add(
                            new ExportDirection(ExportDirection.DirectionType.Screen));
                            ExportDirectionCollection.Add(
                            new ExportDirection(ExportDirection.DirectionType.File, new ExcelExportFormatTypes()));
                            ExportDirectionCollection.Add(
                            new ExportDirection(ExportDirection.DirectionType.Printer));
                            Image = Images.Excel32X32BitmapImage;
                        }
                        break;

                    case ExportToolType.Word:
                        {

                            ExportDirectionCollection.Add(
                           new ExportDirection(ExportDirection.DirectionType.Screen));
                            ExportDirectionCollection.Add(
                            new ExportDirection(ExportDirection.DirectionType.File, new WordExportFormatTypes()));
                            ExportDirectionCollection.Add(
                            new ExportDirection(ExportDirection.DirectionType.Printer));

                            ExportDirectionCollection.Add(
                                new ExportDirection(ExportDirection.DirectionType.MatrixPrinter));

                            Image = Images.Word32X32BitmapImage;
                        }
                        break;

                    // The widest set, and the only one with MatrixPrinterSlip and ToAsc2File.
                    case ExportToolType.Crystal:
                        {
                            ExportDirectionCollection.Add(
                            new ExportDirection(ExportDirection.DirectionType.Screen));
                            ExportDirectionCollection.Add(
                            new ExportDirection(ExportDirection.DirectionType.File, new CrystalExportFormatTypes()));
                            ExportDirectionCollection.Add(
                            new ExportDirection(ExportDirection.DirectionType.Printer));
                            ExportDirectionCollection.Add(
                                new ExportDirection(ExportDirection.DirectionType.MatrixPrinter));
                            ExportDirectionCollection.Add(
                             new ExportDirection(ExportDirection.DirectionType.MatrixPrinterSlip));
                            ExportDirectionCollection.Add(
                             new ExportDirection(ExportDirection.DirectionType.ToAsc2File));
                            Image = Images.Crystal32X32BitmapImage;
                        }
                        break;

                    case ExportToolType.Gypta:
                        {
                            ExportDirectionCollection.Add(
                            new ExportDirection(ExportDirection.DirectionType.Screen));
                            ExportDirectionCollection.Add(
                            new ExportDirection(ExportDirection.DirectionType.File, new GyptaExportFormatTypes()));
                            ExportDirectionCollection.Add(
                            new ExportDirection(ExportDirection.DirectionType.Printer));
                            ExportDirectionCollection.Add(
                                new ExportDirection(ExportDirection.DirectionType.MatrixPrinter));
                            Image = Images.Gupta32X32BitmapImage;
                        }
                        break;
                    case ExportToolType.OpenOffice:
                        {
                            ExportDirectionCollection.Add(
                            new ExportDirection(ExportDirection.DirectionType.Screen));
                            ExportDirectionCollection.Add(
                            new ExportDirection(ExportDirection.DirectionType.File, new OpenOfficeExportFormatTypes()));
                            ExportDirectionCollection.Add(
                            new ExportDirection(ExportDirection.DirectionType.Printer));
                            Image = Images.OpenOffice32X32BitmapImage;
                        }
                        break;
                    // Every named member has its own case, so this is reached only by a value
                    // outside the enum, such as an integer cast to it.
                    default:
                        throw new Exception(
                            "Не подддерживаются инструменты кроме No, ЗCardR, Excel, Word, Crystal, Gupta, OpenOffice");
                    // No adds no directions and leaves Image null.
                    case ExportToolType.No:
                        break;
                }
            }
        }
        //Изображение вида инструмента
        private ImageSource _image;
        public ImageSource Image
        {
            get
            {
                return _image;
            }
            // Set only by the TypeName setter, and it raises PropertyChanged so a bound icon
            // updates.
            private set
            {
                _image = value;
                RaisePropertyChanged(() => Image);
            }
        }


        /// <summary>
        /// Starts empty so the TypeName setter can add to it. Replacing the whole collection
        /// notifies bindings, and later TypeName changes add to the new collection.
        /// </summary>
        private ObservableCollection<ExportDirection> _exportDirectionCollection = new ObservableCollection<ExportDirection>();
         public ObservableCollection<ExportDirection> ExportDirectionCollection
        {
            get
            {
                return _exportDirectionCollection;
            }
            set
            {
                _exportDirectionCollection = value;
                RaisePropertyChanged(() => ExportDirectionCollection);
            }
        }
        #endregion
        public enum ExportToolType
        {
            No,
            ЗCardR,
            Excel,
            Word,
            Crystal,
            Gypta,
            OpenOffice
        }

        /// <summary>
        /// An enum value with no case makes the constructor throw through the TypeName setter.
        /// </summary>
        public ReportExportTool(ExportToolType type) : base(null)
        {
            //Заполняем коллекцию часто исаользуемых  способов вывода
            TypeName = type;
          
       


        }

        
        /// <summary>
        /// Updates the progress description when a progress object is given. With an exception, it
        /// logs descr wrapped around that exception; without one, it writes a debug message only
        /// when there is no progress object.
        /// </summary>
        internal static void SetDiscr(ProgressRefl progress, String descr, Exception ex=null)
        {
            if (progress != null)
            {
                progress.ProgressDescr = descr;
            }
            //************* ПРОТОКОЛИРУЕМ***************
            if (ex != null) {
                REnvironment.Current.Protocol.PutExceptionMessage(new Exception(descr,ex));

            }
            else if (progress == null)
            {
                    REnvironment.Current.Protocol.PutDebugMessage(descr);

            }
            
        }

    }
}
