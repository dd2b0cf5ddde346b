/*
 * Hosts a DevExpress PDF viewer and ribbon inside a UserControl that is exposed to COM clients,
 * with a property and method surface shaped for APL callers. The constructor checks a license
 * before building anything. It then reshapes the ribbon the viewer creates: it adds a skins group,
 * removes the built-in Find button, and adds its own Links and Find groups, and it wires document
 * events that show or hide the Find group and update the title. Public properties mostly translate
 * strings or OLE colors to viewer settings, while the Find* methods run viewer searches and pack
 * the hits into a 3-by-N object matrix. WndProc and ValidationHandler raise focus and validation
 * events that an ActiveX host would otherwise not deliver. Lookups of ribbon pages, groups and
 * buttons by their text are shared by the constructor and the Show/Hide methods.
 */
namespace WELROFEN.Objects.Pdf {
        using System;
        using System.Runtime.InteropServices;

        using System.Drawing;
        using System.Windows.Forms;
        using System.Collections.Generic;
        using System.Linq;
        using System.ComponentModel;
        using System.Diagnostics;
        using System.IO;
        using System.Security.Cryptography;
        using System.Security.Permissions;
        using System.Reflection;

        using DevExpress.XtraBars.Ribbon;
        using DevExpress.XtraEditors;
        using DevExpress.XtraBars;
        using DevExpress.XtraEditors.Repository;
        using DevExpress.XtraBars.Helpers;
        using DevExpress.XtraBars.Ribbon.ViewInfo;
        using DevExpress.XtraPdfViewer;
        using DevExpress.Skins;
        using DevExpress.LookAndFeel;
        using DevExpress.Utils;
        using DevExpress.Pdf;
        using System.Net;

        [
              Guid("f93572ad-c931-41d3-a1a9-272f39f76c5c"),
           ClassInterface(ClassInterfaceType.None),
           ComSourceInterfaces(typeof(IViewerEvents)),
        ]
        public partial class Viewer : UserControl, IViewer {

            /// <summary>
            /// One search hit as collected by the Find* methods before packing: the page of the
            /// hit, the texts of its words, and one position column per rectangle the search
            /// returned.
            /// </summary>
            public class FindResult {
                public int PageNumber { get; set; }
                public string[] Words { get; set; }
                /// <summary>
                /// Four rows by one column per rectangle: row 0 start Y, row 1 start X, row 2 end
                /// Y, row 3 end X, each rounded to two decimals, in the same order as the arguments
                /// Select takes.
                /// </summary>
                public double[,] Positions { get; set; }
            }


            // GUID of the class interface - used by all .NET clients
            public const string ClassId = "f93572ad-c931-41d3-a1a9-272f39f76c5c";

            // GUID of the coclass interface - used by all COM clients
            public const string InterfaceId = "2c14939c-8dc9-44fd-95c2-ae6d251e5e27";

            // GUID of the events interface - used by COM clients
            public const string EventsId = "87ebc688-b139-4a04-a458-5d3b95864f9b";

            /// <summary>
            /// License object configured and checked in the constructor; About delegates to it, so
            /// it lives as long as the control.
            /// </summary>
            WELROFEN.License.License license;

            /// <summary>
            /// Format patterns for glyph resource names, filled with String.Format; for "Print"
            /// they give "Print_16x16.png" and "Print_32x32.png".
            /// </summary>
            private const string glyphImagePath = "{0}_16x16.png";
            private const string largeGlyphImagePath = "{0}_32x32.png";
            /// <summary>
            /// Skins popup menu built in the constructor: the Allow Form Skins check item comes
            /// first, then the skin entries that SkinHelper adds.
            /// </summary>
            private readonly PopupMenu popupSkins = new PopupMenu();

            /// <summary>
            /// Created only when the ribbon has a page titled "PDF Viewer"; OnPmSkinsPopup and
            /// OnAllowFormSkinsItemClick read it without a null check.
            /// </summary>
            readonly BarCheckItem checkItemAllowFormSkins;

            /// <summary>
            /// Null when no find dialog exists; CloseFindDialog disposes it and resets it to null.
            /// </summary>
            Form findDialog = null;

            /// <summary>
            /// Control title captured in the constructor; OnPdfViewerDocumentChanged appends it
            /// after the loaded file name, or restores it alone.
            /// </summary>
            readonly string mainFormText;

            /// <summary>
            /// Directory of this assembly, set once in the constructor; GetImage resolves ImagesDll
            /// against it.
            /// </summary>
            string currentAssemblyPath;


            /// <summary>
            /// The shared default tooltip controller; CreateSuperToolTip changes its style, which
            /// affects every control that uses the default controller.
            /// </summary>
            DevExpress.Utils.ToolTipController defaultTooltipController;

            RibbonPageGroup findPageGroup;
            RibbonPageGroup linksPageGroup;
            /// <summary>
            /// Backing field of EventsFireInAPL, read by BtnOpenLink_ItemClick to decide whether to
            /// open the selection.
            /// </summary>
            bool eventsFireInAPL = false;

            /// <summary>
            /// Find group editors kept as fields so the Next and Previous handlers can read the
            /// search text and the two check boxes.
            /// </summary>
            BarEditItem txtSearch;
            BarEditItem ckCaseSensitive;
            BarEditItem ckWholeWordsOnly;
            RepositoryItemCheckEdit repositoryItemCheckEdit1;
            RepositoryItemCheckEdit repositoryItemCheckEdit2;
            /// <summary>
            /// The SkinStyle text exactly as last assigned, not normalized: setting "office 2010
            /// blue" stores that lower-case text while "Office 2010 Blue" is applied.
            /// </summary>
            string skinStyle;

            /// <summary>
            /// Empty means MessageBoxCaption builds its default caption.
            /// </summary>
            string messageBoxCaption = "";

            #region Ribbon-related Win32 APIs

            /// <summary>
            /// Win32 SetParent, which moves a window under a new parent window handle.
            /// </summary>
            [DllImport("user32.dll", SetLastError = true)]
            static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent);

            #endregion

            #region COM Registration Functions

            /// <summary>
            /// Called during COM registration of the assembly; the control-specific registry work
            /// is done by ComRegistration.RegisterControl.
            /// </summary>
            [ComRegisterFunction()]
            [EditorBrowsable(EditorBrowsableState.Never)]
            static void Register(Type t) {
                ComRegistration.RegisterControl(t);
            }

            /// <summary>
            /// Counterpart of Register, run when the assembly is unregistered.
            /// </summary>
            [ComUnregisterFunction()]
            [EditorBrowsable(EditorBrowsableState.Never)]
            static void Unregister(Type t) {
                ComRegistration.UnregisterControl(t);
            }

            #endregion


            #region Events

            public delegate void ClickEventHandler();
            /// <summary>
            /// Declared with the same name as Control.Click, so it hides the inherited event;
            /// raised with no arguments by Viewer_Click.
            /// </summary>
            public event ClickEventHandler Click;

            public delegate void DblClickEventHandler();
            /// <summary>
            /// Raised with no arguments by Viewer_DblClick.
            /// </summary>
            public event DblClickEventHandler DblClick;

            public delegate void ButtonItemClickEvent(string buttonName);
            /// <summary>
            /// Raised by BtnOpenLink_ItemClick with the name GetFullButtonName builds; the
            /// constructor subscribes an empty handler, so the delegate is never null when it is
            /// raised.
            /// </summary>
            public event ButtonItemClickEvent ButtonItemClick;

            #endregion

