/*
 * Helpers for showing reports. They load a report by name along with its data collection, turn the
 * table form's XAML into an element, choose the filter or input form and wrap it in a sized
 * container, and pick table and filter forms from a list by name or by default. GetReport leads to
 * GetGrid, and GetGrid to ReadXaml, which always parses on the application's UI thread.
 * GetFilterElement hands its element to InsertForm, which may call SetDesiredSize. Most failures
 * are shown through REnvironment.ShowExceptionMessage and returned as null or an empty
 * FrameworkElement, while SetFrom throws instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

using QUARATOR.Core.OperationEngine;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Core;
using QUARATOR.View.Core;
using QUARATOR.View.Core.Mdi;
using QUARATOR.Common;
using QUARATOR.Collection;


namespace QUARATOR.Controls.Xaml
{
    public static partial class ReportHelper
    {
      
        /// <summary>
        /// Returns null when the report cannot be loaded; otherwise it resolves the default table
        /// container at once, by passing an empty form name to GetGrid.
        /// </summary>
        public static CydaLixReport GetReport(IScriptState ss, string reportName, ref FrameworkElement dGridConteiner, ref CYDALIXCollection sqlCollection)
        {
            var report = GetReport(reportName, ref sqlCollection);

            if (report == null)
                return null;

            //Сразу найдем форму таблицу и сохраним, чтобы не бегать сто раз
            GetGrid(ss, ref dGridConteiner, report, string.Empty);

            return report;
        }

        public static CydaLixReport GetReport(string ReportName, ref CYDALIXCollection SQLCollection)
        {
            CydaLixReport report;

            try
            {
                // A lookup failure is shown to the user and turned into a null result, so callers
                // test for null instead of catching.
                report = CydaLixReport.GetReport(ReportName);
            }
            catch (Exception ex)
            {
                REnvironment.Current.ShowExceptionMessage(new Exception("Отчет  \"" + ReportName + "\" не найден\n" + ex.ToString()));
                return null;
            }

            if (report == null)
                return null;

            // A collection the caller passes in is kept; a new one bound to the report is made
            // only when the reference is null.
            if (SQLCollection == null)
                SQLCollection = new CYDALIXCollection(report);

            return report;
        }

        /// <summary>
        /// Получает Форму фильтра указанного отчета. Если ему не установлена, то будет создана стандратная.
        /// </summary>
        public static FrameworkElement GetFilterElement(IReport rep, bool madeFilter, string formName = null)
        {
            FrameworkElement filterResult = null;
            RReportXamlForm from = null;
            // The name is trimmed so that a whitespace-only name selects the default form.
            formName = (formName ?? string.Empty).Trim();
            CydaLixReport sqlreport = rep as CydaLixReport;
            // Any IReport that is not a CydaLixReport leaves the result null, and InsertForm then
            // returns an empty FrameworkElement.
            if (sqlreport != null)
            {
                //По умолчанию для фильтра
                if(madeFilter)
                {
                    if (string.IsNullOrWhiteSpace(formName) == true)
                        from = sqlreport.GetDefaultFilterForm();
                    else
                        from = sqlreport.GetFilterForm(formName);
                }
                //По умолчанию для ввода параметров
                else
                {
                    if (string.IsNullOrWhiteSpace(formName) == true)
                        from = sqlreport.GetDefaultInputForm();
                    else
                        from = sqlreport.GetInputForm(formName);
                }

                //Если не указана хмл....,но это фильтр, то создадим стандратную
                if (from == null)
                {
                    // When the report defines no matching XAML form, a built-in filter form or
                    // input form is generated for it.
                    if (madeFilter == true)
                    {
                        from = new RReportFilterForm(sqlreport);
                    }
                    else
                    {
                        from = new RReportFormForm(sqlreport);
                    }
                }

                string xaml = string.Empty;
                // The XAML text is not used here; only the element goes on to InsertForm.
                filterResult = from.GetElement(out xaml);
            }


            ///разместим форму если надо
            filterResult = InsertForm(madeFilter, filterResult);

            return filterResult;

        }

      

        //Размещает форму в подходящем контейнере, если надо.
        public static FrameworkElement InsertForm(bool madeFilter, FrameworkElement filterContent)
        {
            // An empty element stands in for missing content, so callers always receive a non-null
            // value.
            if (filterContent == null)
                return new FrameworkElement();


            QUARATOR.Controls.Xaml.FilterForm.Filter_Base filterBox = null;

            // Content that has its own Button named "Next", or that is already an RContentControl,
            // is treated as a complete window and is not wrapped in Filter_Base.
            Button nextButton = (LogicalTreeHelper.FindLogicalNode(filterContent, "Next")) as Button;

            if (nextButton == null && (filterContent is RContentControl) == false)
            {
                filterBox = new QUARATOR.Controls.Xaml.FilterForm.Filter_Base();
                //Получим реальные размеры формы
                Size buttonsize = new Size(0, 31);
                double ScreenWidth = SystemParameters.FullPrimaryScreenWidth - 100;
                double ScreenHeight = SystemParameters.FullPrimaryScreenHeight * 0.8;

                REnvironment.Current.Protocol.PutDebugMessage(string.Format("Reports: Получен размер экрана({0}:{1})", ScreenWidth, ScreenHeight));

                filterBox.Filter_Content.Content = filterContent;
                // Input forms get their Next button caption replaced, while filter forms keep the
                // caption from Filter_Base.
                if (madeFilter == false)
                    filterBox.Next.Content = "Далее";

                // Each size constraint is moved from the content to the box and then cleared on
                // the content, so the content fills the box and is not limited twice; NaN, zero
                // and infinite values are skipped.
                if (double.IsNaN(filterContent.Width) == false)
                {
                    filterBox.Width = filterContent.Width;
                    filterContent.ClearValue(FrameworkElement.WidthProperty);
                }

                if (filterContent.MinWidth > 0 && filterContent.MinWidth < double.PositiveInfinity)
                {
                    filterBox.MinWidth = filterContent.MinWidth;
                    filterContent.ClearValue(FrameworkElement.MinWidthProperty);
                }

                if (filterContent.MaxWidth > 0 && filterContent.MaxWidth < double.PositiveInfinity)
                {
                    filterBox.MaxWidth = filterContent.MaxWidth;
                    filterContent.ClearValue(FrameworkElement.MaxWidthProperty);
                }

                if (filterContent.Height > 0)
                {
                    filterBox.Height = filterContent.Height + buttonsize.Height;
                    filterContent.ClearValue(FrameworkElement.HeightProperty);
                }

                if (filterContent.MaxHeight > 0 && filterContent.MaxHeight < double.PositiveInfinity)
                {
                    filterBox.MaxHeight = filterContent.MaxHeight + buttonsize.Height;
                    filterContent.ClearValue(FrameworkElement.MaxHeightProperty);
                }

                if (filterContent.MinHeight > 0)
                {
                    filterBox.MinHeight = filterContent.MinHeight + buttonsize.Height;
                    filterContent.ClearValue(FrameworkElement.MinHeightProperty);
                }


                // The box is measured against the screen bounds; any Height set above still limits
                // the measure, so DesiredSize respects it.
                filterBox.Measure(new Size(ScreenWidth, ScreenHeight));

                // Example: a desired size of 400 by 300 becomes 405 by 305, and the width is then
                // raised to the 550 minimum.
                filterBox.Height = filterBox.DesiredSize.Height + 5;
                filterBox.Width = filterBox.DesiredSize.Width + 5;

                double minWidth = 550;

                if (filterBox.Width < minWidth)
                {
                    filterBox.Width = minWidth;
                    REnvironment.Current.Protocol.PutDebugMessage(string.Format("Reports: Установлен приемлемый размер фильтра Width({0})", minWidth));
                }


                REnvironment.Current.Protocol.PutDebugMessage(string.Format("Reports: Окончательный размер фильтра  Height({0})  Width({1})", filterBox.Height, filterBox.Width));

                filterBox.MaximizeBox = false;

                return filterBox;
            }
            else
            {
                // An existing RContentControl keeps its own window settings; only new wrappers get
                // the minimize-only resize mode.
                RContentControl rcc = filterContent as RContentControl;
                if (rcc == null)
                {
                    rcc = new RContentControl();
                    rcc.Content = filterContent;
                    rcc.MaximizeBox = false;
                    rcc.ResizeMode = System.Windows.ResizeMode.CanMinimize;
                }

                //Получим реальные размеры формы
                SetDesiredSize(rcc);

                return rcc;
            }

        }

        /// <summary>
        /// Fixes Width and Height to the size the element wants within the primary screen less 100
        /// units each way, so later layout does not grow it; the same element is returned so calls
        /// can be chained.
        /// </summary>
        public static FrameworkElement SetDesiredSize(this FrameworkElement content)
        {
            //Получим реальные размеры формы
            double ScreenWidth = SystemParameters.PrimaryScreenWidth - 100;
            double ScreenHeight = SystemParameters.PrimaryScreenHeight - 100;

            content.Measure(new Size(ScreenWidth, ScreenHeight));


            content.Height = content.DesiredSize.Height;
            content.Width = content.DesiredSize.Width;

            return content;
        }

        /// <summary>
        /// A blank form name or a report whose FormTreeID is zero takes the default path, which
        /// reads XAML only when dGridConteiner is null, so a container the caller passes in is
        /// kept.
        /// </summary>
        public static void GetGrid(IScriptState ss, ref FrameworkElement dGridConteiner, CydaLixReport report, string formName)
        {
            string dGridXAML = string.Empty;

            //Если таблицу нигде не подали, то ищем дефолтную.
            //Или если еще и xaml формы не существует
            if (string.IsNullOrWhiteSpace(formName) == true || report.FormTreeID == 0)
            {
                if (dGridConteiner == null)
                {
                    dGridXAML = report.AnyTableFormXAML;
                    dGridConteiner = ReadXaml(dGridXAML, "Ошибка чтения Xaml таблицы!");
                }

                //Если опять не получилось пробуем стандартый способ
                if (dGridConteiner == null)
                {
                    var tmpXaml = report.GetDefaultTableFormXAML();
                    // The default XAML is parsed only when it differs from the text that has just
                    // failed, so the same source is not parsed twice.
                    if (tmpXaml != dGridXAML)
                    {
                        dGridConteiner = ReadXaml(tmpXaml, "Ошибка чтения Xaml таблицы определенной по умолчанию!");
                    }
                }

                if (dGridConteiner == null)
                {
                    REnvironment.Current.ShowExceptionMessage("Не найдена форма", null);
                    // An empty element is put in place so callers never get null back from the
                    // default path.
                    dGridConteiner = new FrameworkElement();
                    return;
                }
            }
            else if (string.IsNullOrWhiteSpace(formName) == false)
            {
                // A named form is looked up only among table XAML forms; if none is found, the
                // container passed in is left unchanged.
                RReportXamlForm form = FormHelper.FindByNameAndType(report.Forms, formName, RReportFormFlags.TableXamlForm) as RReportXamlForm;
                if (form == null)
                {
                    REnvironment.Current.ShowExceptionMessage(string.Format("Не найдена форма '{0}'", formName), null);
                    return;
                }
                dGridXAML = form.Xaml;
                // This branch always replaces the container, and a parse failure leaves it null.
                dGridConteiner = ReadXaml(dGridXAML, "Ошибка чтения Xaml таблицы!");

            }
        }

        private static FrameworkElement ReadXaml(string xaml, string error)
        {
            FrameworkElement result = null;

            // XAML elements must be created on the thread that owns the application's dispatcher,
            // so calls from other threads re-enter this method there through a synchronous Invoke.
            if (System.Windows.Application.Current.Dispatcher.CheckAccess())
            {
                try
                {
                    result = XamlReader.Parse(xaml) as FrameworkElement;
                }
                catch (Exception)
                {
                    // If the first parse throws, the text is converted with
                    // ChangeXamlForFramework4 and parsed once more; only when that also fails is
                    // the error shown, wrapping the inner exception, and null returned.
                    try
                    {
                        result = XamlReader.Parse(xaml.ChangeXamlForFramework4()) as FrameworkElement;
                    }
                    catch (Exception ex)
                    {
                        REnvironment.Current.ShowExceptionMessage(new Exception(error, ex));
                        result = null;
                    }
                }
            }
            else
            {
                // The lambda writes into the captured result, which Invoke fills before returning.
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() => { result = ReadXaml(xaml, error); }));
            }
            return result;
        }

        /// <summary>
        /// Установка это контентом окна.
        /// </summary>
        public static IView SetIViewAsRoot(FrameworkElement form)
        {
            if (form == null)
                return null;

            RContentControl content = form as RContentControl;
            if (content == null)
            {
                content = new RContentControl();
                content.Content = form;

                //Перенесем размеры формы в основное окно с последующей очисткой занятых значений
                content.Width = form.Width;
                // Each size value is copied to the wrapper and then cleared on the form, so the
                // form stretches to the window; unlike InsertForm, NaN and default values are
                // copied as well.
                form.ClearValue(FrameworkElement.WidthProperty);
                content.MinWidth = form.MinWidth;
                form.ClearValue(FrameworkElement.MinWidthProperty);
                content.MaxWidth = form.MaxWidth;
                form.ClearValue(FrameworkElement.MaxWidthProperty);
                content.Height = form.Height;
                form.ClearValue(FrameworkElement.HeightProperty);
                content.MaxHeight = form.MaxHeight;
                form.ClearValue(FrameworkElement.MaxHeightProperty);
                content.MinHeight = form.MinHeight;
                form.ClearValue(FrameworkElement.MinHeightProperty);
            }

            return content;
        }


        /// <summary>
        /// Установка формы перенос от указателя
        /// </summary>
        public static void SetFrom(IList<RReportForm> enabledFroms, out RReportXamlForm tableFrom, out RReportXamlForm filterFrom, string tableFormName, string filterFormName)
        {
            filterFrom = null;
            tableFrom = null;

            // With no name given, the first matching form is taken and a later one marked
            // IsDefault replaces it; with a name given, only a form of that name is taken.
            foreach (var item in enabledFroms)
            {
                if (string.IsNullOrWhiteSpace(tableFormName) && item.IsXamlTable == true)
                {
                    if (tableFrom == null || item.IsDefault == true)
                        tableFrom = item as RReportXamlForm;
                }
                else if (item.IsXamlTable == true && tableFormName == item.Name)
                {
                    tableFrom = item as RReportXamlForm;
                }

                if (string.IsNullOrWhiteSpace(filterFormName) && item.IsXamlFilter == true)
                {
                    if (filterFrom == null || item.IsDefault == true)
                        filterFrom = item as RReportXamlForm;
                }
                else if (item.IsXamlFilter == true || item.IsXamlForm == true)
                {
                    if (filterFormName == item.Name)
                        filterFrom = item as RReportXamlForm;
                }

                // The loop stops as soon as both forms are set; with no names and forms [A table,
                // B filter, C default table], it stops at B, so C is never reached.
                if (filterFrom != null && tableFrom != null)
                    break;
            }


            #region Если не найдены переданные то ошибка

            // A name that was given but not matched throws, listing the candidate names one per
            // line; the filter form is checked before the table form.
            if (filterFrom == null && string.IsNullOrEmpty(filterFormName) == false)
            {
                string forms = string.Empty;
                foreach (var item in enabledFroms)
                {
                    if (item.IsXamlFilter == true || item.IsXamlForm == true)
                    {
                        forms += item.Name + Environment.NewLine;
                    }
                }

                throw new Exception(string.Format("Переданная форма фильтра \"{0}\"не найдена в списке доступных форм: {1}{2}", filterFormName, Environment.NewLine, forms));
            }

            if (tableFrom == null && string.IsNullOrEmpty(tableFormName) == false)
            {
                string forms = string.Empty;
                foreach (var item in enabledFroms)
                {
                    if (item.IsXamlTable)
                    {
                        forms += item.Name + Environment.NewLine;
                    }
                }

                throw new Exception(string.Format("Переданная табличная форма \"{0}\"не найдена в списке доступных форм: {1}{2}", tableFormName, Environment.NewLine, forms));
            }
            #endregion
        }
    }
}
