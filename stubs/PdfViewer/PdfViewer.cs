// Stand-in for the PDF viewer control (namespace DevExpress.XtraPdfViewer) of the commercial WinForms suite that
// WELROFEN.Objects.Pdf wraps; the suite is not served. Only the members that the control calls, written from its calls.
// It hands on to PdfPig to open the document, count and move between pages, and find and select text. Pages are not
// rendered: the control shows, and prints, the words of a page at their places in a plain font.
namespace DevExpress.XtraPdfViewer {
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Printing;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Windows.Forms;
    using DevExpress.Pdf;
    using DevExpress.XtraBars;
    using DevExpress.XtraBars.Ribbon;
    using UglyToad.PdfPig.Content;

    public class PdfViewer : Control {
        const float PixelsPerPoint = 96f / 72f;

        class PdfPage {
            public double Width, Height;
            public Word[] Words;
        }

        readonly List<PdfPage> pages = new List<PdfPage>();
        readonly List<(int Page, Word Word)> selection = new List<(int Page, Word Word)>();
        int currentPage;
        string documentFilePath = "";
        float zoomFactor = 100;

        // where the last hit was; a fresh search starts at the current page
        bool searchFresh = true;
        int searchPage, searchWord;

        public string DocumentCreator { get; set; }
        public string DocumentProducer { get; set; }
        public string DefaultDocumentDirectory { get; set; } = "";
        /// <summary>
        /// The two navigation pane settings are only stored, and no pane is ever shown. The
        /// DevExpress viewer, by contrast, can show a pane of page thumbnails and bookmarks.
        /// </summary>
        public PdfNavigationPaneVisibility NavigationPaneVisibility { get; set; }
        public PdfNavigationPaneVisibility NavigationPaneInitialVisibility { get; set; }
        public PdfZoomMode ZoomMode { get; set; }
        public bool IsDocumentOpened => pages.Count > 0;
        public int PageCount => pages.Count;
        public bool HasSelection => selection.Count > 0;

        public event EventHandler<PdfDocumentChangedEventArgs> DocumentChanged;
        public event EventHandler<PdfDocumentClosingEventArgs> DocumentClosing;
        // links in a page are not followed here, so this is never raised
        public event EventHandler<PdfUriOpeningEventArgs> UriOpening;

        public string DocumentFilePath {
            get { return documentFilePath; }
            set { LoadDocument(value); }
        }

        public int CurrentPageNumber {
            get { return currentPage; }
            set {
                if (pages.Count == 0) return;
                currentPage = Math.Max(1, Math.Min(pages.Count, value));
                searchFresh = true;
                Invalidate();
            }
        }

        /// <summary>In percent; setting it switches to the custom zoom mode.</summary>
        public float ZoomFactor {
            get {
                if (ZoomMode == PdfZoomMode.Custom) return zoomFactor;
                if (ZoomMode == PdfZoomMode.ActualSize || currentPage == 0) return 100;
                PdfPage page = pages[currentPage - 1];
                float width = 100f * ClientSize.Width / (float)(page.Width * PixelsPerPoint);
                float height = 100f * ClientSize.Height / (float)(page.Height * PixelsPerPoint);
                return ZoomMode == PdfZoomMode.FitToWidth ? width : Math.Min(width, height);
            }
            set {
                zoomFactor = value;
                ZoomMode = PdfZoomMode.Custom;
                Invalidate();
            }
        }

        public void LoadDocument(string path) {
            Open(File.ReadAllBytes(path), path);
        }

        public void LoadDocument(Stream stream) {
            var data = new MemoryStream();
            stream.CopyTo(data);
            Open(data.ToArray(), "");
        }

        void Open(byte[] data, string path) {
            var opened = new List<PdfPage>();
            using (var document = UglyToad.PdfPig.PdfDocument.Open(data))
                foreach (Page page in document.GetPages())
                    opened.Add(new PdfPage { Width = page.Width, Height = page.Height, Words = page.GetWords().ToArray() });
            CloseDocument();
            pages.AddRange(opened);
            documentFilePath = path;
            currentPage = 1;
            searchFresh = true;
            DocumentChanged?.Invoke(this, new PdfDocumentChangedEventArgs(path));
            Invalidate();
        }

