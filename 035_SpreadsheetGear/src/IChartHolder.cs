/// <summary>
/// Interface that returns a chart and the print settings that go with it.
/// </summary>
internal interface IChartHolder

{

    [System.Runtime.CompilerServices.SpecialName]
    SpreadsheetGear.Charts.IChart Chart();

    [System.Runtime.CompilerServices.SpecialName]
    PrintSettings Layout();

}
