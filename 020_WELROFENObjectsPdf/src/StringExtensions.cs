namespace WELROFEN.Objects.Pdf {
    /// <summary>
    /// Text for and from the APL host. The host's single-byte APL character table is not in this code, so the APL
    /// glyphs of the texts (written in Unicode) go on as they are.
    /// </summary>
    public static class StringExtensions {
        public static string ConvertAPLChars(this string text) {
            return text;
        }

        public static string AV2ANSI(this string text, bool calledFromAPL) {
            return text;
        }
    }
}
