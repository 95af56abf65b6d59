using System;
using System.Collections;
using System.ComponentModel;
using System.Collections.Generic;

using QUARATOR.Common;
using QUARATOR.Collection;
using QUARATOR.Business.Financial.Internal.Service;

namespace QUARATOR.Business.Financial.TypicalOperationDocument.Centura2CSharp
{
  /// <summary>Содержит коллекцию типовых проводок <see cref="RTypicalWire"/></summary>
  internal class RTypicalWireCollection : RBaseObjectCollection<RTypicalWire>
  {
    /// <summary>Создает новый экземпляр класса <see cref="RTypicalWireCollection">RTypicalWireCollection</see></summary>
    public RTypicalWireCollection()
      : base()
    {
    }

    /// <summary>Определяет, возможно ли переместить типовую проводку на одну позцию вверх по списку <see cref="RTypicalWireCollection">RTypicalWireCollection</see></summary>
    /// <param name="typicalWire">Типовая проводка</param>
    /// <returns><b>True</b> - перемещение возможно, иначе - <b>False</b></returns>
    public bool CanMoveWireUp(RTypicalWire typicalWire)
    {
      // Deleted wires are skipped here, so moving up only counts visible wires; an empty or
      // all-deleted collection gives false.
      if (typicalWire == null)
        throw new ArgumentNullException("typicalWire");

      bool result = false;
      // Ищем хотябы одну проводку с меньшим (предыдущим) номером
      for (int i = 0; i < Count; i++)
      {
        var iWire = this[i];
        // Any visible wire with a smaller number is enough, so the first match ends the scan.
        if (!iWire.Deleted && (typicalWire != iWire) && (typicalWire.DocumentNumber > iWire.DocumentNumber))
        {
          result = true;
          break;
        }
      }
      return result;
    }

    /// <summary>Перемещает типовую проводку на одну позцию вверх по списку <see cref="RTypicalWireCollection">RTypicalWireCollection</see></summary>
    /// <param name="typicalWire">Типовая проводка</param>
    public void MoveWireUp(RTypicalWire typicalWire)
    {
      // The guard means a lower neighbour always exists, so the swap below always happens.
      if (!CanMoveWireUp(typicalWire))
        throw new InvalidOperationException();

      RTypicalWire lowerWire = null;
      // Starting at zero assumes document numbers are positive; a wire numbered zero or below
      // would never be picked as the neighbour.
      int lowerDocumetNumber = 0;
      // Ищем первую отображаемую проводку до текущей, при этом запоминаем ее
      for (int i = 0; i < Count; i++)
      {
        var iWire = this[i];
        // This keeps the largest number still below the current one, the nearest visible neighbour
        // above it. With numbers 1, 3, 5 and the wire at 5, it ends on 3.
        if (!iWire.Deleted && (typicalWire != iWire) && (iWire.DocumentNumber < typicalWire.DocumentNumber) && (iWire.DocumentNumber > lowerDocumetNumber))
        {
          lowerWire = iWire;
          lowerDocumetNumber = lowerWire.DocumentNumber;
        }
      }
      // Теперь здесь меняем местами два номера проводки
      if (lowerWire != null)
      {
        // The variable is reused as the temporary for the swap, so the two wires trade numbers and
        // no other number changes. Each assignment raises DocumentNumber change notifications, and
        // the view re-sorts on those.
        lowerDocumetNumber = typicalWire.DocumentNumber;
        typicalWire.DocumentNumber = lowerWire.DocumentNumber;
        lowerWire.DocumentNumber = lowerDocumetNumber;
      }
    }

    /// <summary>Определяет, возможно ли переместить типовую проводку на одну позцию вниз по списку <see cref="RTypicalWireCollection">RTypicalWireCollection</see></summary>
    /// <param name="typicalWire">Типовая проводка</param>
    /// <returns><b>True</b> - перемещение возможно, иначе - <b>False</b></returns>
    public bool CanMoveWireDown(RTypicalWire typicalWire)
    {
      if (typicalWire == null)
        throw new ArgumentNullException("typicalWire");

      bool result = false;
      // Ищем хотябы одну проводку с большим (следуюим) номером
      for (int i = 0; i < Count; i++)
      {
        var iWire = this[i];
        if (!iWire.Deleted && (typicalWire != iWire) && (typicalWire.DocumentNumber < iWire.DocumentNumber))
        {
          result = true;
          break;
        }
      }
      return result;
    }

    /// <summary>Перемещает типовую проводку на одну позцию вниз по списку <see cref="RTypicalWireCollection">RTypicalWireCollection</see></summary>
    /// <param name="typicalWire">Типовая проводка</param>
    public void MoveWireDown(RTypicalWire typicalWire)
    {
      // The guard means an upper neighbour always exists, so the swap below always happens.
      if (!CanMoveWireDown(typicalWire))
        throw new InvalidOperationException();

      RTypicalWire upperWire = null;
      // Starting at int.MaxValue lets any larger number become the first candidate.
      int upperDocumetNumber = int.MaxValue;
      // Ищем последнюю отображаемую проводку после текущей, при этом запоминаем ее
      for (int i = 0; i < Count; i++)
      {
        var iWire = this[i];
        // This keeps the smallest number still above the current one, the nearest visible
        // neighbour below it. With numbers 1, 3, 5 and the wire at 1, it ends on 3.
        if (!iWire.Deleted && (typicalWire != iWire) && (iWire.DocumentNumber > typicalWire.DocumentNumber) && (iWire.DocumentNumber < upperDocumetNumber))
        {
          upperWire = iWire;
          upperDocumetNumber = upperWire.DocumentNumber;
        }
      }
      // Теперь здесь меняем местами два номера проводки
      if (upperWire != null)
      {
        upperDocumetNumber = typicalWire.DocumentNumber;
        typicalWire.DocumentNumber = upperWire.DocumentNumber;
        upperWire.DocumentNumber = upperDocumetNumber;
      }
    }

