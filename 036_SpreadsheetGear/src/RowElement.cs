/// <summary>
/// Stores a row and column position for a row element that always reports itself active. It exposes
/// these positions, plus the base row's index, range, filter test and drawing, through IRowSource
/// by forwarding to the same-named members. The nested factory supplies new elements to a UI list.
/// </summary>
internal class RowElement : BaseRow, IRowSource, IRowMarker
{
	private int rowIndex;

	private int columnIndex;

	internal int GetRowIndex()
	{
		return rowIndex;
	}

	internal void SetRowIndex(int value)
	{
		rowIndex = value;
	}

	internal int GetColumnIndex()
	{
		return columnIndex;
	}

	internal void SetColumnIndex(int value)
	{
		columnIndex = value;
	}

	internal override bool IsActive()
	{
		return true;
	}

	int IRowSource.GetIndex()
	{
		return GetIndex();
	}

	int IRowSource.GetRowIndex()
	{
		return GetRowIndex();
	}

	int IRowSource.GetColumnIndex()
	{
		return GetColumnIndex();
	}

	/// <summary>
	/// Goes through GetState, which returns the base row's GetRange result.
	/// </summary>
	CellRange IRowSource.GetRange()
	{
		return GetState();
	}

	internal CellRange GetState()
	{
		return GetRange();
	}

	bool IRowSource.Accepts(RowFilter filter)
	{
		return Accepts(filter);
	}

	void IRowSource.Render(Canvas2 canvas, RowOptions options)
	{
		Render(canvas, options);
	}

	internal class RowFactory : RenderElementNode.UIList<RowElement>
	{
		/// <summary>
		/// New elements start with both stored indices at zero until the setters run.
		/// </summary>
		internal override RenderElementNode CreateUIElement()
		{
			return new RowElement();
		}

		internal RowElement AddItem(RowFilter filter)
		{
			return Add();
		}
	}
}
