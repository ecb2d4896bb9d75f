// Stand-in for NGUI's BetterList: a growable list.
public class BetterList<T> : System.Collections.Generic.List<T>
{
}
