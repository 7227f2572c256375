// Stand-in for R2API.Utils (the mod API, not served): the network compatibility attribute.
using System;

namespace R2API.Utils
{
    public enum CompatibilityLevel { NoNeedForSync }

    public enum VersionStrictness { DifferentModVersionsAreOk }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class NetworkCompatibility : Attribute
    {
        public NetworkCompatibility(CompatibilityLevel compatibility, VersionStrictness versionStrictness)
        {
        }
    }
}
