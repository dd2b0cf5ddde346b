namespace SpreadsheetGear
{
    /// <summary>
    /// Provides default values for the <see cref="SystemColors"/> class properties.
    /// </summary>
    public sealed class DefaultSystemColors
    {
        /// <summary>
        /// Only static members are read, so instances carry no state.
        /// </summary>
        public DefaultSystemColors()
        {
        }

        /// <summary>
        /// Read by KnownColors when resolving Window; if this value is itself a known color, the
        /// lookup falls through to the table or graphics provider instead.
        /// </summary>
        public static Color Window = SystemColors.Window;
        
        /// <summary>
        /// Read by KnownColors when resolving WindowText, with the same known-color fall-through as
        /// Window.
        /// </summary>
        public static Color WindowText = SystemColors.WindowText;
    }
}
