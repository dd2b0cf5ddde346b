namespace WELROFEN.Objects.Pdf {
    partial class Viewer {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.pdfViewer = new DevExpress.XtraPdfViewer.PdfViewer();

            // ribbonControl
            this.ribbonControl = new DevExpress.XtraBars.Ribbon.RibbonControl();
            this.ribbonGallerySkins = new DevExpress.XtraBars.RibbonGalleryBarItem();

            ((System.ComponentModel.ISupportInitialize)(this.ribbonControl)).BeginInit();
            this.SuspendLayout();
            // 
            // pdfViewer
            // 
            this.pdfViewer.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.pdfViewer.Location = new System.Drawing.Point(0, 28);
            this.pdfViewer.Name = "pdfViewer";
            this.pdfViewer.Size = new System.Drawing.Size(789, 616);
            this.pdfViewer.TabIndex = 0;
            // 
            // ribbonControl
            // 
            this.ribbonControl.ExpandCollapseItem.Id = 0;
            this.ribbonControl.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.ribbonControl.ExpandCollapseItem,             
            this.ribbonGallerySkins});
            this.ribbonControl.Location = new System.Drawing.Point(0, 0);
            this.ribbonControl.MaxItemId = 2;
            this.ribbonControl.Name = "ribbonControl";
            this.ribbonControl.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonControlStyle.Office2010;
            this.ribbonControl.ShowApplicationButton = DevExpress.Utils.DefaultBoolean.False;
            this.ribbonControl.Size = new System.Drawing.Size(789, 22);
            this.ribbonControl.ToolbarLocation = DevExpress.XtraBars.Ribbon.RibbonQuickAccessToolbarLocation.Hidden;
            this.ribbonControl.Paint += new System.Windows.Forms.PaintEventHandler(this.OnRibbonControlPaint);
            // 
            // ribbonGallerySkins
            // 
            this.ribbonGallerySkins.Caption = "Skins";
            this.ribbonGallerySkins.Id = 1;
            this.ribbonGallerySkins.Name = "ribbonGallerySkins";
            // 
            // Viewer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;

            this.Controls.Add(this.ribbonControl);
            this.Controls.Add(this.pdfViewer);
            this.Name = "Viewer";
            this.Size = new System.Drawing.Size(789, 644);
            ((System.ComponentModel.ISupportInitialize)(this.ribbonControl)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        #region help

        public string BorderDoc() {
            return "The Border property lets you indicate if the pdf viewer control should have a border or not\r\n\r\nSyntax:    border←'ff.pdfv'⎕wi'*xBorder'\r\n           'ff.pdfv'⎕wi'*xBorder'border\r\n\r\nborder:    boolean scalar (1=has a border, 0=has no border)\r\n\r\nExample:\r\n      'ff'⎕wi'*.pdfv.LoadDocument' 'http://cancercenters.cancer.gov/documents/CCSGDataGuide508C.pdf'\r\n      'ff'⎕wi'*.pdfv.Border'\r\n0\r\n      'ff'⎕wi'*.pdfv.Border'1\r\n".ConvertAPLChars();
        }

        public string CurrentPageNumberDoc() {
            return "The CurrentPageNumber property lets you get or set the current page number\r\n\r\nSyntax:    pageNo←'ff.pdfv'⎕wi'*xCurrentPageNumber'\r\n           'ff.pdfv'⎕wi'*xCurrentPageNumber'pageNo\r\n\r\npageNo:    a valid existing page number for the currently loaded pdf document\r\n\r\nNote:      if you set the CurrentPageNumber, the document automatically scrolls to that page\r\n\r\nExample:\r\n      'ff'⎕wi'*.pdfv.LoadDocument' 'http://cancercenters.cancer.gov/documents/CCSGDataGuide508C.pdf'\r\n      'ff'⎕wi'*.pdfv.ZoomMode' 'pagelevel'\r\n      'ff'⎕wi'*.pdfv.CurrentPageNumber'\r\n1\r\n      'ff'⎕wi'*.pdfv.CurrentPageNumber'10\r\n".ConvertAPLChars();
        }

        public string DefaultDocumentDirectoryDoc() {
            return "The DefaultDocumentDirectory property lets you get or set the default document directory\r\n\r\nSyntax:    folder←'ff.pdfv'⎕wi'*xDefaultDocumentDirectory'\r\n           'ff.pdfv'⎕wi'*xDefaultDocumentDirectory'folder\r\n\r\nfolder:    the default document directory\r\n\r\nNote:      by default this property returns an empty vector\r\n           Once you have set the DefaultDocumentDirectory, the Open ribbon button starts\r\n           in this directory\r\n\r\nExample:\r\n      'ff'⎕wi'*.pdfv.LoadDocument' 'http://cancercenters.cancer.gov/documents/CCSGDataGuide508C.pdf'\r\n      'ff'⎕wi'*.pdfv.DefaultDocumentDirectory'\r\n\r\n      'ff'⎕wi'*.pdfv.DefaultDocumentDirectory' 'c:\\aplwin16.0'\r\n      'ff'⎕wi'*.pdfv.DefaultDocumentDirectory'\r\nc:\\aplwin16.0\r\n".ConvertAPLChars();
        }

        public string DocumentFilePathDoc() {
            return "The DocumentFilePath property lets you get or set the full path name of the loaded pdf document\r\n\r\nSyntax:    fileName←'ff.pdfv'⎕wi'*xDocumentFilePath'\r\n           'ff.pdfv'⎕wi'*xDocumentFilePath'fileName\r\n\r\nfileName:  the full path name of the loaded document\r\n\r\nNotes:      \r\n1.         URLs are not supported\r\n2.         Setting this property results in loading the specified document in the control\r\n\r\nExample:\r\n      'ff'⎕wi'*.pdfv.LoadDocument' 'http://cancercenters.cancer.gov/documents/CCSGDataGuide508C.pdf'\r\n      'ff'⎕wi'*.pdfv.DocumentFilePath'\r\n\r\n      'ff'⎕wi'*.pdfv.DocumentFilePath' 'c:\\aplwin16.0\\readme.pdf'\r\n      'ff'⎕wi'*.pdfv.DocumentFilePath'\r\nc:\\aplwin16.0\\readme.pdf\r\n\r\nSee Also:\r\n      LoadDocument\r\n".ConvertAPLChars();
        }

        public string EventsFireInAPLDoc() {
            return "The EventsFireInAPL property lets you get or set whether events should fire in the C# control or in APL\r\n\r\nSyntax:     fireInAPL←'ff.pdfv'⎕wi'*xEventsFireInAPL'\r\n            'ff.pdfv'⎕wi'*xEventsFireInAPL'fireInAPL\r\n\r\nfireInAPL:  boolean scalar (1=events fire in APL, 0=events fire in C#)\r\n\r\nNotes:      \r\n1.          If you set this property to 1, clicking the ribbon buttons will not have any effect\r\n            except firing an event in APL\r\n2.          This property only affects the buttons in the Links ribbon group\r\n\r\nExample:\r\n      'ff'⎕wi'*.pdfv.LoadDocument' 'http://cancercenters.cancer.gov/documents/CCSGDataGuide508C.pdf'\r\n      'ff'⎕wi'*.pdfv.EventsFireInAPL'\r\n0\r\n\r\n      'ff'⎕wi'*pdfv.onXButtonItemClick' 'ExtractTable'\r\n\r\n      ⍝ Now click on the Extract Table ribbon button: the selected table will be extracted and loaded in Excel\r\n\r\n      'ff'⎕wi'*.pdfv.EventsFireInAPL'1\r\n\r\n      ⍝ Now click on theExtract Table ribbon button: the following text will display in the APL Session:\r\n      ⍝ \r\n      ⍝ PDF Viewer_Links_Extract Table\r\n      ⍝ \r\n      ⍝ You could define an event handler that would retrieve the selected table as follows:\r\n\r\n      'ff'⎕wi'*pdfv.onXButtonItemClick' 'ExtractTable'\r\n\r\n    ∇ r←ExtractTable\r\n[1]   r←0 0⍴''\r\n[2]   :select↑⎕warg\r\n[3]   :case'PDF Viewer_Links_Extract Table'\r\n[4]       r←⎕wi'*XExtractTable'(⎕wi'*xCurrentPageNumber')\r\n[5]   :endselect\r\n    ∇\r\n\r\n".ConvertAPLChars();
        }

        public string HasSelectionDoc() {
            return "The readonly HasSelection property indicates ifthere currently is any text selected in the pdf document\r\n\r\nSyntax:    hasSelection←'ff.pdfv'⎕wi'*xHasSelection'\r\n\r\nhasSelection:    boolean scalar (1=there is some text selected, 0=there is no text selected)\r\n\r\nExample:\r\n      'ff'⎕wi'*.pdfv.LoadDocument' 'http://cancercenters.cancer.gov/documents/CCSGDataGuide508C.pdf'\r\n      'ff'⎕wi'*.pdfv.HasSelection'\r\n0\r\n      'ff'⎕wi'*.pdfv.FindNextText' 'Cancer'1 1\r\n      'ff'⎕wi'*.pdfv.HasSelection'\r\n1\r\n".ConvertAPLChars();
        }

        public string ImagesDllDoc() {
            return "The ImagesDll property lets you get or set the full path name of the images DLL that the PDF contorl should use\r\n\r\nSyntax:       imagesDll←'ff.pdfv'⎕wi'*xImagesDll'\r\n              'ff.pdfv'⎕wi'*xImagesDll'imagesDll\r\n\r\nimagesDll:    the full path name of the images DLL that the PDF contorl should use\r\n\r\nExample:\r\n      'ff'⎕wi'*.pdfv.LoadDocument' 'http://cancercenters.cancer.gov/documents/CCSGDataGuide508C.pdf'\r\n      'ff'⎕wi'*.pdfv.ImagesDll'\r\nLC.Objects.RibbonDX.Images.dll\r\n".ConvertAPLChars();
        }

        public string IsRibbonVisibleDoc() {
            return "The IsRibbonVisible property lets you get or set whether the ribbon should be visible or not\r\n\r\nSyntax:     visible←'ff.pdfv'⎕wi'*xIsRibbonVisible'\r\n            'ff.pdfv'⎕wi'*xIsRibbonVisible'visible\r\n\r\nvisible:    boolean scalar (1=the ribbon is made visible, 0 the ribbon is made invisible)\r\n\r\nExample:\r\n      'ff'⎕wi'*.pdfv.IsRibbonVisible'\r\n1\r\n      'ff'⎕wi'*.pdfv.IsRibbonVisible'0\r\n      'ff'⎕wi'*.pdfv.IsRibbonVisible'\r\n0\r\n".ConvertAPLChars();
        }

        public string MessageBoxCaptionDoc() {
            return "The MessageBoxCaption property lets you get or set the message to display in MessageBoxes\r\ntitle bars\r\n\r\nSyntax:     caption←'ff.pdfv'⎕wi'*xMessageBoxCaption'\r\n            'ff.pdfv'⎕wi'*xMessageBoxCaption'caption\r\n\r\ncaption:    the text to display in the title bar of MessageBoxes displayed by the control\r\n\r\nExample:\r\n      'ff'⎕wi'*.pdfv.MessageBoxCaption'\r\nLC.Objects.Pdf v1.2.0.0\r\n      'ff'⎕wi'*.pdfv.MessageBoxCaption' 'MyApp vX.X Error'\r\n      'ff'⎕wi'*.pdfv.MessageBoxCaption'\r\nMyApp vX.X Error\r\n".ConvertAPLChars();
        }

        public string NavigationPaneInitialVisibilityDoc() {
            return "The NavigationPaneInitialVisibility property lets you get or set whether the navigation pane \r\nis visible or not when the control first gets displayed\r\n\r\nSyntax:       visibility←'ff.pdfv'⎕wi'*xNavigationPaneInitialVisibility'\r\n              'ff.pdfv'⎕wi'*xNavigationPaneInitialVisibility'visibility\r\n\r\nvisibility:   one of the following values (not case sensitive)\r\n              Collapsed \r\n              Expanded \r\n              Hidden \r\n              Visible \r\n              Default\r\n\r\nExample:\r\n      'ff'⎕wi'*.pdfv.NavigationPaneInitialVisibility'\r\nHidden\r\n      'ff'⎕wi'*.pdfv.NavigationPaneInitialVisibility' 'expanded'\r\n      'ff'⎕wi'*.pdfv.NavigationPaneInitialVisibility'\r\nExpanded\r\n\r\nSee Also:\r\n    NavigationPaneInitialVisibility\r\n    NavigationPaneVisibility\r\n".ConvertAPLChars();
        }

        public string NavigationPaneVisibilityDoc() {
            return "The NavigationPaneVisibility property lets you get or set the visibility of the control\r\nnavigation pane\r\n\r\nSyntax:       visibility←'ff.pdfv'⎕wi'*xNavigationPaneVisibility'\r\n              'ff.pdfv'⎕wi'*xNavigationPaneVisibility'visibility\r\n\r\nvisibility:   one of the following values (not case sensitive)\r\n              Collapsed \r\n              Expanded \r\n              Hidden \r\n              Visible \r\n              Default\r\n\r\nExample:\r\n      'ff'⎕wi'*.pdfv.NavigationPaneVisibility'\r\nHidden\r\n      'ff'⎕wi'*.pdfv.NavigationPaneVisibility' 'expanded'\r\n      'ff'⎕wi'*.pdfv.NavigationPaneVisibility'\r\nExpanded\r\n\r\nSee Also:\r\n    NavigationPaneInitialVisibility\r\n    NavigationPaneVisibilities\r\n".ConvertAPLChars();
        }

        public string NavigationPaneVisibilitiesDoc() {
            return "The readonly NavigationPaneVisibilities property returns the possible value to use when setting\r\nthe NavigationPaneInitialVisibility or NavigationPaneInitialVisibility\r\n\r\nSyntax:         visibilities←'ff.pdfv'⎕wi'*xNavigationPaneVisibilities'\r\n\r\nvisibilities:   a nested vector of strings (Collapsed Expanded Hidden Visible Default)\r\n\r\nExample:\r\n      'ff'⎕wi'*.pdfv.NavigationPaneVisibilities'\r\nCollapsed Expanded Hidden Visible Default\r\n\r\nSee Also:\r\n    NavigationPaneInitialVisibility\r\n    NavigationPaneVisibility\r\n".ConvertAPLChars();
        }

        public string PageCountDoc() {
            return "The readonly PageCount property returns the total number of pages in the pdf document\r\n\r\nSyntax:      pageCount←'ff.pdfv'⎕wi'*xPageCount'\r\n\r\npageCount:   the total number of pages in the loaded pdf document\r\n\r\nExample:\r\n      'ff'⎕wi'*.pdfv.PageCount'\r\n31\r\n".ConvertAPLChars();
        }

        public string ShowPageHeadersDoc() {
            return "The ShowPageHeaders property lets you get or set whether the ribbon page titles should be \r\nvisible or not\r\n\r\nSyntax:     visible←'ff.pdfv'⎕wi'*xShowPageHeaders'\r\n            'ff.pdfv'⎕wi'*xShowPageHeaders'visible\r\n\r\nvisible:    boolean scalar (1=the ribbon page headers are made visible, \r\n            0= the ribbon are made invisible)\r\n\r\nNote:       the ribbon page headers are made invisible by default (to spare vertical space)\r\n\r\nExample:\r\n      'ff'⎕wi'*.pdfv.ShowPageHeaders'\r\n0\r\n      'ff'⎕wi'*.pdfv.ShowPageHeaders'0\r\n      'ff'⎕wi'*.pdfv.ShowPageHeaders'\r\n0\r\n".ConvertAPLChars();
        }

        public string SkinStyleDoc() {
            return "The SkinStyle property lets you get or set the PDF Viewer control skin style\r\n\r\nSyntax:     skinStyle←'ff.pdfv'⎕wi'*xSkinStyle'\r\n            'ff.pdfv'⎕wi'*xSkinStyle'skinStyle\r\n\r\nskinStyle:  one of:\r\n            DevExpress Style\r\n            DevExpress Dark Style\r\n            Office 2016 Colorful\r\n            Office 2016 Dark\r\n            Office 2016 Black\r\n            Office 2013 White\r\n            Office 2013 Dark Gray\r\n            Office 2013 Light Gray\r\n            Office 2010 Blue\r\n            Office 2010 Black\r\n            Office 2010 Silver\r\n            Visual Studio 2013 Blue\r\n            Visual Studio 2013 Dark\r\n            Visual Studio 2013 Light\r\n            Seven Classic\r\n            Visual Studio 2010\r\n\r\nNote:       the default skin style is Visual Studio 2013 Light\r\n\r\nExample:\r\n      'ff'⎕wi'*.pdfv.SkinStyle'\r\nVisual Studio 2013 Light\r\n      'ff'⎕wi'*.pdfv.SkinStyle' 'Visual Studio 2013 Dark'\r\n      'ff'⎕wi'*.pdfv.SkinStyle'\r\nVisual Studio 2013 Dark\r\n\r\nSee Also:\r\n    SkinStyles\r\n".ConvertAPLChars();
        }

        public string SkinStylesDoc() {
            return "The readonly SkinStyles property returns the possible values to use when setting the\r\nSkinStyle property\r\n\r\nSyntax:      skinStyles←'ff.pdfv'⎕wi'*xSkinStyles'\r\n\r\nskinStyles:  a nested vector containing the possible SkinStyle values\r\n\r\nExample:\r\n      ⊃'ff'⎕wi'*.pdfv.SkinStyles'\r\nDevExpress Style\r\nDevExpress Dark Style\r\nOffice 2016 Colorful\r\nOffice 2016 Dark\r\nOffice 2016 Black\r\nOffice 2013 White\r\nOffice 2013 Dark Gray\r\nOffice 2013 Light Gray\r\nOffice 2010 Blue\r\nOffice 2010 Black\r\nOffice 2010 Silver\r\nVisual Studio 2013 Blue\r\nVisual Studio 2013 Dark\r\nVisual Studio 2013 Light\r\nSeven Classic\r\nVisual Studio 2010\r\n\r\nSee Also:\r\n    SkinStyle\r\n".ConvertAPLChars();
        }

        public string VersionDoc() {
            return "The readonly Version property returns the WELROFEN.Objects.Pdf DLL version number\r\n\r\nSyntax:      version←'ff.pdfv'⎕wi'*xVersion'\r\n\r\nversion:     the WELROFEN.Objects.Pdf.dll version number as a string\r\n\r\nNote:  be sure to use the x prefix to get the full version number\r\n\r\nExample:\r\n      'ff'⎕wi'*.pdfv.Version'\r\n1.2\r\n      'ff'⎕wi'*.pdfv.xVersion'\r\n1.2.0.0\r\n".ConvertAPLChars();
        }

        public string ZoomFactorDoc() {
            return "The ZoomFactor property lets you get or set the PDF Viewer zoom factor\r\n\r\nSyntax:     factor←'ff.pdfv'⎕wi'*xZoomFactor'\r\n            'ff.pdfv'⎕wi'*xZoomFactor'factor\r\n\r\nfactor:     the zooming factor (floating point number)\r\n\r\nNotes:       \r\n1.          the default zooming factor is 100\r\n2.          valid values are in the 10 to 500 range\r\n\r\nExample:\r\n      'ff'⎕wi'*.pdfv.LoadDocument' 'http://cancercenters.cancer.gov/documents/CCSGDataGuide508C.pdf'\r\n      'ff'⎕wi'*.pdfv.ZoomFactor'\r\n100\r\n      'ff'⎕wi'*.pdfv.ZoomFactor'50 \r\n      'ff'⎕wi'*.pdfv.ZoomFactor'\r\n50\r\n\r\nSee Also:\r\n    ZoomMode\r\n    ZoomModes\r\n".ConvertAPLChars();
        }

        public string ZoomModeDoc() {
            return "The ZoomMode property lets you get or set the PDF Viewer zoom mode\r\n\r\nSyntax:     mode←'ff.pdfv'⎕wi'*xZoomMode'\r\n            'ff.pdfv'⎕wi'*xZoomMode'mode\r\n\r\nmode:       (string) the zooming mode which must be one of:\r\n            ActualSize\r\n            Custom\r\n            FitToVisible\r\n            FitToWidth\r\n            PageLevel\r\n\r\nNotes:       \r\n1.          this property is case insensitive\r\n2.          setting the ZoomFactor property automatically changes the ZoomMode to 'Custom'\r\n3.          the default ZoomMode is:  'ActualSize'\r\n4.          the PageLevel zoom mode means that the control displays entire pages\r\n\r\nExample:\r\n      'ff'⎕wi'*.pdfv.LoadDocument' 'http://cancercenters.cancer.gov/documents/CCSGDataGuide508C.pdf'\r\n      'ff'⎕wi'*.pdfv.ZoomMode'\r\nActualSize\r\n      'ff'⎕wi'*.pdfv.ZoomMode' 'pagelevel'\r\n      'ff'⎕wi'*.pdfv.ZoomMode'\r\nPageLevel\r\n      'ff'⎕wi'*.pdfv.ZoomFactor'50 \r\n      'ff'⎕wi'*.pdfv.ZoomMode'\r\nCustom\r\n\r\nSee Also:\r\n    ZoomFactor\r\n    ZoomModes\r\n".ConvertAPLChars();
        }

        public string ZoomModesDoc() {
            return "The readonly ZoomModes property lets you get or set the PDF Viewer zoom mode\r\n\r\nSyntax:     modes←'ff.pdfv'⎕wi'*xZoomModes'\r\n\r\nmodes:      (string[]) returns a nested vector of possible values to use when setting the\r\n            ZoomMode property\r\n\r\nExample:\r\n      'ff'⎕wi'*.pdfv.LoadDocument' 'http://cancercenters.cancer.gov/documents/CCSGDataGuide508C.pdf'\r\n      ⊃'pdfv'⎕wi'*zoommodes'\r\nActualSize\r\nCustom\r\nFtToVisible\r\nFitToWidth\r\nPageLevel\r\n\r\nSee Also:\r\n    ZoomFactor\r\n    ZoomMode\r\n".ConvertAPLChars();
        }



        public string AboutDoc() {
            return "The About method displays an About... MessageBox informing about\r\nthe WELROFEN.Objects.Pdf.dll product, copyright, version number, remaining\r\ndays in trial, etc.\r\n\r\nSyntax:    'ff.pdfv'⎕wi'*XAbout'\r\n\r\nExample:\r\n      'ff'⎕wi'*.pdfv.About'\r\n".ConvertAPLChars();
        }

        public string ClearSelectionDoc() {
            return "The ClearSelection method clears the current selection, making no document content\r\nbeing selected \r\n\r\nSyntax:    'ff.pdfv'⎕wi'*XClearSelection'\r\n\r\nExample:\r\n      'ff'⎕wi'*.pdfv.LoadDocument' 'http://cancercenters.cancer.gov/documents/CCSGDataGuide508C.pdf'\r\n      'ff'⎕wi'*.pdfv.FindNextText' 'Cancer'1 1\r\n      'ff'⎕wi'*.pdfv.XClearSelection'\r\n".ConvertAPLChars();
        }

        public string CloseDocumentDoc() {
            return "The CloseDocument method closes the current document \r\n\r\nSyntax:    'ff.pdfv'⎕wi'*XCloseDocument'\r\n\r\nExample:\r\n      'ff'⎕wi'*.pdfv.LoadDocument' 'http://cancercenters.cancer.gov/documents/CCSGDataGuide508C.pdf'\r\n      'ff'⎕wi'*.pdfv.XCloseDocument'\r\n".ConvertAPLChars();
        }

        public string ExtractTableDoc() {
            return "The ExtractTable method attempts to extract the tables from the specified\r\ndocument page\r\n\r\nSyntax:    table←'ff.pdfv'⎕wi'*XExtractTable'pageNumber\r\n\r\npageNumber:  (int) a valid page number in the loaded pdf document\r\ntable:       a nested matrix containing the extracted table\r\n\r\nNote: in this version, only the first table in the specified page is extracted\r\n\r\nExample:\r\n      'ff'⎕wi'*.pdfv.LoadDocument' 'http://cancercenters.cancer.gov/documents/CCSGDataGuide508C.pdf'\r\n      'ff'⎕wi'*.pdfv.XExtractTable' 2\r\n".ConvertAPLChars();
        }

        public string FindNextTextDoc() {
            return "The FindNextText method finds the next occurrence of the specified text and\r\nreturns information about the hit\r\n\r\nSyntax:    result←'ff.pdfv'⎕wi'*XFindNextText'text caseSensitive wholeWordsOnly\r\n\r\ntext:            (string) the text to be searched\r\ncaseSensitive:   (bool) a boolean scalar indicating if the search should be case sensitive (1) or not (0)\r\nwholeWordsOnly:  (bool) a boolean indicating if whole words only (1) or not (0) should be found\r\n\r\nresult:          a 3-column nested matrix representing a hit:\r\n                 [;1]= the page number \r\n                 [;2]= the found text(s)\r\n                 [;3]= a 4-column matrix of the hit rectangles (top, left, bottom, right) of the selected found text in page units\r\n\r\nNote: if the FindNextText method finds no text, the result is a 0x3 nested matrix\r\nNote: there maybe more than one hit for a searched text if the found text spans more than one line\r\nNote: when there is a hit, the document is automatically scrolled to the hit and the hit gets selected\r\n\r\nExample:\r\n      'ff'⎕wi'*.pdfv.LoadDocument' 'http://cancercenters.cancer.gov/documents/CCSGDataGuide508C.pdf'\r\n      'ff'⎕wi'*.pdfv.FindNextText' 'Cancer' 1 1\r\n 1  Cancer     690.31 194.88 722.3 269.5\r\n      'ff'⎕wi'*.pdfv.FindNextText' 'Cancer' 1 1\r\n 1  Cancer     620.17 297.45 638.62 337.15\r\n      'ff'⎕wi'*.pdfv.FindNextText' 'Cancer' 1 1\r\n 1  Cancer     604.09 294.58 622.54 334.18\r\n      'ff'⎕wi'*.pdfv.FindNextText' 'Cancer' 1 1\r\n 1  Cancer     368.56 118.56 384.32 152.55\r\n      'ff'⎕wi'*.pdfv.FindNextText' 'Cancer' 1 1\r\n 2  Cancer     411.4 498.84 427.16 532.83\r\n      'ff'⎕wi'*.pdfv.FindNextText' 'Cancer' 1 1\r\n 2  Cancer     287.2 268.68 302.96 302.55\r\n".ConvertAPLChars();
        }

        public string FindPreviousTextDoc() {
            return "The FindPreviousText method finds the next occurrence of the specified text and\r\nreturns information about the hit\r\n\r\nSyntax:    result←'ff.pdfv'⎕wi'*XFindPreviousText'text caseSensitive wholeWordsOnly\r\n\r\ntext:            (string) the text to be searched\r\ncaseSensitive:   (bool) a boolean scalar indicating if the search should be case sensitive (1) or not (0)\r\nwholeWordsOnly:  (bool) a boolean indicating if whole words only (1) or not (0) should be found\r\n\r\nresult:          a 3-column nested matrix representing a hit:\r\n                 [;1]= the page number \r\n                 [;2]= the found text\r\n                 [;3]= a 4-column matrix of the hit rectangles (top, left, bottom, right) of the selected found text in page units\r\n\r\nNote: if the FindPreviousText method finds no text, the result is a 0x3 nested matrix\r\nNote: there maybe more than one hit for a searched text if the found text spans more than one line\r\nNote: when there is a hit, the document is automatically scrolled to the hit and the hit gets selected\r\n\r\nExample:\r\n      'ff'⎕wi'*.pdfv.LoadDocument' 'http://cancercenters.cancer.gov/documents/CCSGDataGuide508C.pdf'\r\n      'ff'⎕wi'*.pdfv.FindPreviousText' 'Cancer' 1 1\r\n 30  Cancer     276.9 85.44 289.99 113.61\r\n      'ff'⎕wi'*.pdfv.FindPreviousText' 'Cancer' 1 1\r\n 30  Cancer     469 269.88 484.99 307.24\r\n      'ff'⎕wi'*.pdfv.FindPreviousText' 'Cancer' 1 1\r\n 30  Cancer     677.92 153.84 693.68 187.83\r\n      'ff'⎕wi'*.pdfv.FindPreviousText' 'Cancer' 1 1\r\n 28  Cancer     326.4 615.24 337.22 640.55\r\n      'ff'⎕wi'*.pdfv.FindPreviousText' 'Cancer' 1 1\r\n 28  Cancer     529.56 627.6 540.38 652.91\r\n".ConvertAPLChars();
        }

        public string FindTextDoc() {
            return "The FindText method finds all occurrences of the specified text and\r\nreturns information about the hits\r\n\r\nSyntax:    result←'ff.pdfv'⎕wi'*XFindText'text caseSensitive wholeWordsOnly\r\n\r\ntext:            (string) the text to be searched\r\ncaseSensitive:   (bool) a boolean scalar indicating if the search should be case sensitive (1) or not (0)\r\nwholeWordsOnly:  (bool) a boolean indicating if whole words only (1) or not (0) should be found\r\n\r\nresult:          a 3-column nested matrix representing found hits:\r\n                 [;1]= the page number \r\n                 [;2]= the found text\r\n                 [;3]= a 4-column matrix of the hit rectangles (top, left, bottom, right) of the selected found text in page units\r\n\r\nNote: if the FindText method finds no text, the result is a 0x3 nested matrix\r\n\r\nExample:\r\n      'ff'⎕wi'*.pdfv.LoadDocument' 'http://cancercenters.cancer.gov/documents/CCSGDataGuide508C.pdf'\r\n      ,¨'ff'⎕wi'*.pdfv.XFindText' 'cancer' 1 1\r\n  1   cancer.   533.92 336.72 549.91 373.68\r\n  1   cancer-   423.76 242.16 439.52 277.48\r\n  2   cancer.   650.32 236.16 666.08 270.48\r\n  2   cancer.   595.12 168.84 610.88 203.16\r\n  6   cancer-   677.92 224.16 693.68 259.48\r\n  6   cancer-   607.96 280.56 623.72 315.88\r\n  ...\r\n      ⍴'ff'⎕wi'*.pdfv.XFindText' 'cancer' 1 1\r\n32 3\r\n      ⍴¨'ff'⎕wi'*.pdfv.XFindText' 'cancer' 1 1\r\n   1  1 4 \r\n   1  1 4\r\n   1  1 4\r\n   1  1 4\r\n   1  1 4\r\n   ...\r\n".ConvertAPLChars();
        }

        public string GetAllTextDoc() {
            return "The GetAllText method retrieves all the text contained in the currently loaded\r\npdf document\r\n\r\nSyntax:    result←'ff.pdfv'⎕wi'*XGetAllText'\r\n\r\nresult:  (string) the whole text contained in the currently loaded pdf document\r\n\r\nExample:\r\n     'ff'⎕wi'*.pdfv.LoadDocument' 'http://www.pdf995.com/samples/pdf.pdf'\r\n     ⎕tclf~⍨'ff'⎕wi'*.pdfv.GetAllText'\r\nThe pdf995 suite of products - Pdf995, PdfEdit995, and Signature995 - is a complete solution for your document publishing needs. It\r\nprovides ease of use, flexibility in format, and industry-standard security- and all at no cost to you.\r\nPdf995 makes it easy and affordable to create professional-quality documents in the popular PDF file format. Its easy-to-use interface\r\n...\r\n".ConvertAPLChars();
        }

        public string GetSelectionContentDoc() {
            return "The GetSelectionContent method retrieves all the text contained in the currently loaded\r\npdf document\r\n\r\nSyntax:    result←'ff.pdfv'⎕wi'*XGetSelectionContent'\r\n\r\nresult:  (string) the currently selected text in the pdf document \r\n         or '' if there is no selected text in the document\r\n\r\nExample:\r\n     'ff'⎕wi'*.pdfv.LoadDocument' 'http://www.pdf995.com/samples/pdf.pdf'\r\n     'ff'⎕wi'*.pdfv.GetSelectionContent'\r\n     ⍴'ff'⎕wi'*.pdfv.GetSelectionContent'\r\n0\r\n      'ff'⎕wi'*.pdfv.FindNextText' 'pdf995'0 0\r\n 1  pdf995     639.43 54 650.58 81.55\r\n      'ff'⎕wi'*.pdfv.FindNextText' 'pdf995'0 0\r\n 1  Pdf995,     639.43 158.04 650.58 189.22\r\n     'ff'⎕wi'*.pdfv.GetSelectionContent'\r\nPdf995,\r\n".ConvertAPLChars();
        }

        public string HideButtonDoc() {
            return "The HideButton method allows you to hide the specified ribbon button\r\n\r\nSyntax:    'ff.pdfv'⎕wi'*XHideButton' pageName pageGroupName buttonName\r\n\r\npageName:       always 'PDF Viewer' or ''\r\npageGroupName:  the name of the page group containing the button\r\nbuttonName:     the name of the button\r\n\r\nExample:\r\n     'ff'⎕wi'*.pdfv.HideButton' 'PDF Viewer' 'File' 'Print'\r\n     'ff'⎕wi'*.pdfv.HideButton' '' 'File' 'Save As'\r\n".ConvertAPLChars();
        }

        public string HidePageGroupDoc() {
            return "The HidePageGroup method allows you to hide the specified irbbon page group\r\n\r\nSyntax:    'ff.pdf'⎕wi'*XHidePageGroup' pageName pageGroupName\r\n\r\npageName:       always 'PDF Viewer' or ''\r\npageGroupName:  the name of the page group containing the button\r\n\r\nExample:\r\n     'ff'⎕wi'*.pdfv.HidePageGroup' 'PDF Viewer' 'Zoom'\r\n     'ff'⎕wi'*.pdfv.HidePageGroup' '' 'Skins' \r\n".ConvertAPLChars();
        }

        public string LoadDocumentDoc() {
            return "The LoadDocument method allows you to load a pdf file in the Pdf viewer control\r\n\r\nSyntax:    'ff.pdfv'⎕wi'*XLoadDocument' fileOrUrl\r\n\r\nfileOrUrl:    a full path file name with a .pdf extension\r\n              or a URL ending with .pdf  \r\n\r\nExample:\r\n     'ff'⎕wi'*.pdfv.LoadDocument' 'c:\\aplwin\\seasonal decomposition.pdf'\r\n     'ff'⎕wi'*.pdfv.LoadDocument' 'http://cancercenters.cancer.gov/documents/CCSGDataGuide508C.pdf'\r\n".ConvertAPLChars();
        }

        public string SelectDoc() {
            return "The Select method allows you to programmatically select an area of a PDF document page\r\n\r\nSyntax:    'ff.pdfv'⎕wi'*XSelect' pageNo startY startX endY endX\r\n\r\npageNo:    a page number\r\nstartY:    the vertical position of the rectangle top left corner\r\nstartX:    the horizontal position of the rectangle top left corner\r\nendY:      the vertical position of the rectangle bottom tight corner\r\nendX:      the horizontal position of the rectangle bottom right corner\r\n\r\nNote:      The coordinates origin is at the page bottom left corner\r\n           You can use the coordinates returned by the FindText, FindNextText\r\n           or FindPreviousText methods\r\n           Also note that the Select method may sometimes select a larger text\r\n           than just the word found by the FindXXX methods\r\n\r\nExample:\r\n     'ff'⎕wi'*.pdfv.LoadDocument' 'http://cancercenters.cancer.gov/documents/CCSGDataGuide508C.pdf'\r\n      3 3↑,¨'ff'⎕wi'*.pdfv.XFindText' 'cancer' 1 1\r\n 1   cancer.   533.92 336.72 549.91 373.68\r\n 1   cancer-   423.76 242.16 439.52 277.48\r\n 2   cancer.   650.32 236.16 666.08 270.48\r\n      'ff'⎕wi'*.pdfv.XSelect' 1 533.92 336.72 549.91 373.68\r\n      'ff'⎕wi'*.pdfv.XSelect' 2 650.32 236.16 666.08 270.48\r\n".ConvertAPLChars();
        }

        public string ShowButtonDoc() {
            return "The ShowButton method allows you to show a ribbon button that was previously hidden\r\n\r\nSyntax:    'ff.pdfv'⎕wi'*XShowButton' pageName pageGroupName buttonName\r\n\r\npageName:       always 'PDF Viewer' or ''\r\npageGroupName:  the name of the page group containing the button\r\nbuttonName:     the name of the button\r\n\r\nExample:\r\n     'ff'⎕wi'*.pdfv.HideButton' 'PDF Viewer' 'File' 'Print'\r\n     'ff'⎕wi'*.pdfv.HideButton' '' 'File' 'Save As'\r\n     'ff'⎕wi'*.pdfv.ShowButton' 'PDF Viewer' 'File' 'Print'\r\n     'ff'⎕wi'*.pdfv.ShowButton' '' 'File' 'Save As'\r\n".ConvertAPLChars();
        }

        public string ShowPageGroupDoc() {
            return "The ShowPageGroup method allows you to show a ribbon page group that was previously hidden\r\n\r\nSyntax:    'ff.pdfv'⎕wi'*XShowPageGroup' pageName pageGroupName\r\n\r\npageName:       always 'PDF Viewer' or ''\r\npageGroupName:  the name of the page group containing the button\r\n\r\nExample:\r\n     'ff'⎕wi'*.pdfv.HidePageGroup' 'PDF Viewer' 'Zoom'\r\n     'ff'⎕wi'*.pdfv.HidePageGroup' '' 'Skins' \r\n     'ff'⎕wi'*.pdfv.ShowPageGroup' 'PDF Viewer' 'Zoom'\r\n     'ff'⎕wi'*.pdfv.ShowPageGroup' '' 'Skins' \r\n".ConvertAPLChars();
        }

        public string StartProcessDoc() {
            return "The StartProcess method allows you to start a process based on the document you supply\r\n\r\nSyntax:    'ff.pdfv'⎕wi'*XStartProcess' documentOrApp\r\n\r\ndocumentOrApp:   a file name or URL\r\n\r\nNote:  the WELROFEN.Objects.Pdf object must be up and running for XStartProcess to work\r\n\r\nExample:\r\n      'ff'⎕wi'*.pdfv.StartProcess' 'c:\\aplwin\\sales sample.xlsx'\r\n      'ff'⎕wi'*.pdfv.StartProcess' 'http://cancercenters.cancer.gov/documents/CCSGDataGuide508C.pdf'\r\n      'ff'⎕wi'*.pdfv.StartProcess' 'c:\\aplwin16.0\\readme.pdf'\r\n      'ff'⎕wi'*.pdfv.StartProcess' 'c:\\aplwin16.0\\helpstrings.txt'\r\n      'ff'⎕wi'*.pdfv.StartProcess' 'notepad.exe'\r\n      'ff'⎕wi'*.pdfv.StartProcess' 'calc'\r\n".ConvertAPLChars();
        }
        #endregion

        private DevExpress.XtraPdfViewer.PdfViewer pdfViewer;

        private DevExpress.XtraBars.Ribbon.RibbonControl ribbonControl;
        private DevExpress.XtraBars.RibbonGalleryBarItem ribbonGallerySkins;
    }

}
