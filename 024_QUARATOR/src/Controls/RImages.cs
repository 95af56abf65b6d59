using System.Collections.Generic;
using System.Windows.Media;
using QUARATOR.View.Core;

namespace QUARATOR.Controls
{
    /// <summary>
    /// Supplies icons by name; ImagesNameList lists the names the resources are expected to hold.
    /// </summary>
    public class RImages : IImages
    {
        public ImageSource GetImageSource(string nameImage, ImageSize size)
        {
            return Images.GetImageSourceByName(nameImage, size);
        }
        public ImageSource GetImageSourceX16(string nameImage)
        {
            return GetImageSource(nameImage, ImageSize.X16);
        }
        public ImageSource GetImageSourceX32(string nameImage)
        {
            return GetImageSource(nameImage, ImageSize.X32);
        }

        /// <summary>
        /// The sequence is lazy and yields some names more than once ("Ok", "Failed", "Create"), so
        /// callers needing unique names must deduplicate.
        /// </summary>
        public IEnumerable<string> ImagesNameList
        {
            get
            {
                // Действия
                yield return "Plus";
            
                // Подробнее
                yield return "Edit";
            
                // Просмотр
                yield return "View";
            
                // Удалить
                yield return "Delete";
            
                // Выбор объекта
                yield return "Choose";
            
                // OK
                yield return "Ok";
            
                // Error
                yield return "Failed";
            
                // Заблокировать объект
                yield return "Block";
            
                // Пользователь заблокирован
                yield return "Lock";
            
                // Пользователь разблокирован
                yield return "Unlock";
            
                ///////

                // Документ создан
                yield return "DocNew";
            
                // Документ подтвержден
                yield return "DocAccepted";
            
                // Документ отправлен на доработку
                yield return "DocFailed";
            
                // Удалить документ
                yield return "DocDeleted";
						
                ///////
                // Информация
                yield return "Ok";
            
                // Предупреждение
                yield return "Warning";
            
                // Ошибка
                yield return "Failed";
            
                // Просмотр
                yield return "Information";
						
                ///////

                // Стандартные пиктограммы 
                // панели инструментов

                // Создать
                yield return "Create";
                // Создать копию
                yield return "CreateCopy";
                // Свернуть
                yield return "Collapse";
                // Копировать
                yield return "Copy";
                // Вырезать
                yield return "Cut";
                // Вставить
                yield return "Paste";
                // Обновить
                yield return "Refresh";
                // Отмена
                yield return "Undo";
                // Повторить
                yield return "Redo";
                // Сохранить
                yield return "Save";
            
                // Настраиваемый поиск
                yield return "Search";
                // Поиск вверх
                yield return "SearchUp";
                // Поиск вниз
                yield return "SearchDown";
                // Фильтр
                yield return "Filter";
            
                //_______________________
            
                // Сортировать по возрастанию
                yield return "SortUp";
                // Сортировать по убыванию
                yield return "SortDown";
                // Убрать сортировку
                yield return "EraseSort";
            
                //_______________________
            
                // Выделить все
                yield return "SelectAll";
                // Убрать выделение со всех столбцов или строк
                yield return "ClearSelected";
                // Очистить
                yield return "Clear";
                // Инвертировать выделение
                yield return "InvertSelected";
                // Замена выделенного
                yield return "ReplaceSelected";
            
                // Отображаемый
                yield return "Visible";
                // Скрытый
                yield return "Invisible";
                // Заблокирован
                yield return "Blocked";
            
                // Сумма
                yield return "Sum";
                // Функция
                yield return "Function";
            
                // Комментарий
                yield return "Comment";
                // Добавить комментарий
                yield return "CommentAdd";
                // Удалить комментарий
                yield return "CommentDel";
                // Подтверждение группировки
                yield return "GroupByOk";
                // Отмена группировки
                yield return "GroupByCancel";
            
                // Форматированный вывод XML-кода
                yield return "FormatterXML";
                // Раскрыть/Свернуть
                yield return "Expand";
                // Заблокировать объект
                yield return "LockObject";
                // Разблокировать объект
                yield return "UnlockObject";
                // Справочник допустимых значений
                yield return "ValidValues";
                // Капитильзация
                yield return "CommonProperty";
                // Сравнение отчетов
                yield return "CompareReport";
                // Редактирование отчетов
                yield return "CompareReportEdit";
                // Сравнить
                yield return "Compare";
            
                // Неустойчивый к печати сервер
                yield return "Unprintable";
                // Возобновить работу сервера в услови устойчивости к печати
                yield return "Numering";
                // Перенос строки
                yield return "Wrap";
                // Изменить размер шрифта
                yield return "FontSize";
                // Crystal Report 
                yield return "Crystal";
            
                // Microsoft Excel
                yield return "Excel";
                // Microsoft Excel selected cells
                yield return "ExcelSelected";
            
                // Gupta Report
                yield return "Gupta";
            
                // SQL File
                yield return "SQL";
            
                // Microsoft Word
                yield return "Word";
            
                // OpenOffice
                yield return "OpenOffice";
            
                // Select table for select from
                yield return "CSVSelect";
            
                // Format XAML-code generator from XML file
                yield return "GenerateXAML";
            
                // View SourceCode in MS Visual Studio
                yield return "VisualStudio";
				
                ///////
                // Стоп
                yield return "Stop";
            
                // Кнопки курсора
                // Перемещения влево
                yield return "Left";
                // Перемещение вправо
                yield return "Right";
                // Двигать вверх
                yield return "Up";
                // Двигать вниз
                yield return "Down";
            
                // Иерархия
                // Банк
                yield return "Bank";
                // Филиал
                yield return "Branch";
                // Операционное окно
                yield return "Office";
                // Отдел
                yield return "Depart";
            
                // Стандартные пиктограммы 
                // системного меню
                // Новый открытый объект
                yield return "Create";
                // Загрузка файла
                yield return "FileOpen";
                // Сохранить файл
                yield return "FileSave";
                // Закрыть файл
                yield return "FileClose";
                // Встроенная справка
                yield return "Help";
				
                ///////
                // Дополнительные общие 
                // пиктограммы

                yield return "Tools";
                // Names are passed unchanged to the image lookup, so each must match a resource
                // file name.
                yield return "Run";
                yield return "Monitor";
                yield return "Exit";
                yield return "Data";
                yield return "ReportWizard";
                yield return "UserData";
                yield return "PlusAll";
                yield return "LinkBuilding";
            }
        }
    }
}
