/*
 * Loads plug-ins and links them to the host application. LoadPlugIns instantiates matching types
 * from .dlx assemblies, initialises each against the shared TabControl and keeps it in Plugins.
 * The host subscribes to Load, Build, Comm, Status and Progress, and plug-ins raise these through
 * the Do methods. A Do method does nothing, or returns null, while its event has no handler.
 * AppXML is a keyed store of XML strings that GetData and SetData turn objects into and out of.
 */
using Sysatro.Dorvoza.ModWrk;
using Sysatro.Dorvoza.PluLib;
using Sysatro.Dorvoza.XmlLib;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using SpreadsheetGear.Windows.Forms;

namespace Sysatro.Dorvoza.PluLib {
    public delegate string LoadEventHandler(string xml, ref TWorkModel model);
    public delegate string BuildEventHandler(ref TWorkModel model, bool update);
	public delegate void CommEventHandler(PlugEventArgs e);
	public delegate string StatusEventHandler(PlugEventArgs e);
	public delegate void ProgressEventHandler(PlugEventArgs e);
    
    public class PlugMan {
		public List<PlugIn> Plugins;
		public TabControl Tabs;
        public VirtualKeyboard Keyboard;
        /// <summary>
        /// Zoom is a percentage; Resize(1.25) stores 125.
        /// </summary>
        public int Zoom = 100;
        public Dictionary<string, string> AppXML;
        public bool EnterAsTab;
        public string LastStatus;
        public event LoadEventHandler Load;
        public event BuildEventHandler Build;
        public event CommEventHandler Comm;
        public event StatusEventHandler Status;
        public event ProgressEventHandler Progress;

        public PlugMan(TabControl tabs) {
			Tabs = tabs;
            Keyboard = null;
            Plugins = new List<PlugIn>();
            AppXML = new Dictionary<string, string>();
            tabs.FindForm();
		}
		public PlugMan(TabControl tabs, VirtualKeyboard keyboard) : this(tabs) {
            Keyboard = keyboard;
		}
		public void LoadPlugIns(string path = null) {
            // A null or empty path falls back to the PlugIns folder under the executable's
            // directory, and subfolders are searched too.
            if (path==null || path=="")
                path = Application.StartupPath + @"\PlugIns";
            foreach (string f in Directory.GetFiles(path, @"*.dlx", SearchOption.AllDirectories)) {
                foreach (Type ty in Assembly.LoadFrom(f).GetExportedTypes()) {
                    // Only the immediate base class name is compared, so a type deriving from a
                    // subclass of PlugInUser or PlugInGear is not picked up.
                    if (ty.BaseType != null && (ty.BaseType.Name == "PlugInGear" || ty.BaseType.Name == "PlugInUser")) {
                        // A failure while constructing or initialising one type is reported
                        // through DoStatus, and that plug-in is left out of Plugins. Errors from
                        // LoadFrom or GetExportedTypes are outside this try block.
                        try {
                            PlugIn p = (PlugIn)Activator.CreateInstance(ty);
                            p.Init(this, Tabs);
                            Plugins.Add(p);
                        }
                        catch (Exception ex) {
                            DoStatus(String.Format("ERROR: Plugin {0} could not be loaded [{1}].", f, ex.Message));
                        }
                    }
                }
            }
		}
        public void Resize(double zoom) {
            // The cast truncates, so 1.257 gives 125.
            Zoom = (int)(zoom * 100);
            foreach (PlugIn p in Plugins)
                p.Resize();
		}
		public string DoLoad(string xml, ref TWorkModel model) {
            if (Load != null)
                return Load(xml, ref model);
            return null;
		}
		public string DoBuild(ref TWorkModel model, bool update) {
            if (Build != null)
                return Build(ref model, update);
            return null;
        }
		public void DoComm(object data = null) {
			if (Comm != null) {
				PlugEventArgs e = new PlugEventArgs(data);
                Comm(e);
			}
		}
        public void DoStatus(object data=null) {
            if (Status!=null) {
                PlugEventArgs e = new PlugEventArgs(data);
                // The handler's return value is kept in LastStatus; with several subscribers, a
                // multicast delegate yields only the last handler's result.
                LastStatus = Status(e);
            }
        }       
        public void DoProgress(object data=null) {
            if (Progress!=null) {
                PlugEventArgs e = new PlugEventArgs(data);
                Progress(e);
            }
        }
        public T GetData<T>(string key) where T : new() {
        	// A missing key returns a new default T and stores nothing in AppXML.
        	if (AppXML.ContainsKey(key))
        		return XmlTools.DeSerialize<T>(AppXML[key]);
        	return new T();
        }
        public void SetData<T>(string key, T data) {
            string xml = XmlTools.Serialize(data, false);
            // An existing entry under the key is overwritten.
            if (AppXML.ContainsKey(key))
                AppXML[key] = xml;
            else
                AppXML.Add(key, xml);
        }
	}
}
