// Numbered from 1: the alliance data sends the number as "lang".
public enum AllianceLanguages
{
	ENGLISH = 1,
	SPANISH,
	FRENCH,
	GERMAN,
	ITALIAN,
	PORTUGUESE,
	RUSSIAN
}
