using System.Windows.Media;

namespace TourneyManager.Common
{
    /// <summary>
    /// A named colour: its packed 0xAARRGGBB code, and the Color and brush made from it.
    /// </summary>
    public class MyColor
    {
        public string ColorName { get; set; }

        public uint ColorCode { get; set; }

        public Color Value { get; set; }

        public SolidColorBrush ARGB { get; set; }
    }
}
