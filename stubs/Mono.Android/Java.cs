// Stand-in for Mono.Android: Java.Util.UUID, Java.Lang.Thread, Java.IO.File.
using System;

namespace Java.Util
{
    public class UUID
    {
        private readonly Guid value;

        private UUID(Guid value) { this.value = value; }

        /// <summary>
        /// Malformed text throws FormatException here, where Java throws IllegalArgumentException.
        /// </summary>
        public static UUID FromString(string name) => new UUID(Guid.Parse(name));
    }
}

namespace Java.Lang
{
    public class Thread
    {
        public static void Sleep(long millis) => System.Threading.Thread.Sleep(TimeSpan.FromMilliseconds(millis));
    }
}

namespace Java.IO
{
    public class File
    {
        public File(string path) { Path = path; }

        public string Path { get; }
    }
}
