/*
 * Builds the WPF view of a report inside a content control. SetGrid looks up the report by name,
 * builds or reuses the SQL parameter collection, creates and initializes a DataGridViewModel,
 * picks a table form, and pulls the grid and filter elements out of it. It also wires the
 * instance's context-menu and key handlers into the grid. SetForm sends XAML table forms through
 * setXamlForm to SetGrid, and shows Crystal or Word viewers, or red text messages, for
 * file-template forms. The event handlers rely on DataGrid and DataGridViewModel, which SetGrid
 * fills before it subscribes them.
 */
using System;
using System.Collections.Generic;
using QUARATOR.Activity.Core;
using QUARATOR.CoreActivities.DataGrid;
using QUARATOR.Declarations;
using QUARATOR.Collection;
using QUARATOR.Collection.Builder;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Common;
using System.Windows;
using QUARATOR.ViewModel.Core;
using System.Windows.Controls;
using QUARATOR.Controls.Xaml;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Core;
using QUARATOR.View.Core;

namespace QUARATOR.ReportGeneration
{
    class xHeleper
    {
        private RDataGrid _dataGrid;
        private FrameworkElement _filterElement;
        private DataGridViewModel _dataGridViewModel;

        public RDataGrid DataGrid
        {
            get { return _dataGrid; }
            set { _dataGrid = value; }
        }
        /// <summary>
        /// A public field rather than a property, so SetFilterArea can take it by ref and assign a
        /// different container to it.
        /// </summary>
        public FrameworkElement TableConteiner;
        public FrameworkElement FilterElement
        {
            get { return _filterElement; }
            set { _filterElement = value; }
        }
        public DataGridViewModel DataGridViewModel
        {
            get { return _dataGridViewModel; }
            set { _dataGridViewModel = value; }
        }

        public CydaLixReport Report { get; set; }

        public CYDALIXCollection SqlCollection { get; set; }

