/*
 * Holds the version string used in Plugin's attribute and load message.
 */
using System;

namespace MiniMapHeeler
{
    internal static class VersionInfo
    {
        public const string Version = "1.1.0";
    }
}
