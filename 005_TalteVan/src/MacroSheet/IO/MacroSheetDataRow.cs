/*
 * Holds one row of the macro sheet's variables table as plain settable fields: the row number, the
 * five cell texts from columns A to E, a row classification and a derived component selection
 * string. The reader fills every field from a worksheet row and the writer copies the five cell
 * texts back, so the class itself does no validation or conversion.
 */
using TalteVan.MacroSheet.IO.Reader;
using SpreadsheetGear;

namespace TalteVan.MacroSheet.IO
{
    public class MacroSheetDataRow
    {
        /// <summary>
        /// Worksheet row number as used in A1-style references; being a ushort, it cannot exceed
        /// 65535.
        /// </summary>
        private ushort _rowNumber;
        private string _objectValueType;
        private string _objectValue;
        private string _objectType;
        private string _objectName;
        /// <summary>
        /// Stays Empty, the enum's zero value, until a reader classifies the row.
        /// </summary>
        private ExcelDataRowType _dataRowType;
        private string _objectReadOnlyValue;
        private string _componentSelectionString;

        #region Public Properties

        public ushort RowNumber
        {
            get { return _rowNumber; }
            set { _rowNumber = value; } 
        }

        public string ObjectValueType
        {
            get { return _objectValueType; }
            set { _objectValueType = value; }
        }

        public string ObjectValue
        {
            get { return _objectValue; }
            set { _objectValue = value; }
        }

        public string ObjectType
        {
            get { return _objectType; }
            set { _objectType = value; }
        }

        public string ObjectName
        {
            get { return _objectName; }
            set { _objectName = value; }
        }

        public ExcelDataRowType DataRowType
        {
            get { return _dataRowType; }
            set { _dataRowType = value; }
        }

        public string ObjectReadOnlyValue
        {
            get { return _objectReadOnlyValue; }
            set { _objectReadOnlyValue = value; }
        }

        public string ComponentSelectionString
        {
            get { return _componentSelectionString; }
            set { _componentSelectionString = value; }
        }

        #endregion

        #region Constructor

        public MacroSheetDataRow()
        {}

        /// <summary>
        /// Leaves ObjectReadOnlyValue, ComponentSelectionString and DataRowType at their defaults
        /// (null, null, Empty); value and value type fall back to empty strings when omitted.
        /// </summary>
        public MacroSheetDataRow(
            ushort rowNumber,
            string objectName,
            string objectType,
            string objectValue = "",
            string objectValueType = "")
        {
            RowNumber = rowNumber;
            ObjectName = objectName;
            ObjectType = objectType;
            ObjectValue = objectValue;
            ObjectValueType = objectValueType;
        }

        #endregion

        #region Public Enums

        /// <summary>
        /// As the reader assigns them, Empty means no name and no type, Header means a name without
        /// a type, and Complete means both are present.
        /// </summary>
        public enum ExcelDataRowType
        {
            Empty,
            Header,
            Complete
        }

        #endregion
    }
}
