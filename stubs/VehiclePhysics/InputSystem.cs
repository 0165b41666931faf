// Stand-in for Vehicle Physics Pro's VehiclePhysics.InputSystem namespace, which the game imports but takes nothing from.
namespace VehiclePhysics.InputSystem
{
    internal static class InputSystemNamespace { }
}
