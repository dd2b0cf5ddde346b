// Stand-in for the CAD system's API (sldworks): the application, its documents, components,
// features, dimensions, custom properties and selection, over a small in-memory model that is
// kept in plain text files (see ModelFile). Only the members the add-in calls, plus the few a
// host needs to build a model.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices.ComTypes;
using SolidWorks.Interop.swconst;

namespace SolidWorks.Interop.sldworks
{
    public interface ISldWorks
    {
        object ActiveDoc { get; }
        object Frame();
    }

    /// <summary>An add-in: the application connects it on load and disconnects it on unload.</summary>
    public interface ISwAddin
    {
        bool ConnectToSW(object thisSw, int cookie);
        bool DisconnectFromSW();
    }

    public class SldWorks : ISldWorks
    {
        private readonly List<ISwAddin> _addins = new List<ISwAddin>();
        private readonly List<Tuple<string, object, string>> _commands = new List<Tuple<string, object, string>>();

        private readonly Dictionary<string, ModelDoc2> _openDocs = new Dictionary<string, ModelDoc2>(StringComparer.OrdinalIgnoreCase);
        private readonly Frame _frame = new Frame();

        public object ActiveDoc { get; set; }

        public object Frame() { return _frame; }

        /// <summary>
        /// Takes the add-in object and returns ConnectToSW's result, passing its list position as
        /// the cookie; the real LoadAddIn takes a file name and returns a status number.
        /// </summary>
        public bool LoadAddIn(ISwAddin addin)
        {
            _addins.Add(addin);
            return addin.ConnectToSW(this, _addins.Count);
        }

        public bool UnloadAddIn(ISwAddin addin)
        {
            _addins.Remove(addin);
            return addin.DisconnectFromSW();
        }

        /// <summary>Offers a command; running it calls the named method of callbackObject.</summary>
        public bool AddCommand(object callbackObject, string title, string callbackMethod)
        {
            _commands.Add(Tuple.Create(title, callbackObject, callbackMethod));
            return true;
        }

        public void RemoveCommands(object callbackObject) { _commands.RemoveAll(c => c.Item2 == callbackObject); }

        public IList<string> Commands { get { return _commands.Select(c => c.Item1).ToList(); } }

        public void RunCommand(string title)
        {
            var command = _commands.First(c => c.Item1 == title);
            command.Item2.GetType().GetMethod(command.Item3).Invoke(command.Item2, null);
        }

        public PartDoc CreatePart(string path) { return (PartDoc)Register(new PartDoc(this, path)); }

        public AssemblyDoc CreateAssembly(string path) { return (AssemblyDoc)Register(new AssemblyDoc(this, path)); }

        /// <summary>Returns the open document of that path, or reads it from its file.</summary>
        public ModelDoc2 OpenDoc(string path)
        {
            ModelDoc2 doc;
            if (_openDocs.TryGetValue(Path.GetFullPath(path), out doc)) return doc;
            if (!File.Exists(path)) return null;
            doc = ModelFile.Read(this, path);
            return Register(doc);
        }

        internal void Rename(ModelDoc2 doc, string newPath)
        {
            _openDocs.Remove(doc.PathName);
            doc.PathName = Path.GetFullPath(newPath);
            _openDocs[doc.PathName] = doc;
        }

        private ModelDoc2 Register(ModelDoc2 doc)
        {
            _openDocs[doc.PathName] = doc;
            return doc;
        }
    }

    /// <summary>The main window of the application; a host sets its handle.</summary>
    public class Frame
    {
        public IntPtr Handle { get; set; }
        public int GetHWnd() { return Handle.ToInt32(); }
        public long GetHWndx64() { return Handle.ToInt64(); }
    }

    public interface IModelDoc2
    {
        new int GetType();
        string GetPathName();
        object SelectionManager { get; }
    }

    public abstract class ModelDoc2 : IModelDoc2
    {
        internal readonly SldWorks App;
        internal readonly Dictionary<string, string> Properties = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        internal readonly Dictionary<string, byte[]> Storages = new Dictionary<string, byte[]>();
        internal readonly List<Feature> Features = new List<Feature>();
        private readonly ModelDocExtension _extension;
        private readonly SelectionMgr _selectionMgr = new SelectionMgr();
        private readonly ConfigurationManager _configurationManager;

