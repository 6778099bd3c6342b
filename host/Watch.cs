// The start: what the player would see, as lines of text: panels pushed and popped, message boxes, the progress
// text, and the log. Poll it once a frame.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Turns what the player would see into frame-stamped text lines handed to the show callback.
    /// The constructor hooks OnLog to Unity's log event and Dispose unhooks it, so the watch should
    /// be disposed when the run ends. Poll compares the panel stack, the message box text and the
    /// progress label with what it saw last, and reports only changes. The stack and label are read
    /// through Layout.Get by field name. Log lines are counted by their text so that repeats past a
    /// limit are dropped, and exceptions are tallied in Exceptions.
    /// </summary>
    public sealed class Watch : IDisposable
    {
        /// <summary>A log line is shown this many times; its repeats are counted, not shown.</summary>
        private const int ShownRepeats = 3;

        private readonly Action<string> show;
        /// <summary>
        /// Count of each formatted log line for the watch's whole life, so a line that returns
        /// after others is still counted as a repeat.
        /// </summary>
        private readonly Dictionary<string, int> logged = new Dictionary<string, int>();
        /// <summary>
        /// Panel names as of the last Poll, bottom of the stack first.
        /// </summary>
        private List<string> panels = new List<string>();
        private string messageBox;
        private string progress;

        public Watch(Action<string> show)
        {
            this.show = show;
            Application.logMessageReceived += this.OnLog;
        }

        /// <summary>Exceptions logged so far.</summary>
        public int Exceptions { get; private set; }

        public void Dispose()
        {
            Application.logMessageReceived -= this.OnLog;
        }

        public void Poll()
        {
            NGUIManager ui = GameController.Instance != null ? GameController.Instance.UIManager : null;
            var stack = ui != null ? Layout.Get<Stack<NGPanel>>(ui, "menuStack") : new Stack<NGPanel>();
            // A stack enumerates top first; Reverse puts the first panel pushed at index 0, so the
            // lists compare from the bottom.
            List<string> now = stack.Reverse().Select(p => p == null ? "(destroyed)" : p.GetType().Name).ToList();
            int same = 0;
            // Length of the shared bottom run: before [A, B, C], now [A, D] gives same 1, so C and
            // then B are popped (top first) and D is pushed.
            while (same < now.Count && same < this.panels.Count && now[same] == this.panels[same])
            {
                same++;
            }

            for (int i = this.panels.Count - 1; i >= same; i--)
            {
                this.Show("panel popped: " + this.panels[i]);
            }

            for (int i = same; i < now.Count; i++)
            {
                this.Show("panel pushed: " + now[i]);
            }

            this.panels = now;

            MessageBox box = MessageBox.current;
            // An empty second button text means a one-button box, shown with its first button
            // only.
            string text = box == null ? null : box.Title + " | " + box.Text + " [" + box.ButtonOneText + (box.ButtonTwoText.Length > 0 ? " / " + box.ButtonTwoText : string.Empty) + "]";
            if (text != this.messageBox)
            {
                this.Show(text == null ? "message box closed" : "message box: " + text);
                this.messageBox = text;
            }

            ProgressPanel panel = ProgressPanel.Instance;
            UILabel label = panel != null ? Layout.Get<UILabel>(panel, "message") : null;
            string progressText = label != null ? label.text : null;
            if (progressText != this.progress)
            {
                this.Show(progressText == null ? "progress hidden" : "progress: " + progressText);
                this.progress = progressText;
            }
        }

        private void Show(string line)
        {
            this.show("[" + Time.frameCount + "] " + line);
        }

        /// <summary>One line per message; an exception also names where it was thrown.</summary>
        private void OnLog(string message, string stackTrace, LogType type)
        {
            string line = message.Split('\n')[0].TrimEnd();
            if (type == LogType.Exception)
            {
                this.Exceptions++;
                // The first non-blank stack trace line is taken as where the exception was thrown.
                string where = stackTrace.Split('\n').Select(s => s.Trim()).FirstOrDefault(s => s.Length > 0);
                line += where != null ? " (" + where + ")" : string.Empty;
            }

            line = (type == LogType.Log ? "log: " : type.ToString().ToLowerInvariant() + ": ") + line;
            int count;
            this.logged.TryGetValue(line, out count);
            this.logged[line] = ++count;
            // With ShownRepeats 3, the third occurrence carries the note and the fourth and later
            // are only counted.
            if (count <= ShownRepeats)
            {
                this.Show(count == ShownRepeats ? line + " (repeats are not shown)" : line);
            }
        }
    }
}
