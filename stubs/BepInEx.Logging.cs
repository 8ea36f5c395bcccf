// Stand-in for the mod loader's logging (BepInEx.Logging): a named source that writes to standard output.
using System;

namespace BepInEx.Logging;

public sealed class ManualLogSource
{
    public ManualLogSource(string sourceName)
    {
        SourceName = sourceName;
    }

    public string SourceName { get; }

    public void LogInfo(object data) => Console.WriteLine($"[Info   :{SourceName}] {data}");
}
