/// <summary>
/// Kinds of main menu bar: the assembler's and the forge's.
/// </summary>
public enum MainMenuBarType
{
	ASSEMBLER,
	FORGE
}
