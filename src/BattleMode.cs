// The values of GlobalVariables.CURRENT_BATTLE_MODE: real time, orders planned in pause, pause on every order.
public enum BattleMode
{
	BM_PVE = 1,
	BM_PVP = 2,
	BM_RUINS = 3
}
