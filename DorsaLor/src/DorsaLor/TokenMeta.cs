namespace DorsaLor
{
    /// <summary>
    /// A platform account's id and the token the API server checks it with.
    /// </summary>
    public class TokenMeta
    {
        public string Id;
        public string Token;

        public TokenMeta(string id, string token)
        {
            Id = id;
            Token = token;
        }
    }
}
