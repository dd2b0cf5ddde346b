namespace TalteVan.Selection
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using SolidWorks.Interop.sldworks;
    using SolidWorks.Interop.swconst;

    /// <summary>
    /// A snapshot of one selection-manager entry. Only properties whose flag was requested are
    /// filled, and the rest keep their defaults (null, 0, false).
    /// </summary>
    public sealed class SelectionInfo
    {
        #region Flags

        /// <summary>
        /// uint is needed so that All can be 0xFFFFFFFF. All sets every bit, so FlagIsOn is true
        /// for each flag.
        /// </summary>
        [Flags]
        public enum GetPropertyFlag : uint
        {
            None = 0,

            /// <summary>
            /// Retrieve <see cref="Mark"/> property.
            /// </summary>
            Mark = 1 << 0,

            /// <summary>
            /// Retrieve <see cref="TypeOfSelectedObject"/> property.
            /// </summary>
            SelectType = 1 << 1,

            /// <summary>
            /// Retrieve <see cref="SelectedObject"/> property.
            /// </summary>
            Object = 1 << 2,

            /// <summary>
            /// Retrieve <see cref="SelectedLoop"/> property. Only select objects on a .IsLoop() face have this property.
            /// </summary>
            Loop = 1 << 3,

            /// <summary>
            /// Retrieve <see cref="Face"/> face.
            /// </summary>
            Face = 1 << 4,

            /// <summary>
            /// Retrieve <see cref="Component"/> property.
            /// </summary>
            Component = 1 << 5,

            /// <summary>
            /// Retrieve <see cref="DrawingView"/> property.
            /// </summary>
            DrawingView = 1 << 6,

            /// <summary>
            /// Retrieve <see cref="SelectionPoint"/> property. Useful when picking a face or edge.
            /// </summary>
            SelectionPoint = 1 << 7,

            /// <summary>
            /// Retrieve <see cref="SelectionPointInSketchSpace"/> property.
            /// </summary>
            SelectionPointInSketchSpace = 1 << 8,

            /// <summary>
            /// Retrieve <see cref="IsInEditTarget"/> property.
            /// </summary>
            IsInEditTarget = 1 << 9,

            /// <summary>
            /// Retrieve all properties.
            /// </summary>
            All = 0xFFFFFFFF
        }

        #endregion

        #region SpecialMarkValue

        /// <summary>
        /// These values are passed through as the mark argument of the selection manager.
        /// </summary>
        public enum SpecialMarkValue
        {
            /// <summary>
            /// Return all selections regardless of marks.
            /// </summary>
            AllSelectionsRegardlessOfMarks = -1,

            /// <summary>
            /// Return only the selections without marks.
            /// </summary>
            OnlyTheSelectionsWithoutMarks = 0
        }

        #endregion

        #region "Fields"

        private swSelectType_e _typeOfSelectedObject;
        private string _typeNameOfSelectedObject;
        private double[] _selectionPoint;
        private Face2 _face;
        private double[] _selectionPointInSketchSpace;
        private bool _isInEditTarget;
        private View _drawingView;
        private Component2 _component;
        private int _mark;
        private Loop2 _selectedLoop;
        private object _selectedObject;
        private int _index;

        #endregion

        #region "Properties"

        /// <summary>
        /// Interface index.
        /// </summary>
        public int Index
        {
            // A 1-based position in the selection manager, matching the index passed to its
            // getters.
            get { return _index; }
            private set { _index = value; }
        }

        /// <summary>
        /// The selected object.
        /// </summary>
        public object SelectedObject
        {
            get { return _selectedObject; }
            private set { _selectedObject = value; }
        }

        public Loop2 SelectedLoop
        {
            get { return _selectedLoop; }
            private set { _selectedLoop = value; }
        }

        public int Mark
        {
            get { return _mark; }
            private set { _mark = value; }
        }

        public Component2 Component
        {
            get { return _component; }
            private set { _component = value; }
        }

        public View DrawingView
        {
            get { return _drawingView; }
            private set { _drawingView = value; }
        }

        public Face2 Face
        {
            get { return _face; }
            private set { _face = value; }
        }

        public swSelectType_e TypeOfSelectedObject
        {
            // This is 0 when SelectType was not requested.
            get { return _typeOfSelectedObject; }
            private set { _typeOfSelectedObject = value; }
        }

        public double[] SelectionPoint
        {
            get { return _selectionPoint; }
            private set { _selectionPoint = value; }
        }

        public double[] SelectionPointInSketchSpace
        {
            get { return _selectionPointInSketchSpace; }
            private set { _selectionPointInSketchSpace = value; }
        }

        public bool IsInEditTarget
        {
            get { return _isInEditTarget; }
            private set { _isInEditTarget = value; }
        }

        public string TypeNameOfSelectedObject
        {
            // Enum.GetName returns null when the type value is not defined in swSelectType_e.
            get { return _typeNameOfSelectedObject; }
            set { _typeNameOfSelectedObject = value; }
        }

        #endregion

        #region "Constructors"

        /// <summary>
        /// Instances exist only through GetSelectionInfos.
        /// </summary>
        private SelectionInfo()
        {
        }

        #endregion

        #region "Methods"

        public override string ToString()
        {
            return "Index: " + Index + ", SelectType: " + Convert.ToString((int)TypeOfSelectedObject);
        }

        private static bool FlagIsOn(GetPropertyFlag flags, GetPropertyFlag flag)
        {
            // True when any bit of flag is set in flags.
            return (flags & flag) != 0;
        }

        /// <summary>
        /// Returns a list with selection information.
        /// </summary>
        /// <param name="modelDoc">SolidWorks document with a SelectionManager.</param>
        /// <param name="flags">Set of flags that determine if properties are retrieved.</param>
        /// <returns>List with selection information.</returns>
        public static IList<SelectionInfo> GetSelectionInfos(IModelDoc2 modelDoc, GetPropertyFlag flags){
            // Throws ArgumentNullException for a null document.
            if (modelDoc == null)
                throw new ArgumentNullException("modelDoc");

            return GetSelectionInfos((SelectionMgr)modelDoc.SelectionManager, flags);
        }

        /// <summary>
        /// Returns a list with selection information.
        /// </summary>
        /// <param name="selectionMgr">SolidWorks SelectionManager.</param>
        /// <param name="flags">Set of flags that determine if properties are retrieved.</param>
        /// <returns>List with selection information.</returns>
        public static IList<SelectionInfo> GetSelectionInfos(SelectionMgr selectionMgr, GetPropertyFlag flags){
            // Uses mark -1, so every selection is returned regardless of mark.
            return GetSelectionInfos(selectionMgr, SpecialMarkValue.AllSelectionsRegardlessOfMarks, flags);
        }

        /// <summary>
        /// Returns a list with selection information.
        /// </summary>
        /// <param name="selectionMgr">SolidWorks SelectionManager.</param>
        /// <param name="specialMarkValue">If AllSelectionsRegardlessOfMarks all selections regardless of marks are returned.
        /// If OnlyTheSelectionsWithoutMarks only the selections without marks are returned.</param>
        /// <param name="flags">Set of flags that determine if properties are retrieved.</param>
        /// <returns>List with selection information.</returns>
        public static IList<SelectionInfo> GetSelectionInfos(SelectionMgr selectionMgr, SpecialMarkValue specialMarkValue, GetPropertyFlag flags){
            return GetSelectionInfos(selectionMgr, (int)specialMarkValue, flags);
        }

        /// <summary>
        /// Returns a list with selection information.
        /// </summary>
        /// <param name="selectionMgr">SolidWorks SelectionManager.</param>
        /// <param name="mark">Filters the selections by mark. If not equal to -1, only return selections with this mark.</param>
        /// <param name="flags">Set of flags that determine if properties are retrieved.</param>
        /// <returns>List with selection information.</returns>
        public static IList<SelectionInfo> GetSelectionInfos(SelectionMgr selectionMgr, int mark, GetPropertyFlag flags)
        {
            if (selectionMgr == null)
                throw new ArgumentNullException("selectionMgr");

            var selInfoList = new List<SelectionInfo>();

            // Selection-manager indexes start at 1, so the loop runs from 1 to count inclusive. A
            // count of 0 yields an empty list.
            int count = selectionMgr.GetSelectedObjectCount2(mark);
            for (int i = 1; i <= count; i++)
            {
                var selInfo = new SelectionInfo();
                selInfo.Index = i;

                // Must run before the Component step, because that step falls back to
                // SelectedObject. Without the Object flag, the fallback always sees null.
                if (FlagIsOn(flags, GetPropertyFlag.Object))
                    selInfo.SelectedObject = selectionMgr.GetSelectedObject6(i, mark);

                if (FlagIsOn(flags, GetPropertyFlag.Loop))
                    selInfo.SelectedLoop = selectionMgr.GetSelectedObjectLoop2(i, mark);

                if (FlagIsOn(flags, GetPropertyFlag.Mark))
                    selInfo.Mark = selectionMgr.GetSelectedObjectMark(i);

                if (FlagIsOn(flags, GetPropertyFlag.Component))
                {
                    selInfo.Component = selectionMgr.GetSelectedObjectsComponent3(i, mark);
                    // When the selected object is itself a component, there is no owning
                    // component, so the object is used directly.
                    if (selInfo.Component == null)
                        selInfo.Component = selInfo.SelectedObject as Component2;
                }

                if (FlagIsOn(flags, GetPropertyFlag.DrawingView))
                    selInfo.DrawingView = selectionMgr.GetSelectedObjectsDrawingView2(i, mark);

                if (FlagIsOn(flags, GetPropertyFlag.Face))
                    selInfo.Face = selectionMgr.GetSelectedObjectsFace(i, mark);

                if (FlagIsOn(flags, GetPropertyFlag.SelectType))
                {
                    // The int result is cast to the enum without validation.
                    selInfo.TypeOfSelectedObject = (swSelectType_e)selectionMgr.GetSelectedObjectType3(i, mark);
                    selInfo.TypeNameOfSelectedObject = Enum.GetName(typeof(swSelectType_e), selInfo.TypeOfSelectedObject);
                }

                // The point comes back as an object and is cast to double[].
                if (FlagIsOn(flags, GetPropertyFlag.SelectionPoint))
                    selInfo.SelectionPoint = (double[])selectionMgr.GetSelectionPoint2(i, mark);

                if (FlagIsOn(flags, GetPropertyFlag.SelectionPointInSketchSpace))
                    selInfo.SelectionPointInSketchSpace = (double[])selectionMgr.GetSelectionPointInSketchSpace2(i, mark);

                if (FlagIsOn(flags, GetPropertyFlag.IsInEditTarget))
                    selInfo.IsInEditTarget = selectionMgr.IsInEditTarget2(i, mark);

                selInfoList.Add(selInfo);
            }

            // The read-only wrapper stops callers from adding or removing entries.
            return selInfoList.AsReadOnly();
        }

        /// <summary>
        /// Drops selections that are not of type T. flags must include Object, otherwise the list
        /// is always empty.
        /// </summary>
        internal static List<T> GetSpecificSelectedObjectsStronglyTyped<T>(IModelDoc2 modelDoc, GetPropertyFlag flags) where T : class
        {
            var selInfos = GetSelectionInfos(modelDoc, flags);
            return selInfos.Where(info => (info.SelectedObject as T) != null).Select(info => (T)info.SelectedObject).ToList();
        }

        internal static T GetFirstSelectedObjectStronglyTyped<T>(IModelDoc2 modelDoc, GetPropertyFlag flags) where T : class
        {
            var selInfos = GetSelectionInfos(modelDoc, flags);
            // At least one selection must exist, otherwise index 0 throws
            // ArgumentOutOfRangeException. The result is null when the first selection is not a T.
            return selInfos[0].SelectedObject as T;
        }

        #endregion
    }
}