        public void CloseDocument() {
            if (pages.Count == 0) return;
            DocumentClosing?.Invoke(this, new PdfDocumentClosingEventArgs());
            pages.Clear();
            selection.Clear();
            currentPage = 0;
            documentFilePath = "";
            Invalidate();
        }

        /// <summary>
        /// Finds the next hit after the last one in the given direction, goes to its page and selects it. Past the
        /// document's end it answers NotFound, and the search after that starts again from the other end.
        /// </summary>
        public PdfTextSearchResults FindText(string text, PdfTextSearchParameters parameters) {
            bool forward = parameters.Direction == PdfTextSearchDirection.Forward;
            if (searchFresh) {
                searchPage = Math.Max(1, currentPage);
                searchWord = forward ? -1 : int.MaxValue;
            }
            for (int p = searchPage; p >= 1 && p <= pages.Count; p += forward ? 1 : -1) {
                var hits = Matches(pages[p - 1].Words, text, parameters)
                    .Where(m => p != searchPage || (forward ? m.First > searchWord : m.First < searchWord)).ToList();
                if (hits.Count == 0) continue;
                var hit = forward ? hits.First() : hits.Last();
                Word[] words = pages[p - 1].Words.Skip(hit.First).Take(hit.Last - hit.First + 1).ToArray();
                searchPage = p;
                searchWord = hit.First;
                searchFresh = false;
                currentPage = p;
                selection.Clear();
                foreach (Word word in words) selection.Add((p, word));
                Invalidate();
                return new PdfTextSearchResults {
                    Status = PdfTextSearchStatus.Found,
                    PageNumber = p,
                    Words = words.Select(w => new PdfWord(w.Text)).ToList(),
                    Rectangles = words.Select(w => new PdfOrientedRectangle(w.BoundingBox.Left, w.BoundingBox.Top, w.BoundingBox.Width, w.BoundingBox.Height)).ToList()
                };
            }
            searchFresh = false;
            searchPage = forward ? 1 : pages.Count;
            searchWord = forward ? -1 : int.MaxValue;
            return new PdfTextSearchResults { Status = PdfTextSearchStatus.NotFound };
        }

        /// <summary>The first and last word of each hit in a page, its words read as one line.</summary>
        static IEnumerable<(int First, int Last)> Matches(Word[] words, string text, PdfTextSearchParameters parameters) {
            var line = new StringBuilder();
            var starts = new List<int>();
            foreach (Word word in words) {
                if (line.Length > 0) line.Append(' ');
                starts.Add(line.Length);
                line.Append(word.Text);
            }
            string s = line.ToString();
            StringComparison comparison = parameters.CaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            for (int i = string.IsNullOrEmpty(text) ? -1 : s.IndexOf(text, comparison); i >= 0; i = s.IndexOf(text, i + 1, comparison)) {
                int end = i + text.Length;
                if (parameters.WholeWords && (i > 0 && char.IsLetterOrDigit(s[i - 1]) || end < s.Length && char.IsLetterOrDigit(s[end])))
                    continue;
                yield return (starts.FindLastIndex(start => start <= i), starts.FindLastIndex(start => start < end));
            }
        }

        public void ClearSelection() {
            selection.Clear();
            Invalidate();
        }

        public void SelectAllText() {
            selection.Clear();
            for (int p = 1; p <= pages.Count; p++)
                foreach (Word word in pages[p - 1].Words) selection.Add((p, word));
            Invalidate();
        }

        /// <summary>Selects the words of the page that the rectangle between the two positions touches.</summary>
        public void Select(PdfDocumentPosition start, PdfDocumentPosition end) {
            selection.Clear();
            if (start.PageNumber >= 1 && start.PageNumber <= pages.Count) {
                double left = Math.Min(start.Point.X, end.Point.X), right = Math.Max(start.Point.X, end.Point.X);
                double bottom = Math.Min(start.Point.Y, end.Point.Y), top = Math.Max(start.Point.Y, end.Point.Y);
                foreach (Word word in pages[start.PageNumber - 1].Words) {
                    var box = word.BoundingBox;
                    if (box.Left < right && box.Right > left && box.Bottom < top && box.Top > bottom)
                        selection.Add((start.PageNumber, word));
                }
            }
            Invalidate();
        }