        /// <summary>
        /// Return reloads the grid's data; marking the event handled stops the key from being
        /// processed further.
        /// </summary>
        public void GridFormKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                DataGrid.FillGrid();
                e.Handled = true;
            }
        }
        /// <summary>
        /// On an editable grid, commits the pending edit and resets the transition cache before the
        /// view model's context menu is attached as the grid's dynamic menu source. Any exception
        /// is shown to the user instead of leaving the event handler.
        /// </summary>
        public void ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            try
            {
                if (!DataGrid.IsReadOnly)
                {
                    DataGrid.CommitEdit();
                    DataGridViewModel.ResetReportTransitionCache();
                }
                var dm = DataGrid;
                if (dm != null)
                    dm.DynamicContextMenuSource = DataGridViewModel.ContextMenu;
            }
            catch (Exception ex)
            {
                REnvironment.Current.ShowExceptionMessage("Ошибка поднятия контекстного меню!", ex);
            }
        }
        /// <summary>
        /// Tells the view model that the menu closed; it needs DataGridViewModel to have been set
        /// by SetGrid.
        /// </summary>
        public void ContextMenuClosing(object sender, ContextMenuEventArgs e)
        {
            DataGridViewModel.ContextMenuClosed();
        }

        /// <summary>
        /// Steps run in a fixed order: report, collection, view model, form, container, filter,
        /// grid wiring. It throws if the report, a matching table form or a required element cannot
        /// be obtained.
        /// </summary>
        public static xHeleper SetGrid(IActivity activity, string reportName, string reportParam, bool insertFilter, IScriptState ss ,string formName ,
            CYDALIXCollection collection,
            RShowMenuFlags showMenuFlags = RShowMenuFlags.ShowConstructor | RShowMenuFlags.ShowSelectedObjectsMenu | RShowMenuFlags.ShowReportMenu)
        {
           xHeleper X = new xHeleper();

            #region Report lookup
            try
            {
                // A missing report becomes a plain Exception carrying the report name; any other
                // exception passes through unchanged.
                X.Report = CydaLixReport.GetReport(reportName);
            }
            catch (RReportNotFoundException)
            {
                throw new Exception(string.Format(@"Не найден отчет  ""{0}"" .", reportName));
            }
            #endregion
            // When a collection is supplied, reportParam is ignored. Otherwise a new collection is
            // built from the report's SQL and reportParam is parsed into it.
            if (collection == null)
            {
                X.SqlCollection = new CYDALIXCollection(X.Report.SqlExpression);
                X.SqlCollection.ParseParametersString(reportParam, false);
            }
            else
            {
                X.SqlCollection = collection;
            }
            // The menu flags are set before Initialize, so they are in place while the view model
            // initializes.
            X.DataGridViewModel = new DataGridViewModel(activity, X.SqlCollection, X.Report);
            X.DataGridViewModel.ShowMetaDataMenu = showMenuFlags;
            ((IViewModel)X.DataGridViewModel).Initialize();


            #region Выбор формы для вывода данных
            RReportTableForm form;
            // With no form name, the report picks its default or first table form. Each current
            // parameter is passed to it as a name/value pair.
            if (string.IsNullOrWhiteSpace(formName)) // Вывод в изначальном виде, если не указано имя формы
            {
                List<INamedValue> values = null;
                if (X.SqlCollection != null)
                {
                    values = new List<INamedValue>();
                    foreach (CydaLixParameter param in X.SqlCollection.Parameters)
                    {
                        values.Add(new NamedValue(param.Value, param.Name));
                    }

                }
                // The "as" cast also yields null when the chosen form is not an RReportTableForm,
                // so that case hits the same error.
                form = X.Report.GetDefaultOrFirstPresentetionForm(ss, true, RReportFormFlags.ReportTable, values) as RReportTableForm;
                if (form == null) // если форму нельзя определить - генерируем ошибку
                {
                    throw new Exception(string.Format(@"В отчете ""{0}"" нет разрешенной  табличной формы.", reportName));
                }
            }
            else  // Выводим форму по имени
            {
                form = FormHelper.FindByNameAndType(X.Report.Forms, formName, RReportFormFlags.ReportTable) as RReportTableForm;
                if (form == null) // если форму нельзя определить - генерируем ошибку
                {
                    throw new Exception(string.Format(@"В отчете ""{0}""  не найдена табличная форма с именем ""{1}"".", reportName, formName));
                }
            }
            #endregion
            {
                string error;

                // It throws only when an error text is returned and no element was produced. An
                // element that comes with an error is used, and a null element with an empty error
                // goes on.
                X.TableConteiner = form.GetElement(out error);
                if (!string.IsNullOrEmpty(error) && X.TableConteiner == null)
                    throw new Exception(error);

                // A filter form element is built for every grid, even if the container has no
                // FilterArea to hold it.
                X.FilterElement = new RReportFilterForm(X.Report).GetElement(out error);
                if (!string.IsNullOrEmpty(error) && X.FilterElement == null)
                    throw new Exception(error);

                // The grid is the first RDataGrid found among the container's children. The
                // handlers below are bound to this instance, so it must be the one whose DataGrid
                // and view model are set.
                X.DataGrid = Helper.FindFirstChildElement<RDataGrid>(X.TableConteiner);
                DataGridActivity.SetGridValues(X.Report, X.SqlCollection, 2, true, X.DataGrid,
                    X.DataGridViewModel, activity as RBasePhaseActivity, new ContextMenuEventHandler(X.ContextMenuOpening),
                    new ContextMenuEventHandler(X.ContextMenuClosing), null);
                // The filter is placed only when the container has a logical node named
                // FilterArea. Otherwise FilterElement stays built but unused, and Return gets no
                // handler.
                FrameworkElement filterArea = LogicalTreeHelper.FindLogicalNode(X.TableConteiner, "FilterArea") as FrameworkElement;
                if (filterArea != null)
                {
                    DataGridActivity.SetFilterArea(X.DataGrid, ref X.TableConteiner, X.FilterElement, X.DataGridViewModel,
                         new System.Windows.Input.KeyEventHandler(X.GridFormKeyDown), 
                         insertFilter,  filterArea);

                }
                return X;
            }
        }

        /// <summary>
        /// XAML table forms return a fully wired helper. Template forms return a helper holding at
        /// most the parsed SqlCollection.
        /// </summary>
        public static xHeleper SetForm(RReportContext reportContext, 
            RReportForm form, ContentControl tItem)
        {
            xHeleper w = null;
            if (form.IsXamlTable)
            {
                w = setXamlForm(reportContext, tItem);
                // The refresh-only-by-own-events setting is copied from the context onto the view
                // model SetGrid created.
                w.DataGridViewModel.RefreshOnlyByMyEvents = reportContext.RefreshOnlyByMyEvents;
            }
            else
            {
                w = new xHeleper();
                string bufstr;
                // The template path is the config report directory with the template file name
                // appended directly.
                Helper.GetConfigFileDirectory(Helper.ConfigReportDirName, out bufstr);
                bufstr += form.TemplateFileName;
                if (System.IO.File.Exists(bufstr))
                {
                    try
                    {
                        // выбираем параметры из шаблона
                        w.SqlCollection = new CYDALIXCollection(reportContext.Report.SqlExpression);
                        w.SqlCollection.ParseParametersString(reportContext.ParametersString, false);

                        // The Crystal and Word checks both run. If a form has both flags, the Word
                        // viewer replaces the Crystal viewer in tItem.
                        if (form.IsCrystalTemplate)
                        {
                            reportContext.CrystalReportViewer = new QUARATOR.Reports.RCrystalReportViewer(w.SqlCollection, bufstr);
                            tItem.Content = reportContext.CrystalReportViewer;
                        }

                        if (form.IsWordTemplate)
                        {
                            reportContext.DocumentViewer = new Export.WordExport.RDocumentViewer(w.SqlCollection, bufstr);
                            tItem.Content = reportContext.DocumentViewer;
                        }
                    }
                    catch (Exception ex)
                    {
                        tItem.Content = new TextBlock()
                        {
                            Foreground = System.Windows.Media.Brushes.Red,
                            Text = ex.ToString()
                        };
                    }
                    // The Gupta and Excel checks sit outside the try and run afterwards. Their
                    // unsupported-format message replaces whatever content was set above,
                    // including error text.
                    if (form.IsGuptaTemplate)
                    {
                        tItem.Content = new TextBlock()
                        {
                            Foreground = System.Windows.Media.Brushes.Red,
                            Text = string.Format(@"Не поддерживается qrp формат вывода ")
                        };

                    }
                    if (form.IsExcelTemplate)
                    {
                        tItem.Content = new TextBlock()
                        {
                            Foreground = System.Windows.Media.Brushes.Red,
                            Text = string.Format(@"Пока не поддерживается Excel формат вывода ")
                        };

                    }
                }
                else
                {
                    // The message shows the full combined path that was checked.
                    tItem.Content = new TextBlock()
                    {
                        Foreground = System.Windows.Media.Brushes.Red,
                        Text = string.Format(@"Не найден шаблон {0}", bufstr)

                    };
                }
            }
            return w;
        }

        /// <summary>
        /// Calls SetGrid with the context's activity, report short name, parameter string, script
        /// state, template name (as the form name) and collection. insertFilter is false, and the
        /// menu flags equal SetGrid's defaults.
        /// </summary>
        public static xHeleper setXamlForm(RReportContext reportContext, ContentControl tItem)
        {
            xHeleper filter = SetGrid(reportContext.Activity, reportContext.Report.ShortName,
                reportContext.ParametersString, false, reportContext.ScriptState, reportContext.ReportTemplateName, reportContext.SqlCollection,
                QUARATOR.CoreActivities.DataGrid.RShowMenuFlags.ShowConstructor | 
                QUARATOR.CoreActivities.DataGrid.RShowMenuFlags.ShowSelectedObjectsMenu |
                QUARATOR.CoreActivities.DataGrid.RShowMenuFlags.ShowReportMenu);

            // The form's container, possibly replaced by SetFilterArea, becomes the tab content.
            tItem.Content = filter.TableConteiner;
            return filter;
        }
        

    }
}
