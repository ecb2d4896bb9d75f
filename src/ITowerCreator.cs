/// <summary>
/// Receives a tower view click identified by its tower id.
/// </summary>
public interface ITowerCreator
{
	void OnTowerViewClick(string towerId);
}
