/*
 * COM enum of search-token codes, matched to the type library's own enum by the GUID and name in
 * TypeIdentifier so it can stand in as an embedded interop type.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace EPDM.Interop.epdm
{
  [TypeIdentifier("5FA2C692-8393-4F31-9BDB-05E6F807D0D3", "EPDM.Interop.epdm.EdmSearchToken")]
  public enum EdmSearchToken
  {
    /// <summary>
    /// Values are fixed by the COM library and are not contiguous: 4 and 9 have no member, so
    /// members must not be renumbered or gaps filled in.
    /// </summary>
    Edmstok_Recursive = 1,
    Edmstok_AllVersions = 2,
    Edmstok_Name = 3,
    Edmstok_FolderID = 5,
    Edmstok_Locked = 6,
    Edmstok_Unlocked = 7,
    Edmstok_LockedBy = 8,
    Edmstok_VersionComment = 10, // 0x0000000A
    Edmstok_VersionsByUser = 11, // 0x0000000B
    Edmstok_VersionsBefore = 12, // 0x0000000C
    Edmstok_VersionsAfter = 13, // 0x0000000D
    Edmstok_StateName = 14, // 0x0000000E
    Edmstok_StateID = 15, // 0x0000000F
    Edmstok_StateHistoric = 16, // 0x00000010
    Edmstok_StateByUser = 17, // 0x00000011
    Edmstok_StateBefore = 18, // 0x00000012
    Edmstok_StateAfter = 19, // 0x00000013
    Edmstok_Label = 20, // 0x00000014
    Edmstok_LabelComment = 21, // 0x00000015
    Edmstok_LabelByUser = 22, // 0x00000016
    Edmstok_LabelBefore = 23, // 0x00000017
    Edmstok_LabelAfter = 24, // 0x00000018
    Edmstok_HistoryString = 25, // 0x00000019
    Edmstok_HistoryStringVersionComment = 26, // 0x0000001A
    Edmstok_HistoryStringLabels = 27, // 0x0000001B
    Edmstok_HistoryStringStateComment = 28, // 0x0000001C
    Edmstok_HistoryStringRevisionComment = 29, // 0x0000001D
    Edmstok_HistoryStringVariableValues = 30, // 0x0000001E
    /// <summary>
    /// FindFiles (31) and FindFolders (32) are separate codes, not bit flags; 33 is HistoryBefore,
    /// not their combination, so they cannot be OR-ed together.
    /// </summary>
    Edmstok_FindFiles = 31, // 0x0000001F
    Edmstok_FindFolders = 32, // 0x00000020
    Edmstok_HistoryBefore = 33, // 0x00000021
    Edmstok_HistoryAfter = 34, // 0x00000022
    Edmstok_WorkflowName = 35, // 0x00000023
    Edmstok_ContentText = 36, // 0x00000024
    Edmstok_ContentTextInBody = 37, // 0x00000025
    Edmstok_ContentTextInProperties = 38, // 0x00000026
    Edmstok_ContentTextOr = 39, // 0x00000027
    Edmstok_ContentTextExact = 40, // 0x00000028
    Edmstok_FindItems = 41, // 0x00000029
    Edmstok_HistoryStringFileName = 42, // 0x0000002A
    Edmstok_HistoryStringConfiguration = 43, // 0x0000002B
  }
}
