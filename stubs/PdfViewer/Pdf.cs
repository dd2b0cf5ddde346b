// Stand-in for the PDF types (namespace DevExpress.Pdf) of the commercial WinForms PDF viewer suite that
// WELROFEN.Objects.Pdf wraps; the suite is not served. Only the members that the control calls, written from its calls.
// Positions are in page units (points), with the origin at the page's bottom left corner.
namespace DevExpress.Pdf {
    using System;
    using System.Collections.Generic;

    public enum PdfTextSearchDirection { Forward, Backward }

    public enum PdfTextSearchStatus { Found, NotFound }

    public enum PdfNavigationPaneVisibility { Default, Collapsed, Expanded, Hidden, Visible }

    public enum PdfZoomMode { ActualSize, Custom, FitToVisible, FitToWidth, PageLevel }

    public class PdfTextSearchParameters {
        public bool CaseSensitive { get; set; }
        public bool WholeWords { get; set; }
        public PdfTextSearchDirection Direction { get; set; }
    }

    /// <summary>A hit: its page, its words and one rectangle a word. Words and Rectangles are null when nothing is found.</summary>
    public class PdfTextSearchResults {
        public PdfTextSearchStatus Status { get; internal set; }
        public int PageNumber { get; internal set; }
        public IList<PdfWord> Words { get; internal set; }
        public IList<PdfOrientedRectangle> Rectangles { get; internal set; }
    }

    public class PdfWord {
        public PdfWord(string text) { Text = text; }
        public string Text { get; }
    }

    public class PdfOrientedRectangle {
        public PdfOrientedRectangle(double left, double top, double width, double height) {
            Left = left; Top = top; Width = width; Height = height;
        }
        public double Left { get; }
        public double Top { get; }
        public double Width { get; }
        public double Height { get; }
    }

    public struct PdfPoint {
        public PdfPoint(double x, double y) { X = x; Y = y; }
        public double X { get; }
        public double Y { get; }
    }

    public class PdfDocumentPosition {
        public PdfDocumentPosition(int pageNumber, PdfPoint point) { PageNumber = pageNumber; Point = point; }
        public int PageNumber { get; }
        public PdfPoint Point { get; }
    }

    public class PdfDocumentChangedEventArgs : EventArgs {
        public PdfDocumentChangedEventArgs(string documentFilePath) { DocumentFilePath = documentFilePath; }
        public string DocumentFilePath { get; }
    }

    public class PdfDocumentClosingEventArgs : EventArgs { }

    public class PdfUriOpeningEventArgs : EventArgs {
        public PdfUriOpeningEventArgs(Uri uri) { Uri = uri; }
        public Uri Uri { get; }
        public bool Handled { get; set; }
    }

    public class PdfSelectionContent {
        public PdfSelectionContent(string text) { Text = text; }
        public string Text { get; }
    }
}
