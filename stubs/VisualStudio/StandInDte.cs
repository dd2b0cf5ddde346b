// Stand-in for Visual Studio's automation object model (EnvDTE.DTE reached through COM as
// "VisualStudio.DTE.<version>"). Visual Studio is a host program and is not rebuilt: this answers only the
// members that InstallToolboxControls calls (solution template, toolbox window, tabs and items); any other
// member throws NotSupportedException. The toolbox is kept in a text file under the user's local
// application data folder, one line per item ("tab<TAB>item<TAB>file"; a tab without items has an empty
// item), so that separate runs see each other's changes, as they would in the real toolbox.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using EnvDTE;
using EnvDTE80;

namespace VisualStudioStandIn
{
    public static class StandInDte
    {
        /// <summary>Creates the automation object that the ProgID names.</summary>
        public static DTE Create(string progId)
        {
            var toolbox = new Toolbox(Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), progId, "toolbox.txt"));
            return toolbox.Dte();
        }
    }

    /// <summary>A COM object of the stand-in: every call goes to one handler by member name.</summary>
    internal class ComObject : RealProxy, IRemotingTypeInfo
    {
        private readonly Func<string, object[], object> handler;

        private ComObject(Type type, Func<string, object[], object> handler) : base(type) { this.handler = handler; }

        public static T Of<T>(Func<string, object[], object> handler) => (T)new ComObject(typeof(T), handler).GetTransparentProxy();

        public string TypeName { get; set; }

        // COM objects answer casts to each interface they serve (DTE.Solution as Solution2).
        public bool CanCastTo(Type fromType, object o) => fromType.IsInterface;

        public override IMessage Invoke(IMessage msg)
        {
            var call = (IMethodCallMessage)msg;
            try
            {
                return new ReturnMessage(handler(call.MethodName, call.Args), null, 0, call.LogicalCallContext, call);
            }
            catch (Exception ex)
            {
                return new ReturnMessage(ex, call);
            }
        }

        public static Exception NotSupported(string member) => new NotSupportedException("The Visual Studio stand-in does not answer " + member + ".");
    }

    internal class Toolbox
    {
        private readonly string file;
        private readonly List<string[]> lines;

        public Toolbox(string file)
        {
            this.file = file;
            lines = File.Exists(file)
                ? File.ReadAllLines(file).Where(l => l.Length > 0).Select(l => l.Split('\t')).ToList()
                : new List<string[]>();
        }

        private void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllLines(file, lines.Select(l => string.Join("\t", l)));
        }

        public DTE Dte()
        {
            var solution = ComObject.Of<Solution2>((name, args) =>
            {
                switch (name)
                {
                    case "GetProjectTemplate": return Path.Combine(Path.GetTempPath(), (string)args[1], (string)args[0]);
                    case "AddFromTemplate": Directory.CreateDirectory(Path.Combine((string)args[1], (string)args[2])); return null;
                    case "Close": return null;
                    default: throw ComObject.NotSupported(name);
                }
            });
            var toolWindow = ComObject.Of<Window>((name, args) =>
                name == "get_Object" ? Tabs() : throw ComObject.NotSupported(name));
            var windows = ComObject.Of<Windows>((name, args) =>
                name == "Item" && (string)args[0] == EnvDTE.Constants.vsWindowKindToolbox ? toolWindow : throw ComObject.NotSupported(name));
            return ComObject.Of<DTE>((name, args) =>
            {
                switch (name)
                {
                    case "get_Solution": return solution;
                    case "get_Windows": return windows;
                    case "Quit": return null;
                    default: throw ComObject.NotSupported(name);
                }
            });
        }

        private ToolBox Tabs()
        {
            var tabs = ComObject.Of<ToolBoxTabs>((name, args) =>
            {
                string tab = (string)args.FirstOrDefault();
                switch (name)
                {
                    case "Item":
                        if (!lines.Any(l => l[0] == tab)) throw new ArgumentException("No toolbox tab named " + tab);
                        return Tab(tab);
                    case "Add":
                        lines.Add(new[] { tab, "", "" });
                        Save();
                        Console.WriteLine("Toolbox: tab '" + tab + "' added");
                        return Tab(tab);
                    default: throw ComObject.NotSupported(name);
                }
            });
            return ComObject.Of<ToolBox>((name, args) => name == "get_ToolBoxTabs" ? tabs : throw ComObject.NotSupported(name));
        }

        private ToolBoxTab Tab(string tab)
        {
            var items = ComObject.Of<ToolBoxItems>((name, args) =>
            {
                if (name != "Add") throw ComObject.NotSupported(name);
                if ((vsToolBoxItemFormat)args[2] != vsToolBoxItemFormat.vsToolBoxItemFormatDotNETComponent) throw ComObject.NotSupported(name + " of " + args[2]);
                // A .NET component file puts each public control class of the assembly on the tab.
                string path = (string)args[1];
                foreach (var type in Assembly.LoadFrom(path).GetExportedTypes()
                             .Where(t => !t.IsAbstract && typeof(System.Windows.Forms.Control).IsAssignableFrom(t)))
                {
                    lines.Add(new[] { tab, type.FullName, path });
                    Console.WriteLine("Toolbox: '" + tab + "' holds " + type.FullName + " from " + path);
                }
                Save();
                return null;
            });
            return ComObject.Of<ToolBoxTab>((name, args) =>
            {
                switch (name)
                {
                    case "Activate": return null;
                    case "get_ToolBoxItems": return items;
                    case "Delete":
                        lines.RemoveAll(l => l[0] == tab);
                        Save();
                        Console.WriteLine("Toolbox: tab '" + tab + "' deleted");
                        return null;
                    default: throw ComObject.NotSupported(name);
                }
            });
        }
    }
}
