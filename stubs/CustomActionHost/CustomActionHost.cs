// Example host for the installer custom actions (parts 001 and 002), beside the WiX DTF stand-in: Windows Installer
// runs them here, and this does the installer's part and no more. It builds a session with the properties given on
// its command line (and runs the given installer-table SQL on its database), runs the named [CustomAction] method,
// then each deferred action that method scheduled (Session.DoAction), in a session of its own whose CustomActionData
// is the data it was given, and prints the properties and the results. A scheduled name maps to the method of that
// name, or of that name without its "CA" suffix, as the installer's CustomAction table would.
// Usage: CustomActionHost.exe <custom-action dll> <Action> [PROPERTY=value ...] [--sql "<installer SQL>" ...]
namespace CustomActionHost
{
    using System;
    using System.Linq;
    using System.Reflection;
    using Microsoft.Deployment.WindowsInstaller;

    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("Usage: CustomActionHost.exe <custom-action dll> <Action> [PROPERTY=value ...] [--sql \"<installer SQL>\" ...]");
                return 2;
            }

            Assembly actions = Assembly.LoadFrom(args[0]);
            var session = new Session();
            for (int i = 2; i < args.Length; i++)
            {
                if (args[i] == "--sql" && i + 1 < args.Length)
                {
                    session.Database.Execute(args[++i]);
                    continue;
                }

                int equals = args[i].IndexOf('=');
                if (equals <= 0)
                {
                    Console.Error.WriteLine("Not a PROPERTY=value pair: " + args[i]);
                    return 2;
                }

                session[args[i].Substring(0, equals)] = args[i].Substring(equals + 1);
            }

            bool succeeded = Run(actions, args[1], session);
            foreach (string scheduled in session.ScheduledActions)
            {
                var deferred = new Session();
                deferred["CustomActionData"] = session[scheduled];
                succeeded &= Run(actions, scheduled, deferred);
            }

            Console.WriteLine("Properties:");
            foreach (string name in session.PropertyNames.OrderBy(n => n, StringComparer.Ordinal))
            {
                Console.WriteLine("  {0}={1}", name, session[name]);
            }

            return succeeded ? 0 : 1;
        }

        private static bool Run(Assembly actions, string action, Session session)
        {
            MethodInfo entry = actions.GetTypes()
                .SelectMany(t => t.GetMethods(BindingFlags.Public | BindingFlags.Static))
                .Where(m => m.IsDefined(typeof(CustomActionAttribute), false))
                .FirstOrDefault(m => m.Name == action || m.Name + "CA" == action);
            if (entry == null)
            {
                Console.WriteLine("{0}: no such custom action", action);
                return false;
            }

            ActionResult result;
            try
            {
                result = (ActionResult)entry.Invoke(null, new object[] { session });
            }
            catch (TargetInvocationException ex)
            {
                Console.WriteLine("{0}: {1}", action, ex.InnerException);
                return false;
            }

            Console.WriteLine("{0}: {1}", action, result);
            return result == ActionResult.Success;
        }
    }
}
