namespace FenteRel.VPExtensions
{
    /// <summary>
    /// Where VPVehicleFriction takes the ground from: the scene's splat map, or the vehicle's own
    /// ground handling.
    /// </summary>
    public enum FrictionType
    {
        CustomSplatMap,
        VPPDefault
    }
}
