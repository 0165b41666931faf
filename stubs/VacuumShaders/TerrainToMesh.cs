// Stand-in for the VacuumShaders Terrain To Mesh asset: the game only imports its namespace, so it holds no public type.
namespace VacuumShaders.TerrainToMesh
{
    internal static class NamespaceAnchor { }
}
