using System;
using System.Collections.Generic;
using System.Reflection;
using BraroVan.Document.Editor;

namespace BraroVan.Document;

/// <summary>
/// Finds the folder-type bootstraps (IFolderTypeBootstrap) in the editor assemblies the editor
/// registry has loaded, e.g. the family chart's ChartBootstrap.
/// </summary>
internal static class PluginBootstrapDiscovery
{
    public sealed class Entry
    {
        /// <summary>The editor registry's assembly id the bootstrap was found in.</summary>
        public string AssemblyId { get; set; }
        public BootstrapDescriptor Descriptor { get; set; }
        /// <summary>A fresh bootstrap instance per call.</summary>
        public Func<IFolderTypeBootstrap> Factory { get; set; }
    }

    public static List<Entry> Discover()
    {
        var entries = new List<Entry>();
        // Several registry ids can name one DLL; its bootstraps are listed once, under the first id.
        var seen = new HashSet<Assembly>();
        foreach (var info in EditorList.Instance.LoadedAssemblies)
        {
            if (info.TheAssembly == null || !seen.Add(info.TheAssembly)) continue;
            Type[] types;
            try { types = info.TheAssembly.GetTypes(); }
            catch (ReflectionTypeLoadException ex) { types = ex.Types; }
            foreach (var t in types)
            {
                if (t == null || t.IsAbstract || !typeof(IFolderTypeBootstrap).IsAssignableFrom(t)
                    || t.GetConstructor(Type.EmptyTypes) == null) continue;
                Func<IFolderTypeBootstrap> factory = () => (IFolderTypeBootstrap)Activator.CreateInstance(t);
                entries.Add(new Entry { AssemblyId = info.Id, Descriptor = factory().GetBootstrapDescriptor(), Factory = factory });
            }
        }
        return entries;
    }
}
