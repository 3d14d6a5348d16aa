using System;

namespace App.Licensing {
/// <summary>
/// The four-part constructor that TryParse calls, written like the three-part one.
/// </summary>
internal sealed partial class VersionRequirement
{
    public VersionRequirement(int major, int minor, int build, int revision) : this(major, minor, build)
    {
        if (revision < -1)
            throw new ArgumentOutOfRangeException(nameof(revision));
        this.revision = revision;
    }
}
}
