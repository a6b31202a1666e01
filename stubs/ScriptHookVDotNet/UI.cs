// Stand-in for the game's on-screen drawing (GTA.UIContainer, GTA.UIText): what is drawn in a frame goes to the
// frame's drawing, one line for each row of texts.
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace GTA
{
    public abstract class UIElement
    {
        internal Point Position;
        internal Color Colour;

        internal abstract IEnumerable<(int X, int Y, string Text)> Texts(Point origin);
    }

    public class UIContainer : UIElement
    {
        /// <summary>
        /// Size is dropped and no box is drawn in this stub; the library's container fills its
        /// rectangle with the colour.
        /// </summary>
        public UIContainer(Point position, Size size, Color color)
        {
            Position = position;
            Colour = color;
        }

        public List<UIElement> Items { get; } = new List<UIElement>();

        internal override IEnumerable<(int X, int Y, string Text)> Texts(Point origin)
        {
            var at = new Point(origin.X + Position.X, origin.Y + Position.Y);
            return Items.SelectMany(i => i.Texts(at));
        }

        public void Draw()
        {
            foreach (var row in Texts(Point.Empty).Distinct().GroupBy(t => t.Y).OrderBy(g => g.Key))
                Game.Drawn.Add(string.Join(" ", row.OrderBy(t => t.X).Select(t => t.Text)));
        }
    }

    public class UIText : UIElement
    {
        readonly string _caption;

        public UIText(string caption, Point position, float scale, Color color)
        {
            _caption = caption;
            Position = position;
            Colour = color;
        }

        /// <summary>
        /// Font and centring are ignored here, and scale in every constructor.
        /// </summary>
        public UIText(string caption, Point position, float scale, Color color, Font font, bool centered) : this(caption, position, scale, color)
        {
        }

        public UIText(string caption, Point position, float scale, Color color, Font font, bool centered, bool shadow, bool outline) : this(caption, position, scale, color)
        {
        }

        /// <summary>A transparent text shows nothing.</summary>
        internal override IEnumerable<(int X, int Y, string Text)> Texts(Point origin)
        {
            if (Colour.A > 0 && !string.IsNullOrWhiteSpace(_caption))
                yield return (origin.X + Position.X, origin.Y + Position.Y, _caption.Trim());
        }
    }
}