        protected ModelDoc2(SldWorks app, string path)
        {
            App = app;
            PathName = Path.GetFullPath(path);
            _extension = new ModelDocExtension(this);
            _configurationManager = new ConfigurationManager(this);
        }

        internal string PathName { get; set; }
        internal string Title { get { return Path.GetFileNameWithoutExtension(PathName); } }
        internal abstract swDocumentTypes_e DocType { get; }
        internal abstract string TitleSuffix { get; }
        internal Component2 RootComponent { get; set; }
        public int RebuildCount { get; private set; }
        public string ActiveConfigurationName { get; private set; } = "Default";

        int IModelDoc2.GetType() { return (int)DocType; }
        public string GetPathName() { return PathName; }
        public ModelDocExtension Extension { get { return _extension; } }
        public object SelectionManager { get { return _selectionMgr; } }
        public ConfigurationManager ConfigurationManager { get { return _configurationManager; } }
        public FeatureManager FeatureManager { get { return new FeatureManager(this); } }

        public Dimension AddDimension(string name, string feature, double systemValue, swDimensionParamType_e type = swDimensionParamType_e.swDimensionParamTypeDoubleLinear)
        {
            var owner = Features.FirstOrDefault(f => f.Name == feature) ?? AddFeature(feature, "ProfileFeature");
            var dim = new Dimension(owner, name, type, systemValue);
            owner.Dimensions.Add(dim);
            return dim;
        }

        public Feature AddFeature(string name, string typeName)
        {
            var feature = typeName == "ProfileFeature" ? new Sketch(this, name) : typeName == "FtrFolder" ? new FeatureFolder(this, name) : new Feature(this, name, typeName);
            Features.Add(feature);
            return feature;
        }

        internal IEnumerable<Dimension> Dimensions { get { return Features.SelectMany(f => f.Dimensions); } }

        public void ClearSelection2(bool all) { _selectionMgr.Clear(); }

        /// <summary>
        /// Only counts the call and returns true; nothing is rebuilt, unlike the real
        /// ForceRebuild3, and topOnly is ignored.
        /// </summary>
        public bool ForceRebuild3(bool topOnly) { RebuildCount++; return true; }

        /// <summary>
        /// options is ignored, warnings is left as passed in and errors is always 0; the real Save3
        /// also reports warnings.
        /// </summary>
        public bool Save3(int options, ref int errors, ref int warnings)
        {
            ModelFile.Write(this, PathName);
            errors = 0;
            return true;
        }

        /// <summary>A dimension of this document by "D1@Sketch1" or by its full name, else null.</summary>
        public object Parameter(string name)
        {
            return Dimensions.FirstOrDefault(d => string.Equals(d.LocalName, name, StringComparison.OrdinalIgnoreCase)
                                                  || string.Equals(d.FullName, name, StringComparison.OrdinalIgnoreCase));
        }

        public bool EditSuppress2() { return SetSelectedSuppression(true); }
        public bool EditUnsuppress2() { return SetSelectedSuppression(false); }

        private bool SetSelectedSuppression(bool suppressed)
        {
            var items = _selectionMgr.Items.Select(i => i.Object).ToList();
            foreach (var o in items)
            {
                if (o is Component2 c) c.Suppressed = suppressed;
                else if (o is Feature f) f.Suppressed = suppressed;
            }
            return items.Count > 0;
        }

        public void HideComponent2() { foreach (var c in _selectionMgr.Items.Select(i => i.Object).OfType<Component2>()) c.Hidden = true; }
        public void ShowComponent2() { foreach (var c in _selectionMgr.Items.Select(i => i.Object).OfType<Component2>()) c.Hidden = false; }

        /// <summary>
        /// Accepts any name and returns true, even one the document has no configuration for, where
        /// the real call fails.
        /// </summary>
        public bool ShowConfiguration2(string configurationName)
        {
            ActiveConfigurationName = configurationName;
            return true;
        }

        /// <summary>Adds a feature named after the library file to this document.</summary>
        public bool InsertLibraryFeature(string libFileName)
        {
            // The library file is never read and need not exist, and the call always returns true;
            // the real call inserts the file's features and can fail.
            AddFeature(Path.GetFileNameWithoutExtension(libFileName), "LibraryFeature");
            return true;
        }

