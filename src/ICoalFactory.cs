/// <summary>
/// Marks a source of coal; nothing reads a coal factory through this interface.
/// </summary>
public interface ICoalFactory
{
}
