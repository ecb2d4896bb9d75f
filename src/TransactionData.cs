/*
 * Holds one reward or transaction record. An ARRAY record groups child records in dataList, and
 * the others carry a type with an int and/or string value.
 */
using System.Collections.Generic;

public class TransactionData
{
    public TransactionType type;
    public int IntValue;
    public int IntDopValue;
    /// <summary>
    /// Starts as an empty list, so children can be appended without a null check.
    /// </summary>
    public List<TransactionData> dataList = new List<TransactionData>();
    /// <summary>
    /// Defaults to empty; module entries store the module key here.
    /// </summary>
    public string StringValue = string.Empty;
}
