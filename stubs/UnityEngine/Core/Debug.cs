// Stand-in for Unity's UnityEngine.Debug (UnityEngine.CoreModule): log lines go to the console.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }

        public static void LogException(Exception exception)
        {
            Engine.Exceptions.Add(exception);
            Console.WriteLine("Exception: " + exception);
        }
    }
}
