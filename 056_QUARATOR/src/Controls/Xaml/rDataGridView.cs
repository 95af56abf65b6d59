/*
 * A Windows Forms DataGridView that throttles repeated keyboard and mouse-wheel scrolling. After
 * the scroll bar reports a step or page scroll, arrow, page and wheel input arriving within
 * KeyboardScrollDelay milliseconds of the last accepted input is dropped until a key is released.
 * In Light mode it also swaps the grid's internal vertical scroll bar for one that ignores thumb
 * dragging and scrolls only on release. Both features reach into non-public DataGridView and
 * ScrollBar members by reflection, so they depend on those internal names.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using System.Data.SqlTypes;

using QUARATOR.TypeManager;
using QUARATOR.Controls.WinForms;

namespace QUARATOR.Controls.Xaml
{
  public class rDataGridView : DataGridView
  {
    /// <summary>
    /// Key under which ScrollBar stores its Scroll handlers in its non-public Events list. It is
    /// read once by reflection and used to find the handlers the grid attached to its own scroll
    /// bar.
    /// </summary>
    private static readonly object EVENT_SCROLL;
    static rDataGridView()
    {
      Type scrollBarType = typeof(ScrollBar);
      FieldInfo fieldInfo = scrollBarType.GetField("EVENT_SCROLL", BindingFlags.NonPublic | BindingFlags.Static);
      EVENT_SCROLL = fieldInfo.GetValue(null);
    }

    // Создадим свойство для полосы прокрутки, которое будет показывать, была ли прокрутка из-за таба по ячейкам таблицы
    private bool _itScroll = false; // Признак, что это была прокрутка
    // Создадим дату и время последней линии прокрутки
    private DateTime _dt = DateTime.Now;
    /// <summary>
    /// ScrollBarMode starts as Normal, so the scroll bar replacement stays off unless Light is set.
    /// Double buffering with all painting in WM_PAINT reduces flicker while scrolling.
    /// </summary>
    public rDataGridView()
    {
      this.BackgroundColor = Color.FromArgb(199, 197, 192);
      this.ScrollBarMode = DataGridViewScrollBarMode.Normal;

      this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
      this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
    }

    #region ScrollBar

    public DataGridViewScrollBarMode ScrollBarMode
    { get; set; }

    private ScrollBar m_VertScrollBar;
    private bool m_ScrollBarInitialized;

    protected override void OnPreviewKeyDown(PreviewKeyDownEventArgs e)
    {
      base.OnPreviewKeyDown(e);
    }

    private void SetVertScrollBarProperties()
    {
      // Only in Light mode once the replacement bar exists. It is reapplied after layout and row
      // additions, where the grid recalculates its scroll bar.
      if (ScrollBarMode == DataGridViewScrollBarMode.Light && m_VertScrollBar != null)
      {
        m_VertScrollBar.LargeChange = 10;
      }
    }

    // Класс для полос прокрутки, перехватывающий перетаскивание
    private class VertScrollBarEx : VScrollBar
    {
      /// <summary>
      /// Dragging the thumb produces ThumbTrack events, which are dropped, so the rows do not move
      /// during the drag. Example: dragging from 0 to 500 scrolls nothing until release, then one
      /// event moves the grid to 500.
      /// </summary>
      protected override void OnScroll(ScrollEventArgs se)
      {
        ScrollEventArgs sea = se;
        bool handle = true;
        if (se.Type == ScrollEventType.ThumbTrack) // При перетаскивании данных не будет
        {
          handle = false;
        }
        else if (se.Type == ScrollEventType.ThumbPosition) // При отпускании ползунка событие передаётся как ThumbTrack
        {
          sea = new ScrollEventArgs(ScrollEventType.ThumbTrack, se.OldValue, se.NewValue, se.ScrollOrientation);
        }

        if (handle)
        {
          base.OnScroll(sea);
        }
      }
    }

    #region Управление прокруткой скроллбаром, активации проперти ItScroll

    #region Проперти KeyboardScrollDelay - время для определения начала облистывания
    /// <summary>
    /// Read lazily once from the REPORTS section of the configuration and cached. A missing or
    /// blank value gives 100 ms; an unparsable value such as "abc" is logged and also gives 100.
    /// </summary>
    private int KeyboardScrollDelay
    {
      get
      {
        if (_keyboardScrollDelay == null)
        {
          int result;
          string s = Configuration.Core.RConfigurationManager.GetConfigFileProperty("REPORTS", "KeyboardScrollDelay");
          if (string.IsNullOrWhiteSpace(s))
          {
            result = 100;
          }
          else
          {
            if (!int.TryParse(s, out result))
            {
              Common.REnvironment.Current.Protocol.PutDebugMessage("Невозможно разобрать значение параметра KeyboardScrollDelay в конфигурационном файле " + s);
              result = 100;
            }
          }
          _keyboardScrollDelay = result;
        }
        return (int)_keyboardScrollDelay;
      }
    }

    private int? _keyboardScrollDelay;
    #endregion

    // Изменим событие MouseWheel, во время облистывания будем сбрасывать события
    protected override void OnMouseWheel(MouseEventArgs e)
    {
      // Within the window, the event is dropped only if a scroll-bar step has set _itScroll. _dt
      // moves only when the window has passed, so the window runs from the first input after a
      // pause. Example with 100 ms: input at 0 restarts the window; at 50 with _itScroll it is
      // dropped; at 120 it restarts and passes.
      if ((DateTime.Now - _dt).TotalMilliseconds < KeyboardScrollDelay)
      {
        if (_itScroll)
        {
          return;
        }
      }
      else
      {
        _dt = DateTime.Now;
      }
      base.OnMouseWheel(e);
    }

    // Перегружаем нажатие клавиши, облистывание стрелками
    protected override void OnKeyDown(KeyEventArgs e)
    {
      // Попробуем переопределить стандарный алгоритм проигрывания страниц при помощи стрелок
      bool used = false; // Использовать
      bool large = false; // Производить более быструю прокрутку
      // Masking with KeyCode removes Shift, Ctrl and Alt, so Shift+Down counts like Down.
      switch (e.KeyData & Keys.KeyCode)
      {
        case Keys.Up:
        case Keys.Down:
          used = true;
          break;
        case Keys.PageUp:
        case Keys.PageDown:
          used = true;
          large = true;
          break;
        case Keys.Right:
          break;
      }

      if (used)
      {
        if (large)
        {
          // Writes 5 into the grid's private numTotallyDisplayedScrollingRows field of its
          // displayed-bands info before the base handler processes the page key.
          Common.ObjectHelper.SetField(rDisplayedBandsInfo, "numTotallyDisplayedScrollingRows", 5, BindingFlags.Instance | BindingFlags.NonPublic);
        }
        TimeSpan ts = DateTime.Now - _dt;
        if (ts.TotalMilliseconds < KeyboardScrollDelay)
        {
          if (_itScroll)
          {
            e.Handled = true;
          }
        }
        else
        {
          _dt = DateTime.Now;
        }
      }

      base.OnKeyDown(e);

    }

    // При отпускании кнопки - установить свойство прокрутки в false
    protected override void OnKeyUp(KeyEventArgs e)
    {
      base.OnKeyUp(e);

      // Releasing a key clears the flag, so throttling applies only while a key is held and
      // repeating.
      if (_itScroll)
      {
        _itScroll = false;
      }
    }

    private object _displayedBandsInfo;

    /// <summary>
    /// Cached reflection lookup of DataGridView's non-public DisplayedBandsInfo object.
    /// </summary>
    private object rDisplayedBandsInfo
    {
      get
      {
        if (_displayedBandsInfo == null)
        {
          _displayedBandsInfo = Common.ObjectHelper.GetObjectSubItem(this, "DisplayedBandsInfo", BindingFlags.Instance | BindingFlags.NonPublic);
        }
        return _displayedBandsInfo;
      }
    }

    // Определим были ли мы прокручены
    protected override void OnScroll(ScrollEventArgs e)
    {
      // Only step and page events set the flag; ThumbTrack, ThumbPosition and EndScroll leave it
      // as it is.
      if (e.Type == ScrollEventType.SmallIncrement || e.Type == ScrollEventType.SmallDecrement
        || e.Type == ScrollEventType.LargeIncrement || e.Type == ScrollEventType.LargeDecrement)
      {
        _itScroll = true;
      }

      base.OnScroll(e);
    }

    #endregion

    private void InitializeVertScrollBar()
    {
      // The handlers of the private vertScrollBar are moved to a new VertScrollBarEx. The bar is
      // then swapped in both the private field and Controls. m_ScrollBarInitialized is set only if
      // handlers were found, so later layouts retry until the grid has attached its handler.
      if (ScrollBarMode == DataGridViewScrollBarMode.Light && !m_ScrollBarInitialized)
      {
        Type dataGridViewType = typeof(DataGridView);
        FieldInfo fieldInfo = dataGridViewType.GetField("vertScrollBar", BindingFlags.NonPublic | BindingFlags.Instance);
        ScrollBar scrollBar = (ScrollBar)fieldInfo.GetValue(this);

        Type scrollBarType = scrollBar.GetType();
        PropertyInfo pi = scrollBarType.GetProperty("Events", BindingFlags.NonPublic | BindingFlags.Instance);
        EventHandlerList eventHandlerList = (EventHandlerList)pi.GetValue(scrollBar, null);
        ScrollEventHandler scrollHandlers = (ScrollEventHandler)eventHandlerList[EVENT_SCROLL];
        if (scrollHandlers != null)
        {
          VertScrollBarEx frmScrollBar = new VertScrollBarEx();
          frmScrollBar.Top = 0;
          frmScrollBar.AccessibleName = scrollBar.AccessibleName;
          frmScrollBar.Left = ClientRectangle.Width - frmScrollBar.Width;
          frmScrollBar.Visible = false;
          Delegate[] scrollHandlersArray =
                          scrollHandlers.GetInvocationList();
          foreach (ScrollEventHandler handler in scrollHandlersArray)
          {
            scrollBar.Scroll -= handler;
            frmScrollBar.Scroll += handler;
          }

          // Writing the private field back makes the grid's own code size, show and update the new
          // bar instead of the removed one.
          fieldInfo.SetValue(this, frmScrollBar);

          Controls.Remove(scrollBar);
          Controls.Add(frmScrollBar);

          m_VertScrollBar = frmScrollBar;
          m_ScrollBarInitialized = true;
        }
      }
    }

    protected override void OnLayout(LayoutEventArgs e)
    {
      // The swap happens before base layout so the base code positions the new bar. Its properties
      // are set afterwards so they follow the base code's recalculation.
      InitializeVertScrollBar();

      base.OnLayout(e);

      SetVertScrollBarProperties();
    }

    protected override void OnRowsAdded(DataGridViewRowsAddedEventArgs e)
    {
      base.OnRowsAdded(e);

      SetVertScrollBarProperties();
    }

    #endregion

  }
}
