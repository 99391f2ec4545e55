// The titans' object ids (ObjectID.myID) under the names EffectsManager gives them.
public enum IdsObjectsEnum
{
	Drone = 5,
	ArmedDeployableBuilding = 11,
	DeployableBuilding = 12
}
