/*
 * Turns a macro sheet row into the name of the assembly component it refers to. The row's object
 * type decides how the name is worked out, and unknown types fall back to cutting at the first
 * "@".
 */
using System;
using TalteVan.MacroSheet;
using TalteVan.MacroSheet.IO;
using TalteVan.Selection;
using SolidWorks.Interop.sldworks;

namespace TalteVan.SwxCommon.ComponentSelectionStrings
{
	public class AssemblyComponentSelectionString : IComponentSelectionString
	{
		private TreeControlItem _rootNode;

		public AssemblyComponentSelectionString(TreeControlItem rootNode)
		{
			_rootNode = rootNode;
		}

		public string GetComponentSelectionStringFromDataRow(MacroSheetDataRow data)
		{
			string result = string.Empty;
			string firstPart = "";
			string secondPart = "";
			string instanceToHighlight = "";
			string value = data.ObjectType.ToUpper();
			switch (value)
			{
				case "SWSELDIMENSIONS":
				case "SWREADDIMENSIONS":
					// A dimension name is split to find the instance to highlight. That instance
					// is then matched to a component name with its instance number in the active
					// document.
					SwxElemementSelector.GetInstanceToHighlight(ref firstPart, ref secondPart, ref instanceToHighlight, data.ObjectName);
					SwxElemementSelector.GetMatchingComponentNameWithInstanceNumber(MacroSheetMain.GetInstance().GetActiveModelDoc(), instanceToHighlight, ref result);
					break;
				case "SWSELCOMPONENTS":
				case "SWHIDECOMPONENT":
				case "SWSELCONFIGURATIONS":
				case "SWREPLACE":
					// Component-level types are resolved from a position-based selection string
					// against the tree rooted at _rootNode.
					result = SwxElemementSelector.GetMatchingComponentNameWithInstanceNumberFromPositionSelString(MacroSheetMain.GetInstance().GetActiveModelDoc(), data.ObjectName, _rootNode);
					break;
				// A command refers to no component and yields an empty string.
				case "SWCOMMAND":
					break;
				default:
				{
					// The component is whatever follows the first "@". Without an "@", IndexOf
					// gives -1, so the whole name is returned.
					int componentStart = checked(data.ObjectName.IndexOf("@", StringComparison.InvariantCultureIgnoreCase) + 1);
					result = data.ObjectName.Substring(componentStart);
					break;
				}
			}
			return result;
		}
	}
}
