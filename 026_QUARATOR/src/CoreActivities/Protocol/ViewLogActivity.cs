/*
 * Collects debug trace output into a protocol window and lets the user filter, clear and save it.
 * ViewLogActivity creates the window and keeps its text editor, which ProtokolLogModel picks up
 * lazily. The model registers a trace listener with Debug.Listeners. Each change of the listener's
 * Message property is wrapped in a LogMessItem and added, under a lock, to a shared list, possibly
 * from other threads. Once a second a dispatcher timer on the UI thread appends the items not yet
 * shown to the editor and to the saved text, and refreshes a filtered view of the list. OnClose
 * detaches the listener.
 */
using System;
using System.IO;
using QUARATOR.Controls.Xaml;
using QUARATOR.Activity.Core;
using System.ComponentModel;
using System.Windows.Threading;
using QUARATOR.ViewModel.Core;
using System.Collections.Generic;
using System.Collections.ObjectModel; 
using System.Windows.Input;
using System.Diagnostics;
using System.Data;
using QUARATOR.Protocol.Core;
using System.Text; 
using System.Windows;
using QUARATOR.View.Core;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Collection;
using QUARATOR.Business.TypeManager.Test;
using System.Text.RegularExpressions;


namespace QUARATOR.CoreActivities.Protocol
{
    public class ViewLogActivity : RBasePhaseActivity
    {
        public ViewLogActivity(QUARATOR.Core.OperationEngine.IScriptState ss)
            : base(ss)
        {
        }
        /// <summary>
        /// Set when the view is created and read by the model's PortokolTextBox getter; it is null
        /// until OnGetView runs.
        /// </summary>
        internal RTextEditor _portokolTextBox;

        protected override IView OnGetView()
        {
            var v = new ViewLogWindow();
            // Kept so the model can append log text to this editor without holding the window
            // itself.
            _portokolTextBox = v.prox;
            return v;
        }

        protected override IViewModel OnGetViewModel()
        {
            return new ProtokolLogModel(this);
        }
    }

    public class ProtokolLogModel : RBasePhaseViewModel
    {
        #region properties

        #region TimeBeginIsEnabled

        bool _timeBeginIsEnabled;
        public bool TimeBeginIsEnabled
        {
            get
            {
                return _timeBeginIsEnabled;
            }
            set
            {
                _timeBeginIsEnabled = value;
                // A TimeBegin of exactly 00:00:00, such as an unset DateTime, is replaced by the
                // current moment on every assignment, whether the filter is being switched on or
                // off. Any other value is left as set.
                if (TimeBegin.Hour == 0 && TimeBegin.Minute == 0 && TimeBegin.Second == 0)
                    TimeBegin = DateTime.Now;
            }
        }
        #endregion

        #region TimeBegin

        public DateTime TimeBegin { get; set; }
        #endregion

        #region TimeEndIsEnabled

        public bool TimeEndIsEnabled { get; set; }
        #endregion

        #region TimeEnd

        public DateTime TimeEnd { get; set; }
        #endregion

        #region LastMinutsIsEnabled

        public bool LastMinutsIsEnabled { get; set; }
        #endregion

        #region LastMinuts

        public int? LastMinuts { get; set; }
        #endregion

        #region MessageContainsIsEnabled

        public bool MessageContainsIsEnabled { get; set; }
        #endregion

        #region MessageContains

        public string MessageContains { get; set; }

        #endregion

        #region PortokolTextBox

        RTextEditor _portokolTextBox;
        /// <summary>
        /// The editor is copied from the activity on first read. Only a non-null value is cached,
        /// so reads before the view exists return null and are retried on the next read, and the
        /// timer starts writing to the editor once the window is built.
        /// </summary>
        public RTextEditor PortokolTextBox
        {
            get
            {
                if (_portokolTextBox == null)
                    _portokolTextBox = (this.Activity as ViewLogActivity)._portokolTextBox;

                return _portokolTextBox;
            }
            set
            {
                _portokolTextBox = value;
            }
        }

        #endregion

        #region ToolBarItems

        ObservableCollection<Object> _toolBarItems;
        /// <summary>
        /// Built once on first read through GetToolBarItems and cached for the model's lifetime.
        /// </summary>
        public ObservableCollection<Object> ToolBarItems
        {
            get
            {
                if (_toolBarItems == null)
                    _toolBarItems = GetToolBarItems();
                return _toolBarItems;
            }
        }
        #region VirtGetToolBarItems

