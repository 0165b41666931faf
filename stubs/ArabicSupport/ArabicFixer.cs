// Stand-in for ArabicSupport's ArabicFixer: Fix returns the text as given (no glyph shaping here).
namespace ArabicSupport
{
    public static class ArabicFixer
    {
        public static string Fix(string str) { return str; }
    }
}
