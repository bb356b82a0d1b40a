/*
 * Pairs an integer Id with two text fields, Nev and Leiras.
 */
namespace RenraVia.LorbevanDependencies
{
    internal class EnumValue
    {
        public int Id { get; set; }

        public string Nev { get; set; }

        public string Leiras { get; set; }
    }
}
