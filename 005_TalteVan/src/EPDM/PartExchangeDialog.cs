/*
 * Lets the user choose, per component of an assembly, what happens to it: no change, exchange, or
 * one of several save-as variants. On load the tree is bound to the assembly's exchange data list,
 * each node gets an icon, and every subtree under an assembly marked for exchange is locked. The
 * context menu's Opening and Opened handlers decide which items are shown and enabled from the
 * selected nodes. Tsm_Click then changes each selected node's EpdmExchangeData, locks or unlocks
 * assembly subtrees through NodesSetLocked, and repaints through RefreshNode and SetImage. Execute
 * hands everything to ProcessExchanges and closes the dialog.
 */
using System;
using System.Windows.Forms;
using DevComponents.AdvTree;
using SOLROTIA.FrameWork.SolidWorks.Enums;
using Microsoft.VisualBasic;

namespace TalteVan.EPDM
{
    /// <summary>
    /// Dialog für die Verwaltung der Austauaschkomponenten.
    /// </summary>
    partial class PartExchangeDialog
    {
        /// <summary>
        /// Node icon indices; they must match the first three keys set on ImageListTree in
        /// InitializeComponent (0 Assembly, 1 Part, 2 Drawing).
        /// </summary>
        private enum ImageIndexEnum
        {
            Assembly = 0,
            Part = 1,
            Drawing = 2
        }

        /// <summary>
        /// Source of the data the tree shows; its SwxAssembly provides the exchange list, the debug
        /// flag and the final ProcessExchanges call.
        /// </summary>
        private readonly EpdmPartExchanger _partExchanger;

        /// <summary>
        /// Load is subscribed before InitializeComponent, but it only fires when the form is shown,
        /// so _partExchanger is always set by the time the handler reads it.
        /// </summary>
        public PartExchangeDialog(EpdmPartExchanger partExchanger)
        {
            Load += PartExchangeDialog_Load;
            InitializeComponent();
            _partExchanger = partExchanger;
        }

        #region  Event Handlers

        private void PartExchangeDialog_Load(object sender, EventArgs e)
        {
            WindowState = FormWindowState.Normal;
            // Binds the assembly's exchange data to the tree; every later handler reads
            // node.DataKey back as EpdmExchangeData.
            atPartExchanger.DataSource = _partExchanger.SwxAssembly.ExchangeDataList;

            // SelectionString and ActionIndex columns are hidden in the designer and only become
            // visible in debug mode.
            if (_partExchanger.SwxAssembly.DebugMode)
            {
                colSelectionString.Visible = true;
                colActionIndex.Visible = true;
            }

            atPartExchanger.ExpandAll();
            // Runs after binding so the nodes exist; starts unlocked at the tree root, and locking
            // is only switched on below assemblies already marked for exchange.
            InitializeNodes(atPartExchanger, false);

            #region MyRegion

            //Dialog
            cmdExecute.Text = My.Resources.Languages.Language.Dlg_PartExchangner_Execute;
            // Replaces the designer's German captions with texts from the language resources.
            cmdHelp.Text = My.Resources.Languages.Language.Dlg_PartExchangner_Help;

            // Columns
            colAction.Text = My.Resources.Languages.Language.Dlg_PartExchangner_colAction;
            colActionIndex.Text = My.Resources.Languages.Language.Dlg_PartExchangner_colActionIndex;
            colComponent.Text = My.Resources.Languages.Language.Dlg_PartExchangner_colComponent;
            colComponentPath.Text = My.Resources.Languages.Language.Dlg_PartExchangner_colComponentPath;
            colEpdmComponent.Text = My.Resources.Languages.Language.Dlg_PartExchangner_colEpdmComponent;
            colEpdmPath.Text = My.Resources.Languages.Language.Dlg_PartExchangner_colEpdmPath;
            colFilename.Text = My.Resources.Languages.Language.Dlg_PartExchangner_colFilename;

            // Toolstrip
            tsmExchange.Text = My.Resources.Languages.Language.Dlg_PartExchangner_tsmExchange;
            tsmNoChanges.Text = My.Resources.Languages.Language.Dlg_PartExchangner_tsmNoChanges;
            tsmSaveAsGenerateNumber.Text = My.Resources.Languages.Language.Dlg_PartExchangner_tsmSaveAsGenerateNumber;
            tsmSaveAsModelName.Text = My.Resources.Languages.Language.Dlg_PartExchangner_tsmSaveAsModelName;
            tsmSaveAsName.Text = My.Resources.Languages.Language.Dlg_PartExchangner_tsmSaveAsName;
            tsmSelectFolder.Text = My.Resources.Languages.Language.Dlg_PartExchangner_tsmSelectFolder;

            #endregion
        }