        /// <summary>
        /// Default constructor
        /// </summary>
        public Viewer() {


            // The license is configured and validated before InitializeComponent, so an invalid
            // license throws before any child control or ribbon exists.
            license = new WELROFEN.License.License();
            license.FirstCopyrightYear = "2016";
            license.LicenseTested = false;
            license.LicenseValidated = false;
            // Reads MessageBoxCaption while messageBoxCaption is still empty, so the license
            // receives the default caption built from Version.
            license.MessageBoxCaption = this.MessageBoxCaption;
            license.DesignMode = DesignMode;

            // set "DevExpress WinForms Subscription" and "https://www.devexpress.com/Subscriptions/" if you
            // wish to validate the DevExpress license
            license.DependentProduct = "DevExpress WinForms Subscription";
            license.DependentProductURL = "https://www.devexpress.com/Subscriptions/buy.xml";
            license.DependentProductInfo = "(choose: WinForms)";

            license.Product = "WELROFEN.Objects.Pdf";

            // Construction fails with a plain Exception when IsValid returns false, so a host sees
            // the failure at creation time.
            if (!license.IsValid()) throw new Exception("The product license is not valid!");


            // Creates pdfViewer, ribbonControl and ribbonGallerySkins; every later step in the
            // constructor depends on them.
            InitializeComponent();

            AutoSizeMode = AutoSizeMode.GrowAndShrink;

            // Has to run before any GetImage call, which combines this directory with ImagesDll.
            currentAssemblyPath = GetCurrentAssemblyPath();

            // The setter walks the ribbon buttons only when given true, so this only initializes
            // the backing field.
            EventsFireInAPL = false;

            pdfViewer.DocumentCreator = "PDF Viewer";
            pdfViewer.DocumentProducer = "Developer Express Inc., 20.1.6.0";

            // Applies the default skin globally through UserLookAndFeel.Default and records the
            // same name in skinStyle so the SkinStyle getter reports it.
            UserLookAndFeel.Default.SetSkinStyle("Visual Studio 2013 Light");
            skinStyle = "Visual Studio 2013 Light";

            // creates the default ribbon menu
            pdfViewer.CreateRibbon();

            // Captured here; CreateSuperToolTip later restyles this shared controller.
            defaultTooltipController = ToolTipController.DefaultController;

            // A file name only; GetImage loads it from currentAssemblyPath.
            ImagesDll = "WELROFEN.Objects.RibbonDX.Images.dll";


            #region Find Ribbon Controls Management

            // Only the page titled "PDF Viewer" receives the skins popup and gallery group. If no
            // such page exists, the Find-button removal below fails because GetGroup returns null.
            foreach (RibbonPage page in ribbonControl.Pages) {
                if (page.Text == "PDF Viewer") {

                    #region Skins Ribbon Controls Management

                    // BeginUpdate and EndUpdate batch the popup changes so the menu is rebuilt
                    // once.
                    popupSkins.BeginUpdate();
                    popupSkins.Ribbon = ribbonControl;
                    checkItemAllowFormSkins = new DevExpress.XtraBars.BarCheckItem(ribbonControl.Manager);

                    checkItemAllowFormSkins.Caption = "Allow Form Skins";
                    checkItemAllowFormSkins.ItemClick += OnAllowFormSkinsItemClick;
                    popupSkins.AddItem(checkItemAllowFormSkins);

                    DevExpress.XtraBars.Helpers.SkinHelper.InitSkinPopupMenu(popupSkins);
                    // Index 1 is the first entry added by InitSkinPopupMenu, right after the check
                    // item at index 0, so BeginGroup draws a separator between them; the helper
                    // has to add at least one item for this index to exist.
                    popupSkins.ItemLinks[1].BeginGroup = true;
                    popupSkins.EndUpdate();

                    // Refreshes the check item state each time the popup opens.
                    popupSkins.Popup += OnPmSkinsPopup;

                    // dynamically create the Skins page group
                    RibbonPageGroup group = new RibbonPageGroup(ribbonGallerySkins.Caption);
                    // Fills the gallery declared in InitializeComponent; the group's caption
                    // button opens popupSkins through OnSkinsPageCaptionButtonClick.
                    DevExpress.XtraBars.Helpers.SkinHelper.InitSkinGallery(ribbonGallerySkins, true);

                    group.CaptionButtonClick += OnSkinsPageCaptionButtonClick;
                    group.ItemLinks.Add(ribbonGallerySkins);
                    page.Groups.AddRange(new RibbonPageGroup[] { group });

                    #endregion

                    // Stops at the first matching page, so the skins group is added only once.
                    break;
                }
            }


            // Hides the page headers and sets the viewer's Top to 93; the explicit placement a few
            // lines below then replaces that position.
            ShowPageHeaders = false;

            // Read after the earlier setup, so the title in effect at this point becomes the
            // suffix used for document names.
            mainFormText = this.Text;

            // Two DocumentChanged handlers are attached: this one updates Text, and the one
            // attached later shows the Find group.
            pdfViewer.DocumentChanged += OnPdfViewerDocumentChanged;
            pdfViewer.UriOpening += OnPdfViewerUriOpening;

            // Puts the viewer directly under the ribbon and gives it the remaining height; a
            // 644-high control with a 113-high ribbon gives Top 113 and Height 531.
            pdfViewer.Location = new Point(0, ribbonControl.Height);
            pdfViewer.Size = new System.Drawing.Size(this.Width, this.Height - ribbonControl.Height);

            #endregion

            #region Remove the Find button

            // Requires a Navigation group on the "PDF Viewer" page. A null group makes the Remove
            // call throw NullReferenceException, and the cast throws InvalidCastException if the
            // Find item is not a PdfFindTextBarItem.
            RibbonPageGroup navigationGroup = GetGroup("PDF Viewer", "Navigation");
            DevExpress.XtraPdfViewer.Bars.PdfFindTextBarItem btnFind = (DevExpress.XtraPdfViewer.Bars.PdfFindTextBarItem)GetButton("PDF Viewer", "Navigation", "Find");
            // With the built-in Find link removed, the Find group added below is the ribbon's
            // search interface.
            navigationGroup.ItemLinks.Remove(btnFind);

            #endregion

            #region Create the Links Page Group and Find Button Group

            // Links is added before Find, so Links comes first in the first page's group list.
            AddLinksPageGroup();

            AddFindPageGroup();

            #endregion

            #region Create various Event handlers

            // Keeps the viewer's top edge in step with the ribbon's collapsed or expanded state.
            ribbonControl.MinimizedChanged += RibbonControl_MinimizedChanged;
            pdfViewer.DocumentChanged += PdfViewer_DocumentChanged;
            pdfViewer.DocumentClosing += PdfViewer_DocumentClosing;

            // Hides the second group of the first ribbon page by position, so the result depends
            // on the group order produced by CreateRibbon and the additions above.
            ribbonControl.Pages[0].Groups[1].Visible = false;

            // Guarantees ButtonItemClick has a subscriber, because BtnOpenLink_ItemClick raises it
            // without a null check.
            ButtonItemClick += Viewer_ButtonItemClick;

            #endregion

    }


        /// <summary>
        /// Wire up validation and lost focus events for any dyanmically-loaded controls.
        ///
        /// Only possible by subscribing to the control created event (i.e. when a control is created at runtime and added to this Controls collection .
        ///
        /// If focus handling is not set up correctly, controls that are 'Parented' on this control will
        /// steal input focus and the OnLostFocus event won't be raised. It's debateable whether these
        /// events should even be raised though since the containing control still has Focus.
        ///
        /// Controls created through code will work as is, there is no need to wire up these events (UNLESS the control
        /// is parented directly to a control on the interop form, and it doesn't receive input focus.)
        /// </summary>
        void Viewer_ControlAdded(object sender, ControlEventArgs e) {
            // Passes each added child to the helper together with ValidationHandler, so focus
            // leaving that child can start this control's Leave and Validating sequence.
            ActiveXControlHelpers.WireUpHandlers(e.Control, ValidationHandler);
        }


        /// <summary>
        /// Another helper method to make sure lost focus events always get raised.
        /// </summary>
        void Viewer_LostFocus(object sender, EventArgs e) {
            // Lets the helper process this control's loss of focus.
            ActiveXControlHelpers.HandleFocus(this);
        }


        /// <summary>
        /// Helper method used by the interop forms to validate their containers.
        ///
        /// (There is no need to use this method if you are building your own control since you can access
        /// protected base class methods.)
        /// </summary>
        internal void ValidationHandler(object sender, EventArgs e) {
            // don't allow leave events to fire twice if the focus is still on a child of this control
            if (ContainsFocus)
                return;

            // fire LostFocus and Leave events
            OnLeave(e);

            // Validate if the container control allows it
            if (CausesValidation) {
                // Fire Validating event on container control if any of its children control caused the validation
                CancelEventArgs ev = new CancelEventArgs();
                // Handlers of Validating can set Cancel. A cancelled validation puts focus back on
                // ActiveControl when there is one. Otherwise, including a cancel with no
                // ActiveControl, Validated is raised.
                OnValidating(ev);

                // Select next control if Validating event wasn't canceled, otherwise set focus back to control
                // that failed validation
                if (ev.Cancel && ActiveControl != null)
                    ActiveControl.Focus();
                else
                    OnValidated(e);
            }
        }

        /// <summary>
        /// This is the secret sauce for making input focus and validation work with ActiveX controls.
        ///
        /// (Not needed when you build your own control, makes interop forms work)
        ///
        /// Without this code the OCX never gets input focus, or fires the validate/lost focus events.
        ///
        /// Overriding the WndProc method allows us to intercept and handle window messages that windows forms usually eats. We get to them first and raise the
        /// events our controls need to make them behave. Now, control always get focus (they can have a tabstop),
        /// and they fire validation events.
        /// </summary>
        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        protected override void WndProc(ref Message m) {
            // this is the WM_SETFOUCS message
            if (m.Msg == 7) {
                // Raises Enter when the window receives focus, so the host gets the enter
                // notification.
                OnEnter(System.EventArgs.Empty);
            }

            // this is the WM_PARENTNOTIFY message. If you need to do anything on child creation, this
            // would be the place. WParam has type of event, LOWORD(LParam) is X coord,  HIWORD(LParam) is Y Coord
            else if (m.Msg == 528 && (m.WParam.ToInt32() == 513 || m.WParam.ToInt32() == 516)) {
                // If focus isn't already on a child of this control, set it.
                if (!ContainsFocus) {
                    // Only the two tested WParam values trigger this, and only when focus is not
                    // already inside the control, so Enter is not raised a second time for
                    // activity within it.
                    OnEnter(EventArgs.Empty);
                }
            }

            // this is the WM_DESTROY message
            else if (m.Msg == 2) {
                // Disposes the control when its window is destroyed; the IsDisposed and Disposing
                // checks prevent a second dispose while one is under way. base.WndProc still runs
                // afterwards.
                if (!IsDisposed && !Disposing)
                    Dispose();
            }

            // call the base class so other messages get to the control
            base.WndProc(ref m);
        }

        #region IViewer Members

        public int BackgroundColor {
            get {
                // Converts between the OLE color integer used by COM clients and BackColor through
                // the helper.
                return ActiveXControlHelpers.GetOleColorFromColor(BackColor);
            }
            set {
                BackColor = ActiveXControlHelpers.GetColorFromOleColor(value);
            }
        }


