/// <summary>
/// A pair compared by reference, so two pairs of the same values are different dictionary keys.
/// </summary>
public class MPair<T1, T2>
{
    public T1 First;
    public T2 Second;

    public MPair(T1 first, T2 second)
    {
        First = first;
        Second = second;
    }
}
