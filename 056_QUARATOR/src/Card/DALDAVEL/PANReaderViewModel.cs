/*
 * Reads a card number from text that a card reader types into ReaderText, polling it with a 400 ms
 * timer started when the activity initializes. Once the text length stays the same across two
 * ticks, DoRead cleans the text, finds the '=' separator, cuts a 37-character window around it,
 * and returns the digits before the separator if the month field after it is 1 to 12. A number
 * that is found ends the activity with an Ok result carrying it. Otherwise the text is cleared and
 * polling resumes, while closing sets a Cancel result and OnClose detaches the timer.
 */
using System;
using System.Linq;
using System.Text;
using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;
using System.Timers;

namespace QUARATOR.Card.DALDAVEL
{
    public class PANReaderViewModel : RBaseEditableViewModel
    {
        #region Fields
        private string readerText;
        private string messageText;
        private Timer readerTimer = null;
        /// <summary>
        /// Length of ReaderText at the previous tick; -1 makes sure the first tick never counts as
        /// settled.
        /// </summary>
        int textLength = -1;

        #endregion Fields

        #region Properties

        public string ReaderText
        {
            // Normalizes null to empty so callers can read Length without a null check.
            get 
            {
                if (String.IsNullOrEmpty(readerText))
                {
                    readerText = string.Empty;
                }
                return readerText; 
            }
            set
            {
                readerText = value;
                RaisePropertyChanged(() => ReaderText);
            }
        }

        public string MessageText
        {
            get
            {
                if (String.IsNullOrEmpty(messageText))
                {
                    messageText = string.Empty;
                }
                return messageText;
            }
            set
            {
                messageText = value;
                RaisePropertyChanged(() => MessageText);
            }
        }

        #endregion Properties

        #region Constructor

        public PANReaderViewModel(IActivity activity)
            : base(activity)
        {
        }

        #endregion Constructor

        #region ActivityViewModel Overrides

        protected override void OnInitialize()
        {
            base.OnInitialize();
            readerTimer_Start();
        }
        #endregion ActivityViewModel Overrides

        #region Methods

        /// <summary>
        /// Returns the last len characters, or the whole text when it is shorter than len; e.g.
        /// ("12345", 2) gives "45".
        /// </summary>
        private string SubstringRight(string text, int len)
        {
            string stext = text;
            int sstart = text.Length - len;
            if (sstart >= 0)
                stext = text.Substring(sstart, len);
            return stext;
        }

        /// <summary>
        /// Returns the first len characters, or the whole text when it is shorter, so a short
        /// result means too little input.
        /// </summary>
        private string SubstringLeft(string text, int len)
        {
            string stext = text;
            if (text.Length >= len)
                stext = text.Substring(0, len);
            return stext;
        }

        private string SubstringMid(string text, int pos, int length)
        {
            //pos This parameter is 0-based, meaning that pos =0 is the first character in the 
            //string (not 1).
            string sch = String.Empty;
            // A pos at or past the end yields an empty string, and a length running past the end
            // is cut to what remains; e.g. ("2512", 2, 5) gives "12".
            int sstart = text.Length > pos ? pos : -1;
            int srem = text.Length - pos;
            int slen = srem >= length ? length : srem;
            if (sstart != -1)
                sch = text.Substring(sstart, slen);
            return sch;
        }

