/*
 * Pairs the count FeltolthetoFajlokSzama with an optional captured Exception.
 */
using System;

namespace RenraVia.LorbevanDependencies
{
    internal class FajlFeltoltes
    {
        public int FeltolthetoFajlokSzama { get; set; }

        public Exception Exception { get; set; }
    }
}
