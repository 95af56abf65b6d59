namespace QUARATOR.Wpf.DragDrop
{
    /// <summary>
    /// Implemented by containers that accept drops. DragOver must set dropInfo.Effects to allow the
    /// drop and choose its kind, such as copy or move. Drop is called only when the mouse button is
    /// released, and it performs the actual operation.
    /// </summary>
    public interface IDropTarget
    {
        /// <summary>
        /// Вызывается пакетом DragDrop, когда перетаскиваемый элемент проходит
        /// над данным контейнером. В этом методе приложение должно указать
        /// допустимость операции перетаскивания и тип операции (копирование,
        /// перемещение и пр.) с помощью элемента dropInfo.Effects.
        /// </summary>
        /// <param name="dropInfo">Структура данных для принятия решений о
        ///     возможном проведении операции.</param>
        void DragOver(DropInfo dropInfo);

        /// <summary>
        /// Вызывается пакетом DragDrop в момент окончательного отпускания
        /// кнопки мыши, сопровождавшей перетаскивание элемента. Здесь
        /// приложение должно вызвать специфический для него метод,
        /// выполняющий операцию перетаскивания.
        /// </summary>
        /// <param name="dropInfo">Структура данных для проведения операции.
        ///     </param>
        void Drop(DropInfo dropInfo);
    }
}
