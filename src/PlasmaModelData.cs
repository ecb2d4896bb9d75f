/*
 * Model data that holds one Gauss tower charge for each element, plus one for no element.
 */
using UnityEngine;

public class PlasmaModelData : ModelData
{

    public GaussTowerCharge noneCharge;

    public GaussTowerCharge fireCharge;
    public GaussTowerCharge waterCharge;
    public GaussTowerCharge airCharge;
    public GaussTowerCharge earthCharge;

}
