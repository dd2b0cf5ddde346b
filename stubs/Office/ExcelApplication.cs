// Stand-in for the office suite's spreadsheet program (Excel), which EvaluadorNet starts by its
// CLSID. Not the program: it keeps its settings in memory, opens workbooks and shows no window.
namespace Office
{
    public class ExcelApplication
    {
        /// <summary>
        /// Starts a new instance, reached through LateBinding as a COM object would be.
        /// </summary>
        public static object Start()
        {
            return new LateBinding(new ExcelApplication()).GetTransparentProxy();
        }

        public ExcelWorkbooks Workbooks { get; } = new ExcelWorkbooks();
        public string Caption { get; set; }
        public string DefaultFilePath { get; set; }
        public bool UserControl { get; set; }
        public bool Visible { get; set; }
    }
}
