// Stand-in for the game's script API base class (GTA.Script) and its ini reader (GTA.ScriptSettings).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;

namespace GTA
{
    public abstract class Script
    {
        internal static readonly List<Script> Running = new List<Script>();
        static readonly HashSet<Script> _waiting = new HashSet<Script>();
        static Script _current;
        int _nextTick;

        public event EventHandler Tick;
        public event KeyEventHandler KeyUp;
        public event KeyEventHandler KeyDown;

        public int Interval { get; set; }

        /// <summary>
        /// The script waits while the game goes on: frames pass and the other scripts tick, as the game does between
        /// its scripts; then it carries on.
        /// </summary>
        public static void Wait(int ms)
        {
            int until = Game.Time + System.Math.Max(ms, 0);
            Script waiting = _current;
            if (waiting == null || _waiting.Contains(waiting))
            {
                Game.Time = until;
                return;
            }
            _waiting.Add(waiting);
            while (Game.Time < until)
                Frame();
            _waiting.Remove(waiting);
            _current = waiting;
        }

        protected void raise_KeyUp(object sender, KeyEventArgs e)
        {
            KeyUp?.Invoke(sender, e);
        }

        /// <summary>One frame: the game moves on and every running script whose Interval has passed ticks, in order.</summary>
        internal static void Frame()
        {
            Game.BeginFrame();
            foreach (Script script in Running.Where(s => !_waiting.Contains(s)).ToList())
            {
                if (Game.Time < script._nextTick) continue;
                script._nextTick = Game.Time + script.Interval;
                script.Run(() => script.Tick?.Invoke(script, EventArgs.Empty));
            }
            Game.EndFrame();
        }

        /// <summary>A key goes down or up for every running script.</summary>
        internal static void Key(KeyEventArgs e, bool down)
        {
            foreach (Script script in Running.ToList())
                script.Run(() => (down ? script.KeyDown : script.KeyUp)?.Invoke(script, e));
        }

        /// <summary>Runs a handler of the script; what it throws is reported in one line and the script goes on.</summary>
        void Run(Action handler)
        {
            Script outer = _current;
            _current = this;
            try
            {
                handler();
            }
            catch (Exception e)
            {
                Console.WriteLine("[host] {0} failed: {1}: {2}", GetType().Name, e.GetType().Name, e.Message);
                Thrown(e);
            }
            _current = outer;
        }

        /// <summary>
        /// Raises the domain's FirstChanceException for an exception that reached the host, as .NET does when any
        /// exception is thrown; Mono raises no such event.
        /// </summary>
        internal static void Thrown(Exception e)
        {
            var handlers = (Delegate)typeof(AppDomain).GetField("FirstChanceException", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(AppDomain.CurrentDomain);
            handlers?.DynamicInvoke(AppDomain.CurrentDomain, new FirstChanceExceptionEventArgs(e));
        }
    }

    /// <summary>An ini file: [SECTION] headers and KEY=VALUE lines, names matched ignoring case.</summary>
    public class ScriptSettings
    {
        readonly string _path;
        readonly List<string> _lines;

        ScriptSettings(string path)
        {
            _path = path;
            _lines = File.Exists(path) ? File.ReadAllLines(path).ToList() : new List<string>();
        }

        public static ScriptSettings Load(string path) => new ScriptSettings(path);

        /// <summary>The line index of the key in the section, or -1; the section's last line in sectionEnd.</summary>
        int Find(string section, string key, out int sectionEnd)
        {
            sectionEnd = -1;
            bool inSection = false;
            for (int i = 0; i < _lines.Count; i++)
            {
                string line = _lines[i].Trim();
                if (line.StartsWith("["))
                {
                    inSection = string.Equals(line.Trim('[', ']'), section, StringComparison.OrdinalIgnoreCase);
                    if (inSection) sectionEnd = i;
                    continue;
                }
                if (!inSection) continue;
                if (line.Length > 0) sectionEnd = i;
                int eq = line.IndexOf('=');
                if (eq > 0 && string.Equals(line.Substring(0, eq).Trim(), key, StringComparison.OrdinalIgnoreCase))
                    return i;
            }
            return -1;
        }

        public string GetValue(string section, string key)
        {
            int i = Find(section, key, out _);
            return i < 0 ? null : _lines[i].Substring(_lines[i].IndexOf('=') + 1).Trim();
        }

        public void SetValue<T>(string section, string key, T value)
        {
            int i = Find(section, key, out int sectionEnd);
            string line = key + "=" + value;
            if (i >= 0)
                _lines[i] = line;
            else if (sectionEnd >= 0)
                _lines.Insert(sectionEnd + 1, line);
            else
                _lines.AddRange(new[] { "[" + section + "]", line });
        }

        public bool Save()
        {
            File.WriteAllLines(_path, _lines);
            return true;
        }
    }
}
