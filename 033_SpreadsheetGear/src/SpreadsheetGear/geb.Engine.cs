// Moved out of geb.cs: internal declarations of the engine (cell grid, chart host, sheet
// resolver) that name engine types absent from the commit. Left out of the build.
using System;

internal delegate void DataEventHandler(object sender, DataEventArgs e);

internal interface ISheetResolver
{
	CellValue2 Resolve();
}

internal interface IChartHost
{
	SpreadsheetGear.Charts.IChart Chart { get; }
	ChartModel.ChartAreaRef ChartArea { get; }
}

internal interface IGrid
{
	int Count { get; }
	bool IsReadOnly { get; }
	bool IsVisible { get; }
	CellRange GetCell(int row, int column);
	/// <summary>
	/// count is taken together with the start row and column, so the cells being checked run from
	/// (row, column).
	/// </summary>
	bool ContainsValue(SheetRange range, int row, int column, int count);
	/// <summary>
	/// rows and columns set the grid's dimensions. The size must be set before GetCell is called
	/// for coordinates outside the current bounds.
	/// </summary>
	void SetSize(int rows, int columns);
	void Fill(Cell cell, FillOptions options, int row, int column);
	void Draw(Graphics2 graphics);
	/// <summary>
	/// position is passed by ref so the caller gets back where rendering stopped. The int return
	/// value goes with it for the caller to act on.
	/// </summary>
	int Render(Graphics2 graphics, Value2[] values, int start, int count, ref int position, int row, int column);
}

internal interface IGridWithSelection : IGrid
{
	int Rows { get; }
	int Columns { get; }
	int Depth { get; }
	CellRange Selection();
	bool Includes(SheetRange range);
	void Apply(Cell cell, FillOptions options);
}

