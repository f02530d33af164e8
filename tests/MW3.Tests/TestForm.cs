using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MW3.Tests
{
    /// <summary>
    /// One FormMain for the tests, made by the program's own constructor on a thread that runs its
    /// message loop, as Program.Main does. Tests reach it through On, on that thread.
    /// </summary>
    public static class TestForm
    {
        private static FormMain form;

        public static FormMain Form
        {
            get
            {
                if (form == null)
                {
                    ManualResetEvent ready = new ManualResetEvent(false);
                    Thread ui = new Thread(() =>
                    {
                        form = new FormMain(new string[0]);
                        form.HandleCreated += (s, e) => ready.Set();
                        IntPtr h = form.Handle;
                        ready.Set();
                        // The form and its loop end before the test domain goes, so no window is
                        // painted or finalized while the domain unloads.
                        AppDomain.CurrentDomain.DomainUnload += (s, e) => form.Invoke((MethodInvoker)(() => { form.Dispose(); Application.ExitThread(); }));
                        Application.Run();
                    });
                    ui.SetApartmentState(ApartmentState.STA);
                    ui.IsBackground = true;
                    ui.Start();
                    ready.WaitOne();
                }
                return form;
            }
        }

        /// <summary>
        /// Runs the action on the form's thread and waits for it.
        /// </summary>
        public static T On<T>(Func<FormMain, T> action)
        {
            return (T)Form.Invoke(action, Form);
        }

        public static void On(Action<FormMain> action)
        {
            Form.Invoke(action, Form);
        }

        /// <summary>
        /// Calls a method of any visibility by name, the overload chosen by the argument count.
        /// </summary>
        public static object Call(object target, string name, params object[] args)
        {
            Type type = target as Type ?? target.GetType();
            MethodInfo method = type.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
                .First(m => m.Name == name && m.GetParameters().Length == args.Length
                    && m.GetParameters().Zip(args, (p, a) => a == null || p.ParameterType.IsInstanceOfType(a) || p.ParameterType.IsByRef).All(ok => ok));
            return method.Invoke(target is Type ? null : target, args);
        }

        public static T Get<T>(object target, string name)
        {
            Type type = target as Type ?? target.GetType();
            FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            return (T)field.GetValue(target is Type ? null : target);
        }
    }
}
