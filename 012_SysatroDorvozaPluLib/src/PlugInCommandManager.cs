using SpreadsheetGear;
using SpreadsheetGear.Commands;
using SpreadsheetGear.Commands.CommandRange;

namespace Sysatro.Dorvoza.PluLib
{
 
    /// <summary>
    /// Command manager whose paste writes values only, so pasting cannot bring formats, validation
    /// or locking into protected cells.
    /// </summary>
    public class PlugInCommandManager: CommandManager
    {
		// must be internal as SpreadsheetGear expects it
		internal PlugInCommandManager(IWorkbookSet workbookSet) : base(workbookSet) { }

        /// <summary>
        /// base version uses clipboard insteady of values
        /// </summary>
        /// <param name="range"></param>
        /// <returns></returns>
        public override Command CreateCommandPaste(IRange range)
        {
            // Values only, no operation, and the two false flags skip blanks handling and
            // transposing.
            return new PasteSpecial(range, PasteType.Values, PasteOperation.None, false, false);
        }

    }
}
