/// <summary>
/// Three values kept together, e.g. two module types and whether the first helps the second.
/// </summary>
public class MTrine<T1, T2, T3>
{
    public T1 First;
    public T2 Second;
    public T3 Third;

    public MTrine(T1 first, T2 second, T3 third)
    {
        First = first;
        Second = second;
        Third = third;
    }
}
