/*
 * Inserts a permanent library feature into a feature folder of the active part, choosing its
 * references from the folder's contents. The folder name is the part of ObjectName before the '@',
 * and the library file comes from ObjectValue. The folder's features are sorted by the first
 * letter of their names. Reference planes, and the first line or point of each sketch, are then
 * added to the selection with rising marks before InsertLibraryFeature runs. Assembly documents
 * are rejected with a logged error.
 */
using TalteVan.Helper;
using TalteVan.MacroSheet;
using TalteVan.MacroSheet.IO;
using NLog;
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalteVan.SwxObjectDataSetters
{
internal sealed class SwxLibraryFeature
    {

        /// <summary>
        /// Inserts a solidworks permanent library feature.
        /// 1. select FeatureFolder from data.ObjectName
        /// 2. activate selected object in SWX's FeatureManager
        /// 3. insert permanent library feature
        /// </summary>
        internal static void InsertLibraryFeature(MacroSheetDataRow data)
        {
            // ObjectName for swx library features is a concatenation of located folder and actual object value.
            // We use the folder name to obtain access to the SWX FeatureManager...
            string[] tmpSourceNames = data.ObjectName.Split('@');

            // Insertion is refused for assemblies. The error is logged against the row and nothing
            // is selected.
            if (MacroSheetMain.GetInstance().ActiveDocumentType == swDocumentTypes_e.swDocASSEMBLY)
            {
                MacroSheetLog.WriteLogMessage(
                TalteVan.My.Resources.Languages.Language.Error_FeatureFolderCouldNotBeSelected,LogLevel.Error, data.RowNumber);
                return;
            }

            ModelDoc2 swDoc = MacroSheetMain.GetInstance().GetActiveModelDoc();

            // Select Folder
            bool IsSelected = swDoc.Extension.SelectByID2(tmpSourceNames[0],
                                                            "FTRFOLDER", 0, 0, 0, false, 0, null, 0);

            // If the folder cannot be selected, the method returns without inserting anything.
            if (IsSelected)
            {
                // Get Folder
                IFeatureFolder tmpFolder = (MacroSheetMain.GetInstance().GetActiveSelectionMan().GetSelectedObject6(1, -1) as Feature)
                                                .GetSpecificFeature2() as IFeatureFolder;

                if (tmpFolder != null)
                {
                    // select data.ActiveObject in SWX's FeatureManager...
                    // order folder features
                    List<Feature> tmpFeatures = TypeCastHelper.CastObjectCollectionTo<Feature>((object[])tmpFolder.GetFeatures());
                    // Only the first letter sets the reference order. LINQ's orderby is stable, so
                    // features sharing a first letter keep their order from the folder.
                    tmpFeatures = (from s in tmpFeatures orderby s.Name.Substring(0, 1) select s).ToList();

                    // clear selections
                    swDoc.ClearSelection2(true);

                    // The first selected reference gets mark 0 and each further selection one
                    // more, so a plane followed by a sketch gets marks 0 and 1.
                    int iMarker = -1;
                    object tmpFeatureForCast;

                    for (var i = 0; i <= tmpFeatures.Count - 1; i++)
                    {
                        tmpFeatureForCast = tmpFeatures[i].GetSpecificFeature2();

                        switch (tmpFeatures[i].GetTypeName2().ToUpper())
                        {
                            case "REFPLANE":
                                iMarker += 1;
                                tmpFeatures[i].Select2(true, iMarker);
                                break;

                            case "PROFILEFEATURE":
                                Sketch tmpSketch = (Sketch)tmpFeatureForCast;

                                // get sketch coordinate system
                                List<SketchPoint> tmpPoints = TypeCastHelper.CastObjectCollectionTo<SketchPoint>((object[])tmpSketch.GetSketchPoints2());

                                // get sketch lines
                                List<SketchSegment> lines = TypeCastHelper.CastObjectCollectionTo<SketchSegment>((object[])tmpSketch.GetSketchSegments());

                                // A sketch adds one reference: its first segment if it has any,
                                // otherwise its first point. An empty sketch adds nothing and uses
                                // no mark.
                                if (lines.Count > 0)
                                {
                                    iMarker += 1;
                                    lines[0].Select2(true, iMarker);
                                }
                                else if (tmpPoints.Count > 0)
                                {
                                    iMarker += 1;
                                    tmpPoints[0].Select2(true, iMarker);
                                }

                                break;
                        }
                    }

                    //insert feature
                    swDoc.InsertLibraryFeature(data.ObjectValue);

                    // Clears the reference selections so they do not carry over into the next row.
                    swDoc.ClearSelection2(true);
                }
                else
                {
                    MacroSheetLog.WriteLogMessage(TalteVan.My.Resources.Languages.Language.Error_FeatureFolderCouldNotBeSelected,LogLevel.Error, data.RowNumber);
                }
            }
        }
    }
}