        /// <summary>
        /// Extends the base toolbar with a separator and a button bound to ClearCommand.
        /// </summary>
        protected override ObservableCollection<object> VirtGetToolBarItems()
        {
            ObservableCollection<Object> controlsCollection = base.VirtGetToolBarItems();
            controlsCollection.Add(RViewModelSeparator.Empty);
            controlsCollection.Add(new RViewModelMenuItem { Icon = QUARATOR.Controls.Images.Clear16X16BitmapImage, ToolTip = "Очистить протокол", ItemCommand = this.ClearCommand });
            return controlsCollection;
        }
        #endregion

        #endregion

        #region ClearCommand
        ICommand _clearCommand;
        public ICommand ClearCommand
        {
            get
            {
                if (_clearCommand == null)
                    _clearCommand = new RDelegateCommand(Clear, CanClear);
                return _clearCommand;
            }
        }

        private bool CanClear()
        {
            return true;
        }

        /// <summary>
        /// Empties the listener, the saved text and the list. Both counters are reset inside the
        /// list lock. A message arriving from another thread during Clear therefore gets id 1, and
        /// the next tick starts reading from index 0 of the emptied list instead of skipping new
        /// items whose index is below the old mark.
        /// </summary>
        private void Clear()
        {
            _testTraceListener.Clear();
            _allProtocol = string.Empty;
            lock (_logList)
            {
                LastMessageId = _messageId = 0;
                _logList.Clear();
            }
            // Tells bindings that AllProtokol is now empty.
            this.RaisePropertyChanged(() => AllProtokol);
        }

        #endregion

        #region SaveToFileCommand

        ICommand _saveToFileCommand;

        public ICommand SaveToFileCommand
        {
            get
            {
                if (_saveToFileCommand == null)
                    _saveToFileCommand = new RDelegateCommand(SaveToFile, CanSaveToFile);

                return _saveToFileCommand;
            }
        }

        /// <summary>
        /// Chosen through the dialog on the first save and reused afterwards, so later saves
        /// overwrite the same file without asking.
        /// </summary>
        string FileName { get; set; }

        private bool CanSaveToFile()
        {
            return true;
        }

        /// <summary>
        /// If the dialog is cancelled, FileName stays empty and nothing is written. Otherwise the
        /// whole accumulated AllProtokol text is written as UTF-8, replacing the file's contents.
        /// </summary>
        private void SaveToFile()
        {
            if (String.IsNullOrWhiteSpace(FileName))
            {
                Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog();
                var ret = dialog.ShowDialog();
                if (ret.HasValue && ret.Value == true)
                {
                    FileName = dialog.FileName;
                }
            }
            if (!String.IsNullOrWhiteSpace(FileName))
            {
                File.WriteAllText(FileName, AllProtokol, Encoding.UTF8);
            }
        }
        #endregion

        #region GoToProtocolCommand

        ICommand _goToProtocolCommand;

        public ICommand GoToProtocolCommand
        {
            get
            {
                if (_goToProtocolCommand == null)
                    _goToProtocolCommand = new RDelegateCommand(GoToProtocol, CanGoToProtocol);

                return _goToProtocolCommand;
            }
        }

        /// <summary>
        /// Enabled only when the current protocol is an RBaseProtocol whose file name is set and
        /// exists on disk.
        /// </summary>
        private bool CanGoToProtocol()
        {
            if (QUARATOR.Common.REnvironment.Current.Protocol is RBaseProtocol &&
                (QUARATOR.Common.REnvironment.Current.Protocol as RBaseProtocol).ProtocolFileName != null &&
                File.Exists((QUARATOR.Common.REnvironment.Current.Protocol as RBaseProtocol).ProtocolFileName))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Starts an external editor process on the protocol file. A failure to start it, such as
        /// the program not being found, is shown in a message box instead of propagating.
        /// </summary>
        private void GoToProtocol()
        {
            

            try
            {
                if (QUARATOR.Common.REnvironment.Current.Protocol is RBaseProtocol && (QUARATOR.Common.REnvironment.Current.Protocol as RBaseProtocol).ProtocolFileName != null)
                {
                    Process.Start("notepad++.exe", (QUARATOR.Common.REnvironment.Current.Protocol as RBaseProtocol).ProtocolFileName);
                }
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.ToString());
                return;
            }
        }


