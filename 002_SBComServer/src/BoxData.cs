/*
 * Holds one subject's text for one box and an editing flag that clears itself. Marking the box as
 * being edited starts or restarts a 9000 ms timer, and when the timer fires the flag is cleared
 * and UpdateTimerElapsed is called. Storing new text stops the timer and clears the flag at once.
 */
using System.Timers;

namespace SBComServer {
    public class BoxData {
        public delegate void BoxDataUpdated();

        public BoxDataUpdated UpdateTimerElapsed;

        private readonly Timer Timer = new Timer(9000.0);

        public int DbKey { get; set; }

        public int SubjectID { get; set; }

        public int BoxID { get; set; }

        private string _text = "";

        private bool _beingEdited;

        public string Text {
            get => _text;
            set {
                if (Timer.Enabled)
                    Timer.Stop();
                BeingEdited = false;
                _text = value;
            }
        }

        public bool BeingEdited {
            get => _beingEdited;
            set {
                if (value) {
                    if (Timer.Enabled)
                        Timer.Stop();
                    Timer.Start();
                }
                _beingEdited = value;
            }
        }

        public BoxData() => Timer.Elapsed += new ElapsedEventHandler(Timer_Elapsed);

        public BoxData(int subjectID, int boxID, string text) {
            SubjectID = subjectID;
            BoxID = boxID;
            Text = text;
            Timer.Elapsed += new ElapsedEventHandler(Timer_Elapsed);
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread when no synchronizing object
        /// is set, so UpdateTimerElapsed subscribers run off the caller's thread.
        /// </summary>
        private void Timer_Elapsed(object sender, ElapsedEventArgs e) {
            Timer.Stop();
            BeingEdited = false;
            UpdateTimerElapsed?.Invoke();
        }
    }
}
