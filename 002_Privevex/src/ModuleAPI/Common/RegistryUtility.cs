/*
 * Reads single registry values through the 32-bit registry view and picks the 32-bit Program Files
 * folders. Each call is logged to a log4net logger. The main methods share one shape: a debug line
 * on entry, the work, a debug line with the result, an error log and rethrow on failure, and a
 * debug line on exit from a finally block. Small static wrappers hold the framework calls and cast
 * their object parameters to the concrete types. The static constructor assigns the shared logger,
 * and the runtime runs it before any static member is first used. ArgumentChecker is a separate
 * helper for string arguments.
 */
namespace ModuleAPI.Common
{
        using System;
    using Microsoft.Win32;

    /// <summary>
    /// Checks string arguments passed as object; each value is cast to string, so a non-null,
    /// non-string argument fails with InvalidCastException instead of being checked.
    /// </summary>
    internal static class ArgumentChecker
    {
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void ThrowIfNullOrEmpty(object paramName, object value)
        {
            // Null and the empty string both lead here, and both raise ArgumentNullException with
            // paramName as the parameter name.
            if (IsNullOrEmpty(value))
            {
                throw new ArgumentNullException((string)paramName);
            }
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsNullOrEmpty(object value)
        {
            return string.IsNullOrEmpty((string)value);
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool AlwaysTrue()
        {
            return true;
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool AlwaysFalse()
        {
            return false;
        }
    }

    internal partial class RegistryUtility
    {
        /// <summary>
        /// Shared logger for every method of the class, set once by the static constructor; it is
        /// typed as object, so each use goes through the casting wrappers below.
        /// </summary>
        private static readonly object log;

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetRegistryValue(RegistryHive hive, object subKeyName, object valueName)
        {
            try
            {
                // The check keeps the stack walk in GetCurrentMethod and the message formatting
                // from running when debug output is off.
                if (IsDebugEnabled(log))
                {
                    DebugFormat(log, ModuleAPI.Runtime.HiddenStringTable.Get(2278), GetMemberName(GetCurrentMethod()));
                }
                object value = null;
                // The subkey is opened read-only in the 32-bit view, so on a 64-bit system the
                // lookup sees the keys that 32-bit programs see. A missing subkey gives null here,
                // and value then stays null.
                RegistryKey registryKey = (RegistryKey)OpenSubKey(OpenBaseKey(hive, RegistryView.Registry32), subKeyName, false);
                try
                {
                    if (registryKey != null)
                    {
                        // GetValue returns null when the name is not present, so the caller gets
                        // null both for a missing key and for a missing value.
                        value = GetValue(registryKey, valueName);
                    }
                }
                finally
                {
                    // The subkey is disposed whether the read succeeded or threw; the value was
                    // read before disposal.
                    if (registryKey != null)
                    {
                        Dispose(registryKey);
                    }
                }
                if (IsDebugEnabled(log))
                {
                    DebugFormat(log, ModuleAPI.Runtime.HiddenStringTable.Get(2302), value);
                }
                return value;
            }
            catch (Exception ex)
            {
                // The exception object itself is logged as the message, and the bare throw
                // rethrows it with its stack trace unchanged.
                Error(log, ex);
                throw;
            }
            finally
            {
                // Runs on both the normal and the failing path, so the exit line is written even
                // after an exception.
                if (IsDebugEnabled(log))
                {
                    DebugFormat(log, ModuleAPI.Runtime.HiddenStringTable.Get(2330), GetMemberName(GetCurrentMethod()));
                }
            }
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string GetProgramFilesPath()
        {
            try
            {
                if (IsDebugEnabled(log))
                {
                    DebugFormat(log, ModuleAPI.Runtime.HiddenStringTable.Get(2354), GetMemberName(GetCurrentMethod()));
                }
                // On a 64-bit system the x86 folder is chosen and on a 32-bit one the plain
                // folder, so both cases give the folder for 32-bit programs, matching the 32-bit
                // registry view used above.
                string path = (string)((!Is64BitOperatingSystem()) ? GetFolderPath(global::System.Environment.SpecialFolder.ProgramFiles) : GetFolderPath(global::System.Environment.SpecialFolder.ProgramFilesX86));
                if (IsDebugEnabled(log))
                {
                    DebugFormat(log, ModuleAPI.Runtime.HiddenStringTable.Get(2378), path);
                }
                return path;
            }
            catch (Exception ex)
            {
                Error(log, ex);
                throw;
            }
            finally
            {
                if (IsDebugEnabled(log))
                {
                    DebugFormat(log, ModuleAPI.Runtime.HiddenStringTable.Get(2406), GetMemberName(GetCurrentMethod()));
                }
            }
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string GetCommonProgramFilesPath()
        {
            try
            {
                if (IsDebugEnabled(log))
                {
                    DebugFormat(log, ModuleAPI.Runtime.HiddenStringTable.Get(2430), GetMemberName(GetCurrentMethod()));
                }
                // Same choice as GetProgramFilesPath, applied to the shared Common Files folder.
                string path = (string)((!Is64BitOperatingSystem()) ? GetFolderPath(global::System.Environment.SpecialFolder.CommonProgramFiles) : GetFolderPath(global::System.Environment.SpecialFolder.CommonProgramFilesX86));
                if (IsDebugEnabled(log))
                {
                    DebugFormat(log, ModuleAPI.Runtime.HiddenStringTable.Get(2454), path);
                }
                return path;
            }
            catch (Exception ex)
            {
                Error(log, ex);
                throw;
            }
            finally
            {
                if (IsDebugEnabled(log))
                {
                    DebugFormat(log, ModuleAPI.Runtime.HiddenStringTable.Get(2482), GetMemberName(GetCurrentMethod()));
                }
            }
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public RegistryUtility()
        {
            // The runtime hook is initialized before the new instance is passed to
            // RegisterInstance.
            InitializeRuntime();
            RegisterInstance(this);
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static RegistryUtility()
        {
            // The runtime hook is initialized before the logger is created.
            InitializeRuntime();
            // Inside the static constructor the current method's DeclaringType is RegistryUtility,
            // so the logger is named after this class.
            log = GetLogger(global::System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsDebugEnabled(object logger)
        {
            return ((global::log4net.ILog)logger).IsDebugEnabled;
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetCurrentMethod()
        {
            // StackFrame(1) skips this helper's own frame and returns the method that called it.
            // This holds only while neither this helper nor its caller is inlined, and the
            // NoInlining attributes prevent that; an inlined call would shift the frame and log
            // the wrong method name.
            return new global::System.Diagnostics.StackFrame(1).GetMethod();
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetMemberName(object member)
        {
            return ((global::System.Reflection.MemberInfo)member).Name;
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void DebugFormat(object logger, object format, object arg)
        {
            ((global::log4net.ILog)logger).DebugFormat((string)format, arg);
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object OpenBaseKey(RegistryHive hive, RegistryView view)
        {
            // Returns the root of the hive in the requested view; GetRegistryValue passes
            // Registry32.
            return RegistryKey.OpenBaseKey(hive, view);
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object OpenSubKey(object key, object name, bool writable)
        {
            return ((RegistryKey)key).OpenSubKey((string)name, writable);
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetValue(object key, object name)
        {
            return ((RegistryKey)key).GetValue((string)name);
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void Dispose(object disposable)
        {
            ((global::System.IDisposable)disposable).Dispose();
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void Error(object logger, object message)
        {
            ((global::log4net.ILog)logger).Error(message);
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool AlwaysTrue()
        {
            return true;
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool AlwaysFalse()
        {
            return false;
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool Is64BitOperatingSystem()
        {
            // Reports the operating system, not the process, so a 32-bit process on 64-bit Windows
            // still gets true and the x86 folders are chosen.
            return global::System.Environment.Is64BitOperatingSystem;
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetFolderPath(global::System.Environment.SpecialFolder folder)
        {
            return global::System.Environment.GetFolderPath(folder);
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void InitializeRuntime()
        {
            ModuleAPI.Runtime.RuntimeHook.Initialize();
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static global::System.Type GetDeclaringType(object member)
        {
            return ((global::System.Reflection.MemberInfo)member).DeclaringType;
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetLogger(global::System.Type type)
        {
            // log4net names the returned logger after the given type's full name.
            return global::log4net.LogManager.GetLogger(type);
        }
    }
}