        /// <summary>
        /// Collects the program names Explorer stores under the current user's FileExts key for the
        /// extension, which is given without its dot. Entries from OpenWithList come first, in the
        /// order of the letters in its MRUList value, each letter naming a value that holds a
        /// program; for example, MRUList "ba" yields the values of "b", then "a". The value names
        /// under OpenWithProgids follow. Missing keys add nothing, so an unknown extension returns
        /// an empty list.
        /// </summary>
        public static IEnumerable<string> RecommendedPrograms(string ext)
        {
            List<string> recommendPrograms = new List<string>();
            string explorerFileExt = @"Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts\." + ext;

            using (var openWithList = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(explorerFileExt + "\\OpenWithList"))
            {
                if (openWithList != null)
                {
                    var mruList = (string)openWithList.GetValue("MRUList");

                    if (mruList != null)
                    {                       
                        // Letters without a matching value are skipped.
                        foreach (var c in mruList.ToString())
                        {
                            if (openWithList.GetValue(c.ToString()) != null)
                            {
                                recommendPrograms.Add(openWithList.GetValue(c.ToString()).ToString());
                            }
                        }
                    }
                }
            }

            using (var openWithProgids = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(explorerFileExt + "\\OpenWithProgids"))
            {
                if (openWithProgids != null)
                {
                    foreach (var value in openWithProgids.GetValueNames())
                    {
                        recommendPrograms.Add(value);
                    }
                }
            }

            return recommendPrograms;
        }
        #endregion

        #region AllProtokol

        private string _allProtocol;

        /// <summary>
        /// Holds every message text appended by the timer since the last Clear, and is what
        /// SaveToFile writes. Only Clear raises a change notification for it.
        /// </summary>
        public string AllProtokol
        {
            get
            {
                return _allProtocol;
            }
        }

        #endregion

        #endregion

        /// <summary>
        /// TimeBegin and TimeEnd start at construction time. The timer belongs to the application's
        /// dispatcher, so dt_Tick runs on the UI thread every 1000 ms at background priority.
        /// Listener events may come from any thread that writes debug output.
        /// </summary>
        public ProtokolLogModel(IActivity a)
            : base(a)
        {
            TimeBegin = DateTime.Now;
            TimeEnd = DateTime.Now;
            _testTraceListener = new RTestTraceListener();
            Debug.Listeners.Add(_testTraceListener);

            DispatcherTimer timer = new DispatcherTimer(new TimeSpan(0, 0, 0, 0, 1000), DispatcherPriority.Background, dt_Tick, System.Windows.Application.Current.Dispatcher);
            timer.Start();
            _testTraceListener.PropertyChanged += _testTraceListenerPropertyChanged;
        }

        /// <summary>
        /// Id of the latest received message. It counts up from 1 after construction or Clear and
        /// is written only under the list lock.
        /// </summary>
        public long LastMessageId { get; set; }

        /// <summary>
        /// Only "Message" changes are recorded, and each one takes the listener's current Message
        /// text.
        /// </summary>
        void _testTraceListenerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Message")
            {
                lock (_logList)
                {
                    LastMessageId++;
                    _logList.Add(new LogMessItem(_testTraceListener.Message, LastMessageId));

                }
            }
        }

        /// <summary>
        /// Count of list items already appended to the editor. Only dt_Tick reads and advances it,
        /// and Clear resets it.
        /// </summary>
        private int _messageId;

        /// <summary>
        /// Shared between listener threads and the UI thread. Every addition, indexed read and
        /// clearing goes through a lock on this list, and it also backs LogListCollectionView.
        /// </summary>
        private readonly List<LogMessItem> _logList = new List<LogMessItem>();

        private string name = "xx";

        private RTestTraceListener _testTraceListener;

        #region timerProtocol_Tick
        void dt_Tick(object sender, EventArgs e)
        {
            // Only the count is read without the lock, to skip an empty list.
            if (_logList.Count == 0)
                return;

            StringBuilder sb = new StringBuilder();

            // _messageId marks how many items were already appended; e.g. with 5 shown and 8 in
            // the list, items 5 to 7 are appended and the mark becomes 8. The items are read
            // under the list lock, since messages from other threads are added under it.
            lock (_logList)
            {
                for (int i = _messageId; i < _logList.Count; i++)
                {
                    var logMessItem = _logList[i];
                    sb.Append(logMessItem.FullMessage);
                    _messageId++;
                }
            }
            // The shown text is kept for saving to a file.
            _allProtocol += sb.ToString();
            // Re-evaluates ProtocolFilter over the list so the view reflects new items and the
            // current filter settings.
            LogListCollectionView.Refresh();
            if (PortokolTextBox != null)
            {
                // The editor receives every new item, whatever the filter settings.
                PortokolTextBox.AppendText(sb.ToString());
            }
        }
        #endregion

