using System;

/// <summary>
/// One cell of a saved height map: row, column and height.
/// </summary>
[Serializable]
public class MTrineVit
{
    public int First;
    public int Second;
    public float Third;

    public MTrineVit(int first, int second, float third)
    {
        First = first;
        Second = second;
        Third = third;
    }
}
