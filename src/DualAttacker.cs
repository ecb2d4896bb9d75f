/// <summary>
/// One of the two weapons of a dual tower. It remembers its last target and stays marked as
/// animating from a shot until the tower's visual clears the flag.
/// </summary>
public class DualAttacker : ModuleAttacker
{
    public bool IsAnimating;

    public ITarget LastTarget { get; private set; }

    public override bool Attack(ITarget target)
    {
        if (base.Attack(target))
        {
            LastTarget = target;
            IsAnimating = true;
            return true;
        }
        return false;
    }
}
