/*
 * Flat record of identifiers, names, two DateTimes and flags, with no logic; its nullable members
 * mark values that may be absent.
 */
using System;

namespace RenraVia.LorbevanDependencies
{
    internal class OrarendElem
    {
        /// <summary>
        /// A plain string; nothing in this class validates or parses it.
        /// </summary>
        public string Uid { get; set; }

        public string Nev { get; set; }

        public bool HasOrarendiOra { get; set; }

        public int OsztalyCsoportId { get; set; }

        public string OsztalyCsoportNev { get; set; }

        public int TantargyId { get; set; }

        public string TantargyNev { get; set; }

        public string Terem { get; set; }

        /// <summary>
        /// Kezdete and Vege are not checked against each other here.
        /// </summary>
        public DateTime Kezdete { get; set; }

        public DateTime Vege { get; set; }

        public string Tema { get; set; }

        /// <summary>
        /// Nullable integers such as this one stay null when absent instead of reading as 0.
        /// </summary>
        public int? Oraszam { get; set; }

        public int Allapot { get; set; }

        public int TanarId { get; set; }

        public Guid TanarUid { get; set; }

        public string TanarNev { get; set; }

        /// <summary>
        /// Nullable, unlike TanarUid, so a missing value stays null instead of defaulting to
        /// Guid.Empty.
        /// </summary>
        public Guid? HelyettesitoTanarUid { get; set; }

        public string HelyettesitoTanarNev { get; set; }

        public int? EvesOraSorszam { get; set; }

        public int? HaziFeladatId { get; set; }

        public int? BejelentettSzamonkeresId { get; set; }

        public string BejelentettSzamonkeresMod { get; set; }

        public string BejelentettSzamonkeresTema { get; set; }

        public DateTime? ElozoNaplozottOraDatum { get; set; }

        public string ElozoNaplozottOraTema { get; set; }

        public bool Naplozart { get; set; }
    }
}
