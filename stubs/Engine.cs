// Stand-in for the game engine: only the UnityEngine members the mod uses. The engine is not rebuilt.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum LogType { Log, Warning }

    public enum StackTraceLogType { None, ScriptOnly }

    public static class Application
    {
        static readonly Dictionary<LogType, StackTraceLogType> stackTraceLogTypes
            = new Dictionary<LogType, StackTraceLogType>();

        public static void SetStackTraceLogType(LogType _logType, StackTraceLogType _stackTraceType)
        {
            stackTraceLogTypes[_logType] = _stackTraceType;
        }

        public static StackTraceLogType GetStackTraceLogType(LogType _logType)
        {
            return stackTraceLogTypes.TryGetValue(_logType, out StackTraceLogType type)
                ? type : StackTraceLogType.ScriptOnly;
        }
    }

    public static class Mathf
    {
        public static float Floor(float _f)
        {
            return (float)Math.Floor(_f);
        }
    }

    public static class Debug
    {
        // Writes the message to standard output, with the stack trace unless it is turned off.
        public static void Log(object _message)
        {
            Console.WriteLine(_message);
            if (Application.GetStackTraceLogType(LogType.Log) != StackTraceLogType.None)
            {
                Console.WriteLine(Environment.StackTrace);
            }
        }
    }
}
