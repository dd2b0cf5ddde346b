/*
 * Defines two negative color-index constants, Automatic and None; the private constructor blocks
 * outside instantiation.
 */
namespace SpreadsheetGear
{
    public sealed class ColorIndex
    {
        #region Public Static Fields

        public const int Automatic = -1;

        public const int None = -2;
        #endregion Public Static Fields

        #region Constructors

        private ColorIndex()
        {
        }
        #endregion Constructors
    }
}
