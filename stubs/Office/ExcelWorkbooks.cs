// Stand-in for the office suite's collection of open workbooks (Excel's Workbooks): opens files.
namespace Office
{
    public class ExcelWorkbooks
    {
        /// <summary>
        /// Reads the file; a missing or unreadable file throws. The other arguments change
        /// nothing here.
        /// </summary>
        public ExcelWorkbook Open(string Filename, object UpdateLinks, object ReadOnly, object Format, object Password, object WriteResPassword, object IgnoreReadOnlyRecommended, object Origin, object Delimiter, object Editable, object Notify, object Converter, object AddToMru)
        {
            return new ExcelWorkbook(Filename);
        }
    }
}
