namespace ShoperSharp.Entities {
    /// <summary>
    /// Name of an availability in one language.
    /// </summary>
    public class availabilities_translation {
        public string name { get; set; }
    }
}
