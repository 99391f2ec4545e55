/// <summary>
/// On awake, each sprite field of the shared images manager is replaced by the result of PopArray,
/// or of PopSprite for the four single sprites (playerObmelor, fullStar, halfStar,
/// UnknownPilotPortrait), and each call is given the field's current value. On destroy, every one
/// of those same fields is set to null, so the component holds none of them afterwards. The two
/// hooks must list the same fields. A field added only to the awake list would stay referenced
/// after destroy, and one added only to the destroy list would be cleared without ever being
/// filled.
/// </summary>
public class SharedImagesManagerLod : BaseLod<SharedImagesManagerEx>
{
	protected override void OnAwakeInternal()
	{
		base.component.speedUps = PopArray(base.component.speedUps);
		base.component.attackTypes = PopArray(base.component.attackTypes);
		base.component.languages = PopArray(base.component.languages);
		base.component.playerIcons = PopArray(base.component.playerIcons);
		base.component.playerObmelor = PopSprite(base.component.playerObmelor);
		base.component.flagSymbols = PopArray(base.component.flagSymbols);
		base.component.flagBackgroundSymbols = PopArray(base.component.flagBackgroundSymbols);
		base.component.bossesPopup = PopArray(base.component.bossesPopup);
		base.component.goalsCommandersButtonIcons = PopArray(base.component.goalsCommandersButtonIcons);
		base.component.modificationIcons = PopArray(base.component.modificationIcons);
		base.component.artifacts = PopArray(base.component.artifacts);
		base.component.fullStar = PopSprite(base.component.fullStar);
		base.component.halfStar = PopSprite(base.component.halfStar);
		base.component.statsIcon = PopArray(base.component.statsIcon);
		base.component.levelPieceIcons = PopArray(base.component.levelPieceIcons);
		base.component.defaultPortraits = PopArray(base.component.defaultPortraits);
		base.component.pilots = PopArray(base.component.pilots);
		base.component.pilotPortaits_NEW = PopArray(base.component.pilotPortaits_NEW);
		base.component.pilotsFull = PopArray(base.component.pilotsFull);
		base.component.pilotsFullTutorial = PopArray(base.component.pilotsFullTutorial);
		base.component.defenses = PopArray(base.component.defenses);
		base.component.rankIcons = PopArray(base.component.rankIcons);
		base.component.skills = PopArray(base.component.skills);
		base.component.classIcons = PopArray(base.component.classIcons);
		base.component.newClassIcons = PopArray(base.component.newClassIcons);
		base.component.buildingThumbs = PopArray(base.component.buildingThumbs);
		base.component.tournamentStars = PopArray(base.component.tournamentStars);
		base.component.gameModesIcons = PopArray(base.component.gameModesIcons);
		base.component.pilotMedals = PopArray(base.component.pilotMedals);
		base.component.UnknownPilotPortrait = PopSprite(base.component.UnknownPilotPortrait);
	}

	protected override void OnDestroyInternal()
	{
		base.component.speedUps = null;
		base.component.attackTypes = null;
		base.component.languages = null;
		base.component.playerIcons = null;
		base.component.playerObmelor = null;
		base.component.flagSymbols = null;
		base.component.flagBackgroundSymbols = null;
		base.component.bossesPopup = null;
		base.component.goalsCommandersButtonIcons = null;
		base.component.modificationIcons = null;
		base.component.artifacts = null;
		base.component.fullStar = null;
		base.component.halfStar = null;
		base.component.statsIcon = null;
		base.component.levelPieceIcons = null;
		base.component.defaultPortraits = null;
		base.component.pilots = null;
		base.component.pilotPortaits_NEW = null;
		base.component.pilotsFull = null;
		base.component.pilotsFullTutorial = null;
		base.component.defenses = null;
		base.component.rankIcons = null;
		base.component.skills = null;
		base.component.classIcons = null;
		base.component.newClassIcons = null;
		base.component.buildingThumbs = null;
		base.component.tournamentStars = null;
		base.component.gameModesIcons = null;
		base.component.pilotMedals = null;
		base.component.UnknownPilotPortrait = null;
	}
}
