using System;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;

namespace System.Runtime.CompilerServices
{
    /// <summary>The compiler's marker for a module initializer (.NET Framework does not define it).</summary>
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}

namespace Telvonex.Tests
{
    /// <summary>
    /// Under Mono, WinForms runs what is posted to its synchronization context (the continuations of the awaits a
    /// control makes) on the thread that first used WinForms in the process, and the test classes run on several
    /// threads. This thread is made that first one before any test runs; a test that shows a control and pumps
    /// messages until the control's awaits have finished runs on it.
    /// </summary>
    internal static class WinFormsThread
    {
        private static readonly BlockingCollection<Action> Work = new BlockingCollection<Action>();

        [ModuleInitializer]
        internal static void Start()
        {
            using (var started = new ManualResetEventSlim())
            {
                var thread = new Thread(() =>
                {
                    try
                    {
                        SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                    }
                    catch (Exception)
                    {
                        // No display: the tests that need one fail on their own.
                    }
                    started.Set();
                    foreach (var action in Work.GetConsumingEnumerable())
                    {
                        action();
                    }
                }) { IsBackground = true, Name = "WinForms" };
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
                started.Wait();
            }
        }

        /// <summary>Runs the action on the WinForms thread and returns when it has, with its exception if it threw.</summary>
        public static void Run(Action action)
        {
            ExceptionDispatchInfo failure = null;
            using (var done = new ManualResetEventSlim())
            {
                Work.Add(() =>
                {
                    try
                    {
                        action();
                    }
                    catch (Exception e)
                    {
                        failure = ExceptionDispatchInfo.Capture(e);
                    }
                    finally
                    {
                        done.Set();
                    }
                });
                done.Wait();
            }
            failure?.Throw();
        }
    }
}
