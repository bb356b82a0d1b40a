using RenraVia.LorbevanDependencies;
using System;
using System.Globalization;

namespace RenraVia.Logic
{
    /// <summary>
    /// A lesson uid is "id,tipus,datum" with the date in UTC.
    /// </summary>
    internal static class UidLogic
    {
        public static string Concat(int id, CalendarOraTypeEnum tipus, DateTime datum)
        {
            return string.Join(",", id, tipus, datum.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ssK", CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Id, type and date text, in that order.
        /// </summary>
        public static string[] GetCompositeKeyElements(string uidRaw)
        {
            return uidRaw.Split(',');
        }
    }
}
