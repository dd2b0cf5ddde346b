/*
 * Fills a TreeView with the component hierarchy of the active assembly. One shared instance is
 * bound to the TreeView passed on the first GetInstance call, and later calls return it with that
 * same view. GetMacroSheets adds a root node, and PopulateTreeView recurses depth-first through
 * each component's children. Each node's Tag is an object array holding the component at index 0
 * and its macro sheet type property at index 1.
 */
using TalteVan.SwxCommon;
using System.IO;
using System.Windows.Forms;

namespace TalteVan.MacroSheet
{
    internal sealed class MacroSheets
    {
        private readonly TreeView _tv;
        private static MacroSheets _instance = null;

        private MacroSheets(TreeView tv)
        {
            _tv = tv;
        }

        internal static MacroSheets GetInstance(TreeView tv)
        {
            if (_instance == null)
            {
                _instance = new MacroSheets(tv);
            }

            return _instance;
        }

        internal void GetMacroSheets()
        {
            var activeDoc = MacroSheetMain.GetInstance().GetActiveModelDoc();

            // Nothing is added for parts or when no document is open, and nodes are added without
            // clearing existing ones.
            if (MacroSheetMain.GetInstance().ActiveDocumentType == SolidWorks.Interop.swconst.swDocumentTypes_e.swDocASSEMBLY)
            {
                var startNode = CreateTreeNodeForComponent(activeDoc.ConfigurationManager.ActiveConfiguration.GetRootComponent3(false));
                _tv.Nodes.Add(startNode);
                PopulateTreeView(startNode);
            }
        }

        private void PopulateTreeView(TreeNode parentNode)
        {
            var parentComponent = (SolidWorks.Interop.sldworks.Component2) ((object[]) parentNode.Tag)[0];
            var swChildComp = (object[]) parentComponent.GetChildren();

            for (int i = 0, loopTo = swChildComp.GetUpperBound(0); i <= loopTo; i++)
            {
                // Entries that are not Component2 are skipped.
                if (swChildComp[i] is SolidWorks.Interop.sldworks.Component2 swChild)
                {
                    var childTreeNode = CreateTreeNodeForComponent(swChild);
                    parentNode.Nodes.Add(childTreeNode);
                    PopulateTreeView(childTreeNode);
                }
            }
        }

        private static TreeNode CreateTreeNodeForComponent(SolidWorks.Interop.sldworks.Component2 comp)
        {
            var compModel = (SolidWorks.Interop.sldworks.ModelDoc2)(comp.GetModelDoc2());
            var txt = Path.GetFileNameWithoutExtension(comp.GetPathName());
            var name = comp.Name2;
            // The type is null when the component has no model document; the node text is the file
            // name without extension, and the node's Name is the component's Name2.
            var macroSheetType = compModel == null ? null : SwxCustomProperties.GetPropertyValueFromModel(
                compModel,
                MacroSheetConstants.PropertySolrotiaMsType);
            object[] dataArray = { comp, macroSheetType };
            return new TreeNode(txt) { Name = name, Tag = dataArray };
        }
    }
}
