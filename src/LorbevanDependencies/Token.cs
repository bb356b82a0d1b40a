/*
 * Five string fields named like OAuth token response keys; expires_in is held as text, not as a
 * number.
 */
namespace RenraVia.LorbevanDependencies
{
    internal class Token
    {
        public string access_token { get; set; }

        public string token_type { get; set; }

        public string expires_in { get; set; }

        public string refresh_token { get; set; }

        public string identity_token { get; set; }
    }
}
