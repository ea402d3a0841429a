using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace ZalroRo.Tests.ConvertTool
{
    /// <summary>
    /// Runs a test body on its own STA thread, whose awaits come back through Pump, from the
    /// tool's output folder (it reads its data relative to the working directory), and answers
    /// every modal dialog that opens meanwhile with its default button, keeping the message texts.
    /// </summary>
    internal static class UiRunner
    {
        public static List<string> Run(Action<List<string>> body)
        {
            var messages = new List<string>();
            Exception error = null;
            var thread = new Thread(() =>
            {
                string oldDirectory = Directory.GetCurrentDirectory();
                try
                {
                    // The tool's own output folder: other programs' data files share this test output folder.
                    Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory.Replace(Path.Combine("tests", "ZalroRo.Tests"), "002_ConvertToolVPHtoVPV"));
                    Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");
                    WindowsFormsSynchronizationContext.AutoInstall = false;
                    SynchronizationContext.SetSynchronizationContext(new QueueContext());
                    using (var timer = new System.Windows.Forms.Timer { Interval = 300 })
                    {
                        timer.Tick += (s, e) => AnswerDialogs(messages);
                        timer.Start();
                        body(messages);
                    }
                }
                catch (Exception ex)
                {
                    error = ex;
                }
                finally
                {
                    WindowsFormsSynchronizationContext.AutoInstall = true;
                    Directory.SetCurrentDirectory(oldDirectory);
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            if (error != null)
            {
                throw new Exception("UI test failed", error);
            }
            return messages;
        }

        /// <summary>Pumps messages until the condition holds (or 20 s pass).</summary>
        public static void Pump(Func<bool> done)
        {
            DateTime end = DateTime.Now.AddSeconds(20);
            while (!done() && DateTime.Now < end)
            {
                System.Windows.Forms.Application.DoEvents();
                while (((QueueContext)SynchronizationContext.Current).Queue.TryDequeue(out Action next))
                {
                    next();
                }
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// Mono's WinForms context posts to the first UI thread of the process only, so each test
        /// thread keeps its own queue.
        /// </summary>
        private sealed class QueueContext : SynchronizationContext
        {
            public readonly System.Collections.Concurrent.ConcurrentQueue<Action> Queue = new System.Collections.Concurrent.ConcurrentQueue<Action>();

            public override void Post(SendOrPostCallback d, object state)
            {
                Queue.Enqueue(() => d(state));
            }
        }

        public static T Field<T>(object target, string name)
        {
            return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
        }

        public static void Call(object target, string name, params object[] args)
        {
            target.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, args);
        }

        /// <summary>
        /// Queues an Escape key for the control. Mono's drag loop (DoDragDrop) runs until a key or
        /// button message arrives, so a drag started after this ends at once, as a released mouse
        /// would end it.
        /// </summary>
        public static void QueueEscape(Control target)
        {
            Assembly forms = typeof(Control).Assembly;
            Type msg = forms.GetType("System.Windows.Forms.Msg");
            forms.GetType("System.Windows.Forms.XplatUI")
                .GetMethod("PostMessage", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public, null, new[] { typeof(IntPtr), msg, typeof(IntPtr), typeof(IntPtr) }, null)
                .Invoke(null, new object[] { target.Handle, Enum.ToObject(msg, 0x0100), (IntPtr)0x1B, IntPtr.Zero });
        }

        private static void AnswerDialogs(List<string> messages)
        {
            foreach (Form form in System.Windows.Forms.Application.OpenForms.Cast<Form>().ToArray())
            {
                if (!form.Modal || form.AcceptButton == null)
                {
                    continue;
                }
                // The message box draws its text itself, so it is read from its string fields.
                string text = string.Join(" ", form.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
                    .Where(f => f.FieldType == typeof(string)).Select(f => f.GetValue(form) as string));
                messages.Add(form.Text + ": " + text);
                form.AcceptButton.PerformClick();
            }
        }
    }
}
