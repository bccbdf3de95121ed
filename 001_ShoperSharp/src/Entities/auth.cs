namespace ShoperSharp.Entities {
    /// <summary>
    /// Answer of the auth call carrying the session token.
    /// </summary>
    public class auth {
        public string access_token { get; set; }
    }
}
