using System;
using System.Diagnostics;
using System.DirectoryServices.AccountManagement;
using System.Reflection;
using System.Security.Principal;
using System.Windows;
using System.Windows.Interop;
using ZalroRo.SystemCommon;

namespace ZalroRo.Application.Merge
{
    /// <summary>
    /// Provides some member that needed used in merge.
    /// </summary>
    public class MergeUtility
    {
        #region inline values
        /// <summary>
        /// Exit code : data import
        /// </summary>
        public const int EXIT_CODE_IMPORTED = 20000;

        /// <summary>
        /// Exit code : switch language (from data import)
        /// </summary>
        public const int EXIT_CODE_SWITCH_LANGUAGE_IN_DATA_IMPORT = 20010;

        /// <summary>
        /// Exit code : switch language (from model import)
        /// </summary>
        public const int EXIT_CODE_SWITCH_LANGUAGE_IN_MODEL_IMPORT = 20011;
        #endregion

        /// <summary>
        /// Decides whether the current user has administrator privileges.
        /// </summary>
        /// <returns>True if current user has admin privileges else False.</returns>
        public static bool IsAdministrator()
        {
            // Any failure while reading the current Windows identity is treated as not an
            // administrator.
            var isAdmin = false;

            try
            {
                // Get Identity
                var id = WindowsIdentity.GetCurrent();

                // Get Principal
                var principal = new WindowsPrincipal(id);

                // Check administrator
                isAdmin = principal.IsInRole(WindowsBuiltInRole.Administrator);
            }
            catch
            {
                isAdmin = false;
            }

            return isAdmin;
        }

        /// <summary>
        /// Decides whether the current user has administrators privileges.
        /// </summary>
        /// <returns>True if current user has admin privileges else False.</returns>
        public static bool IsAdministrators()
        {
            // Checks membership of a group named Administrators by case-insensitive name through
            // the machine's account store, unlike IsAdministrator, which tests the running token's
            // role.
            var isAdmin = false;

            try
            {
                // Get Pricipal
                new PrincipalContext(ContextType.Machine, null);

                // Get Identity 
                var identity = UserPrincipal.Current;

                // Check administrator
                var groups = identity.GetGroups();
                // Every group returned is disposed in the finally block even after a match, so the
                // loop keeps going rather than breaking early.
                foreach (var group in groups)
                {
                    try
                    {
                        if (group.Name.ToLower().Equals("Administrators".ToLower()))
                        {
                            isAdmin = true;
                        }
                    }
                    finally
                    {
                        group.Dispose();
                    }
                }
            }
            catch
            {
                // Any failure while querying the account store, including a missing current user,
                // is reported as not an administrator instead of being thrown.
                isAdmin = false;
            }

            return isAdmin;
        }

        /// <summary>
        /// Start NMFT_Data_Manager.
        /// </summary>
        /// <param name="parentWindow">Parent window for NMFT_Data_Manager.</param>
        /// <param name="exitedAction">Callback after NMFT_Data_Manager end.</param>
        /// <param name="args">List of merge parameter to merge data.</param>
        public static void BeginImport(
            Window parentWindow,
            EventHandler exitedAction = null,
            String args = "")
        {
            // Create process
            var startInfo = new ProcessStartInfo();
            // The runas verb only takes effect with shell execute, so this must stay true for the
            // elevation prompt to appear.
            startInfo.UseShellExecute = true;
            startInfo.WorkingDirectory = Environment.CurrentDirectory;
            var assembly = Assembly.GetEntryAssembly();
            // Relaunches the same executable that started this process, passing the import
            // arguments to the new instance.
            startInfo.FileName = assembly.Location;
            startInfo.Arguments = args;
            startInfo.Verb = "runas";
            // With an error dialog enabled, a start failure such as a declined elevation prompt is
            // shown to the user, owned by the parent window's handle.
            startInfo.ErrorDialog = true;

            // Specify owner window for error dialog.
            var helper = new WindowInteropHelper(parentWindow);
            startInfo.ErrorDialogParentHandle = helper.Handle;

            var p = new Process();
            p.StartInfo = startInfo;

            // Setting callback 
            if (exitedAction != null)
            {
                // Exited is raised only when EnableRaisingEvents is set, so the callback would
                // never fire without this line.
                p.EnableRaisingEvents = true;
                p.Exited += exitedAction;
            }

            // Start process
            try
            {
                p.Start();
            }
            catch (Exception ex)
            {
                // The process object is disposed only on failure; after a successful start it
                // stays alive so the Exited callback can still run.
                p.Dispose();
                throw new ZalroRoException(ex, ex.Message);
            }
        }

        /// <summary>
        /// Decides whether this OS is UAC enabled.
        /// </summary>
        /// <returns>True is UAC enabled. False if UAC disabled.</returns>
        public static bool IsUAC()
        {
            // Any Windows NT version 6.0 or higher counts as having UAC, whether or not it is
            // turned on in settings; older or non-NT systems return false.
            var os = Environment.OSVersion;

            if (os.Platform == PlatformID.Win32NT)
            {
                if (os.Version.Major == 6)
                {
                    if (os.Version.Minor == 0) //Windows Vista
                    {
                        return true;
                    }
                    else if (os.Version.Minor == 1) //Windows 7
                    {
                        return true;
                    }
                    else
                    {
                        return true;
                    }
                }
                else if (os.Version.Major > 6)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
