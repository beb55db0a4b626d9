/*
 * Runs every [Fact] of this assembly on the main (STA) thread, as Windows Forms needs, and prints
 * one line a test and the closing line "N passed, N failed".
 */
using System;
using System.Linq;
using System.Reflection;
using Xunit;

namespace Prediktor1.Tests {
    static class TestRunner {
        [STAThread]
        static int Main(string[] args) {
            int passed = 0, failed = 0;
            // Types are sorted by full name so the run order stays stable from one run to the
            // next.
            foreach (Type type in typeof(TestRunner).Assembly.GetTypes().OrderBy(t => t.FullName)) {
                foreach (MethodInfo method in type.GetMethods().Where(m => m.GetCustomAttributes(typeof(FactAttribute), false).Length > 0)) {
                    string name = type.Name + "." + method.Name;
                    // An optional first argument runs only the tests whose "Type.Method" name
                    // contains it.
                    if (args.Length > 0 && !name.Contains(args[0])) continue;
                    try {
                        // A new instance per test keeps state apart between tests. Dispose runs in
                        // finally, so forms and files are cleaned up even after a failure.
                        object instance = Activator.CreateInstance(type);
                        try {
                            method.Invoke(instance, null);
                        }
                        finally {
                            (instance as IDisposable)?.Dispose();
                        }
                        passed++;
                        Console.WriteLine("PASS " + name);
                    }
                    catch (Exception ex) {
                        failed++;
                        // Invoke wraps a test's exception in TargetInvocationException, so the
                        // inner exception is printed instead.
                        Console.WriteLine("FAIL " + name + ": " + (ex is TargetInvocationException ? ex.InnerException : ex));
                    }
                }
            }
            Console.WriteLine(passed + " passed, " + failed + " failed");
            // Exit code 1 if any test failed, otherwise 0.
            return failed == 0 ? 0 : 1;
        }
    }
}