        public PdfSelectionContent GetSelectionContent() {
            var text = new StringBuilder();
            for (int i = 0; i < selection.Count; i++) {
                if (i > 0) text.Append(selection[i].Page != selection[i - 1].Page ? "\r\n" : " ");
                text.Append(selection[i].Word.Text);
            }
            return new PdfSelectionContent(text.ToString());
        }

        public void EnsureVisibility(PdfDocumentPosition position) {
            CurrentPageNumber = position.PageNumber;
        }

        /// <summary>Adds the viewer's page (File, Navigation, Zoom) to the ribbon beside it.</summary>
        public void CreateRibbon() {
            RibbonControl ribbon = Parent?.Controls.OfType<RibbonControl>().FirstOrDefault()
                ?? throw new InvalidOperationException("CreateRibbon needs a RibbonControl beside the viewer.");
            var page = new RibbonPage("PDF Viewer");
            page.Groups.Add(Group("File", Button("Open", Open), Button("Print", Print)));
            // The Find item gets no click handler here, so pressing it does nothing. The
            // DevExpress find item opens the viewer's search panel.
            page.Groups.Add(Group("Navigation", Button("Previous Page", () => CurrentPageNumber--),
                                  Button("Next Page", () => CurrentPageNumber++), new Bars.PdfFindTextBarItem { Caption = "Find" }));
            page.Groups.Add(Group("Zoom", Button("Zoom Out", () => ZoomFactor = Math.Max(10, ZoomFactor - 10)),
                                  Button("Zoom In", () => ZoomFactor += 10)));
            ribbon.Pages.Add(page);
        }

        static RibbonPageGroup Group(string text, params BarItem[] items) {
            var group = new RibbonPageGroup(text);
            foreach (BarItem item in items) group.ItemLinks.Add(item);
            return group;
        }

        static BarButtonItem Button(string caption, Action action) {
            var button = new BarButtonItem { Caption = caption };
            button.ItemClick += (sender, e) => action();
            return button;
        }

        void Open() {
            using (var dialog = new OpenFileDialog { Filter = "PDF files (*.pdf)|*.pdf", InitialDirectory = DefaultDocumentDirectory })
                if (dialog.ShowDialog(this) == DialogResult.OK) LoadDocument(dialog.FileName);
        }

        /// <summary>Prints each page through the print dialog, which can print to a file.</summary>
        void Print() {
            if (pages.Count == 0) return;
            using (var document = new PrintDocument { DocumentName = Path.GetFileName(documentFilePath) })
            using (var dialog = new PrintDialog { Document = document, AllowPrintToFile = true }) {
                if (dialog.ShowDialog(this) != DialogResult.OK) return;
                int next = 1;
                document.PrintPage += (sender, e) => {
                    DrawPage(e.Graphics, next, 100f / 72f);
                    e.HasMorePages = ++next <= pages.Count;
                };
                document.Print();
            }
        }

        protected override void OnPaint(PaintEventArgs e) {
            base.OnPaint(e);
            // Only the current page is drawn, placed at the top left with no scroll bars. The
            // DevExpress viewer instead shows the pages one after another in a scrolling view.
            if (currentPage > 0) DrawPage(e.Graphics, currentPage, ZoomFactor / 100f * PixelsPerPoint);
        }

        void DrawPage(Graphics graphics, int pageNumber, float scale) {
            PdfPage page = pages[pageNumber - 1];
            graphics.FillRectangle(Brushes.White, 0, 0, (float)page.Width * scale, (float)page.Height * scale);
            foreach (Word word in page.Words) {
                var box = word.BoundingBox;
                var place = new RectangleF((float)box.Left * scale, (float)(page.Height - box.Top) * scale, (float)box.Width * scale, (float)box.Height * scale);
                if (selection.Contains((pageNumber, word))) graphics.FillRectangle(Brushes.LightBlue, place);
                using (var font = new Font(FontFamily.GenericSansSerif, Math.Max(1f, place.Height), GraphicsUnit.Pixel))
                    graphics.DrawString(word.Text, font, Brushes.Black, place.Location);
            }
        }
    }
}

namespace DevExpress.XtraPdfViewer.Bars {
    /// <summary>The ribbon's Find button; the control removes it from the ribbon.</summary>
    public class PdfFindTextBarItem : DevExpress.XtraBars.BarButtonItem { }
}
