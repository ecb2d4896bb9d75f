/// <summary>
/// Unit model ids with None as zero. Values follow declaration order, so inserting a member
/// renumbers all later ones.
/// </summary>
public enum ModelEnum
{
	None,
	TerranMarine,
	TerranBigMarine,
	TerranCarrier,
	TerranGhost,
	TerranBigBoss,
	TerranDisabler,
	TeranHealer,
	ZergSimpleUnit,
	ZergHidra,
	HealerZerg,
	ZergSpawner,
	ZergDebuf,
	ZergMiddleUnit,
	ZergBoss,
	ZergHidraMinion,
	ZergSpawnerMinion,
	ProtosSimpleUnit,
	ProtosMiddleUnit,
	ProtosPaladin,
	ProtosOnKill,
	ProtosShielder,
	ProtosBoss,
	ProtosSprinter,
	ProtosHealer
}
