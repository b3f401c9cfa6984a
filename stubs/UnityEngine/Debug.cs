// Stand-in for the engine's UnityEngine.Debug: errors go to the standard error stream.
namespace UnityEngine
{
    public static class Debug
    {
        public static void LogError(object message)
        {
            System.Console.Error.WriteLine(message);
        }
    }
}
