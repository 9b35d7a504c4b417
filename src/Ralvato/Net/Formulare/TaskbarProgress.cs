/*
 * Drives the progress indicator on the taskbar button of the application's active form through the
 * ITaskbarList3 COM interface. The static constructor creates the COM object only on Windows 6.1
 * or later. If the version is lower or creation fails, every setter returns without doing
 * anything. Each setter calls into COM on the form's UI thread, using Invoke when called from
 * another thread, and it swallows any exception. SetState(ProgressBarStyle) maps a WinForms bar
 * style onto a taskbar state.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Ralvato.Net.Formulare
{
    public static partial class TaskbarProgress
    {
        /// <summary>
        /// Stays null when the OS is too old or the COM object could not be created.
        /// </summary>
        private static ITaskbarList3 taskbarInstance;
        private static bool taskbarSupported;

        public static void SetState(TaskbarStates taskbarState)
        {
            if (!taskbarSupported) return;
            if (taskbarInstance == null) return;
            // ActiveForm is null while none of the application's forms is active, so updates made
            // then are dropped.
            Form activeForm = Form.ActiveForm;
            if (activeForm == null) return;
            try
            {
                // Invoke blocks the calling thread until the UI thread has run the call.
                if (activeForm.InvokeRequired)
                {
                    activeForm.Invoke(new MethodInvoker(() =>
                    {
                        taskbarInstance.SetProgressState(activeForm.Handle, taskbarState);
                    }));
                }
                else
                {
                    taskbarInstance.SetProgressState(activeForm.Handle, taskbarState);
                }
            }
            catch
            { }
        }

        public static void SetValue(double progressValue, double progressMax)
        {
            if (!taskbarSupported) return;
            if (taskbarInstance == null) return;
            Form activeForm = Form.ActiveForm;
            if (activeForm == null) return;
            try
            {
                if (activeForm.InvokeRequired)
                {
                    activeForm.Invoke(new MethodInvoker(() =>
                    {
                        // The doubles are truncated when cast, so 42.7 of 100.0 becomes 42 of 100.
                        taskbarInstance.SetProgressValue(activeForm.Handle, (ulong)progressValue, (ulong)progressMax);
                    }));
                }
                else
                {
                    taskbarInstance.SetProgressValue(activeForm.Handle, (ulong)progressValue, (ulong)progressMax);
                }
                // A value of zero hides the indicator by switching it to the no-progress state
                // after the value is set.
                if (progressValue == 0.0) SetState(TaskbarStates.NoProgress);
            }
            catch
            { }
        }

        public static void SetState(ProgressBarStyle ps)
        {
            switch (ps)
            {
                case ProgressBarStyle.Blocks:
                case ProgressBarStyle.Continuous:
                    SetState(TaskbarStates.Normal);
                    break;
                // Marquee has no known amount, so it maps to Indeterminate; a style outside these
                // three cases changes nothing.
                case ProgressBarStyle.Marquee:
                    SetState(TaskbarStates.Indeterminate);
                    break;
            }
        }

        static TaskbarProgress()
        {
            // Version 6.1 is Windows 7, the first Windows with taskbar progress.
            taskbarSupported = Environment.OSVersion.Version >= new Version(6, 1);
            try
            {
                if (!taskbarSupported)
                    return;
                taskbarInstance = (ITaskbarList3)new TaskbarInstance();
            }
            catch
            { }
        }

        /// <summary>
        /// COM calls methods by their position in the vtable, so the members must stay in this
        /// order, including the inherited HrInit through MarkFullscreenWindow. PreserveSig with a
        /// void return discards the HRESULT.
        /// </summary>
        [ComImport]
        [Guid("ea1afb91-9e28-4b86-90e9-9e9f8a5eefaf")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface ITaskbarList3
        {
            [MethodImpl(MethodImplOptions.PreserveSig)]
            void HrInit();

            [MethodImpl(MethodImplOptions.PreserveSig)]
            void AddTab(IntPtr hwnd);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            void DeleteTab(IntPtr hwnd);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            void ActivateTab(IntPtr hwnd);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            void SetActiveAlt(IntPtr hwnd);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            void MarkFullscreenWindow(IntPtr hwnd, [MarshalAs(UnmanagedType.Bool)] bool fFullscreen);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            void SetProgressValue(IntPtr hwnd, ulong ullCompleted, ulong ullTotal);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            void SetProgressState(IntPtr hwnd, TaskbarStates state);
        }

        /// <summary>
        /// These values are passed unchanged to SetProgressState, so they must match the native
        /// taskbar progress flags.
        /// </summary>
        public enum TaskbarStates
        {
            NoProgress = 0,
            Indeterminate = 1,
            Normal = 2,
            Error = 4,
            Paused = 8,
        }
    }
}
