using System;
using System.IO;
using System.Reflection;
using UnityEngine;
namespace Plugin {
    /// <summary>
    /// Finds the plugin types that the startup runs, in the assembly that AssemblyType names.
    /// </summary>
    public static class AssemblyManager {
        public enum AssemblyType {
            Res,    // the patched copy in the cache
            Pc,     // the copy shipped in the program's own folder
            Tmp     // the assembly compiled into the program
        }

        public static readonly string UtilityDllPath = "Utility.dll";

        /// <summary>
        /// Logs an error and returns null when the assembly or the type can't be had.
        /// </summary>
        public static Type Get (string persistentDataPath, string assemblyName, string typeName, string dllPath, AssemblyType type) {
            Type retVal = null;
            try {
                Assembly assembly;
                switch (type) {
                    case AssemblyType.Res:
                        assembly = Assembly.Load(File.ReadAllBytes(Path.Combine(persistentDataPath, dllPath)));
                        break;
                    case AssemblyType.Pc:
                        assembly = Assembly.LoadFrom(Path.Combine(Application.dataPath, dllPath));
                        break;
                    default:
                        assembly = Assembly.Load(new AssemblyName(assemblyName));
                        break;
                }
                retVal = assembly.GetType(typeName);
            } catch (Exception e) {
                Debug.LogError("AssemblyManager.Get error!! " + e.Message);
            }
            if (retVal == null)
                Debug.LogError("AssemblyManager.Get cont find " + typeName + " in " + assemblyName + ", type: " + type);
            return retVal;
        }
    }
}
