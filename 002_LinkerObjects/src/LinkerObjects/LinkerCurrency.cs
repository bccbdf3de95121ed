/*
 * Pairs a currency code with a name, and PobierzSymbolWaluty searches input text for either one.
 */
namespace LinkerObjects
{
    public class LinkerCurrency
    {
        public LinkerCurrency() { }

        public LinkerCurrency(string Code, string Name)
        {
            this.Code = Code;
            this.Name = Name;
        }

        public string Code { get; set; }
        public string Name { get; set; }
    }
}
