// Stand-in for Console Pro's ConsoleProDebug: a filtered log line goes to the console with its filter name.
using UnityEngine;

public static class ConsoleProDebug
{
    public static void LogToFilter(string inLog, string inFilterName) { Debug.Log("[" + inFilterName + "] " + inLog); }
}