        public object IGet3rdPartyStorage(string streamName, bool isStoring)
        {
            // Always returns a stream. Reading one never stored gives empty data, where the real
            // call returns null. Opening for storing empties earlier data at once.
            return new StorageStream(this, streamName, isStoring);
        }

        public bool IRelease3rdPartyStorage(string streamName) { return Storages.ContainsKey(streamName); }

        /// <summary>Finds a feature of this document or, for "name@component@assembly", of a component.</summary>
        internal virtual Tuple<Feature, Component2> FindFeature(string selection)
        {
            var name = selection.Split('@')[0];
            var feature = Features.FirstOrDefault(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));
            return feature == null ? null : Tuple.Create(feature, (Component2)null);
        }
    }

    public class PartDoc : ModelDoc2
    {
        internal PartDoc(SldWorks app, string path) : base(app, path) { }
        internal override swDocumentTypes_e DocType { get { return swDocumentTypes_e.swDocPART; } }
        internal override string TitleSuffix { get { return ".Part"; } }
    }

    public class AssemblyDoc : ModelDoc2
    {
        internal readonly List<Component2> Components = new List<Component2>();

        internal AssemblyDoc(SldWorks app, string path) : base(app, path) { }
        internal override swDocumentTypes_e DocType { get { return swDocumentTypes_e.swDocASSEMBLY; } }
        internal override string TitleSuffix { get { return ".Assembly"; } }
        public bool InEditMode { get; private set; }

        public Component2 AddComponent(string path)
        {
            var component = new Component2(this, Path.GetFullPath(path));
            Components.Add(component);
            return component;
        }

        internal int NextInstance(string title)
        {
            var used = Components.Where(c => c.Title.Equals(title, StringComparison.OrdinalIgnoreCase)).Select(c => c.Instance);
            return used.DefaultIfEmpty(0).Max() + 1;
        }

        public object GetComponents(bool toplevelOnly)
        {
            var all = new List<Component2>();
            foreach (var c in Components)
            {
                all.Add(c);
                if (!toplevelOnly && c.GetModelDoc2() is AssemblyDoc sub) all.AddRange(((object[])sub.GetComponents(false)).Cast<Component2>());
            }
            return all.Cast<object>().ToArray();
        }

        /// <summary>Points the selected components at the document in fileName.</summary>
        public bool ReplaceComponents(string fileName, string configName, bool replaceAllInstances, bool reAttachMates)
        {
            // configName, replaceAllInstances and reAttachMates are ignored: only the selected
            // components are repointed, and no mates are handled.
            var selected = ((SelectionMgr)SelectionManager).Items.Select(i => i.Object).OfType<Component2>().ToList();
            if (selected.Count == 0 || App.OpenDoc(fileName) == null) return false;
            foreach (var c in selected) c.Replace(Path.GetFullPath(fileName));
            return true;
        }

        public bool CompConfigProperties4(int suppression, int solving, bool visibility, bool featureDetails, string configName, bool excludeFromBom)
        {
            // solving, visibility and featureDetails are ignored, so Hidden never changes here as
            // it does in the real call.
            var selected = ((SelectionMgr)SelectionManager).Items.Select(i => i.Object).OfType<Component2>().ToList();
            foreach (var c in selected)
            {
                c.Suppressed = suppression == (int)swComponentSuppressionState_e.swComponentSuppressed;
                c.ReferencedConfiguration = configName;
                c.ExcludeFromBOM = excludeFromBom;
            }
            return selected.Count > 0;
        }

        /// <summary>
        /// EditAssembly and EditPart2 only flip InEditMode: no component opens for editing, and
        /// EditPart2 always reports success.
        /// </summary>
        public void EditAssembly() { InEditMode = false; }

        public int EditPart2(bool silent, bool allowReadOnly, ref int information)
        {
            InEditMode = true;
            information = (int)swEditPartCommandStatus_e.swEditPartSuccessful;
            return information;
        }

        /// <summary>Finds a component by its select-by-ID string, "Sub-1@Assem1/Part1-1@Sub" for nested ones.</summary>
        internal Component2 FindComponent(string selectByIdString)
        {
            var slash = selectByIdString.IndexOf('/');
            var first = slash < 0 ? selectByIdString : selectByIdString.Substring(0, slash);
            var component = Components.FirstOrDefault(c => string.Equals(c.GetSelectByIDString(), first, StringComparison.OrdinalIgnoreCase));
            if (component == null || slash < 0) return component;
            return (component.GetModelDoc2() as AssemblyDoc)?.FindComponent(selectByIdString.Substring(slash + 1));
        }

        internal override Tuple<Feature, Component2> FindFeature(string selection)
        {
            var at = selection.IndexOf('@');
            if (at < 0) return base.FindFeature(selection);
            var component = FindComponent(selection.Substring(at + 1));
            var doc = component?.GetModelDoc2() as ModelDoc2;
            if (doc == null) return base.FindFeature(selection);
            var found = doc.FindFeature(selection.Substring(0, at));
            return found == null ? null : Tuple.Create(found.Item1, component);
        }
    }

    public class ModelDocExtension
    {
        private readonly ModelDoc2 _doc;
        private readonly CustomPropertyManager _properties;

        internal ModelDocExtension(ModelDoc2 doc)
        {
            _doc = doc;
            _properties = new SolidWorks.Interop.sldworks.CustomPropertyManager(doc);
        }

        /// <summary>The indexed property of the API: Extension.CustomPropertyManager[configuration].</summary>
        public CustomPropertyManagerIndex CustomPropertyManager { get { return new CustomPropertyManagerIndex(_properties); } }

        public CustomPropertyManager get_CustomPropertyManager(string configName) { return _properties; }

        /// <summary>
        /// Selects by name and type: COMPONENT "Part1-1@Assem1", DIMENSION "D1@Sketch1@Part1-1@Assem1"
        /// (in a part "D1@Sketch1@Part1"), and features (BODYFEATURE, SKETCH, FTRFOLDER, ...) as
        /// "Extrude1@Part1-1@Assem1" or "Extrude1@Part1".
        /// </summary>
        public bool SelectByID2(string name, string type, double x, double y, double z, bool append, int mark, object callout, int selectOption)
        {
            // x, y, z, callout and selectOption are ignored, so an empty name returns false, while
            // the real SelectByID2 can pick by coordinates.
            var selection = (SelectionMgr)_doc.SelectionManager;
            if (!append) selection.Clear();
            if (string.IsNullOrEmpty(name)) return false;
            var asm = _doc as AssemblyDoc;
            switch (type.ToUpperInvariant())
            {
                case "COMPONENT":
                    var component = asm?.FindComponent(name);
                    if (component == null && string.Equals(Path.GetFileNameWithoutExtension(name), _doc.Title, StringComparison.OrdinalIgnoreCase))
                        component = _doc.ConfigurationManager.ActiveConfiguration.GetRootComponent3(true);
                    if (component == null) return false;
                    selection.Add(component, swSelectType_e.swSelCOMPONENTS, mark, component);
                    return true;
                case "DIMENSION":
                    var parts = name.Split(new[] { '@' }, 3);
                    if (parts.Length < 2) return false;
                    ModelDoc2 owner = _doc;
                    Component2 inComponent = null;
                    if (asm != null && parts.Length == 3)
                    {
                        inComponent = asm.FindComponent(parts[2]);
                        owner = inComponent?.GetModelDoc2() as ModelDoc2;
                    }
                    else if (parts.Length == 3 && !string.Equals(parts[2].Split('.')[0], _doc.Title, StringComparison.OrdinalIgnoreCase))
                        owner = null;
                    var dim = owner?.Dimensions.FirstOrDefault(d => string.Equals(d.LocalName, parts[0] + "@" + parts[1], StringComparison.OrdinalIgnoreCase));
                    if (dim == null) return false;
                    selection.Add(new DisplayDimension(dim), swSelectType_e.swSelDIMENSIONS, mark, inComponent);
                    return true;
                default:
                    var found = _doc.FindFeature(name);
                    if (found == null) return false;
                    selection.Add(found.Item1, found.Item1.SelectType, mark, found.Item2);
                    return true;
            }
        }

        /// <summary>Writes the document to a new file; it then stands under that path.</summary>
        public bool SaveAs(string name, int version, int options, object exportData, ref int errors, ref int warnings)
        {
            // version, options and exportData are ignored and no format conversion happens. The
            // only failure is a missing folder, reported as errors 1.
            errors = 0;
            warnings = 0;
            var dir = Path.GetDirectoryName(Path.GetFullPath(name));
            if (!Directory.Exists(dir)) { errors = 1; return false; }
            _doc.App.Rename(_doc, name);
            ModelFile.Write(_doc, _doc.PathName);
            return true;
        }
    }

    /// <summary>Holds the indexer of ModelDocExtension.CustomPropertyManager[configuration].</summary>
    public class CustomPropertyManagerIndex
    {
        private readonly CustomPropertyManager _manager;
        internal CustomPropertyManagerIndex(CustomPropertyManager manager) { _manager = manager; }
        /// <summary>
        /// Every configuration name gives the same manager, as does get_CustomPropertyManager, so
        /// all configurations share one set of properties, unlike the real API.
        /// </summary>
        public CustomPropertyManager this[string configName] { get { return _manager; } }
    }

    public class CustomPropertyManager
    {
        private readonly ModelDoc2 _doc;
        internal CustomPropertyManager(ModelDoc2 doc) { _doc = doc; }

        public bool Get4(string fieldName, bool useCached, out string valOut, out string resolvedValOut)
        {
            string value;
            var found = _doc.Properties.TryGetValue(fieldName, out value);
            // useCached is ignored and the resolved value is the stored text, so links or
            // expressions the real Get4 evaluates come back unresolved.
            valOut = resolvedValOut = found ? value : "";
            return found;
        }

        /// <summary>Returns 1 when the property was added, 0 when it already exists.</summary>
        public int Add2(string fieldName, int fieldType, string fieldValue)
        {
            // fieldType is ignored: every property is kept as text, and GetAll reports each one as
            // swCustomInfoText.
            if (_doc.Properties.ContainsKey(fieldName)) return 0;
            _doc.Properties[fieldName] = fieldValue ?? "";
            return 1;
        }

        public int Set(string fieldName, string fieldValue)
        {
            if (!_doc.Properties.ContainsKey(fieldName)) return 1;
            _doc.Properties[fieldName] = fieldValue ?? "";
            return 0;
        }

        public int Delete(string fieldName) { return _doc.Properties.Remove(fieldName) ? 0 : 1; }

        public int GetAll(ref object propNames, ref object propTypes, ref object propValues)
        {
            propNames = _doc.Properties.Keys.ToArray();
            propTypes = _doc.Properties.Keys.Select(k => (int)swCustomInfoType_e.swCustomInfoText).ToArray();
            propValues = _doc.Properties.Values.ToArray();
            return _doc.Properties.Count;
        }
    }

    public class ConfigurationManager
    {
        private readonly ModelDoc2 _doc;
        internal ConfigurationManager(ModelDoc2 doc) { _doc = doc; }
        public Configuration ActiveConfiguration { get { return new Configuration(_doc); } }
    }

    public class Configuration
    {
        private readonly ModelDoc2 _doc;
        internal Configuration(ModelDoc2 doc) { _doc = doc; }

        public Component2 GetRootComponent3(bool resolve)
        {
            return _doc.RootComponent ?? (_doc.RootComponent = new Component2(_doc));
        }
    }

    public class Component2
    {
        private readonly AssemblyDoc _parent;
        private readonly ModelDoc2 _rootDoc;
        private string _path;

        internal Component2(AssemblyDoc parent, string path)
        {
            _parent = parent;
            _path = path;
            Instance = parent.NextInstance(Title);
        }

        internal Component2(ModelDoc2 rootDoc) { _rootDoc = rootDoc; }

        internal string Title { get { return Path.GetFileNameWithoutExtension(_rootDoc != null ? _rootDoc.PathName : _path); } }
        internal int Instance { get; private set; }
        internal bool Suppressed { get; set; }
        internal bool Hidden { get; set; }
        internal string ReferencedConfiguration { get; set; }
        public bool ExcludeFromBOM { get; set; }

        /// <summary>
        /// A nested component gets only its own name and instance, not the path through its parent
        /// assemblies that the real Name2 gives.
        /// </summary>
        public string Name2 { get { return _rootDoc != null ? Title : Title + "-" + Instance; } }
        public string Name { get { return Name2; } }
        public bool IsRoot() { return _rootDoc != null; }
        public bool IsSuppressed() { return Suppressed; }
        public bool IsHidden(bool considerSuppressed) { return Hidden || (considerSuppressed && Suppressed); }

        public int GetSuppression()
        {
            return (int)(Suppressed ? swComponentSuppressionState_e.swComponentSuppressed : swComponentSuppressionState_e.swComponentFullyResolved);
        }

        public string GetPathName() { return _rootDoc != null ? _rootDoc.PathName : _path; }

        /// <summary>The component's document, or null while it is suppressed.</summary>
        public object GetModelDoc2()
        {
            if (_rootDoc != null) return _rootDoc;
            return Suppressed ? null : _parent.App.OpenDoc(_path);
        }

        public object GetChildren()
        {
            var asm = (_rootDoc ?? (Suppressed ? null : _parent.App.OpenDoc(_path))) as AssemblyDoc;
            return asm == null ? new object[0] : asm.Components.Cast<object>().ToArray();
        }

        public string GetSelectByIDString()
        {
            return _rootDoc != null ? "" : Name2 + "@" + _parent.Title;
        }

        /// <summary>Points the component at path; under a new name it takes that name's next instance number.</summary>
        internal void Replace(string path)
        {
            var title = Path.GetFileNameWithoutExtension(path);
            if (!title.Equals(Title, StringComparison.OrdinalIgnoreCase)) Instance = _parent.NextInstance(title);
            _path = path;
        }
    }

    public class Feature
    {
        internal readonly ModelDoc2 Owner;
        internal readonly List<Dimension> Dimensions = new List<Dimension>();

        internal Feature(ModelDoc2 owner, string name, string typeName)
        {
            Owner = owner;
            Name = name;
            TypeName = typeName;
        }

        public string Name { get; set; }
        internal string TypeName { get; }
        internal bool Suppressed { get; set; }
        public bool IsSuppressed() { return Suppressed; }

        internal virtual swSelectType_e SelectType { get { return swSelectType_e.swSelBODYFEATURES; } }

        public string GetNameForSelection(out string selectionType)
        {
            // Always BODYFEATURE, even for sketches and folders, where the real call reports the
            // feature's own type.
            selectionType = "BODYFEATURE";
            return Name + "@" + Owner.Title;
        }

        public object GetSpecificFeature2() { return this; }
        public string GetTypeName2() { return TypeName; }

        public bool Select2(bool append, int mark)
        {
            var selection = (SelectionMgr)Owner.SelectionManager;
            if (!append) selection.Clear();
            selection.Add(this, SelectType, mark, null);
            return true;
        }

        public bool SetSuppression2(int suppressionState, int configurationOption, object configurationNames)
        {
            // The configuration arguments are ignored, so suppression holds for the whole
            // document; any state but swSuppressFeature unsuppresses.
            Suppressed = suppressionState == (int)swFeatureSuppressionAction_e.swSuppressFeature;
            return true;
        }
    }

    public interface IFeatureFolder
    {
        object GetFeatures();
    }

    public class FeatureFolder : Feature, IFeatureFolder
    {
        internal readonly List<Feature> Members = new List<Feature>();
        internal FeatureFolder(ModelDoc2 owner, string name) : base(owner, name, "FtrFolder") { }
        internal override swSelectType_e SelectType { get { return swSelectType_e.swSelFTRFOLDER; } }
        public object GetFeatures() { return Members.Cast<object>().ToArray(); }
    }

    /// <summary>A sketch; the model keeps no sketch geometry, so it has no points or segments.</summary>
    public class Sketch : Feature
    {
        internal Sketch(ModelDoc2 owner, string name) : base(owner, name, "ProfileFeature") { }
        internal override swSelectType_e SelectType { get { return swSelectType_e.swSelSKETCHES; } }
        public object GetSketchPoints2() { return new object[0]; }
        public object GetSketchSegments() { return new object[0]; }
    }

    public class SketchPoint
    {
        /// <summary>
        /// Always false for points and segments, which never come from GetSketchPoints2 or
        /// GetSketchSegments here anyway.
        /// </summary>
        public bool Select2(bool append, int mark) { return false; }
    }

    public class SketchSegment
    {
        public bool Select2(bool append, int mark) { return false; }
    }

    public interface IDimension
    {
        string FullName { get; }
    }

    public class Dimension : IDimension
    {
        private readonly Feature _feature;
        private readonly swDimensionParamType_e _type;

        internal Dimension(Feature feature, string name, swDimensionParamType_e type, double value)
        {
            _feature = feature;
            Name = name;
            _type = type;
            SystemValue = value;
        }

        public string Name { get; }
        public double SystemValue { get; private set; }
        internal string FeatureName { get { return _feature.Name; } }
        internal string LocalName { get { return Name + "@" + _feature.Name; } }
        internal int ParamType { get { return (int)_type; } }

        /// <summary>"D1@Sketch1@Part1.Part" for a part, ".Assembly" for an assembly.</summary>
        public string FullName { get { return LocalName + "@" + _feature.Owner.Title + _feature.Owner.TitleSuffix; } }

        public new int GetType() { return (int)_type; }
        /// <summary>
        /// Configuration arguments are ignored: one value serves every configuration, and
        /// SetSystemValue3 always returns 0.
        /// </summary>
        public double GetSystemValue2(string configName) { return SystemValue; }
        public object GetSystemValue3(int whichConfigurations, object configNames) { return new[] { SystemValue }; }

        public int SetSystemValue3(double newValue, int whichConfigurations, object configNames)
        {
            SystemValue = newValue;
            return 0;
        }
    }

    public interface IDisplayDimension
    {
        Dimension GetDimension2(int index);
    }

    public class DisplayDimension : IDisplayDimension
    {
        private readonly Dimension _dimension;
        internal DisplayDimension(Dimension dimension) { _dimension = dimension; }
        public Dimension GetDimension2(int index) { return _dimension; }
    }

    public class FeatureManager
    {
        private readonly ModelDoc2 _doc;
        internal FeatureManager(ModelDoc2 doc) { _doc = doc; }

        /// <summary>The tree's top level: the components of an assembly, then the features.</summary>
        public TreeControlItem GetFeatureTreeRootItem()
        {
            // The tree is flat: only the root has children, so nested features and subassembly
            // contents never appear as they do in the real tree.
            var items = new List<TreeControlItem>();
            if (_doc is AssemblyDoc asm)
                items.AddRange(asm.Components.Select(c => new TreeControlItem(swTreeControlItemType_e.swFeatureManagerItem_Component, c, items)));
            items.AddRange(_doc.Features.Select(f => new TreeControlItem(swTreeControlItemType_e.swFeatureManagerItem_Feature, f, items)));
            return new TreeControlItem(swTreeControlItemType_e.swFeatureManagerItem_Feature, _doc, items, true);
        }
    }

    public class TreeControlItem
    {
        private readonly List<TreeControlItem> _siblings;
        private readonly bool _isRoot;

        internal TreeControlItem(swTreeControlItemType_e type, object o, List<TreeControlItem> siblings, bool isRoot = false)
        {
            ObjectType = (int)type;
            Object = o;
            _siblings = siblings;
            _isRoot = isRoot;
        }

        public int ObjectType { get; }
        public object Object { get; }
        public TreeControlItem GetFirstChild() { return _isRoot ? _siblings.FirstOrDefault() : null; }

        public TreeControlItem GetNext()
        {
            if (_isRoot) return null;
            var i = _siblings.IndexOf(this);
            return i + 1 < _siblings.Count ? _siblings[i + 1] : null;
        }
    }

    public class SelectionMgr
    {
        internal class Item
        {
            public object Object;
            public swSelectType_e Type;
            public int Mark;
            public Component2 Component;
        }

        internal readonly List<Item> Items = new List<Item>();

        internal void Add(object o, swSelectType_e type, int mark, Component2 component)
        {
            Items.Add(new Item { Object = o, Type = type, Mark = mark, Component = component });
        }

        internal void Clear() { Items.Clear(); }

        private IEnumerable<Item> Marked(int mark) { return mark == -1 ? Items : Items.Where(i => i.Mark == mark); }
        private Item At(int index, int mark) { return Marked(mark).ElementAtOrDefault(index - 1); }

        public int GetSelectedObjectCount2(int mark) { return Marked(mark).Count(); }
        public object GetSelectedObject6(int index, int mark) { return At(index, mark)?.Object; }
        public object GetSelectedObject5(int index) { return At(index, -1)?.Object; }
        public int GetSelectedObjectType3(int index, int mark) { return (int)(At(index, mark)?.Type ?? swSelectType_e.swSelNOTHING); }
        public int GetSelectedObjectMark(int index) { return At(index, -1)?.Mark ?? 0; }
        public Component2 GetSelectedObjectsComponent3(int index, int mark) { return At(index, mark)?.Component; }
        /// <summary>
        /// Faces, loops and drawing views are never returned, and selection points are always all
        /// zeros rather than the pick point.
        /// </summary>
        public Loop2 GetSelectedObjectLoop2(int index, int mark) { return null; }
        public View GetSelectedObjectsDrawingView2(int index, int mark) { return null; }
        public Face2 GetSelectedObjectsFace(int index, int mark) { return null; }
        public object GetSelectionPoint2(int index, int mark) { return At(index, mark) == null ? null : new double[3]; }
        public object GetSelectionPointInSketchSpace2(int index, int mark) { return At(index, mark) == null ? null : new double[3]; }
        public bool IsInEditTarget2(int index, int mark) { return At(index, mark) != null; }
    }

    /// <summary>Geometry and drawing types the model does not hold; selections never return them.</summary>
    public class Face2 { }
    public class Loop2 { }
    public class View { }

    /// <summary>A named third-party stream stored with the document.</summary>
    internal class StorageStream : IStream
    {
        private readonly ModelDoc2 _doc;
        private readonly string _name;
        private int _position;

        internal StorageStream(ModelDoc2 doc, string name, bool isStoring)
        {
            _doc = doc;
            _name = name;
            if (isStoring) _doc.Storages[name] = new byte[0];
        }

        private byte[] Data { get { byte[] d; return _doc.Storages.TryGetValue(_name, out d) ? d : new byte[0]; } }

        public void Read(byte[] pv, int cb, IntPtr pcbRead)
        {
            // pcbRead is never written, unlike a real IStream. The count is min(cb, remaining):
            // with 10 bytes stored, position 8 and cb 4, it gives 2.
            var n = Math.Min(cb, Data.Length - _position);
            Array.Copy(Data, _position, pv, 0, n);
            _position += n;
        }

        public void Write(byte[] pv, int cb, IntPtr pcbWritten)
        {
            // Unlike a real IStream, a write truncates the data after it: with 10 bytes stored,
            // position 4 and 3 bytes written, 7 remain. pcbWritten is never set.
            _doc.Storages[_name] = Data.Take(_position).Concat(pv.Take(cb)).ToArray();
            _position += cb;
        }

        public void Stat(out STATSTG pstatstg, int grfStatFlag)
        {
            pstatstg = new STATSTG { cbSize = Data.Length, pwcsName = grfStatFlag == 1 ? null : _name };
        }

        /// <summary>
        /// dwOrigin is ignored and dlibMove is taken as an absolute position; a real IStream can
        /// also seek from the current position or the end.
        /// </summary>
        public void Seek(long dlibMove, int dwOrigin, IntPtr plibNewPosition) { _position = (int)dlibMove; }
        public void SetSize(long libNewSize) { throw new NotSupportedException(); }
        public void CopyTo(IStream pstm, long cb, IntPtr pcbRead, IntPtr pcbWritten) { throw new NotSupportedException(); }
        /// <summary>
        /// Commit and Revert do nothing here, as every Write lands in the document at once and
        /// cannot be undone.
        /// </summary>
        public void Commit(int grfCommitFlags) { }
        public void Revert() { }
        public void LockRegion(long libOffset, long cb, int dwLockType) { throw new NotSupportedException(); }
        public void UnlockRegion(long libOffset, long cb, int dwLockType) { throw new NotSupportedException(); }
        public void Clone(out IStream ppstm) { throw new NotSupportedException(); }
    }
}
