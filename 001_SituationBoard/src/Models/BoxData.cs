/*
 * Debounces local edits to one box's text and shares them over TCP. Setting Text stores the
 * pending value, marks this instance as the editor, sends a "BT" START message and restarts a
 * five-second timer. When the timer elapses, or TriggerUpdate is called, the pending text becomes
 * Text and a "BU" message carries it. The editing flags then clear and UpdateTimerElapsed fires.
 */
using SituationBoard.TCP;
using System.Linq;
using System.Timers;
using Timer = System.Timers.Timer;

namespace SituationBoard.Models
{
    public class BoxData
    {
        public delegate void BoxDataUpdated();
        public BoxDataUpdated UpdateTimerElapsed;
        public BoxDataUpdated BeingEditedChanged;


        public int SubjectID { get; }
        public int BoxID { get; }

        private bool _beingEdited = false;
        private bool _thisBeingEdited = false; // This box being edited?

        private readonly Timer Timer = new Timer(5000); // 5 seconds
        private string _text = string.Empty;
        private string _updateText = string.Empty;

        /// <summary>
        /// Reads return the last committed text, not what is being typed; writes go to the pending
        /// value, so Text read right after a set still shows the old value until the commit.
        /// </summary>
        public string Text {
            get
            {
                return _text;
            }
            set
            {
                _updateText = value;
                UpdateTimer();
            }
        }
        public bool BeingEdited {
            get
            {
                return _beingEdited;
            }
            set
            {
                _beingEdited = value;
                BeingEditedChanged?.Invoke();
            }
        }
        /// <summary>
        /// False only while another instance holds the edit, that is, BeingEdited is true but this
        /// object did not start it through Text.
        /// </summary>
        public bool CanEdit
        {
            get
            {
                if (BeingEdited && !_thisBeingEdited)
                {
                    return false;
                }
                return true;
            }
        }

        public BoxData()
        {
        }

        public BoxData(int subjectID, int boxID)
        {
            this.SubjectID = subjectID;
            this.BoxID = boxID;
            Timer.Elapsed += new ElapsedEventHandler(Timer_Elapsed);
        }

        public BoxData(int subjectID, int boxID, string text)
        {
            this.SubjectID = subjectID;
            this.BoxID = boxID;
            this._text = text;
            Timer.Elapsed += new ElapsedEventHandler(Timer_Elapsed);
        }

        /// <summary>
        /// After the text is stored, TriggerUpdate runs; if this instance was mid-edit, its pending
        /// text replaces the value just stored and is sent as "BU".
        /// </summary>
        public void SetText(string text)
        {
            _text = text;
            TriggerUpdate();
        }

        /// <summary>
        /// Commits at once instead of waiting for the timer; SubjectID 2 and BoxID 5 send ["BU",
        /// "2", "5", text]. When this instance is not the editor it sends nothing and only clears
        /// the flags and raises UpdateTimerElapsed.
        /// </summary>
        public void TriggerUpdate()
        {
            if (Timer.Enabled)
            {
                Timer.Stop();
            }

            if (_thisBeingEdited)
            {
                _text = _updateText;
                TCPManager.TCPClient?.SendMessage(new string[] { "BU", SubjectID.ToString(), BoxID.ToString(), _updateText });
            }

            BeingEdited = false;
            _thisBeingEdited = false;
            UpdateTimerElapsed?.Invoke();
        }

        /// <summary>
        /// Each keystroke restarts the countdown, so sets at 0, 2 and 3 seconds send three START
        /// messages and commit once at 8 seconds.
        /// </summary>
        private void UpdateTimer()
        {
            // Under the same lock as Timer_Elapsed, so a keystroke lands wholly before or after it.
            lock (Timer)
            {
                if (Timer.Enabled)
                {
                    Timer.Stop();
                }

                _thisBeingEdited = true;
                BeingEdited = true;

                TCPManager.TCPClient?.SendMessage(new string[] { "BT", SubjectID.ToString(), BoxID.ToString(), "START" }); // Notify tcp clients that we are "typing" in box

                Timer.Start();
            }
        }

        // The timer counts down from any time that the field is updated. When it reaches 0 seconds (5 seconds total by default), it sends the data automatically to the server
        private void Timer_Elapsed(object? sender, ElapsedEventArgs e)
        {
            lock (Timer)
            {
                Timer.Stop();
                if (_thisBeingEdited)
                {
                    _text = _updateText;
                    TCPManager.TCPClient?.SendMessage(new string[] { "BU", SubjectID.ToString(), BoxID.ToString(), _updateText });
                }
                BeingEdited = false;
                _thisBeingEdited = false;
                UpdateTimerElapsed?.Invoke();
            }
        }
    }
}
