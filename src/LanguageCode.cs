/// <summary>
/// Selectable languages; a member's name also names its text file, e.g. EN.txt.
/// </summary>
public enum LanguageCode
{
	EN,
	RU,
	DE,
	JA,
	KO,
	PT
}