        /// <summary>
        /// ProcessExchanges works on the exchange data edited through the menu, then the dialog
        /// closes whatever the outcome.
        /// </summary>
        private void cmdExecute_Click(object sender, EventArgs e)
        {
            // execute
            _partExchanger.SwxAssembly.ProcessExchanges();
            Close();
        }

        /// <summary>
        /// Takes either the AdvTree or a Node through dynamic, since both expose Nodes; walks the
        /// tree depth first, sets each node's type icon and action image, and passes the lock state
        /// down.
        /// </summary>
        private void InitializeNodes(dynamic nodeOrTree, bool locked = false)
        {
            if (nodeOrTree.Nodes != null)
            {
                foreach (Node node in nodeOrTree.Nodes)
                {
                    // Skips nodes without data and nodes that belong to another tree control, so
                    // the cast below only sees bound exchange data.
                    if (node.DataKey != null && (node.TreeControl == atPartExchanger))
                    {
                        var assm = false;
                        var edata = (EpdmExchangeData)node.DataKey;
                        if (locked)
                        {
                            // Adds the Locked flag on top of the current action instead of
                            // replacing it, so clearing that flag later restores the action.
                            edata.ActionIndex = edata.ActionIndex | ExchangeAction.Locked;
                            node.Enabled = false;
                        }
                        // Extension match is case-insensitive; any other extension leaves the
                        // node's icon as it is but still recurses.
                        switch (edata.FileExtension.ToLower())
                        {
                            case ".sldprt":
                                node.ImageIndex = (int)ImageIndexEnum.Part;
                                break;
                            case ".sldasm":
                                node.ImageIndex = (int)ImageIndexEnum.Assembly;
                                // An assembly marked for exchange locks its whole subtree; once
                                // locked is true it stays true for every deeper level.
                                if (edata.ActionIndex == ExchangeAction.Exchange)
                                    assm = true;
                                break;
                            case ".slddrw":
                                node.ImageIndex = (int)ImageIndexEnum.Drawing;
                                break;
                        }
                        SetImage(node);
                        InitializeNodes(node, locked || assm);
                    }
                }
            }
        }

        /// <summary>
        /// Same walk as InitializeNodes, used after a menu action: locking sets the Locked flag and
        /// disables each descendant, unlocking clears the flag and re-enables them.
        /// </summary>
        private void NodesSetLocked(dynamic nodeOrTree, bool locked)
        {
            if (nodeOrTree.Nodes != null)
            {
                foreach (Node node in nodeOrTree.Nodes)
                {
                    if (node.DataKey != null && (node.TreeControl == atPartExchanger))
                    {
                        var assm = false;
                        var edata = (EpdmExchangeData)node.DataKey;
                        if (locked)
                        {
                            edata.ActionIndex = edata.ActionIndex | ExchangeAction.Locked;
                            node.Enabled = false;
                        }
                        else
                        {
                            edata.ActionIndex = edata.ActionIndex & ~ExchangeAction.Locked;
                            node.Enabled = true;
                            // When unlocking, a child assembly that is itself set to Exchange
                            // keeps its own subtree locked, e.g. unlocking A re-enables child
                            // assembly B, but B's parts stay locked because B is still an
                            // exchange.
                            if (edata.ActionIndex == ExchangeAction.Exchange && edata.FileExtension.Equals(".sldasm", StringComparison.OrdinalIgnoreCase))
                                assm = true;
                        }
                        SetImage(node);
                        // Called with the node itself, so only its children change; the node
                        // passed in by Tsm_Click keeps its own state.
                        NodesSetLocked(node, locked || assm);
                    }
                }
            }
        }

