/*
 * Holds four string fields with lowercase names and no behaviour of its own.
 */
namespace RenraVia.LorbevanDependencies
{
    internal class Institute
    {
        public string id { get; set; }

        public string azonosito { get; set; }

        public string nev { get; set; }

        public string lorbevanLink { get; set; }
    }
}
