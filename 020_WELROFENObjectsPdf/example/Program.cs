namespace WelrofenPdfExample {
    using System;
    using System.Windows.Forms;
    using WELROFEN.Objects.Pdf;

    /// <summary>
    /// Does the APL host's part ('ff'⎕wi...): a form creates the PDF viewer control and calls its IViewer members
    /// on the PDF given (load, page forward and back, search a word, zoom), and reports what each answers.
    /// Usage: WelrofenPdfExample.exe file.pdf word
    /// </summary>
    static class Program {
        [STAThread]
        static int Main(string[] args) {
            var form = new Form { Text = "WELROFEN.Objects.Pdf example", Width = 800, Height = 700 };
            int exitCode = 1;
            form.Shown += (sender, e) => {
                exitCode = Run(form, args[0], args[1]);
                form.Close();
            };
            Application.Run(form);
            return exitCode;
        }

        static int Run(Form form, string path, string word) {
            try {
                var viewer = new Viewer { Dock = DockStyle.Fill, CalledFromAPL = true };
                form.Controls.Add(viewer);
                IViewer pdfv = viewer;
                pdfv.LoadDocument(path);
                Console.WriteLine("PageCount: " + pdfv.PageCount);
                pdfv.CurrentPageNumber = pdfv.CurrentPageNumber + 1;
                Console.WriteLine("forward, CurrentPageNumber: " + pdfv.CurrentPageNumber);
                pdfv.CurrentPageNumber = pdfv.CurrentPageNumber - 1;
                Console.WriteLine("back, CurrentPageNumber: " + pdfv.CurrentPageNumber);
                var hits = (object[,])pdfv.FindText(word, false, true);
                for (int i = 0; i < hits.GetLength(1); i++)
                    Console.WriteLine("FindText: page " + hits[0, i] + " " + string.Join(" ", (string[])hits[1, i]));
                pdfv.ZoomFactor = 150;
                Console.WriteLine("ZoomFactor: " + pdfv.ZoomFactor + ", ZoomMode: " + pdfv.ZoomMode);
                return 0;
            } catch (Exception ex) {
                Console.WriteLine("Error: " + ex.Message);
                return 1;
            }
        }
    }
}
