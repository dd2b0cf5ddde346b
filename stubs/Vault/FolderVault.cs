// Stand-in for the document vault (EdmVault5 and the objects it hands out) over a folder: a vault
// named N is the folder N under EdmVault5.VaultsFolder. Its files' card variables are the custom
// properties stored in the files; each file has one version, the local one; serial number
// generators are files "<name>.serno" in the vault's root holding a format and the last number.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using SolidWorks.Interop.sldworks;

namespace EPDM.Interop.epdm
{
    public class EdmVault5
    {
        /// <summary>Where the vault folders are; a host on this machine sets it.</summary>
        public static string VaultsFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "EdmVaults");

        private readonly List<string> _ids = new List<string>();

        public bool IsLoggedIn { get; private set; }
        public string RootFolderPath { get; private set; }

        public void LoginAuto(string vaultName, int parentWnd)
        {
            var root = Path.Combine(VaultsFolder, vaultName ?? "");
            if (string.IsNullOrEmpty(vaultName) || !Directory.Exists(root))
                throw new COMException("The vault " + vaultName + " does not exist.");
            RootFolderPath = Path.GetFullPath(root);
            IsLoggedIn = true;
        }

        public IEdmSearch5 CreateSearch() { return new FolderSearch(this); }

        public IEdmFolder5 GetFolderFromPath(string path)
        {
            var full = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar);
            return Directory.Exists(full) && Contains(full) ? new VaultFolder(this, full) : null;
        }

        /// <summary>
        /// The utility argument is ignored and every call returns the serial number generator,
        /// whereas the PDM API returns the utility that the EdmUtility value names.
        /// </summary>
        public object CreateUtility(EdmUtility utility) { return new SerialNumbers(this); }

        internal bool Contains(string path)
        {
            return path.Equals(RootFolderPath, StringComparison.OrdinalIgnoreCase)
                   || path.StartsWith(RootFolderPath + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
        }

        internal int IdOf(string path)
        {
            var full = Path.GetFullPath(path);
            var i = _ids.FindIndex(p => p.Equals(full, StringComparison.OrdinalIgnoreCase));
            if (i < 0) { _ids.Add(full); i = _ids.Count - 1; }
            // IDs here are list positions plus one, handed out per vault object in the order paths
            // are first asked for. So, unlike the vault database's IDs, they differ between
            // instances and runs.
            return i + 1;
        }

        internal string PathOf(int id) { return id > 0 && id <= _ids.Count ? _ids[id - 1] : null; }
    }

    internal class VaultFolder : IEdmFolder5
    {
        private readonly EdmVault5 _vault;
        internal readonly string FullPath;

        internal VaultFolder(EdmVault5 vault, string path) { _vault = vault; FullPath = path; }

        public int ID { get { return _vault.IdOf(FullPath); } }
        public string Name { get { return Path.GetFileName(FullPath); } }

        /// <summary>Copies the file into this folder, unless it is already there.</summary>
        public int AddFile(int parentWnd, string srcPath, string newFileName = "", int flags = 0)
        {
            var target = Path.Combine(FullPath, string.IsNullOrEmpty(newFileName) ? Path.GetFileName(srcPath) : newFileName);
            if (!Path.GetFullPath(srcPath).Equals(Path.GetFullPath(target), StringComparison.OrdinalIgnoreCase))
                File.Copy(srcPath, target, false);
            return _vault.IdOf(target);
        }
    }

    internal class FolderPosition : IEdmPos5
    {
        internal FolderPosition(bool isNull) { IsNull = isNull; }
        public bool IsNull { get; }
    }

    internal class VaultFile : IEdmFile5, IEdmSearchResult5, IEdmEnumeratorVersion5
    {
        private readonly EdmVault5 _vault;

        internal VaultFile(EdmVault5 vault, string path) { _vault = vault; Path = path; }

        public string Path { get; }
        public int ID { get { return _vault.IdOf(Path); } }
        public string Name { get { return System.IO.Path.GetFileName(Path); } }
        public int ParentFolderID { get { return _vault.IdOf(System.IO.Path.GetDirectoryName(Path)); } }
        public int VersionCount { get { return 1; } }
        public int CurrentVersion { get { return 1; } }

        public IEdmPos5 GetFirstFolderPosition() { return new FolderPosition(false); }

        /// <summary>
        /// The position is ignored and never advanced, so each call returns the file's own folder.
        /// The API instead steps through every folder the file is in and leaves the position null
        /// after the last.
        /// </summary>
        public IEdmFolder5 GetNextFolder(IEdmPos5 position) { return _vault.GetFolderFromPath(System.IO.Path.GetDirectoryName(Path)); }

        /// <summary>The only version is the local file, so there is nothing to copy.</summary>
        public void GetFileCopy(int parentWnd, ref object versionNoOrRevisionName, ref object pathOrFolderId, int flags = 1, string newName = "")
        {
            if (!File.Exists(Path)) throw new COMException("The file " + Path + " is missing.");
        }

        /// <summary>The folder vault keeps no reference tree.</summary>
        public IEdmReference5 GetReferenceTree(int parentFolderId, int versionNo = 0) { return null; }

        public IEdmEnumeratorVariable5 GetEnumeratorVariable(string optionalPath = "") { return new FileVariables(this); }

        public int GetLocalVersionNo(ref object pathOrFolderId) { return File.Exists(Path) ? 1 : -1; }

        /// <summary>The card variables: the custom properties kept in the file.</summary>
        internal Dictionary<string, string> Variables()
        {
            try { return ModelFile.ReadProperties(Path); }
            catch (Exception) { return new Dictionary<string, string>(); }
        }
    }

    internal class FileVariables : IEdmEnumeratorVariable7
    {
        private readonly VaultFile _file;
        internal FileVariables(VaultFile file) { _file = file; }

        public void GetVersionVars(object version, int folderId, out object[] variables, out string[] configs, ref EdmGetVarData data)
        {
            variables = _file.Variables().Select(v => (object)new VariableValue(v.Key, v.Value)).ToArray();
            configs = new[] { "@" };
            data.mlVersion = 1;
            data.mlLatestVersion = 1;
        }
    }

    internal class VariableValue : IEdmVariableValue6
    {
        private readonly string _value;
        internal VariableValue(string name, string value) { VariableName = name; _value = value; }
        public string VariableName { get; }
        public object GetValue(string configName) { return _value; }
    }

    internal class FolderSearch : IEdmSearch6
    {
        private readonly EdmVault5 _vault;
        private readonly List<KeyValuePair<string, string>> _variables = new List<KeyValuePair<string, string>>();
        private IEnumerator<VaultFile> _results;

        internal FolderSearch(EdmVault5 vault) { _vault = vault; }

        public bool FindFiles { get; set; } = true;
        public bool FindFolders { get; set; }
        public string FileName { get; set; }
        public bool Recursive { get; set; } = true;
        public int StartFolderID { get; set; }

        /// <summary>Every version is the local one, so the tokens change nothing here.</summary>
        public void SetToken(EdmSearchToken token, object value) { }

        public void AddVariable(ref object variableNameOrId, ref object value)
        {
            _variables.Add(new KeyValuePair<string, string>(Convert.ToString(variableNameOrId), Convert.ToString(value)));
        }

        public IEdmSearchResult5 GetFirstResult()
        {
            var start = _vault.PathOf(StartFolderID) ?? _vault.RootFolderPath;
            // FindFolders is not consulted, so only files are ever returned, unlike the API, which
            // also finds folders when it is set.
            var files = FindFiles && Directory.Exists(start)
                ? Directory.GetFiles(start, "*", Recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly)
                : new string[0];
            _results = files.OrderBy(f => f, StringComparer.OrdinalIgnoreCase).Select(f => new VaultFile(_vault, f)).Where(Matches).GetEnumerator();
            return GetNextResult();
        }

        public IEdmSearchResult5 GetNextResult() { return _results != null && _results.MoveNext() ? _results.Current : null; }

        private bool Matches(VaultFile file)
        {
            if (!string.IsNullOrEmpty(FileName) && !file.Name.Equals(FileName, StringComparison.OrdinalIgnoreCase)) return false;
            if (_variables.Count == 0) return true;
            var values = file.Variables();
            string v;
            return _variables.All(p => values.TryGetValue(p.Key, out v) && v == p.Value);
        }
    }

    internal class SerialNumbers : IEdmSerNoGen7
    {
        private readonly EdmVault5 _vault;
        internal SerialNumbers(EdmVault5 vault) { _vault = vault; }

        public string GenerateSerNo(string serNoName)
        {
            var file = Path.Combine(_vault.RootFolderPath, serNoName + ".serno");
            if (!File.Exists(file)) throw new COMException("The serial number generator " + serNoName + " is not defined.");
            var lines = File.ReadAllLines(file);
            var next = (lines.Length > 1 ? long.Parse(lines[1]) : 0) + 1;
            File.WriteAllLines(file, new[] { lines[0], next.ToString() });
            return string.Format(lines[0], next);
        }
    }
}