        /// <summary>
        /// One handler for every menu item; the sender picks the branch, and each branch applies
        /// the action to every selected node before repainting it.
        /// </summary>
        private void Tsm_Click(object sender, EventArgs e)
        {
            if (ReferenceEquals(sender, tsmNoChanges))
            {
                foreach (Node node in atPartExchanger.SelectedNodes)
                {
                    var edata = (EpdmExchangeData)node.DataKey;
                    // Nodes that are already NoChanges or have NoUiid are left alone but still
                    // repainted.
                    if ((edata.ActionIndex != ExchangeAction.NoChanges) & (edata.ActionIndex != ExchangeAction.NoUiid))
                    {
                        // Only when SwitchState returns false does the handler fill in the action
                        // text and clear the exchange target itself.
                        if (!edata.SwitchState(ExchangeAction.NoChanges))
                        {
                            edata.Action = My.Resources.Languages.Language.Action_NoChanges;
                            edata.ExchangeComponentDirectory = "";
                            edata.ExchangeComponentName = "";
                        }
                        // Leaving exchange on an assembly gives its children back to the user.
                        if (edata.FileExtension.Equals(".sldasm", StringComparison.OrdinalIgnoreCase))
                            NodesSetLocked(node, false);
                    }
                    RefreshNode(node);
                }
            }
            else if (ReferenceEquals(sender, tsmExchange))
            {
                foreach (Node node in atPartExchanger.SelectedNodes)
                {
                    var edata = (EpdmExchangeData)node.DataKey;
                    if (edata.ActionIndex != ExchangeAction.Exchange)
                    {
                        // Switching an assembly to exchange locks and disables everything below
                        // it, since its children come with the exchanged assembly.
                        edata.SwitchState(ExchangeAction.Exchange);
                        if (edata.FileExtension.Equals(".sldasm", StringComparison.OrdinalIgnoreCase))
                            NodesSetLocked(node, true);
                    }
                    RefreshNode(node);
                }
            }
            else if (ReferenceEquals(sender, tsmSaveAsGenerateNumber))
            {
                    foreach (Node node in atPartExchanger.SelectedNodes)
                    {
                        var edata = (EpdmExchangeData)node.DataKey;
                        if (edata.ActionIndex != ExchangeAction.SaveAsGenerateNumber)
                        {
                            if (!edata.SwitchState(ExchangeAction.SaveAsGenerateNumber))
                            {
                                // Action label depends on type: assembly, drawing, or the generic
                                // save-as text for parts and other files.
                                var assm = edata.FileExtension.Equals(".sldasm", StringComparison.OrdinalIgnoreCase);
                                if (assm)
                                    edata.Action = My.Resources.Languages.Language.Action_SaveAs_Assembly;
                                else if (edata.FileExtension.Equals(".slddrw", StringComparison.OrdinalIgnoreCase))
                                    edata.Action = My.Resources.Languages.Language.Action_SaveAs_Drawing;
                                else
                                    edata.Action = My.Resources.Languages.Language.Action_SaveAs;
                            }
                            // An assembly saved under a new number no longer locks its children.
                            if (edata.FileExtension.Equals(".sldasm", StringComparison.OrdinalIgnoreCase))
                                NodesSetLocked(node, false);
                        }
                        RefreshNode(node);
                    }
            }
            else if (ReferenceEquals(sender, tsmSaveAsModelName))
            {
                    foreach (Node node in atPartExchanger.SelectedNodes)
                    {
                        var edata = (EpdmExchangeData)node.DataKey;
                        // Only drawings take this action; other selected nodes are just repainted.
                        if ((edata.ActionIndex != ExchangeAction.SaveDrawingAsModelName) & (edata.FileExtension.Equals(".slddrw", StringComparison.OrdinalIgnoreCase)))
                        {
                            if (!edata.SwitchState(ExchangeAction.SaveDrawingAsModelName))
                            {
                                edata.Action = My.Resources.Languages.Language.Action_SaveAs_Drawing;
                                // Stores a placeholder text as exchange name, not a real file
                                // name.
                                edata.ExchangeComponentName = My.Resources.Languages.Language.ExchangeName_UseModelName;
                            }
                        }
                        RefreshNode(node);
                    }
            }
            else if (ReferenceEquals(sender, tsmSaveAsName))
            {
                    foreach (Node node in atPartExchanger.SelectedNodes)
                    {
                        var edata = (EpdmExchangeData)node.DataKey;
                        // Kept so the node can go back to its earlier state if the user cancels
                        // the save dialog.
                        var oldIndex = edata.ActionIndex;
                        if (edata.ActionIndex != ExchangeAction.SaveAsName)
                        {
                            if (!edata.SwitchState(ExchangeAction.SaveAsName))
                            {
                                var assm = edata.FileExtension.Equals(".sldasm", StringComparison.OrdinalIgnoreCase);
                                if (assm)
                                    edata.Action = My.Resources.Languages.Language.Action_SaveAs_Assembly;
                                else if (edata.FileExtension.Equals(".slddrw", StringComparison.OrdinalIgnoreCase))
                                    edata.Action = My.Resources.Languages.Language.Action_SaveAs_Drawing;
                                else
                                    edata.Action = My.Resources.Languages.Language.Action_SaveAs;
                                // Preset to the current component name so the save dialog opens
                                // with it.
                                edata.ExchangeComponentName = edata.ComponentName;
                            }
                            if (edata.FileExtension.Equals(".sldasm", StringComparison.OrdinalIgnoreCase))
                                NodesSetLocked(node, false);
                        }
                        // Opens one save dialog per selected node; the menu item is only enabled
                        // for a single selection.
                        var filepath = OpenFileSaveDialog(edata);
                        // An empty result means cancel or an already existing file, as
                        // OpenFileSaveDialog returns "" in both cases.
                        if (filepath.Length > 0)
                        {
                            edata.ExchangeComponentDirectory = System.IO.Path.GetDirectoryName(filepath);
                            edata.ExchangeComponentName = System.IO.Path.GetFileName(filepath);
                        }
                        else if (edata.ActionIndex != oldIndex)
                        {
                            // Restores the old action, and if that was exchange on an assembly,
                            // locks its subtree again, undoing the unlock done above.
                            edata.SwitchState(oldIndex);
                            if (oldIndex == ExchangeAction.Exchange && edata.FileExtension.Equals(".sldasm", StringComparison.OrdinalIgnoreCase))
                                NodesSetLocked(node, true);
                        }
                        RefreshNode(node);
                    }
            }
            else if (ReferenceEquals(sender, tsmSelectFolder))
            {
                // A single folder choice is written to every selected node; cancelling the dialog
                // changes nothing.
                using (var fbd = new FolderBrowserDialog())
                {
                    if (fbd.ShowDialog() == DialogResult.OK)
                    {
                        foreach (Node node in atPartExchanger.SelectedNodes)
                        {
                            var edata = (EpdmExchangeData)node.DataKey;
                            edata.ExchangeComponentDirectory = fbd.SelectedPath;
                            RefreshNode(node);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Copies action text, exchange name, exchange directory and numeric action index into the
        /// node's cells, then redraws the action image.
        /// </summary>
        private void RefreshNode(Node node)
        {
            var edata = (EpdmExchangeData)node.DataKey;
            var cel = node.Cells;
            cel.GetByColumnName("colAction").Text = edata.Action;
            cel.GetByColumnName("colEpdmComponent").Text = edata.ExchangeComponentName;
            cel.GetByColumnName("colEpdmPath").Text = edata.ExchangeComponentDirectory;
            cel.GetByColumnName("colActionIndex").Text = edata.ActionIndex.ToString();
            SetImage(node);
        }

        /// <summary>
        /// Puts the action text in the Action cell's tooltip and picks its image by ImageListTree
        /// position: 3 is "no", 4 is "Save", 5 is "Exchange".
        /// </summary>
        private void SetImage(Node node)
        {
            var edata = (EpdmExchangeData)node.DataKey;
            var cell = node.Cells.GetByColumnName("colAction");
            cell.Tooltip = edata.Action;
            cell.ShowToolTips = true;
            // The switch compares the whole value, so an action combined with the Locked flag that
            // equals none of the listed members falls to default.
            switch (edata.ActionIndex)
            {
                case ExchangeAction.NoChanges:
                case ExchangeAction.NoUiid:
                case ExchangeAction.Locked:
                    cell.Images.ImageIndex = 3;
                    cell.ImageAlignment = eCellPartAlignment.NearTop;
                    cell.Text = "";
                    break;
                case ExchangeAction.SaveAsGenerateNumber:
                case ExchangeAction.SaveAsName:
                case ExchangeAction.SaveDrawingAsModelName:
                    cell.Images.ImageIndex = 4;
                    cell.ImageAlignment = eCellPartAlignment.NearTop;
                    cell.Text = "";
                    break;
                case ExchangeAction.Exchange:
                    cell.Images.ImageIndex = 5;
                    cell.ImageAlignment = eCellPartAlignment.NearTop;
                    cell.Text = "";
                    break;
                default:
                    // Index -1 shows no image, and the cell text is left as it was.
                    cell.Images.ImageIndex = -1;
                    break;
            }
        }

        /// <summary>
        /// Asks for a target file for one component and returns its full path, or "" when ed is
        /// null, the dialog is cancelled or the chosen file already exists.
        /// </summary>
        private string OpenFileSaveDialog(EpdmExchangeData ed)
        {
            var result = "";
            if (ed != null)
            {
                string currFile = System.IO.Path.Combine(ed.ExchangeComponentDirectory, ed.ExchangeComponentName);
                using (var saveFileDialog = new SaveFileDialog())
                {
                    saveFileDialog.CheckFileExists = false;
                    // With both name and directory empty the combined path is empty, and the
                    // dialog opens without a preset name or folder.
                    if ((currFile.Length > 0))
                    {
                        saveFileDialog.FileName = System.IO.Path.GetFileName(currFile);
                        saveFileDialog.InitialDirectory = System.IO.Path.GetDirectoryName(currFile);
                    }

                    saveFileDialog.CheckPathExists = true;
                    // Extension is added to names typed without one; the filter below is chosen
                    // from the component type, and an unknown type leaves it unset.
                    saveFileDialog.DefaultExt = "sldprt";
                    saveFileDialog.RestoreDirectory = true;
                    saveFileDialog.Title = My.Resources.Languages.Language.Dlg_PartExchangner_tsmSelectFolder;

                    switch (ed.FileExtension.ToLower())
                    {
                        case ".sldprt":
                            saveFileDialog.Filter = My.Resources.Languages.Language.FileFilter_Part;
                            break;
                        case ".sldasm":
                            saveFileDialog.Filter = My.Resources.Languages.Language.FileFilter_Assembly;
                            break;
                        case ".slddrw":
                            saveFileDialog.Filter = My.Resources.Languages.Language.FileFilter_Drawing;
                            break;
                    }

                    saveFileDialog.AddExtension = true;
                    if (saveFileDialog.ShowDialog(this) == DialogResult.OK)
                    {
                        // Existing files are refused with a message rather than overwritten, and
                        // the result stays "".
                        if (System.IO.File.Exists(saveFileDialog.FileName))
                            Interaction.MsgBox(My.Resources.Languages.Language.Error_NoOverwrite, MsgBoxStyle.Critical);
                        else
                            result = saveFileDialog.FileName;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Only the first selected node is checked, because the loop breaks after one pass; with no
        /// selection isSourceNode stays false and the menu does not open.
        /// </summary>
        private void ExchangeContextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            var isSourceNode = false;
            foreach (Node node in atPartExchanger.SelectedNodes)
            {
                if (node.Enabled)
                    isSourceNode = true;
                // Drawings show the model-name item and hide exchange, assemblies hide both, and
                // all other types show exchange.
                if ((node.DataKey as EpdmExchangeData)?.FileExtension.Equals(".slddrw", StringComparison.InvariantCultureIgnoreCase) == true)
                {
                    tsmSaveAsModelName.Visible = true;
                    tsmExchange.Visible = false;
                }
                else if ((node.DataKey as EpdmExchangeData)?.FileExtension.Equals(".sldasm", StringComparison.InvariantCultureIgnoreCase) == true)
                {
                    tsmSaveAsModelName.Visible = false;
                    tsmExchange.Visible = false;
                }
                else
                {
                    tsmSaveAsModelName.Visible = false;
                    tsmExchange.Visible = true;
                }
                break;
            }

            if (!isSourceNode)
                e.Cancel = true;
        }

        /// <summary>
        /// Starts with every action allowed and lets each selected node only remove options, so the
        /// result is what all selected nodes allow; No change is never disabled here.
        /// </summary>
        private void ExchangeContextMenuStrip_Opened(object sender, EventArgs e)
        {
            var exchangePossible = true;
            var saveAsGenerateNumberPossible = true;
            var saveAsModelNamePossible = true;
            var saveAsNamePossible = true;
            var selectFolderPossible = true;

            if (atPartExchanger.SelectedNodes.Count > 1)
                saveAsNamePossible = false;
            foreach (Node node in atPartExchanger.SelectedNodes)
            {
                var edata = (EpdmExchangeData)node.DataKey;
                // A locked node, i.e. one under an exchanged assembly, blocks every action except
                // No change.
                if ((edata.ActionIndex & ExchangeAction.Locked) > 0)
                {
                    exchangePossible = false;
                    saveAsGenerateNumberPossible = false;
                    saveAsModelNamePossible = false;
                    saveAsNamePossible = false;
                    selectFolderPossible = false;
                }

                if (edata.ActionPossible == ActionPossible.NoActions)
                {
                    exchangePossible = false;
                    saveAsGenerateNumberPossible = false;
                    saveAsModelNamePossible = false;
                    saveAsNamePossible = false;
                    selectFolderPossible = false;
                }

                // Example: with one node flagged OnlyExchange and one flagged
                // OnlySaveAsGenerateNumber, the first turns off all save-as items and folder
                // choice, the second turns off exchange, so only No change stays enabled.
                if ((edata.ActionPossible & ActionPossible.OnlySaveAsName) > 0)
                {
                    saveAsGenerateNumberPossible = false;
                    saveAsModelNamePossible = false;
                    exchangePossible = false;
                    selectFolderPossible = false;
                }

                if ((edata.ActionPossible & ActionPossible.OnlySaveAsGenerateNumber) > 0)
                    exchangePossible = false;

                if ((edata.ActionPossible & ActionPossible.OnlyExchange) > 0)
                {
                    saveAsGenerateNumberPossible = false;
                    saveAsModelNamePossible = false;
                    saveAsNamePossible = false;
                    selectFolderPossible = false;
                }
            }

            // Applied after the loop, once every selected node has been checked.
            tsmExchange.Enabled = exchangePossible;
            tsmSaveAsGenerateNumber.Enabled = saveAsGenerateNumberPossible;
            tsmSaveAsModelName.Enabled = saveAsModelNamePossible;
            tsmSaveAsName.Enabled = saveAsNamePossible;
            tsmSelectFolder.Enabled = selectFolderPossible;
        }

        #endregion  Event Handlers
    }
}