        /// <summary>
        /// The getter always returns null and the setter always stores null, so no background image
        /// is ever shown.
        /// </summary>
        public override Image BackgroundImage {
            get {
                // just ignore the input
                return null;
            }
            set {
                // if someone is trying to set the background image, warn the user
                if (value != null) {
                    // Only a non-null value shows the warning box; assigning null is silent.
                    System.Windows.Forms.MessageBox.Show("Setting the background image of an Interop UserControl is not supported, please use a PictureBox instead.", MessageBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }

                // set the image to null anyway... we do it because image is a CodeAccessPermission
                // that allows resources to be loaded off the disk, so we just disregard it above
                // and set this to null, since we don't support this functionality.
                base.BackgroundImage = null;
            }
        }


        /// <summary>
        /// Redeclares Enabled over base.Enabled so it is exposed through IViewer; behavior is
        /// unchanged.
        /// </summary>
        public bool Enabled {
            get {
                return base.Enabled;
            }
            set {
                base.Enabled = value;
            }
        }


        /// <summary>
        /// Same OLE color conversion as BackgroundColor, applied to ForeColor.
        /// </summary>
        public int ForegroundColor {
            get {
                return ActiveXControlHelpers.GetOleColorFromColor(ForeColor);
            }
            set {
                ForeColor = ActiveXControlHelpers.GetColorFromOleColor(value);
            }
        }



        /// <summary>
        /// Redeclares Visible over base.Visible for IViewer; behavior is unchanged.
        /// </summary>
        public bool Visible {
            get {
                return base.Visible;
            }
            set {
                base.Visible = value;
            }
        }

        #endregion


        /// <summary>
        /// Hides Control.Refresh; callers that go through this type refresh only the embedded
        /// pdfViewer, not the ribbon.
        /// </summary>
        public void Refresh() {
            // since we're an interop form, need to make sure things get
            // repainted correctly. Refresh does the trick
            pdfViewer.Refresh();
        }


        /// <summary>
        /// Forwards the control's click to the parameterless event, only when it has subscribers.
        /// </summary>
        private void Viewer_Click(object sender, EventArgs e) {
            if (Click != null) Click();
        }

        /// <summary>
        /// Forwards a double-click in the same way.
        /// </summary>
        private void Viewer_DblClick(object sender, EventArgs e) {
            if (DblClick != null) DblClick();
        }


        #region IViewer Members


        /// <summary>
        /// Reading Handle creates the window handle if it does not exist yet; the IntPtr-to-int
        /// conversion throws OverflowException when the handle value does not fit in 32 bits.
        /// </summary>
        public int hwnd {
            get {
                return (int)this.Handle;
            }
        }


        /// <summary>
        /// lets you set or get whether the pdf viewer should have a border
        /// if set to True, sets BorderStyle to BorderStyle.FixedSingle
        /// If set to False, sets it to BorderStyle.None
        /// </summary>
        public bool Border {
            // Any BorderStyle other than None, including Fixed3D, reads as true.
            get {
                return (BorderStyle == BorderStyle.None ? false : true);
            }

            // True maps to FixedSingle and false to None, so a Fixed3D border set elsewhere is
            // replaced on the next write.
            set {
                if (value)
                    BorderStyle = BorderStyle.FixedSingle;
                else
                    BorderStyle = BorderStyle.None;
            }
        }


        /// <summary>
        /// Passed to AV2ANSI when CreateSuperToolTip converts tooltip text.
        /// </summary>
        public bool CalledFromAPL { get; set; }


        /// <summary>
        /// Direct pass-through to the viewer; page range checks belong to the viewer.
        /// </summary>
        public int CurrentPageNumber {
            get {
                return pdfViewer.CurrentPageNumber;
            }
            set {
                pdfViewer.CurrentPageNumber = value;
            }
        }


        /// <summary>
        /// Pass-through to the viewer's DefaultDocumentDirectory.
        /// </summary>
        public string DefaultDocumentDirectory {
            get {
                return pdfViewer.DefaultDocumentDirectory;
            }
            set {
                pdfViewer.DefaultDocumentDirectory = value;
            }
        }


        /// <summary>
        /// Pass-through to pdfViewer.DocumentFilePath in both directions.
        /// </summary>
        public string DocumentFilePath {
            get {
                return pdfViewer.DocumentFilePath;
            }

            set {
                pdfViewer.DocumentFilePath = value;
            }
        }


        /// <summary>
        /// Read by BtnOpenLink_ItemClick: when true, the button only raises ButtonItemClick and
        /// does not open the selection.
        /// </summary>
        public bool EventsFireInAPL {
            get {
                return eventsFireInAPL;
            }
            set {
                eventsFireInAPL = value;
                // Only a true value walks every button link on every ribbon page; false just
                // stores the flag.
                if (value) {
                    foreach (RibbonPage page in ribbonControl.Pages) {
                        foreach (RibbonPageGroup grp in page.Groups) {
                            foreach (var lnk in grp.ItemLinks) {
                                if (lnk is DevExpress.XtraBars.BarButtonItemLink) {
                                    DevExpress.XtraBars.BarButtonItem btn = ((DevExpress.XtraBars.BarButtonItemLink)lnk).Item;
                                    btn.ItemClick += null;
                                }
                            }
                        }
                    }
                }
            }
        }



        /// <summary>
        /// Read-only pass-through to the viewer's selection state, which BtnOpenLink_ItemClick also
        /// checks.
        /// </summary>
        public bool HasSelection {
            get {
                return pdfViewer.HasSelection;
            }
        }


        /// <summary>
        /// An assembly file name rather than a path; GetImage combines it with currentAssemblyPath.
        /// </summary>
        public string ImagesDll { get; set; }


        /// <summary>
        /// Reports the ribbon's own Visible flag.
        /// </summary>
        public bool IsRibbonVisible {
            get {
                return ribbonControl.Visible;
            }
            set {
                ribbonControl.Visible = value;
                // Showing the ribbon reuses RibbonControl_MinimizedChanged, which ignores its null
                // event args, to place the viewer below the ribbon. Hiding it moves the viewer to
                // the origin at the control's full size.
                if (value) {
                    RibbonControl_MinimizedChanged(ribbonControl, null);
                } else {
                    pdfViewer.Location = new Point(0, 0);
                    pdfViewer.Size = Size;

                }
            }
        }


        /// <summary>
        /// lets you set or get the caption to display in the title bar of MessageBox(s) dislpayed by this control
        /// </summary>
        public string MessageBoxCaption {
            // With the field empty and Version "1.02", the caption is the product name followed by
            // " v1.02"; any non-empty value a caller set is returned unchanged.
            get {
                if (messageBoxCaption == "")
                    return "WELROFEN.Objects.Pdf v" + this.Version;
                else
                    return messageBoxCaption;
            }
            // Setting an empty string brings back the default caption.
            set {
                messageBoxCaption = value;
            }
        }


        /// <summary>
        /// Maps the viewer enum to the names listed in NavigationPaneVisibilities; any value
        /// outside the four named cases reports "Default".
        /// </summary>
        public string NavigationPaneInitialVisibility {
            get {
                switch (pdfViewer.NavigationPaneInitialVisibility) {
                    case PdfNavigationPaneVisibility.Collapsed:
                        return "Collapsed";
                    case PdfNavigationPaneVisibility.Expanded:
                        return "Expanded";
                    case PdfNavigationPaneVisibility.Hidden:
                        return "Hidden";
                    case PdfNavigationPaneVisibility.Visible:
                        return "Visible";
                    default:
                        return "Default";
                }
            }

            set {
                // The value is trimmed and lower-cased first, so " Expanded " selects Expanded.
                // Unknown text falls back to Default, and null throws at ToLower.
                switch(value.ToLower().Trim()) {
                    case "collapsed":
                        pdfViewer.NavigationPaneInitialVisibility = PdfNavigationPaneVisibility.Collapsed;
                        break;
                    case "expanded":
                        pdfViewer.NavigationPaneInitialVisibility = PdfNavigationPaneVisibility.Expanded;
                        break;
                    case "hidden":
                        pdfViewer.NavigationPaneInitialVisibility = PdfNavigationPaneVisibility.Hidden;
                        break;
                    case "visible":
                        pdfViewer.NavigationPaneInitialVisibility = PdfNavigationPaneVisibility.Visible;
                        break;
                    default:
                        pdfViewer.NavigationPaneInitialVisibility = PdfNavigationPaneVisibility.Default;
                        break;
                }
            }
        }


        /// <summary>
        /// Same mapping as NavigationPaneInitialVisibility, applied to the pane's current state.
        /// </summary>
        public string NavigationPaneVisibility {
            get {
                switch (pdfViewer.NavigationPaneVisibility) {
                    case PdfNavigationPaneVisibility.Collapsed:
                        return "Collapsed";
                    case PdfNavigationPaneVisibility.Expanded:
                        return "Expanded";
                    case PdfNavigationPaneVisibility.Hidden:
                        return "Hidden";
                    case PdfNavigationPaneVisibility.Visible:
                        return "Visible";
                    default:
                        return "Default";
                }
            }

            set {
                // Same case-insensitive parsing as the initial-visibility setter: unknown text
                // selects Default and null throws.
                switch (value.ToLower().Trim()) {
                    case "collapsed":
                        pdfViewer.NavigationPaneVisibility = PdfNavigationPaneVisibility.Collapsed;
                        break;
                    case "expanded":
                        pdfViewer.NavigationPaneVisibility = PdfNavigationPaneVisibility.Expanded;
                        break;
                    case "hidden":
                        pdfViewer.NavigationPaneVisibility = PdfNavigationPaneVisibility.Hidden;
                        break;
                    case "visible":
                        pdfViewer.NavigationPaneVisibility = PdfNavigationPaneVisibility.Visible;
                        break;
                    default:
                        pdfViewer.NavigationPaneVisibility = PdfNavigationPaneVisibility.Default;
                        break;
                }
            }
        }


        /// <summary>
        /// A new array is built on each read, so callers may change it freely.
        /// </summary>
        public string[] NavigationPaneVisibilities {
            get {
                return new string[] { "Collapsed", "Expanded", "Hidden", "Visible", "Default" };
            }
        }



        /// <summary>
        /// Read-only pass-through to the viewer's page count.
        /// </summary>
        public int PageCount {
            get {
                return pdfViewer.PageCount;
            }
        }


        /// <summary>
        /// True only when the mode is exactly Show; any other mode reads as false.
        /// </summary>
        public bool ShowPageHeaders {
            get {
                return ribbonControl.ShowPageHeadersMode == ShowPageHeadersMode.Show;
            }
            set {
                // The viewer offset differs by 20 between the two modes. With Height 644, showing
                // headers gives Top 113 and Height 531, and hiding them gives Top 93 and Height
                // 551.
                if (value == true) {
                    ribbonControl.ShowPageHeadersMode = ShowPageHeadersMode.Show;
                    pdfViewer.Top = 113;
                    pdfViewer.Height = this.Height - 113;
                } else {
                    ribbonControl.ShowPageHeadersMode = ShowPageHeadersMode.Hide;
                    pdfViewer.Top = 93;
                    pdfViewer.Height = this.Height - 93;
                }
            }
        }


        /// <summary>
        /// Returns the text last assigned, or the constructor's "Visual Studio 2013 Light", rather
        /// than querying the active skin.
        /// </summary>
        public string SkinStyle {
            get {
                return skinStyle;
            }

            set {
                // Matching ignores case and surrounding spaces. A name not in the list applies
                // "Visual Studio 2013 Light" while skinStyle still records the given text, and
                // null throws at Trim. The skin is set on UserLookAndFeel.Default, so it applies
                // beyond this control.
                switch (value.Trim().ToLower()) {
                    case "devexpress style":
                        UserLookAndFeel.Default.SetSkinStyle("DevExpress Style");
                        break;
                    case "devexpress dark style":
                        UserLookAndFeel.Default.SetSkinStyle("DevExpress Dark Style");
                        break;
                    case "office 2016 colorful":
                        UserLookAndFeel.Default.SetSkinStyle("Office 2016 Colorful");
                        break;
                    case "office 2016 dark":
                        UserLookAndFeel.Default.SetSkinStyle("Office 2016 Dark");
                        break;
                    case "office 2016 black":
                        UserLookAndFeel.Default.SetSkinStyle("Office 2016 Black");
                        break;
                    case "office 2013 white":
                        UserLookAndFeel.Default.SetSkinStyle("Office 2013 White");
                        break;
                    case "office 2013 dark gray":
                        UserLookAndFeel.Default.SetSkinStyle("Office 2013 Dark Gray");
                        break;
                    case "office 2013 light gray":
                        UserLookAndFeel.Default.SetSkinStyle("Office 2013 Light Gray");
                        break;
                    case "office 2010 blue":
                        UserLookAndFeel.Default.SetSkinStyle("Office 2010 Blue");
                        break;
                    case "office 2010 black":
                        UserLookAndFeel.Default.SetSkinStyle("Office 2010 Black");
                        break;
                    case "office 2010 silver":
                        UserLookAndFeel.Default.SetSkinStyle("Office 2010 Silver");
                        break;
                    case "visual studio 2013 blue":
                        UserLookAndFeel.Default.SetSkinStyle("Visual Studio 2013 Blue");
                        break;
                    case "visual studio 2013 dark":
                        UserLookAndFeel.Default.SetSkinStyle("Visual Studio 2013 Dark");
                        break;
                    case "visual studio 2013 light":
                        UserLookAndFeel.Default.SetSkinStyle("Visual Studio 2013 Light");
                        break;
                    case "seven classic":
                        UserLookAndFeel.Default.SetSkinStyle("Seven Classic");
                        break;
                    case "visual studio 2010":
                        UserLookAndFeel.Default.SetSkinStyle("Visual Studio 2010");
                        break;
                    default:
                        UserLookAndFeel.Default.SetSkinStyle("Visual Studio 2013 Light");
                        break;
                }

                // Stored after the skin is applied, so an exception from SetSkinStyle leaves the
                // previous value in place.
                skinStyle = value;
            }
        }


        /// <summary>
        /// The same sixteen names the SkinStyle setter recognizes, in the same order, built new on
        /// each read.
        /// </summary>
        public string[] SkinStyles {
            get {
                return new string[] { "DevExpress Style", "DevExpress Dark Style", "Office 2016 Colorful", "Office 2016 Dark", "Office 2016 Black",
                                      "Office 2013 White", "Office 2013 Dark Gray", "Office 2013 Light Gray", "Office 2010 Blue", 
                                      "Office 2010 Black", "Office 2010 Silver", "Visual Studio 2013 Blue", "Visual Studio 2013 Dark",
                                      "Visual Studio 2013 Light", "Seven Classic", "Visual Studio 2010"};
            }
        }


        public string Version {
            get {

                // The version of the assembly that contains this code, not of the host process.
                Version entryVersion = Assembly.GetExecutingAssembly().GetName().Version;
                // converts to major.minor version number, e.g. 1.20
                string _version = entryVersion.Major.ToString() + "." + entryVersion.Minor.ToString("D2");
                return _version;
            }
        }



        /// <summary>
        /// The viewer keeps a float, so reads widen it back to double.
        /// </summary>
        public double ZoomFactor {
            get {
                return Convert.ToDouble(pdfViewer.ZoomFactor);
            }

            // The cast narrows the value to float precision, so a value such as 0.1 reads back
            // slightly different.
            set {
                pdfViewer.ZoomFactor = (float)value;
            }
        }


        /// <summary>
        /// Unrecognized viewer modes report "ActualSize", the same fallback the setter uses.
        /// </summary>
        public string ZoomMode {
            get {
                switch(pdfViewer.ZoomMode) {
                    case PdfZoomMode.ActualSize:
                        return "ActualSize";
                    case PdfZoomMode.Custom:
                        return "Custom";
                    case PdfZoomMode.FitToVisible:
                        return "FitToVisible";
                    case PdfZoomMode.FitToWidth:
                        return "FitToWidth";
                    case PdfZoomMode.PageLevel:
                        return "PageLevel";
                    default:
                        return "ActualSize";
                }
            }
            set {
                // Parsing ignores case and surrounding spaces, so "fitToWidth " selects
                // FitToWidth. Unknown text selects ActualSize, and null throws at Trim.
                switch (value.Trim().ToLower()) {
                    case "actualsize":
                        pdfViewer.ZoomMode = PdfZoomMode.ActualSize;
                        break;
                    case "custom":
                        pdfViewer.ZoomMode = PdfZoomMode.Custom;
                        break;
                    case "fittovisible":
                        pdfViewer.ZoomMode = PdfZoomMode.FitToVisible;
                        break;
                    case "fittowidth":
                        pdfViewer.ZoomMode = PdfZoomMode.FitToWidth;
                        break;
                    case "pagelevel":
                        pdfViewer.ZoomMode = PdfZoomMode.PageLevel;
                        break;
                    default:
                        pdfViewer.ZoomMode = PdfZoomMode.ActualSize;
                        break;
                }
            }
        }


        /// <summary>
        /// Built new on each read; the names match the values the ZoomMode setter accepts.
        /// </summary>
        public string[] ZoomModes {
            get {
                return new string[] { "ActualSize", "Custom", "FitToVisible", "FitToWidth", "PageLevel" };
            }
        }

        #endregion



        #region Methods

        /// <summary>
        /// Displays an About... containing the DLL version number, a ckeck for new version, etc.
        /// </summary>
        public void About() {
           // All content of the About box comes from the license object.
           license.About();
        }


        /// <summary>
        /// Clears the current selection
        /// </summary>
        public void ClearSelection() {
            // Pass-through to the viewer.
            pdfViewer.ClearSelection();
        }



        /// <summary>
        /// Closes the Find Dialog
        /// </summary>
        public void CloseFindDialog() {
            // Hide and Close are skipped when no dialog exists. The finally block disposes and
            // clears the field even if Close throws, and any exception from Dispose is swallowed,
            // so repeated calls do nothing further.
            try {
                findDialog?.Hide();
                findDialog?.Close();
            } finally {
                try {
                    findDialog?.Dispose();
                    findDialog = null;
                } catch {
                }
            }
        }


        /// <summary>
        ///  Closes the current document
        /// </summary>
        public void CloseDocument() {
            // Pass-through to the viewer.
            pdfViewer.CloseDocument();
        }


        /// <summary>
        /// Finds the next occurrence of the specified text and returns information about the hit 
        /// </summary>
        /// <param name="text">the text to be searched</param>
        /// <param name="caseSensitive">True, if the search should be case sensitive, False otherwise</param>
        /// <param name="wholeWords">True, if whole words only shoud be found, False otherwise</param>
        /// <returns>an APL nested matrix containing hit information</returns>
        public object FindNextText(string text, bool caseSensitive, bool wholeWords) {
            // Holds at most one hit; the list and the sort give it the same packing shape as
            // FindText.
            var res = new List<FindResult>();

            try {

                // Each call runs a single forward search with the given options.
                var sp = new PdfTextSearchParameters();
                sp.CaseSensitive = caseSensitive;
                sp.WholeWords = wholeWords;
                sp.Direction = PdfTextSearchDirection.Forward;

                // The status is not tested here, so any result returned without an exception
                // becomes one column. An exception leaves the list empty and produces a 3-by-0
                // matrix.
                PdfTextSearchResults searchResults = pdfViewer.FindText(text, sp);

                // word(s)
                var words = new List<string>();
                foreach (PdfWord w in searchResults.Words) words.Add(w.Text);

                // rectangle(s)
                var rectangles = new List<double[]>();
                var b = searchResults.Rectangles;
                foreach (PdfOrientedRectangle r in b) {
                    // Start point is (Left, Top − Height) and end point is (Left + Width, Top).
                    // For Left 100, Top 700, Width 40, Height 16, the stored entry is 684, 100,
                    // 700, 140, in the Y, X, Y, X order that Select takes.
                    var documentPosition = new PdfDocumentPosition(searchResults.PageNumber, new PdfPoint(r.Left, r.Top - r.Height));
                    var endDocumentPosition = new PdfDocumentPosition(searchResults.PageNumber, new PdfPoint(r.Left + r.Width, r.Top));
                    rectangles.Add(new double[] { documentPosition.Point.Y, documentPosition.Point.X, endDocumentPosition.Point.Y, endDocumentPosition.Point.X });
                }

                // Transposed to 4 rows by one column per rectangle.
                double[,] positions = new double[4, rectangles.Count];

                for (int i = 0; i < rectangles.Count; i++) {
                    // Rounded to two decimals, so 684.4567 becomes 684.46.
                    positions[0, i] = Math.Round(rectangles[i][0], 2);
                    positions[1, i] = Math.Round(rectangles[i][1], 2);
                    positions[2, i] = Math.Round(rectangles[i][2], 2);
                    positions[3, i] = Math.Round(rectangles[i][3], 2);
                }

                res.Add(new FindResult() { PageNumber = searchResults.PageNumber, Words = words.ToArray(), Positions = positions });
            } catch { }

            // With one entry the sort changes nothing; it keeps the packing identical to FindText.
            res = res.OrderBy(x => x.PageNumber).ToList();

            // Packed as 3 rows by N columns: row 0 holds the page number, row 1 the string array
            // of words, and row 2 the 4-by-k positions matrix.
            var resultsArray = new object[3, res.Count];

            for (int i = 0; i < res.Count; i++) {
                resultsArray[0, i] = res[i].PageNumber;
                resultsArray[1, i] = res[i].Words;
                resultsArray[2, i] = res[i].Positions;
            }

            var resultForAPL = (object)resultsArray;

            // Returned as object to match the IViewer signature.
            return resultForAPL;
        }



        /// <summary>
        /// Finds the previous occurrence of the specified text and returns information about the hit 
        /// </summary>
        /// <param name="text">the text to be searched</param>
        /// <param name="caseSensitive">True, if the search should be case sensitive, False otherwise</param>
        /// <param name="wholeWords">True, if whole words only shoud be found, False otherwise</param>
        /// <returns>an APL nested matrix containing hit information</returns>
        public object FindPreviousText(string text, bool caseSensitive, bool wholeWords) {

            // texts(len(words) x 1) , pages(len(page numbers) X 1) , rectangles(4 X len(page numbers))

            var res = new List<FindResult>();

            // Same flow as FindNextText; any exception leaves the list empty.
            try {

                var sp = new PdfTextSearchParameters();
                sp.CaseSensitive = caseSensitive;
                sp.WholeWords = wholeWords;
                // The only difference from FindNextText is the Backward direction.
                sp.Direction = PdfTextSearchDirection.Backward;

                // No status test here either: an exception gives a 3-by-0 result, otherwise
                // exactly one column.
                PdfTextSearchResults searchResults = pdfViewer.FindText(text, sp);

                // word(s)
                var words = new List<string>();
                foreach (PdfWord w in searchResults.Words) words.Add(w.Text);

                // rectangle(s)
                var rectangles = new List<double[]>();
                var b = searchResults.Rectangles;
                foreach (PdfOrientedRectangle r in b) {
                    // Same corner conversion as FindNextText: (Left, Top − Height) then (Left +
                    // Width, Top), stored Y before X.
                    var documentPosition = new PdfDocumentPosition(searchResults.PageNumber, new PdfPoint(r.Left, r.Top - r.Height));
                    var endDocumentPosition = new PdfDocumentPosition(searchResults.PageNumber, new PdfPoint(r.Left + r.Width, r.Top));
                    rectangles.Add(new double[] { documentPosition.Point.Y, documentPosition.Point.X, endDocumentPosition.Point.Y, endDocumentPosition.Point.X });
                }

                double[,] positions = new double[4, rectangles.Count];

                for (int i = 0; i < rectangles.Count; i++) {
                    positions[0, i] = Math.Round(rectangles[i][0], 2);
                    positions[1, i] = Math.Round(rectangles[i][1], 2);
                    positions[2, i] = Math.Round(rectangles[i][2], 2);
                    positions[3, i] = Math.Round(rectangles[i][3], 2);
                }

                res.Add(new FindResult() { PageNumber = searchResults.PageNumber, Words = words.ToArray(), Positions = positions });
            } catch { }

            // Sorting a single entry changes nothing; the packing stays the same as in the other
            // Find methods.
            res = res.OrderBy(x => x.PageNumber).ToList();

            var resultsArray = new object[3, res.Count];

            for (int i = 0; i < res.Count; i++) {
                resultsArray[0, i] = res[i].PageNumber;
                resultsArray[1, i] = res[i].Words;
                resultsArray[2, i] = res[i].Positions;
            }

            var resultForAPL = (object)resultsArray;

            return resultForAPL;
        }



        /// <summary>
        /// Finds all occurrences of the specified text and returns information about the hit 
        /// </summary>
        /// <param name="text">the text to be searched</param>
        /// <param name="caseSensitive">True, if the search should be case sensitive, False otherwise</param>
        /// <param name="wholeWords">True, if whole words only shoud be found, False otherwise</param>
        /// <returns>an APL nested matrix containing hit information</returns>
        public object FindText(string text, bool caseSensitive, bool wholeWords) {
            // texts(len(words) x 1) , pages(len(page numbers) X 1) , rectangles(4 X len(page numbers))

            var res = new List<FindResult>();


            // Resets the current page to 1 before the forward searches; this also changes the page
            // the viewer shows.
            pdfViewer.CurrentPageNumber = 1;

            // Repeats until a search reports a status other than Found or throws; each found hit
            // adds one column.
            while (true) {
                try {
                    var sp = new PdfTextSearchParameters();
                    sp.CaseSensitive = caseSensitive;
                    sp.WholeWords = wholeWords;
                    sp.Direction = PdfTextSearchDirection.Forward;

                    PdfTextSearchResults searchResults = pdfViewer.FindText(text, sp);
                    // This status test is the normal exit; without it the loop could end only
                    // through an exception.
                    if (searchResults.Status != PdfTextSearchStatus.Found) break;

                    // word(s)
                    var words = new List<string>();
                    foreach (PdfWord w in searchResults.Words) words.Add(w.Text);

                    // rectangle(s)
                    var rectangles = new List<double[]>();
                    var b = searchResults.Rectangles;
                    foreach (PdfOrientedRectangle r in b) {
                        var documentPosition = new PdfDocumentPosition(searchResults.PageNumber, new PdfPoint(r.Left, r.Top - r.Height));
                        var endDocumentPosition = new PdfDocumentPosition(searchResults.PageNumber, new PdfPoint(r.Left + r.Width, r.Top));
                        rectangles.Add(new double[] { documentPosition.Point.Y, documentPosition.Point.X, endDocumentPosition.Point.Y, endDocumentPosition.Point.X });
                    }

                    double[,] positions = new double[4, rectangles.Count];

                    for (int i = 0; i < rectangles.Count; i++) {
                        positions[0, i] = Math.Round(rectangles[i][0], 2);
                        positions[1, i] = Math.Round(rectangles[i][1], 2);
                        positions[2, i] = Math.Round(rectangles[i][2], 2);
                        positions[3, i] = Math.Round(rectangles[i][3], 2);
                    }

                    // One column per hit, so a document with 32 hits yields 32 columns.
                    res.Add(new FindResult() { PageNumber = searchResults.PageNumber, Words = words.ToArray(), Positions = positions });
                } catch { break; }
            }

            // OrderBy is stable, so hits are grouped by page and hits on the same page keep the
            // order in which they were found.
            res = res.OrderBy(x => x.PageNumber).ToList();

            var resultsArray = new object[3, res.Count];

            for (int i = 0; i < res.Count; i++) {
                resultsArray[0, i] = res[i].PageNumber;
                resultsArray[1, i] = res[i].Words;
                resultsArray[2, i] = res[i].Positions;
            }

            // With no hits, both branches give a 3-by-0 array.
            var resultForAPL = (res.Count == 0) ? new object[3, 0] : (object)resultsArray;

            return resultForAPL;
        }




        /// <summary>
        /// Gets all the text from the current loaded pdf document
        /// </summary>
        /// <returns></returns>
        public object GetAllText() {
            // Selecting all replaces any current selection, and the ClearSelection afterwards
            // leaves nothing selected, so a selection made before the call is lost.
            pdfViewer.SelectAllText();
            var res = pdfViewer.GetSelectionContent();
            pdfViewer.ClearSelection();
            // Returned as object to match the IViewer signature.
            return res.Text;
        }


        /// <summary>
        /// Gets the text currently selected in the document
        /// </summary>
        /// <returns>a string containing the currently selected text or '' of no text is selected</returns>
        public object GetSelectionContent() {
            // Reads the text of the current selection without changing the selection.
            return pdfViewer.GetSelectionContent().Text;
        }


        /// <summary>
        /// Allows you to hide a specific ribbon button
        /// </summary>
        /// <param name="pageName">currently always ''</param>
        /// <param name="pageGroupName">the name of the pagegroup containing the button to hide</param>
        /// <param name="buttonName">the name of the button to hide</param>
        public void HideButton(string pageName, string pageGroupName, string buttonName) {
            // An empty page name means the first ribbon page. The button is matched by link
            // caption, exactly and case-sensitively, and an unmatched name does nothing.
            if (pageName == "") pageName = ribbonControl.Pages[0].Text;
            BarButtonItemLink item = GetItemLink(pageName, pageGroupName, buttonName);
            if (item != null) item.Visible = false;
        }


        /// <summary>
        /// Allows you to hide a specific ribbon page group
        /// </summary>
        /// <param name="pageName">currently always ''</param>
        /// <param name="pageGroupName">the name of the pagegroup to hide</param>
        public void HidePageGroup(string pageName, string pageGroupName) {
            // Same default to the first page; an unknown group name is ignored.
            if (pageName == "") pageName = ribbonControl.Pages[0].Text;
            RibbonPageGroup rpg = GetGroup(pageName, pageGroupName);
            if (rpg != null) rpg.Visible = false;
        }



        /// <summary>
        /// Loads and displays the specified pdf file or URL
        /// 
        /// </summary>
        /// <param name="path">a full path, a relative path, a file name or an URL ending with .pdf</param>
        public void LoadDocument(string path) {

            // A lower-case copy is used only for the scheme test; the original path is what gets
            // loaded. A null path throws here.
            string lowerPath = path.ToLower();

            if ((lowerPath.Contains("http:") || lowerPath.Contains("https:")) || lowerPath.Contains("://")) {  // load from the web
                string url = path;
                MemoryStream stream;
                WebClient client = new WebClient();
                // Downloads the whole file into memory before the viewer sees it; network failures
                // surface as exceptions from DownloadData.
                byte[] data = client.DownloadData(url);
                stream = new MemoryStream(data);
                pdfViewer.LoadDocument(stream);
            } else
                pdfViewer.LoadDocument(path);            
        }


        /// <summary>
        /// Selects a defined portion of the pdf document displayed in the control
        /// </summary>
        /// <param name="pageNumber">the document page we want to select text in</param>
        /// <param name="startY">the vertical position of the rectangle top left corner</param>
        /// <param name="startX">the horizontal position of the rectangle top left corner</param>
        /// <param name="endY">the vertical position of the rectangle bottom right corner</param>
        /// <param name="endX">the horizontal position of the rectangle bottom right corner</param>
        public void Select(int pageNumber, double startY, double startX, double endY, double endX) {
            // Clearing first makes the new selection replace the old one rather than extend it.
            pdfViewer.ClearSelection();
            // The arguments arrive Y first, matching a positions column from the Find methods,
            // while PdfPoint takes X first, so the order is swapped here.
            PdfDocumentPosition documentPosition = new PdfDocumentPosition(pageNumber, new PdfPoint(startX, startY));
            PdfDocumentPosition endDocumentPosition = new PdfDocumentPosition(pageNumber, new PdfPoint(endX, endY));
            // Moves to the page and scrolls the start point into view before selecting.
            pdfViewer.CurrentPageNumber = pageNumber;
            pdfViewer.EnsureVisibility(documentPosition);
            pdfViewer.Select(documentPosition, endDocumentPosition);
        }


        public void ShowFindDialog() {
        }


        /// <summary>
        /// Allows you to show a specific ribbon button
        /// </summary>
        /// <param name="pageName">currently always ''</param>
        /// <param name="pageGroupName">the name of the pagegroup containing the button to show</param>
        /// <param name="buttonName">the name of the button to show</param>
        public void ShowButton(string pageName, string pageGroupName, string buttonName) {
            // Mirror of HideButton that sets the link visible.
            if (pageName == "") pageName = ribbonControl.Pages[0].Text;
            BarButtonItemLink item = GetItemLink(pageName, pageGroupName, buttonName);
            if (item != null) item.Visible = true;
        }


        /// <summary>
        /// Allows you to show a specific ribbon page group
        /// </summary>
        /// <param name="pageName">currently always ''</param>
        /// <param name="pageGroupName">the name of the pagegroup to show</param>
        public void ShowPageGroup(string pageName, string pageGroupName) {
            // Mirror of HidePageGroup that sets the group visible.
            if (pageName == "") pageName = ribbonControl.Pages[0].Text;
            RibbonPageGroup rpg = GetGroup(pageName, pageGroupName);
            if (rpg != null) rpg.Visible = true;
        }


        /// <summary>
        ///  This method can be used to start an application based on the document you supply, for example,
        ///  Notepad if you send it a *.txt file, Word if you send it a *.doc file, Excel if you send it a *.xls file,
        ///  Powerpoint if you send it a *.ppt file, and your favoritre web browser when you send it a URL
        /// </summary>
        /// <param name="name">a URL or the full path of a document that has a file type associated with an application in the calling computer</param>
        public void StartProcess(string name) {
            // Null, empty or all-blank names return without doing anything.
            if (name == null || name.Trim()=="")
                return;
            try {
                Process proc = new Process();
                ProcessStartInfo procStartInfo = proc.StartInfo;
                procStartInfo.FileName = name;
                procStartInfo.Arguments = String.Empty;
                // With the "Open" verb and no arguments, the shell opens the file or URL with its
                // associated application.
                procStartInfo.Verb = "Open";
                procStartInfo.WindowStyle = ProcessWindowStyle.Normal;
                proc.Start();
            } catch {
                System.Windows.Forms.MessageBox.Show("Could not start:\n\n" + name +
                                                     "\n\nPlease verify that this is a valid URL or existing file name",
                                                      MessageBoxCaption, 
                                                      System.Windows.Forms.MessageBoxButtons.OK, 
                                                      System.Windows.Forms.MessageBoxIcon.Warning);
            }
        }

        #endregion





        #region Private methods and events


        /// <summary>
        /// Empty handler; its subscription in the constructor keeps ButtonItemClick non-null.
        /// </summary>
        void Viewer_ButtonItemClick(string buttonName) {
        }


        /// <summary>
        /// Adds the Find group to the first ribbon group and shows it only when a document is loaded
        /// </summary>
        private void AddFindPageGroup() {
            // Builds the Find group from scratch. It starts hidden, PdfViewer_DocumentChanged
            // shows it, and PdfViewer_DocumentClosing hides it again.
            findPageGroup = new RibbonPageGroup();
            txtSearch = new BarEditItem();
            RepositoryItemTextEdit repositoryItemTextEdit1 = new RepositoryItemTextEdit();
            ckCaseSensitive = new BarEditItem();
            repositoryItemCheckEdit1 = new RepositoryItemCheckEdit();
            ckWholeWordsOnly = new BarEditItem();
            repositoryItemCheckEdit2 = new RepositoryItemCheckEdit();
            BarButtonItem btnPrevious = new BarButtonItem();
            BarButtonItem btnNext = new BarButtonItem();

            // Link order sets the on-screen order: search box, the two check boxes, then Previous
            // and Next.
            findPageGroup.ItemLinks.Add(txtSearch);
            findPageGroup.ItemLinks.Add(ckCaseSensitive);
            findPageGroup.ItemLinks.Add(ckWholeWordsOnly);
            findPageGroup.ItemLinks.Add(btnPrevious);
            findPageGroup.ItemLinks.Add(btnNext);
            findPageGroup.Name = "findPageGroup";
            findPageGroup.Text = "Find";

            txtSearch.Caption = "Search";
            txtSearch.Edit = repositoryItemTextEdit1;
            // Editor widths: 120 for the text box, 90 and 108 for the two check boxes.
            txtSearch.EditWidth = 120;
            txtSearch.Id = 1;
            txtSearch.Name = "txtSearch";

            repositoryItemTextEdit1.AutoHeight = false;
            repositoryItemTextEdit1.Name = "repositoryItemTextEdit1";
            //
            // ckCaseSensitive
            //
            ckCaseSensitive.Edit = repositoryItemCheckEdit1;
            ckCaseSensitive.EditWidth = 90;
            ckCaseSensitive.Id = 2;
            ckCaseSensitive.Name = "ckCaseSensitive";
            repositoryItemCheckEdit1.AutoHeight = false;
            repositoryItemCheckEdit1.Caption = "Case Sensitive";
            repositoryItemCheckEdit1.GlyphAlignment = DevExpress.Utils.HorzAlignment.Near;
            repositoryItemCheckEdit1.Name = "repositoryItemCheckEdit1";
            // The grayed state is turned off, so each box holds only true or false.
            repositoryItemCheckEdit1.AllowGrayed = false;
            repositoryItemCheckEdit1.Appearance.BackColor = System.Drawing.Color.Transparent;
            //
            // ckWholeWordsOnly
            //
            ckWholeWordsOnly.Edit = repositoryItemCheckEdit2;
            ckWholeWordsOnly.EditWidth = 108;
            ckWholeWordsOnly.Id = 3;
            ckWholeWordsOnly.Name = "ckWholeWordsOnly";
            repositoryItemCheckEdit2.AutoHeight = false;
            repositoryItemCheckEdit2.Caption = "Whole Words Only";
            repositoryItemCheckEdit2.GlyphAlignment = DevExpress.Utils.HorzAlignment.Near;
            repositoryItemCheckEdit2.Name = "repositoryItemCheckEdit2";
            repositoryItemCheckEdit2.AllowGrayed = false;
            repositoryItemCheckEdit2.Appearance.BackColor = System.Drawing.Color.Transparent;

            // btnPrevious
            btnPrevious.Caption = "Previous";
            btnPrevious.Id = 4;
            btnPrevious.Name = "btnPrevious";
            btnPrevious.Glyph = WELROFEN.Objects.Pdf.Properties.Resources.Search216np;
            // Previous and Next share a glyph and differ only in caption and handler.
            btnPrevious.ItemClick += BtnPrevious_ItemClick;

            // btnNext
            btnNext.Caption = "Next";
            btnNext.Id = 5;
            btnNext.Name = "btnNext";
            btnNext.Glyph = WELROFEN.Objects.Pdf.Properties.Resources.Search216np;
            btnNext.ItemClick += BtnNext_ItemClick;

            // Both boxes start at false, so Convert.ToBoolean in the click handlers reads false
            // before the user changes them.
            ckCaseSensitive.EditValue = false;
            ckWholeWordsOnly.EditValue = false;

            // Hidden until a document is loaded, because the search handlers need an open
            // document.
            findPageGroup.Visible = false;
            ribbonControl.Pages[0].Groups.Add(findPageGroup);
        }



        /// <summary>
        /// Adds the Links group to the first ribbon group
        /// </summary>
        private void AddLinksPageGroup() {

            // A single Open Link button whose click raises ButtonItemClick and, unless
            // EventsFireInAPL is true, opens the selected text.
            linksPageGroup = new RibbonPageGroup();
            BarButtonItem btnOpenLink = new BarButtonItem();

            linksPageGroup.ItemLinks.Add(btnOpenLink);
            linksPageGroup.Name = "linksPageGroup";
            linksPageGroup.Text = "Links";

            btnOpenLink.Caption = "Open Link";
            btnOpenLink.Id = 4;
            btnOpenLink.Name = "btnOpenLink";
            btnOpenLink.Glyph = WELROFEN.Objects.Pdf.Properties.Resources.Link16np;
            btnOpenLink.ItemClick += BtnOpenLink_ItemClick;

            // Appended to the first ribbon page, after the groups already on it.
            ribbonControl.Pages[0].Groups.Add(linksPageGroup);
        }



        /// <summary>
        /// Converts a base64-encoded string to an image
        /// </summary>
        /// <param name="base64String">the string to convert to an image</param>
        /// <returns>the image</returns>
        public System.Drawing.Image Base64ToImage(string base64String) {
            // Convert Base64 String to byte[]
            byte[] imageBytes = Convert.FromBase64String(base64String);
            // The MemoryStream wraps the decoded bytes; an invalid base64 string throws
            // FormatException from FromBase64String.
            MemoryStream ms = new MemoryStream(imageBytes, 0, imageBytes.Length);

            // Convert byte[] to Image
            ms.Write(imageBytes, 0, imageBytes.Length);
            // The stream is not disposed here, which GDI+ requires for as long as an image created
            // with Image.FromStream is in use.
            System.Drawing.Image image = System.Drawing.Image.FromStream(ms, true);
            return image;
        }



        /// <summary>
        /// Creates a DevExpress.Utils.SuperToolTip object based on the specified array of strings
        /// 
        /// For example, CreateSuperToolTip(new string[] { "Subdivide", "This will subdivide...", "SubdivideShare.png", "SubdivideHelp.png" });
        /// </summary>
        /// <param name="stooltip">an array of strings containing settings for setting up a SuperToolTip object</param>
        /// <returns>a DevExpress.Utils.SuperToolTip object</returns>
        private DevExpress.Utils.SuperToolTip CreateSuperToolTip(string[] stooltip) {
            // "Subdivide", "This will subdivide...", "SubdivideShare.png", "SubdivideHelp.png"

            DevExpress.Utils.SuperToolTip stt = new DevExpress.Utils.SuperToolTip();
            // The setup args collect title, contents and footer, and the single Setup call below
            // applies them together.
            DevExpress.Utils.SuperToolTipSetupArgs args = new DevExpress.Utils.SuperToolTipSetupArgs();

            // Counts the text entries used so far (title, contents, footer); an image can become
            // the contents image only while fewer than two have been used.
            int countnonpng = 0;

            for (int i = 0; i < stooltip.Length; i++) {
                // Element 0 is always the title, even when it names a .png.
                if (i == 0) {
                    args.Title.Text = stooltip[i].AV2ANSI(this.CalledFromAPL);
                    countnonpng++;
                } else {
                    // Entries containing ".png" are loaded through GetImage. For
                    // {"Title","a.png","Body"}, Title sets the title; a.png arrives with one text
                    // entry used, so it becomes the contents image; Body then becomes the contents
                    // text.
                    if (stooltip[i].Contains(".png") && (args.Contents.Image == null && countnonpng < 2)) {
                        System.Drawing.Image img = GetImage(stooltip[i]);
                        args.Contents.Image = img;
                    } else if (stooltip[i].Contains(".png")) {
                        args.ShowFooterSeparator = true;
                        System.Drawing.Image img = GetImage(stooltip[i]);
                        args.Footer.Image = img;
                    } else if (args.Contents.Text.Trim() == "") {
                        args.Contents.Text = stooltip[i].AV2ANSI(this.CalledFromAPL);
                        countnonpng++;
                    } else {
                        args.ShowFooterSeparator = true;
                        args.Footer.Text = stooltip[i].AV2ANSI(this.CalledFromAPL);
                        countnonpng++;
                    }
                }
            }

            stt.Setup(args);

            // HTML formatting in the tooltip text is enabled after Setup.
            stt.AllowHtmlText = DefaultBoolean.True;
            // Sets the style on the shared default controller, which affects every tooltip that
            // uses it.
            defaultTooltipController.ToolTipStyle = ToolTipStyle.Windows7;

            return stt;
        }



        /// <summary>
        /// Returns the first button item, on a page and group with matching text, whose item
        /// caption equals buttonName. All comparisons are exact and case-sensitive, and the result
        /// is null when nothing matches.
        /// </summary>
        private BarItem GetButton(string pageName, string groupName, string buttonName) {
            foreach (RibbonPage page in ribbonControl.Pages) {
                if (page.Text == pageName) {
                    foreach (RibbonPageGroup grp in page.Groups) {
                        if (grp.Text == groupName) {
                            foreach (var lnk in grp.ItemLinks) {
                                if (lnk is BarButtonItemLink) {
                                    BarButtonItemLink _button = (BarButtonItemLink)lnk;
                                    if (_button.Item != null) {
                                        BarItem item = _button.Item;
                                        if (item.Caption == buttonName)
                                            return item;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Gets the full path of the current module
        /// </summary>
        private string GetCurrentAssemblyPath() {
            // Directory of the file this assembly was loaded from.
            return Path.GetDirectoryName(
                       Assembly.GetExecutingAssembly().Location);
        }

        private static Stream GetDocumentStream() {
            // Tries the manifest name "Demo.pdf" first, then "Data.Demo.pdf"; returns null when
            // neither exists.
            Assembly assembly = Assembly.GetExecutingAssembly();
            Stream result = assembly.GetManifestResourceStream("Demo.pdf");
            return result == null ? assembly.GetManifestResourceStream("Data.Demo.pdf") : result;
        }

        private string GetFullButtonName(BarItemLink item) {
            // The link has to sit in a ribbon page group's item collection; otherwise the as-cast
            // yields null and the PageGroup access throws. The page part of the name is fixed text
            // and is not read from the page.
            RibbonPageGroup grp = (item.LinkedObject as RibbonPageGroupItemLinkCollection).PageGroup;
            // 'PDF Viewer_Links_Open Link'
            return "PDF Viewer_" + grp.Text + "_" + item.Caption;
        }


        /// <summary>
        /// Returns the first group with exactly matching text on any page with exactly matching
        /// text, or null when there is none.
        /// </summary>
        private RibbonPageGroup GetGroup(string pageName, string groupName) {
            foreach (RibbonPage page in ribbonControl.Pages) {
                if (page.Text == pageName) {
                    foreach (RibbonPageGroup grp in page.Groups)
                        if (grp.Text == groupName) return grp;
                }
            }
            return null;
        }


        /// <summary>
        /// Gets an image from a manifest resource or from an external DLL
        /// </summary>
        /// <param name="imageFileName">the name of the image file to get from a manifest resource or an external DLL</param>
        /// <returns>the image</returns>
        System.Drawing.Image GetImage(string imageFileName) {
            string filePath = Path.Combine(currentAssemblyPath, "Images");
            Image unknown;
            // Fallback image, decoded on every call and returned whenever the image DLL or the
            // requested resource cannot be loaded.
            string imageBASE64 = "iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAABGdBTUEAAK/INwWK6QAAABl0RVh0U29mdHdhcmUAQWRvYmUgSW1hZ2VSZWFkeXHJZTwAAAKJSURBVDhPZZNdSFNxGMafM225zablKj/XDG82K6hAIfAivPGupKRAtAuJNE4liUWtRKguulC868MuuppNSY3SchBEUWnNdLo5NBSd5szMm66C7by9/6NnbfMPB87X73ne5zn/AyStP5fKHOvVh10rlY5wqMJOs8eLaKqkYNl3KMc1XLTLkfx+7JqqivXrtUfcPysdyvdiEwVsOpq0SjSeL9FonkQj1jT6sN9CnmyTuxvQJwgJ+FfVAd98qSU6XShRcB/IXwDy5YO+5YG+5oCGs0Ef94CGdhuUnvRtvtZ4kdVTdvdCSVZ02gb63dlGy7flBHiE4dlrDfTjUQe9s4D6zXrlQQpc6hThE0WOpYpCZcYmqbC2Fm/J5GVnDdbuhx52kCcT9ESSlBuAA4vlBX0zdoM69lJjDSmRSExk/qZMs9cbYtfimb++ht5kgHqMOmqV0Ie5Y7lrU1xYwAqa4MwLlxNFNDoGs/uAmWOkS+SUsIrgUUvEvwmPcWHeXM4rs0g0GnMmPledN+GXO0C9RlAz8Bdj9oyIjxvXYJF5Lm5sTSXYLNMgOwu4P50jGEBXhMCwzbAmvvMoO39Jhtk5fpLJJlmFn7P7szRQPTjC2yz0fc5N3QJrmScvJHYyflVW3TtTQGfAJXabcHAwU6d82gsK3W9RJ9bgIc48yI2Pnf8vErjTQq7toEZAKROfUaynRvQMmHXKe94kc/ecamECfs3wK878gsf21tWQv9Wpjt4uQTmNzY0kBMS2bNdjwm1E1LOTt2sS3GvaKK2LndsYPgv4ipP/hyq+0ZQC911+oYtdRFkqyIUJ8HEq6CKPfRJwb4Hj/6xyznVOB1edhJVagKo3jjCDrlItcxzwD6Vn8syj+Cl5AAAAAElFTkSuQmCC";
            Image imgBase64 = Base64ToImage(imageBASE64);

            // try to obtain the passed file from the embedded resource
            Assembly ass = null;
            try {
                // Assembly.LoadFile needs a full path, so ImagesDll is combined with the
                // assembly's directory; a missing or invalid file returns the fallback.
                ass = Assembly.LoadFile(Path.Combine(currentAssemblyPath, ImagesDll));
            } catch {
                return imgBase64;
            }
            if (ass == null) return imgBase64;

            // Looks up the resource by the exact name passed in, which has to match the manifest
            // name inside the images assembly.
            Stream imageStream = ass.GetManifestResourceStream(imageFileName);
            try {
                unknown = Image.FromStream(imageStream);
                return unknown;
            } catch (ArgumentException) {
                return imgBase64;
            } finally {
                if (imageStream != null) {
                    imageStream.Dispose();
                }
            }
        }


        /// <summary>
        /// Gets an embedded image(mainly used for s toolbtip images)
        /// </summary>
        /// <param name="imageName">the embedded resource image file name, for example, "Subdivide.png", or "Help.png"</param>
        /// <returns>the image</returns>
        private static System.Drawing.Image GetImageFromResources(string imageName) {
            // Tries the plain resource name, then the same name with an "Images." prefix, so
            // "Help.png" is looked up as "Help.png" and then as "Images.Help.png".
            Assembly execAssembly = System.Reflection.Assembly.GetExecutingAssembly();
            System.IO.Stream stream = execAssembly.GetManifestResourceStream(imageName);
            if (stream == null) stream = execAssembly.GetManifestResourceStream("Images." + imageName);
            return ImageTool.ImageFromStream(stream);
        }


        /// <summary>
        /// Like GetButton, but matches the link's own Caption and returns the link, so visibility
        /// is set per link rather than per item.
        /// </summary>
        private BarButtonItemLink GetItemLink(string pageName, string groupName, string buttonName) {
            foreach (RibbonPage page in ribbonControl.Pages) {
                if (page.Text == pageName) {
                    foreach (RibbonPageGroup grp in page.Groups) {
                        if (grp.Text == groupName) {
                            foreach (BarButtonItemLink lnk in grp.ItemLinks.OfType<BarButtonItemLink>()) {
                                if (lnk.Caption == buttonName) {
                                    return lnk;
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }


        /// <summary>
        /// Returns the first page whose text matches exactly, or null.
        /// </summary>
        private RibbonPage GetPage(string name) {
            foreach (RibbonPage page in ribbonControl.Pages) {
                if (page.Text == name)
                    return page;
            }

            return null;
        }


        /// <summary>
        /// Finds the next occurrence of the specified text in the currently loaded document
        /// </summary>
        private void BtnNext_ItemClick(object sender, ItemClickEventArgs e) {
            // Does nothing without an open document or with blank search text.
            if (!pdfViewer.IsDocumentOpened)
                return;
            // Clears any existing selection before searching.
            pdfViewer.ClearSelection();
            string text = txtSearch.Edit.GetDisplayText(txtSearch.EditValue);
            if (text.Trim() == "")
                return;
            PdfTextSearchParameters searchParams = new PdfTextSearchParameters();
            // Options come from the two Find group check boxes, which start at false.
            searchParams.CaseSensitive = Convert.ToBoolean(ckCaseSensitive.EditValue);
            searchParams.WholeWords = Convert.ToBoolean(ckWholeWordsOnly.EditValue);
            searchParams.Direction = PdfTextSearchDirection.Forward;
            // Searches forward for the text typed in the search box.
            PdfTextSearchResults searchResults = pdfViewer.FindText(text, searchParams);
            if (searchResults.Status == PdfTextSearchStatus.Found) {
                IList<PdfOrientedRectangle> rectangles = searchResults.Rectangles;
                PdfDocumentPosition documentPosition = new PdfDocumentPosition(searchResults.PageNumber, new PdfPoint(rectangles[0].Left, rectangles[0].Top - rectangles[0].Height));
                PdfDocumentPosition endDocumentPosition = new PdfDocumentPosition(searchResults.PageNumber, new PdfPoint(rectangles[0].Left + rectangles[0].Width, rectangles[0].Top));
            } else {
                // Any status other than Found shows "Not found!" with the control's caption.
                System.Windows.Forms.MessageBox.Show("Not found!", MessageBoxCaption, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
            }

        }


        /// <summary>
        /// Raises the ButtonItemClick event, then, unless events fire in APL, opens the selected text as a link or document
        /// </summary>
        private void BtnOpenLink_ItemClick(object sender, ItemClickEventArgs e) {
            // ButtonItemClick is raised in both branches; the handler goes on to open the
            // selection only when EventsFireInAPL is false.
            if (EventsFireInAPL)
                ButtonItemClick(GetFullButtonName(e.Link));  // events fire in APL
            else {
                ButtonItemClick(GetFullButtonName(e.Link));

                // Requires a selection; without one, or with blank selected text, a warning is
                // shown and nothing is started.
                if (!pdfViewer.HasSelection) {
                    System.Windows.Forms.MessageBox.Show("Please select the link you want to open first!", MessageBoxCaption, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                    return;
                }

                // The selected text itself is used as the file name or URL.
                string path = pdfViewer.GetSelectionContent().Text;

                if (path == null || path.Trim() == "") {
                    System.Windows.Forms.MessageBox.Show("Please select the link you want to open first!\n(selection must not be empty)", MessageBoxCaption, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                    return;
                }

                // StartProcess reports its own failures in a warning box.
                StartProcess(path);
            }
        }




        /// <summary>
        /// Finds the previous occurrence of the specified text in the currently loaded document
        /// </summary>
        private void BtnPrevious_ItemClick(object sender, ItemClickEventArgs e) {
            // Same checks and clearing as BtnNext_ItemClick.
            if (!pdfViewer.IsDocumentOpened)
                return;
            pdfViewer.ClearSelection();
            string text = txtSearch.Edit.GetDisplayText(txtSearch.EditValue);
            if (text.Trim() == "")
                return;
            PdfTextSearchParameters searchParams = new PdfTextSearchParameters();
            searchParams.CaseSensitive = Convert.ToBoolean(ckCaseSensitive.EditValue);
            searchParams.WholeWords = Convert.ToBoolean(ckWholeWordsOnly.EditValue);
            // The only difference from Next: the search runs Backward.
            searchParams.Direction = PdfTextSearchDirection.Backward;
            PdfTextSearchResults searchResults = pdfViewer.FindText(text, searchParams);
            if (searchResults.Status == PdfTextSearchStatus.Found) {
                IList<PdfOrientedRectangle> rectangles = searchResults.Rectangles;
                PdfDocumentPosition documentPosition = new PdfDocumentPosition(searchResults.PageNumber, new PdfPoint(rectangles[0].Left, rectangles[0].Top - rectangles[0].Height));
                PdfDocumentPosition endDocumentPosition = new PdfDocumentPosition(searchResults.PageNumber, new PdfPoint(rectangles[0].Left + rectangles[0].Width, rectangles[0].Top));
            } else {
                System.Windows.Forms.MessageBox.Show("Not found!", MessageBoxCaption, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
            }

        }



        /// <summary>
        /// Hides the Find ribbon page group
        /// </summary>
        private void PdfViewer_DocumentClosing(object sender, PdfDocumentClosingEventArgs e) {
            // Hides Find when the document closes, so no search can start without a document.
            findPageGroup.Visible = false;
        }



        /// <summary>
        /// Shows the Find ribbon page group when a document is loaded
        /// </summary>
        private void PdfViewer_DocumentChanged(object sender, PdfDocumentChangedEventArgs e) {
            // Shows Find whenever a document is loaded or changed.
            findPageGroup.Visible = true;
        }


        private void RibbonControl_MinimizedChanged(object sender, EventArgs e) {
            // A minimized ribbon leaves 20 above the viewer and an expanded one leaves 113; with
            // Height 644 the viewer heights are 624 and 531.
            if (ribbonControl.Minimized) {
                pdfViewer.Top = 20;
                pdfViewer.Height = this.Height - 20;
            } else {
                pdfViewer.Top = 113;
                pdfViewer.Height = this.Height - 113;
            }
        }

        void OnAllowFormSkinsItemClick(object sender, ItemClickEventArgs e) {
            // Toggles form skinning globally through SkinManager.
            if (SkinManager.AllowFormSkins) SkinManager.DisableFormSkins(); else SkinManager.EnableFormSkins();
        }

        void OnPdfViewerDocumentChanged(object sender, PdfDocumentChangedEventArgs e) {
            // For "C:\docs\report.pdf" the title becomes "report.pdf - " followed by mainFormText;
            // a null or empty path restores mainFormText alone.
            string fileName = Path.GetFileName(e.DocumentFilePath);
            if (String.IsNullOrEmpty(fileName))
                Text = mainFormText;
            else
                Text = fileName + " - " + mainFormText;
        }

        void OnPdfViewerUriOpening(object sender, PdfUriOpeningEventArgs e) {
            Uri uri = e.Uri;
            // Handled is true only for one fixed absolute URI, compared case-insensitively;
            // relative URIs and all other links leave Handled false.
            e.Handled = uri.IsAbsoluteUri &&
                String.Compare(uri.AbsoluteUri, "Https://go.devexpress.com/Demo_2013_GetStartedOverall.aspx", true) == 0;
        }

        void OnPmSkinsPopup(object sender, EventArgs e) {
            // Syncs the check item with the current global setting each time the menu opens.
            checkItemAllowFormSkins.Checked = SkinManager.AllowFormSkins;
            string skinName = UserLookAndFeel.Default.ActiveSkinName;
            // Disabled while the active skin name contains "Office 2013" or "Office 2016".
            checkItemAllowFormSkins.Enabled = !(skinName.Contains("Office 2013") || skinName.Contains("Office 2016"));
        }

        void OnRibbonControlPaint(object sender, PaintEventArgs e) {
            RibbonViewInfo rvInfo = ribbonControl.ViewInfo;
            // Returns early while the ribbon has no view info or panel yet.
            if (rvInfo == null) return;
            RibbonPanelViewInfo rpvInfo = rvInfo.Panel;
            if (rpvInfo == null) return;
            RibbonPageGroupViewInfoCollection pgvInfos = rpvInfo.Groups;
        }

        void OnSkinsPageCaptionButtonClick(object sender, DevExpress.XtraBars.Ribbon.RibbonPageGroupEventArgs e) {
            // Opens the skins popup at the mouse position in screen coordinates.
            popupSkins.ShowPopup(Control.MousePosition);
        }

        #endregion
    }
}
