// Stand-in for the VMS's programs: finds the plug-ins in the given assemblies or folders and creates their
// definitions (PluginDefinition; driver and access-control definitions by their base types' names, so the
// host needs no part of those frameworks). See the README.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using VideoOS.Platform;

namespace Telvonex.Stubs.VmsHost
{
    public class LoadedPlugins
    {
        public List<PluginDefinition> Definitions { get; } = new List<PluginDefinition>();
        public List<object> DriverDefinitions { get; } = new List<object>();
        public List<object> AccessControlDefinitions { get; } = new List<object>();

        /// <summary>The definitions whose Init ran without an exception.</summary>
        public List<PluginDefinition> Initialized { get; } = new List<PluginDefinition>();

        public void Init()
        {
            foreach (var definition in Definitions)
            {
                try
                {
                    definition.Init();
                    Initialized.Add(definition);
                    Console.WriteLine("Init " + definition.Name + " " + definition.VersionString + ": ok");
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Init " + definition.GetType().FullName + " failed: " + Program.Describe(ex));
                }
            }
        }

        public void Close()
        {
            foreach (var definition in Enumerable.Reverse(Initialized))
            {
                try
                {
                    definition.Close();
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Close " + definition.Name + " failed: " + Program.Describe(ex));
                }
            }
            Initialized.Clear();
        }
    }

    public static class PluginLoader
    {
        public const string DriverDefinitionType = "VideoOS.Platform.DriverFramework.DriverDefinition";
        public const string AccessControlDefinitionType = "VideoOS.Platform.AccessControl.Plugin.ACPluginDefinition";

        private static readonly List<string> folders = new List<string>();

        static PluginLoader()
        {
            // A plug-in's references are looked up beside the plug-ins.
            AppDomain.CurrentDomain.AssemblyResolve += (sender, args) =>
            {
                var name = new AssemblyName(args.Name).Name;
                foreach (var folder in folders)
                {
                    var path = Path.Combine(folder, name + ".dll");
                    if (File.Exists(path))
                    {
                        return Assembly.LoadFrom(path);
                    }
                }
                return name == "PresentationFramework" && Program.UnderMono ? WpfPlaceholder.Value : null;
            };
        }

        /// <summary>
        /// Mono has no WPF, so a plug-in type overriding a member whose signature names WPF's UserControl (the definition's
        /// GenerateAlarmPreviewWpfUserControl) could not load at all. This stands in for PresentationFramework with that one
        /// type, abstract and with a private constructor: signatures naming it load, no WPF control can be created.
        /// </summary>
        private static readonly Lazy<Assembly> WpfPlaceholder = new Lazy<Assembly>(() =>
        {
            var assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("PresentationFramework"), AssemblyBuilderAccess.Run);
            var userControl = assembly.DefineDynamicModule("PresentationFramework").DefineType("System.Windows.Controls.UserControl", TypeAttributes.Public | TypeAttributes.Abstract);
            userControl.DefineDefaultConstructor(MethodAttributes.Private);
            userControl.CreateType();
            return assembly;
        });

        /// <summary>Loads each assembly (a .dll, or every .dll of a folder) and creates the definitions in it.</summary>
        public static LoadedPlugins Load(IEnumerable<string> paths)
        {
            var loaded = new LoadedPlugins();
            foreach (var file in paths.SelectMany(Files).Distinct(StringComparer.OrdinalIgnoreCase))
            {
                if (!folders.Contains(Path.GetDirectoryName(file)))
                {
                    folders.Add(Path.GetDirectoryName(file));
                }
                Type[] types;
                try
                {
                    types = Assembly.LoadFrom(file).GetTypes();
                }
                catch (ReflectionTypeLoadException ex)
                {
                    types = ex.Types.Where(t => t != null).ToArray();
                }
                catch (Exception)
                {
                    continue;
                }
                foreach (var type in types.Where(t => t.IsClass && !t.IsAbstract && HasDefaultConstructor(t)))
                {
                    try
                    {
                        if (typeof(PluginDefinition).IsAssignableFrom(type))
                        {
                            loaded.Definitions.Add((PluginDefinition)Activator.CreateInstance(type));
                        }
                        else if (DerivesFrom(type, DriverDefinitionType))
                        {
                            loaded.DriverDefinitions.Add(Activator.CreateInstance(type));
                        }
                        else if (DerivesFrom(type, AccessControlDefinitionType))
                        {
                            loaded.AccessControlDefinitions.Add(Activator.CreateInstance(type));
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Could not create " + type.FullName + ": " + Program.Describe(ex.InnerException ?? ex));
                    }
                }
            }
            Console.WriteLine("Loaded " + loaded.Definitions.Count + " plug-in definition(s), " + loaded.DriverDefinitions.Count
                              + " driver definition(s), " + loaded.AccessControlDefinitions.Count + " access-control definition(s)");
            return loaded;
        }

        /// <summary>A type whose fields can't load here (WPF under Mono) is no definition the host can create.</summary>
        private static bool HasDefaultConstructor(Type type)
        {
            try
            {
                return type.GetConstructor(Type.EmptyTypes) != null;
            }
            catch (TypeLoadException)
            {
                return false;
            }
        }

        private static IEnumerable<string> Files(string path)
        {
            if (Directory.Exists(path))
            {
                // The build's folder holds the test assembly too: it is no plug-in of the site.
                return Directory.GetFiles(path, "*.dll").Where(f => !Path.GetFileName(f).StartsWith("VideoOS.", StringComparison.OrdinalIgnoreCase)
                    && !Path.GetFileName(f).EndsWith(".Tests.dll", StringComparison.OrdinalIgnoreCase)).Select(Path.GetFullPath);
            }
            if (File.Exists(path))
            {
                return new[] { Path.GetFullPath(path) };
            }
            throw new FileNotFoundException("No plug-in assembly or folder " + path);
        }

        public static bool DerivesFrom(Type type, string baseTypeName)
        {
            for (var t = type.BaseType; t != null; t = t.BaseType)
            {
                if (t.FullName == baseTypeName || t.Name == baseTypeName.Substring(baseTypeName.LastIndexOf('.') + 1))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