    /// <summary>Выполняет удаление типовой проводки</summary>
    /// <param name="typicalWire">Типовая проводка</param>
    public void DeleteWire(RTypicalWire typicalWire)
    {
      // The wire is only marked deleted and stays in the collection, so later scans must keep
      // filtering on Deleted. Its own number stays as it was.
      typicalWire.Deleted = true;
      //Пересчитываем номера
      for (int i = 0; i < Count; i++)
      {
        var iWire = this[i];
        // Each visible wire numbered above the deleted one moves down by one, which closes the
        // gap. Deleting 2 from 1, 2, 3, 4 leaves 1, 2, 3.
        if (!iWire.Deleted && (typicalWire != iWire) && (iWire.DocumentNumber > typicalWire.DocumentNumber))
        {
          iWire.DocumentNumber = iWire.DocumentNumber - 1;
        }
      }
    }

    /// <summary>Получает, следующий номер по порядку в коллекции типовых проводок</summary>
    /// <returns>Порядковый номер</returns>
    internal int GetNextTemplateNumber()
    {
      // Deleted wires are ignored, so a number freed by a deletion can be issued again. An empty
      // collection yields 1.
      int nextNumber = 0;
      for (int i = 0; i < Count; i++)
      {
        if (!this[i].Deleted)
          nextNumber = Math.Max(nextNumber, this[i].DocumentNumber);
      }
      return nextNumber + 1;
    }

    /// <summary>Получает, следующий уникальный идентификатор типовой проводки</summary>
    /// <returns>Идентификатор</returns>
    internal long GetNextTemplateID()
    {
      long nextID = 0;
      for (int i = 0; i < Count; i++)
      {
        var iWire = this[i];
        if (!iWire.Deleted)
        {
          // Zero or negative IDs, and IDs of deleted wires, are left out. Wires with IDs 3 and 7
          // give 8; an empty collection gives 1.
          if (iWire.ID > 0)
            nextID = Math.Max(nextID, iWire.ID);
        }
      }
      return nextID + 1;
    }

    /// <summary>Создает "вид" коллекции типовых проводок</summary>
    /// <returns>Вид коллекции</returns>
    protected override ICollectionView VirtCreateView()
    {
      return new RTypicalWireCollectionView(this);
    }

    /// <summary>Выполняет поиск типовой проводки по ее уникальному идентификатору</summary>
    /// <param name="id">Идентификатор типовой проводки</param>
    /// <returns>Типовая проводка</returns>
    public RTypicalWire FindByID(decimal id)
    {
      RTypicalWire result = null;
      for (int i = 0; i < Count; i++)
      {
        var iWire = this[i];
        // The long ID is compared with a decimal after widening, so whole values match exactly.
        // Deleted wires are never returned.
        if ((iWire.ID == id) && !iWire.Deleted)
        {
          result = iWire;
          break;
        }
      }
      return result;
    }

    /// <summary>Класс сравнивает повременно два объекта типовых проводок</summary>
    private class RTypicalWireComparer : IComparer
    {
      /// <summary>Создает новый экземпляр класса <see cref="RTypicalWireComparer">RTypicalWireComparer</see></summary>
      public RTypicalWireComparer()
        : base()
      {
      }

      /// <summary>Сравнивает два объекта типовых проводок</summary>
      /// <param name="x">Объект типовой проводки</param>
      /// <param name="y">Объект типовой проводки</param>
      /// <returns>-1, 0, 1</returns>
      public int Compare(object x, object y)
      {
        RTypicalWire wireX = (RTypicalWire)x;
        RTypicalWire wireY = (RTypicalWire)y;
        // Wires are ordered by DocumentNumber only, so equal numbers compare as equal. The casts
        // throw if an item is not an RTypicalWire.
        return ((IComparable)(wireX.DocumentNumber)).CompareTo(wireY.DocumentNumber);
      }
    }

    /// <summary>Класс задает специфику отображения коллекции типовых проводок <see cref="RTypicalWireCollection">RTypicalWireCollection</see></summary>
    private class RTypicalWireCollectionView : RBaseObjectNonDeletedCollectionView
    {
      /// <summary>Создает новый экземпляр класса <see cref="RTypicalWireCollectionView">RTypicalWireCollectionView</see></summary>
      /// <param name="collection">Коллекция типовых проводок</param>
      public RTypicalWireCollectionView(IList collection)
        : base(collection)
      {
        // The view shows the wires sorted by document number, not in storage order.
        CustomSort = new RTypicalWireComparer();
      }

      /// <summary>Вызывает RefreshOrDefer при изменении номера проводки</summary>
      /// <param name="sender">Отправитель события</param>
      /// <param name="e">Аргументы события</param>
      protected override void Object_PropertyChanged(object sender, PropertyChangedEventArgs e)
      {
        base.Object_PropertyChanged(sender, e);
        // The property name is compared without regard to case. Any renumbering re-sorts the view,
        // which keeps the shown order right after moves and deletions.
        if (string.Compare(e.PropertyName, "DocumentNumber", true) == 0)
          RefreshOrDefer();
      }
    }
  }
}