        private string DoRead()
        {
            string result = string.Empty;

            StringBuilder sb = new StringBuilder();
            char[] svalid = new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' };
            char[] enters = new char[] { (char)10 };
            // Digits and '=' are kept, line feeds are dropped, and any other character becomes
            // '0', so noise keeps its position instead of shifting later digits.
            foreach (char sch in ReaderText)
                if (svalid.Contains(sch) == true || sch == '=')
                    sb.Append(sch);
                else if (enters.Contains(sch) == false) //Enter
                    sb.Append('0');
            string spin = sb.ToString();

            int spos = spin.IndexOf('=');
            if (spos != -1)
            {
                // Keeps at most 19 characters before the first '='; e.g. '=' at index 25 gives a
                // start of 6, which leaves '=' at index 19 of the trimmed text.
                spos -= 19;
                if (spos < 0)
                { spos = 0; }

                spin = SubstringRight(spin, spin.Length - spos);
                // A leading '0' is dropped, which shortens the part before '=' by one character.
                if (SubstringLeft(spin, 1) == "0")
                    spin = SubstringRight(spin, spin.Length - 1);
                spin = SubstringLeft(spin, 37);
                // Input with fewer than 37 characters from the start point is rejected and leaves
                // the result empty.
                if (spin.Length == 37)
                {
                    spos = spin.IndexOf('=');
                    string span = SubstringLeft(spin, spos);
                    string sexp = SubstringRight(spin, spin.Length - spos - 1);
                    // Both parts must be digits only; a '0' that replaced a noise character still
                    // passes this check.
                    bool sexp_valid = true;
                    for (int i = 0; i < span.Length; i++)
                    {
                        char sch_p = span.Substring(i, 1).ToCharArray()[0];
                        if (svalid.Contains(sch_p) == false)
                        {
                            sexp_valid = false;
                            break;
                        }
                    }
                    for (int i = 0; i < sexp.Length; i++)
                    {
                        char sch_e = sexp.Substring(i, 1).ToCharArray()[0];
                        if (svalid.Contains(sch_e) == false)
                        {
                            sexp_valid = false;
                            break;
                        }
                    }
                    int exp_mm;
                    // Characters 2 and 3 after the separator must parse to a month from 1 to 12;
                    // otherwise the result stays empty.
                    if (sexp_valid
                        && int.TryParse(SubstringMid(sexp, 2, 2), out exp_mm)
                        && exp_mm >= 1 && exp_mm <= 12)
                    {
                        result = span;
                    }
                }
            }

            return result;
        }

        private void readerTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Disabled at once so no new tick starts while this one works; each branch that keeps
            // polling re-enables it.
            readerTimer.Enabled = false;

            // Text is parsed only after it stops growing between two 400 ms ticks, so a swipe that
            // is still being typed is not read half-done.
            if (!String.IsNullOrEmpty(ReaderText) && ReaderText.Length == textLength)
            {
                string pan = DoRead();
                if (!String.IsNullOrEmpty(pan))
                {
                    IActivityResult result = new RActivityResult(ActivityResultStatus.Ok, pan);

                    // The Ok result with the number is set before OnOkCommand runs; the timer
                    // stays disabled from here on.
                    SetResult(result);
                    OnOkCommand();
                }
                else
                {
                    // Clearing the text makes the next tick see an empty field and only record its
                    // length, so it waits for a new swipe.
                    ReaderText = string.Empty;
                    readerTimer_Start();
                }
            }
            else
            {
                textLength = ReaderText.Length;
                readerTimer_Start();
            }
        }

        private void readerTimer_Stop()
        {
            if (readerTimer != null)
            {
                if (readerTimer.Enabled)
                {
                    readerTimer.Enabled = false;
                }
                // Detaches the handler and drops the timer so that a later start builds a fresh
                // one.
                readerTimer.Elapsed -= new ElapsedEventHandler(readerTimer_Elapsed);
                readerTimer = null;
            }
        }

        private void readerTimer_Start()
        {
            // The timer is created once and reused; later calls only re-enable it and reset the
            // prompt.
            if (readerTimer == null)
            {
                readerTimer = new Timer();
                readerTimer.Interval = 400;
                readerTimer.Elapsed += new ElapsedEventHandler(readerTimer_Elapsed);
                readerTimer.Enabled = false;
            }
            readerTimer.Enabled = true;
            MessageText = "Проведите карту в устройстве считывания";
        }
        #endregion Methods

        #region Commands

        protected override void OnCloseCommand()
        {
            // A Cancel result with no value tells the caller that no card was read.
            IActivityResult result = new RActivityResult(ActivityResultStatus.Cancel, null);
            
            SetResult(result);
            base.OnCloseCommand();
        }
        #endregion Commands

        protected override void OnClose()
        {
            // Polling is stopped before the base close runs.
            readerTimer_Stop();
            base.OnClose();
        }
    }
}