        private RListCollectionView<LogMessItem> _logListCollectionView;

        /// <summary>
        /// Created on first read over the live list rather than a copy, with ProtocolFilter
        /// deciding which items it shows.
        /// </summary>
        public RListCollectionView<LogMessItem> LogListCollectionView
        {
            get
            {
                if (_logListCollectionView == null)
                {
                    _logListCollectionView = new RListCollectionView<LogMessItem>(_logList);
                    _logListCollectionView.Filter = ProtocolFilter;
                }
                return _logListCollectionView;
            }
        }

        /// <summary>
        /// Hides items outside an enabled time range or lacking the enabled text. Parsed items
        /// carry today's date with the logged time. A failed time parse leaves DateTime.MinValue,
        /// so such an item is hidden whenever the start filter is on.
        /// </summary>
        private bool ProtocolFilter(object obj)
        {
            var mess = obj as LogMessItem;
            if (TimeBeginIsEnabled && mess.Time < TimeBegin)
                return false;
            if (TimeEndIsEnabled && mess.Time > TimeEnd)
                return false;
            // An enabled text filter with no text yet typed passes every item.
            if (MessageContainsIsEnabled && !mess.Message.Contains(MessageContains ?? string.Empty))
                return false;
            return true;
        }

        #region OnClose

        /// <summary>
        /// Unhooks and unregisters the listener so it stops feeding this model after the window
        /// closes.
        /// </summary>
        protected override void OnClose()
        {
            _testTraceListener.PropertyChanged -= _testTraceListenerPropertyChanged;
            Debug.Listeners.Remove(_testTraceListener);
            _testTraceListener = null;
            base.OnClose();
        }

        #endregion
    }

    #region class LogMessItem

    /// <summary>
    /// Splits one trace line into level, time, thread and message text. The greedy pattern takes
    /// the last place in the line where a level letter, whitespace, an HH:mm:ss time, whitespace
    /// and four word characters occur. For example, "x I 12:05:09 ab12 started" gives INFO,
    /// 12:05:09, thread "ab12" and message " started".
    /// </summary>
    public class LogMessItem
    {
        private static Regex _reg = new Regex(@".*(E|D|I|W|S|F|T)\s+(\d\d:\d\d:\d\d)\s+(\w{4})", RegexOptions.Compiled);

        public long Id { get; private set; }
        public RProtocolMessageTypes MessageType { get; private set; }
        public string Message { get; private set; }
        public string FullMessage { get; private set; }
        public DateTime Time { get; private set; }
        public string Thread { get; private set; }
        public LogMessItem(string mess, long id)
        {
            FullMessage = mess;
            Match match = _reg.Match(mess);
            if (match.Success)
            {
                switch (match.Groups[1].Value)
                {
                    case "D":
                        MessageType = RProtocolMessageTypes.DEBUG;
                        break;
                    case "E":
                        MessageType = RProtocolMessageTypes.ERROR;
                        break;
                    case "W":
                        MessageType = RProtocolMessageTypes.WARN;
                        break;
                    case "I":
                        MessageType = RProtocolMessageTypes.INFO;
                        break;
                    case "S":
                        MessageType = RProtocolMessageTypes.SQL;
                        break;
                    case "F":
                        MessageType = RProtocolMessageTypes.FATAL;
                        break;
                    case "T":
                        MessageType = RProtocolMessageTypes.Trace;
                        break;
                    default:
                        break;
                }
                try
                {
                    // ParseExact with only a time fills in today's date. A value such as
                    // "25:00:00" matches the pattern but fails to parse; the exception is
                    // swallowed and Time keeps DateTime.MinValue.
                    Time = DateTime.ParseExact(match.Groups[2].Value.Trim(), "HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                }
                catch
                { }
                Thread = match.Groups[3].Value;
                // For a single-line message the match starts at index 0, so cutting its length
                // leaves the text after the thread field.
                Message = FullMessage.Substring( match.Value.Length);
            }
            else
            {
                // Unparsed lines are stamped with the arrival time and classed as Trace.
                Time = DateTime.Now;
                MessageType = RProtocolMessageTypes.Trace;
                Message = FullMessage;
            }
            this.Id = id;
        }

    }

    #endregion
}
