using System;
using System.Collections.Generic;

/// <summary>
/// Wrapper that lets the encyclopedia entries be saved as one JSON string.
/// </summary>
[Serializable]
public class EncyclopediaDataBase
{
    public List<EncyclopediaDataItem> data;
}
