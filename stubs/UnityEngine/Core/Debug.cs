// Stand-in for UnityEngine.Debug (Unity engine, absent here): log to standard output and Application.logMessageReceived; drawing is a no-op.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        private static readonly object s_Lock = new object();

        public static bool isDebugBuild
        {
            // Always false in this stub; Unity returns true in the Editor and in development
            // builds.
            get { return false; }
        }

        public static void Log(object message)
        {
            Write(LogType.Log, ToText(message), null);
        }

        public static void Log(object message, Object context)
        {
            Log(message);
        }

        public static void LogWarning(object message)
        {
            Write(LogType.Warning, ToText(message), null);
        }

        public static void LogWarning(object message, Object context)
        {
            LogWarning(message);
        }

        public static void LogError(object message)
        {
            Write(LogType.Error, ToText(message), null);
        }

        public static void LogError(object message, Object context)
        {
            LogError(message);
        }

        public static void LogException(Exception exception)
        {
            Write(LogType.Exception, exception.GetType().FullName + ": " + exception.Message, exception.StackTrace ?? "");
        }

        public static void LogException(Exception exception, Object context)
        {
            LogException(exception);
        }

        /// <summary>
        /// DrawLine and DrawRay do nothing in this stub, whereas Unity draws the line in the Scene
        /// view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default(Color), float duration = 0f, bool depthTest = true)
        {
        }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default(Color), float duration = 0f, bool depthTest = true)
        {
        }

        /// <summary>
        /// Does nothing in this stub; in the Editor, Unity pauses play mode.
        /// </summary>
        public static void Break()
        {
        }

        private static string ToText(object message)
        {
            return message == null ? "Null" : message.ToString();
        }

        private static void Write(LogType type, string condition, string stackTrace)
        {
            lock (s_Lock)
            {
                Console.Out.WriteLine(condition);
                if (type == LogType.Exception && stackTrace.Length > 0)
                {
                    Console.Out.WriteLine(stackTrace);
                }
                Console.Out.Flush();
            }
            Application.RaiseLog(condition, stackTrace, type);
        }
    }
}
