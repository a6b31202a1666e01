// Replacement for the NativeUI menu library, written for this project: big full-screen messages shown for a time.
using GTA;

namespace NativeUI
{
    /// <summary>A script that draws the current big message every frame while it lasts.</summary>
    public class BigMessageThread : Script
    {
        public BigMessageThread()
        {
            Tick += (sender, e) => MessageInstance.Draw();
        }

        public static BigMessageHandler MessageInstance { get; } = new BigMessageHandler();
    }

    /// <summary>Holds one big message at a time: a new one replaces the old.</summary>
    public class BigMessageHandler
    {
        string _text;
        int _until;

        internal BigMessageHandler()
        {
        }

        /// <summary>A rank-up banner: title, text and the number shown with it, for duration ms.</summary>
        public void ShowRankupMessage(string title, string subtitle, int rank, int duration)
        {
            Start(title, (subtitle ?? "").TrimEnd() + " " + rank, duration);
        }

        /// <summary>A coloured shard: title and text, for duration ms (the colours are not shown).</summary>
        public void ShowColoredShard(string title, string text, HudColor textColor, HudColor backgroundColor, int duration)
        {
            Start(title, text, duration);
        }

        void Start(string title, string text, int duration)
        {
            _text = UIMenu.Plain(title) + " | " + UIMenu.Plain(text);
            _until = Game.Time + duration;
            Game.Show("big message", _text);
        }

        internal void Draw()
        {
            if (_text != null && Game.Time < _until) Game.Drawn.Add(_text);
        }
    }
}
