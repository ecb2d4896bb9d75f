/// <summary>
/// Shared definitions of the drones of a drone tower.
/// </summary>
public static class DroneUnit
{
    public enum DroneUnitState
    {
        /// <summary>Docked; does nothing.</summary>
        Disabled,
        /// <summary>Roams around its tower looking for a target.</summary>
        Searching,
        /// <summary>Closes in on its target.</summary>
        Homing,
        /// <summary>Backs away from a target that is too close.</summary>
        Fleeing,
        /// <summary>Circles its target and fires.</summary>
        Attacking
    }
}
