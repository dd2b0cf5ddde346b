/*
 * Declares the COM contract for a PDF viewer: IViewer carries the properties and methods that COM
 * clients call, and IViewerEvents is the dispatch-only interface through which click and
 * ribbon-button events reach them. Neither interface holds code; behaviour comes from whatever
 * class implements them.
 */
namespace WELROFEN.Objects.Pdf
{
    using System;
    using System.Windows.Forms;
    using WELROFEN.Objects.Pdf;
    using DevExpress.LookAndFeel;
    using DevExpress.XtraBars;
    using DevExpress.Pdf;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The Guid fixes this interface's IID. With no InterfaceType attribute, interop exposes it as
    /// dual, so its vtable follows declaration order. Inserting, removing or reordering members
    /// breaks early-bound clients that were built against the current layout.
    /// </summary>
    [Guid("2c14939c-8dc9-44fd-95c2-ae6d251e5e27")]
    public interface IViewer
    {
        /// <summary>
        /// Colours travel as plain ints and the window handle as an int, so COM callers see simple
        /// integer values, not .NET types.
        /// </summary>
        int BackgroundColor { get; set; }
        System.Drawing.Image BackgroundImage { get; set; }
        bool Enabled { get; set; }
        int ForegroundColor { get; set; }
        bool Visible { get; set; }
        int hwnd { get; }

        bool Border { get; set; }
        bool CalledFromAPL { get; set; }
        int CurrentPageNumber { get; set; }
        string DefaultDocumentDirectory { get; set; }
        string DocumentFilePath { get; set; }
        bool EventsFireInAPL { get; set; }
        bool HasSelection { get; }
        string ImagesDll { get; set; }
        bool IsRibbonVisible { get; set; }
        string MessageBoxCaption { get; set; }
        string NavigationPaneVisibility { get; set; }
        string NavigationPaneInitialVisibility { get; set; }
        string[] NavigationPaneVisibilities { get; }
        int PageCount { get; }
        bool ShowPageHeaders { get; set; }
        string SkinStyle { get; set; }
        string[] SkinStyles { get; }
        string Version { get; }
        double ZoomFactor { get; set; }
        string ZoomMode { get; set; }
        string[] ZoomModes { get; }

        void About();
        void ClearSelection();
        void CloseDocument();
        /// <summary>
        /// The three Find methods and the two text getters return object, which reaches COM callers
        /// as a VARIANT.
        /// </summary>
        object FindText(string text, bool caseSensitive, bool wholeWords);
        object FindNextText(string text, bool caseSensitive, bool wholeWords);
        object FindPreviousText(string text, bool caseSensitive, bool wholeWords);
        object GetAllText();
        object GetSelectionContent();
        void HideButton(string page, string pageGroup, string button);
        void HidePageGroup(string page, string pageGroup);
        void LoadDocument(string path);
        /// <summary>
        /// Each coordinate pair takes Y before X, so callers must pass pageNumber, startY, startX,
        /// endY, endX in that order.
        /// </summary>
        void Select(int pageNumber, double startY, double startX, double endY, double endX);
        void ShowButton(string page, string pageGroup, string button);
        void ShowPageGroup(string page, string pageGroup);
        void StartProcess(string name);
        void Refresh();

        /// <summary>
        /// Each ...Doc method returns a string tied to the like-named member. Most members have
        /// one, but CalledFromAPL, Refresh and the members declared before Border do not.
        /// </summary>
        string BorderDoc();
        string CurrentPageNumberDoc();
        string DefaultDocumentDirectoryDoc();
        string DocumentFilePathDoc();
        string EventsFireInAPLDoc();
        string HasSelectionDoc();
        string ImagesDllDoc();
        string IsRibbonVisibleDoc();
        string MessageBoxCaptionDoc();
        string NavigationPaneInitialVisibilityDoc();
        string NavigationPaneVisibilityDoc();
        string NavigationPaneVisibilitiesDoc();
        string PageCountDoc();
        string ShowPageHeadersDoc();
        string SkinStyleDoc();
        string SkinStylesDoc();
        string VersionDoc();
        string ZoomFactorDoc();
        string ZoomModeDoc();
        string ZoomModesDoc();

        string AboutDoc();
        string ClearSelectionDoc();
        string CloseDocumentDoc();
        string FindNextTextDoc();
        string FindPreviousTextDoc();
        string FindTextDoc();
        string GetAllTextDoc();
        string GetSelectionContentDoc();
        string HideButtonDoc();
        string HidePageGroupDoc();
        string LoadDocumentDoc();
        string SelectDoc();
        string ShowButtonDoc();
        string ShowPageGroupDoc();
        string StartProcessDoc();
    }

    /// <summary>
    /// IDispatch-only, so clients bind late and reach each event by its DispId.
    /// </summary>
    [Guid("87ebc688-b139-4a04-a458-5d3b95864f9b")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IViewerEvents
    {
        /// <summary>
        /// DispIds 1 to 3 are the numbers clients dispatch on. Renumbering them silently breaks
        /// existing handlers, while renaming a method does not.
        /// </summary>
        [DispId(1)]
        void Click();

        [DispId(2)]
        void DblClick();

        [DispId(3)]
        void ButtonItemClick(string buttonName);
    }
}
