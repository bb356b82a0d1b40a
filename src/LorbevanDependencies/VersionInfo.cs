/*
 * Holds one settable UTC date-time value, stored as a string.
 */
namespace RenraVia.LorbevanDependencies
{
    class VersionInfo
    {
        public string SystemDateTimeUtc { get; set; }
    }
}
