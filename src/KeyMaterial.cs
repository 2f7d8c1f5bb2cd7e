/// <summary>
/// Holds one private constant hex string, compiled into the assembly as a literal.
/// </summary>
internal class KeyMaterial
{
	private const string PublicKey = "046EECD33E469E9E1958D6BEEDE0A71843202724A5758BD1723F6C340C5E98EDE06FF5C21B35F359C65B850744729B3AA999B0B6392DA69EDB278EB31DBCE85774";
}
