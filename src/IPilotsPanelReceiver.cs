/// <summary>
/// Receives the academy pilot selected in a pilots panel.
/// </summary>
public interface IPilotsPanelReceiver
{
	void PilotSelected(UINewAcademyPilot pilot);
}
