/*
 * Holds a user's Id, Name and InstituteCode as strings, with no behaviour.
 */
namespace RenraVia.LorbevanDependencies
{
    public class User
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string InstituteCode { get; set; }
    }
}
