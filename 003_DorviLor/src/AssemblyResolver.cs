/*
 * Answers the domain's resource-resolve event for lookups made by this assembly, mapping a
 * resource name to an assembly that is loaded on first use. The map is built once from a packed
 * string: groups are separated by ':', and each group is an assembly name followed by
 * '|'-separated resource names. Both the map and each loaded assembly are created under
 * double-checked locks.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

internal static class AssemblyResolver
{
    private static readonly Assembly ownAssembly;
    private static volatile Dictionary<string, AssemblyEntry> entries;
    [ThreadStatic]
    private static bool resolving;

    static AssemblyResolver()
    {
        ownAssembly = typeof(AssemblyResolver).Assembly;
    }

    internal static void HookResourceResolve()
    {
        AppDomain.CurrentDomain.ResourceResolve += new ResolveEventHandler(OnResourceResolve);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static Assembly OnResourceResolve(object sender, ResolveEventArgs args)
    {
        if (!ReferenceEquals(args.RequestingAssembly, ownAssembly))
        {
            return null;
        }
        // Thread-static guard. If loading an assembly raises another resource lookup on the same
        // thread, that nested lookup returns null instead of recursing.
        if (resolving)
        {
            return null;
        }
        return Resolve(args.Name);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static Assembly Resolve(string name)
    {
        resolving = true;
        try
        {
            EnsureEntries();
            AssemblyEntry entry;
            if (!entries.TryGetValue(name, out entry))
            {
                return null;
            }
            return entry.GetAssembly();
        }
        finally
        {
            // Reset in finally so that a failed load does not leave this thread refusing later
            // lookups.
            resolving = false;
        }
    }

    private static void EnsureEntries()
    {
        if (entries == null)
        {
            lock (ownAssembly)
            {
                if (entries == null)
                {
                    string[] groups = ObfuscatedStringCache.GetString(667273648).Split(':');
                    var map = new Dictionary<string, AssemblyEntry>(19, StringComparer.Ordinal);
                    foreach (string group in groups)
                    {
                        // parts[0] is the assembly name. A group with no '|' adds no keys, and a
                        // name repeated anywhere makes Add throw, which leaves entries null so the
                        // next lookup rebuilds it.
                        string[] parts = group.Split('|');
                        var entry = new AssemblyEntry(parts[0]);
                        for (int i = 1; i != parts.Length; i++)
                        {
                            map.Add(parts[i], entry);
                        }
                    }
                    entries = map;
                }
            }
        }
    }

    private sealed class AssemblyEntry
    {
        private readonly string assemblyName;
        private volatile Assembly assembly;

        internal AssemblyEntry(string assemblyName)
        {
            this.assemblyName = assemblyName;
        }

        internal Assembly GetAssembly()
        {
            if (assembly == null)
            {
                lock (this)
                {
                    if (assembly == null)
                    {
                        assembly = Load(assemblyName);
                    }
                }
            }
            return assembly;
        }

        private static Assembly Load(string name)
        {
            // A null from the cache falls back to Assembly.Load, which throws when the name is not
            // found. The field then stays null and a later call tries again.
            return AssemblyCache.TryLoad(name) ?? Assembly.Load(name);
        }
    }
}
