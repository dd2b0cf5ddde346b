/*
 * Command host contract: it reports enabled and read-only state, and it builds print commands
 * either for one sheet with a PrintWhat choice or for a collection of printables.
 */
using System.Collections.Generic;


using System.Threading.Tasks;

using System.Windows;

using System.Windows.Controls;

using System.Windows.Resources;

using System.Windows.Threading;


using SpreadsheetGear;

using SpreadsheetGear.Commands;

using SpreadsheetGear.Printing;



internal interface ICommandHost

{

    [System.Runtime.CompilerServices.SpecialName]
    bool IsEnabled();

    [System.Runtime.CompilerServices.SpecialName]
    bool IsReadOnly();

    /// <summary>
    /// The preview and showDialog settings are passed on each call, and the result comes back as a
    /// Command object.
    /// </summary>
    Command CreatePrintCommand(ISheet sheet, PrintWhat printWhat, bool preview, bool showDialog);

    Command CreateBatchPrintCommand(ICollection<IPrintable> printables, bool preview, bool showDialog);

    void Refresh();

    void Reset();

    /// <summary>
    /// Values can be read by string key with either the async or the sync method; Assign stores a
    /// value under a key together with a text.
    /// </summary>
    Task<object> LoadValueAsync(string key);

    object ReadValue(string key);

    Task<string> ReadTextAsync();

    void Assign(object value, string key, string text);

}
