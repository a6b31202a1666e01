// Replacement for the NativeUI menu library, written for this project: a banner rectangle and the HUD colours.
using System.Drawing;

namespace NativeUI
{
    /// <summary>A rectangle the mod makes but never draws.</summary>
    public class UIResRectangle
    {
        public UIResRectangle(Point position, Size size, Color color)
        {
        }
    }

    public enum HudColor { HUD_COLOUR_PURE_WHITE, HUD_COLOUR_RED, HUD_COLOUR_REDDARK }
}
