// Stand-in for MvvmCross (not served here): MvvmCross.Logging, a console log provider.
using System;
using System.Globalization;

namespace MvvmCross.Logging
{
    public interface IMvxLogProvider
    {
        IMvxLog GetLogFor<T>();
        IMvxLog GetLogFor(Type type);
        IMvxLog GetLogFor(string name);
    }

    /// <summary>
    /// Trace, Debug, Warn and Error are members of the interface in this stub, each with a plain
    /// and a format overload, and every call is written out. In MvvmCross the interface has a Log
    /// method that takes a level, plus IsLogLevelEnabled, and these names are extension methods
    /// over it.
    /// </summary>
    public interface IMvxLog
    {
        void Trace(string message);
        void Trace(string format, params object[] args);
        void Debug(string message);
        void Debug(string format, params object[] args);
        void Warn(string message);
        void Warn(string format, params object[] args);
        void Error(string message);
        void Error(string format, params object[] args);
    }

    public class MvxConsoleLogProvider : IMvxLogProvider
    {
        public IMvxLog GetLogFor<T>()
        {
            return GetLogFor(typeof(T));
        }

        public IMvxLog GetLogFor(Type type)
        {
            return new MvxConsoleLog(type?.Name ?? "?");
        }

        public IMvxLog GetLogFor(string name)
        {
            return new MvxConsoleLog(name);
        }
    }

    internal class MvxConsoleLog : IMvxLog
    {
        private readonly string name;

        public MvxConsoleLog(string name)
        {
            this.name = name;
        }

        public void Trace(string message) => Write("Trace", message);
        public void Trace(string format, params object[] args) => Write("Trace", Format(format, args));
        public void Debug(string message) => Write("Debug", message);
        public void Debug(string format, params object[] args) => Write("Debug", Format(format, args));
        public void Warn(string message) => Write("Warn", message);
        public void Warn(string format, params object[] args) => Write("Warn", Format(format, args));
        public void Error(string message) => Write("Error", message);
        public void Error(string format, params object[] args) => Write("Error", Format(format, args));

        // Only calls with arguments are formatted; a bad format keeps the text and appends the arguments.
        private static string Format(string format, object[] args)
        {
            if (format == null || args == null || args.Length == 0)
            {
                return format;
            }
            try
            {
                return string.Format(CultureInfo.InvariantCulture, format, args);
            }
            catch (FormatException)
            {
                return format + " [" + string.Join(", ", args) + "]";
            }
        }

        private void Write(string level, string message)
        {
            Console.WriteLine($"{DateTime.Now:HH:mm:ss.fff} [{level}] {name}: {message}");
        }
    }

    // The stand-in's own messages (handler exceptions and such): the registered provider, else the console.
    internal static class MvxInternalLog
    {
        private static readonly IMvxLog console = new MvxConsoleLog("MvvmCross");

        private static IMvxLog Log
        {
            get
            {
                try
                {
                    var ioc = Mvx.IoCProvider;
                    if (ioc != null && ioc.CanResolve<IMvxLogProvider>())
                    {
                        return ioc.Resolve<IMvxLogProvider>().GetLogFor("MvvmCross");
                    }
                }
                catch (Exception)
                {
                }
                return console;
            }
        }

        public static void Error(string what, Exception exception)
        {
            Log.Error(what + ": " + exception);
        }

        public static void Trace(string message)
        {
            Log.Trace(message);
        }
    }
}
