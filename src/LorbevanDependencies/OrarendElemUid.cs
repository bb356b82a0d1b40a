/*
 * Represents a composite key made of Id, Tipus and Datum together with its raw string form. It is
 * built either from the parts through UidLogic.Concat or by splitting a raw string with
 * UidLogic.GetCompositeKeyElements. It also serves as an equality comparer that treats two keys as
 * equal when their raw strings match.
 */
using RenraVia.Logic;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RenraVia.LorbevanDependencies
{
    public class OrarendElemUid : IReadonlyUidRaw, IEqualityComparer<OrarendElemUid>
    {
        public OrarendElemUid() { }

        public OrarendElemUid(int id, CalendarOraTypeEnum tipus, DateTime datum)
        {
            this.Id = id;
            this.Tipus = tipus;
            this.Datum = datum;
            this.UidRaw = UidLogic.Concat(id, tipus, datum);
        }

        public OrarendElemUid(string uidRaw)
        {
            var keys = UidLogic.GetCompositeKeyElements(uidRaw);
            // Expects at least three elements, in the order id, type name and date; a shorter or
            // malformed string throws during parsing.
            this.Id = int.Parse(keys[0]);
            this.Tipus = (CalendarOraTypeEnum)Enum.Parse(typeof(CalendarOraTypeEnum), keys[1]);

            // ToLocalTime treats an unspecified-kind value as UTC, and the time of day is dropped
            // only after that conversion, so the same text can land on different calendar days in
            // different time zones.
            var datum = DateTime.Parse(keys[2]);
            datum = datum.ToLocalTime();
            this.Datum = datum.Date;

            // Keeps the input text as given, so UidRaw may differ from what Concat would produce
            // for the same parts.
            this.UidRaw = uidRaw;
        }

        public int Id { get; set; }

        public string UidRaw { get; private set; }

        public CalendarOraTypeEnum Tipus { get; set; }

        public DateTime Datum { get; set; }

        /// <summary>
        /// Equality rests on UidRaw alone, so two instances made with the parameterless constructor
        /// both have a null UidRaw and compare equal.
        /// </summary>
        public bool Equals(OrarendElemUid x, OrarendElemUid y)
        {
            return
                ReferenceEquals(x, y)
                || x.UidRaw == y.UidRaw;
        }

        public int GetHashCode(OrarendElemUid obj)
        {
            return obj.UidRaw.GetHashCode();
        }
    }
}
