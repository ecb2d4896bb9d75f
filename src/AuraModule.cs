/// <summary>
/// Module of an aura tower; the Aura component reads which aura it gives.
/// </summary>
public abstract class AuraModule : StaticBonusModule
{
    public AuraType AuraType;
}
