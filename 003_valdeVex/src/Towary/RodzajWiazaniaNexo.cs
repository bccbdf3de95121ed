/*
 * Enumerates eleven binding kinds: Cecha, Grupa, PW1 through PW8, and Wydziel.
 */
namespace valdeVex.Towary 
{
	public enum RodzajWiazaniaNexo 
	{
		Cecha,
		Grupa,
		PW1,
		PW2,
		PW3,
		PW4,
		PW5,
		PW6,
		PW7,
		PW8,
		Wydziel,
	}

}
