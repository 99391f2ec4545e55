/*
 * Receives a resource picker's cancel, or its chosen resources, artifacts and pieces.
 */
using System.Collections.Generic;

public interface IResourcesModuleHooked
{
	void CancelResourcesPressed();
	void SendSelectedResources(int t, int u, List<Artifact> artifacts, List<KeyValuePair<string, PlayerTitanPart>> pieces);
}
