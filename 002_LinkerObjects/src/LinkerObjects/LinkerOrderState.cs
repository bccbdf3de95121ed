/*
 * Pairs an order state name with a color code, both left null by the parameterless constructor.
 */
namespace LinkerObjects
{
    public class LinkerOrderState
    {
        public LinkerOrderState() { }
        public LinkerOrderState(string stateName, string colorCode)
        {
            StateName = stateName;
            ColorCode = colorCode;
        }

        public string ColorCode { get; set; }
        public string StateName { get; set; }
    }
}
