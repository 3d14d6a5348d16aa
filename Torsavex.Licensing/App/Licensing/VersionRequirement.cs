/*
 * Parses a dotted version pattern of one to four numeric parts and tests Version values against
 * it. TryParse splits the text, converts each part through ParsePart and picks the constructor by
 * the number of parts. A -1 in any position accepts any value, and a part not given is left null,
 * which also accepts any value. Matches compares component by component and returns false at the
 * first mismatch.
 */
using System;
using System.Globalization;

namespace App.Licensing {
internal
sealed
partial
class VersionRequirement
{
    public static
    bool
    TryParse(string
    text, out VersionRequirement
    result)
    {
        result = null;
        if (string.IsNullOrEmpty(text))
            return false;
        var
        parts = text.Split(new[] { '.' }, StringSplitOptions.None);
        int
        count = parts.Length;
        int?
        majorPart = ParsePart(parts[0]);
        if (!majorPart.HasValue)
            return false;
        if (count <= 1)
        {
            result = new VersionRequirement(majorPart.Value);
            return true;
        }
        int?
        minorPart = ParsePart(parts[1]);
        if (!minorPart.HasValue)
            return false;
        if (count <= 2)
        {
            result = new VersionRequirement(majorPart.Value, minorPart.Value);
            return true;
        }
        int?
        buildPart = ParsePart(parts[2]);
        if (!buildPart.HasValue)
            return false;
        if (count <= 3)
        {
            result = new VersionRequirement(majorPart.Value, minorPart.Value, buildPart.Value);
            return true;
        }
        int?
        revisionPart = ParsePart(parts[3]);
        if (!revisionPart.HasValue)
            return false;
        result = new VersionRequirement(majorPart.Value, minorPart.Value, buildPart.Value, revisionPart.Value);
        return true;
    }

    /// <summary>
    /// major is always set; minor, build and revision stay null when the pattern stops before them.
    /// </summary>
    private
    int
    major;
    private
    int?
    minor;
    private
    int?
    build;
    private
    int?
    revision;
    public
    VersionRequirement
    (int
    major)
    {
        // -1 is allowed as the wildcard value; anything lower is rejected.
        if (major < - 1)  {
                {
                    throw new
                        ArgumentOutOfRangeException(StringDecryptor.Decrypt(ResourceStrings.GetString(6311), 60914));
                }
        }
        this.major = major;
    }
    public
    VersionRequirement
    (int
    major, int
    minor)
    {
        if (major < - 1)
            throw new
                ArgumentOutOfRangeException(StringDecryptor.Decrypt(ResourceStrings.GetString(6327), 60643));
        if (minor < - 1)
            throw new
                ArgumentOutOfRangeException(StringDecryptor.Decrypt(ResourceStrings.GetString(6279), 60138));
        this.major = major;
        this.minor = minor;
    }
    public
    VersionRequirement
    (int
    major, int
    minor, int
    build)
    {
        if (major < - 1)
            throw new ArgumentOutOfRangeException(StringDecryptor.Decrypt(ResourceStrings.GetString(6295), 60957));
        if (minor < - 1)
            throw new ArgumentOutOfRangeException(StringDecryptor.Decrypt(ResourceStrings.GetString(6247), 57452));
        if (build < - 1)
            throw new ArgumentOutOfRangeException(StringDecryptor.Decrypt(ResourceStrings.GetString(6263), 60018));
        this.major = major;
        this.minor = minor;
        this.build = build;
    }
    private
    static
    int?  ParsePart(string   text)
    {
        // A fixed token maps to the -1 wildcard. It is the only way text reaches -1, because a
        // literal "-1" parses as negative and is refused below.
        if (text == StringDecryptor.Decrypt(ResourceStrings.GetString(6172), 62211))
            return -1 ;
        int
        value;
        // NumberStyles.Integer allows surrounding whitespace and a leading sign, so " 3" and "+3"
        // both give 3.
        if (!int.TryParse(text,
		NumberStyles.Integer,
		CultureInfo.InvariantCulture,
		out value))
            return null;
        if (value < 0)
            return null;
        return value;
    }
    public
    bool
    Matches(string
    text)
    {
        if (text == null)
            throw new
                ArgumentNullException(StringDecryptor.Decrypt(ResourceStrings.GetString(6387), 63548));
        Version
        version;
        // Version.TryParse needs at least major and minor, so "2" returns false here even though a
        // pattern of "2" would accept any 2.x version.
        if (!Version.TryParse(text, out version))
            return false;
        return Matches(version);
    }
    public
    bool
    Matches(Version
    version)
    {
        if (version == null)
            throw new
                ArgumentNullException(StringDecryptor.Decrypt(ResourceStrings.GetString(6365), 60356));
        if (major != -1 && major != version.Major)
            return false;
        if (minor.HasValue)
        {
            if (minor.Value != -1 && minor.Value != version.Minor)
                return false;
        }
        // Version reports -1 for a component absent from its text. So a pattern 2.1.0 fails
        // against 2.1, because Build -1 is not 0, while a pattern 2.1 with build left null accepts
        // 2.1.5.
        if (build.HasValue)
        {
            if (build.Value != -1 && build.Value != version.Build)
                return false;
        }
        if (revision.HasValue)
        {
            if (revision.Value != -1 && revision.Value != version.Revision)
                return false;
        }
        return true;
    }
}
}
