/*
 * Each vehicle update, finds the mesh triangle under the wheel's visual hit, picks the corner
 * vertex nearest the wheel, and stores that vertex's world position and vertex colour. When
 * terrain physics is enabled it instead stores the index of the main terrain texture at the hit
 * point. The mesh's vertex, index and colour arrays are cached and re-read only when the hit
 * collider's shared mesh changes. Editor gizmos show the sampled vertex and bars whose heights
 * follow grip and drag.
 */
using UnityEngine;
using System.Linq;
using VehiclePhysics;
using VacuumShaders.TerrainToMesh;

namespace FenteRel.VPExtensions
{
    [RequireComponent(typeof(VPWheelCollider))]
    public class VPWheelFriction : VehicleBehaviour
    {
        public VPWheelCollider vpWheelCollider;

        //Debug
        public Color nearVertexColor;
        public Vector3 nearVertexPos;

        public float grip;
        public float drag;
        public bool enableTerrainPhysics;

        public int splatTextureIndex;

        MeshCollider meshCollider;
        Mesh mesh;
        /// <summary>
        /// Holds the three corners of the hit triangle in mesh-local space, overwritten on every
        /// sampled update.
        /// </summary>
        Vector3[] points = new Vector3[3];
        Vector3[] vertices;
        int[] triangles;
        Color[] colors;
        /// <summary>
        /// Cleared means no mesh arrays have been cached yet, so the first mesh hit must load them.
        /// </summary>
        bool isInit = false;
        float[] distances = new float[3];


        private void OnDrawGizmos()
        {
            if (vpWheelCollider != null)
            {
                if (vpWheelCollider.visualHit.collider != null)
                {
                    Gizmos.color = nearVertexColor;
                    Gizmos.DrawSphere(nearVertexPos, 0.1f);
                    Gizmos.DrawLine(nearVertexPos, transform.position);

                    Gizmos.color = Color.green;
                    // The bar is centred half its height above a point two units up, so its base
                    // stays there while its height equals grip.
                    Gizmos.DrawCube(transform.position + transform.up * 2f + transform.up * grip * 0.5f, new Vector3(0.05f, grip, 0.05f));

                    Gizmos.color = Color.yellow;
                    // The drag bar is moved 0.2 units forward so it stands beside the grip bar.
                    Gizmos.DrawCube(transform.position + transform.up * 2f + transform.forward * 0.2f + transform.up * drag * 0.5f, new Vector3(0.05f, drag, 0.05f));
                }
            }
        }

        public override void OnEnableComponent()
        {
           vpWheelCollider = GetComponent<VPWheelCollider>();
        }

        public override void UpdateVehicle()
        {
            if (!enableTerrainPhysics  && vpWheelCollider != null)
            {
                if (vpWheelCollider.visualHit.collider != null)
                {
                    meshCollider = (vpWheelCollider.visualHit.collider as MeshCollider);
                    // Only mesh colliders expose triangles to sample, and a convex one reports no
                    // triangle (index -1); other hits leave the previous colour and position
                    // unchanged.
                    if (meshCollider == null || meshCollider.sharedMesh==null || vpWheelCollider.visualHit.triangleIndex < 0)
                        return;
                    
                    // Reading mesh.vertices, triangles and colors returns arrays, so they are read
                    // once per mesh instead of on every update.
                    if (!isInit || mesh != meshCollider.sharedMesh)
                    {
                        mesh = meshCollider.sharedMesh;
                        vertices = mesh.vertices;
                        triangles = mesh.triangles;
                        colors = mesh.colors;
                        isInit = true;
                    }

                    //Get All 3 points
                    points[0] = vertices[triangles[vpWheelCollider.visualHit.triangleIndex * 3]];
                    points[1] = vertices[triangles[vpWheelCollider.visualHit.triangleIndex * 3 + 1]];
                    points[2] = vertices[triangles[vpWheelCollider.visualHit.triangleIndex * 3 + 2]];

                    //Closest Point
                    int closestIndex = FindClosestPointIndex(vpWheelCollider.visualHit.collider.transform);
                    // The triangles array holds three vertex indices per triangle, so triangle 5
                    // uses entries 15, 16 and 17, and a closestIndex of 1 selects entry 16.
                    nearVertexPos = vertices[triangles[vpWheelCollider.visualHit.triangleIndex * 3 + closestIndex]];
                    // Mesh vertices are in the collider's local space and are converted to world
                    // space for the gizmo.
                    nearVertexPos = vpWheelCollider.visualHit.collider.transform.TransformPoint(nearVertexPos);

                    // A mesh without vertex colours leaves the previous colour.
                    if (colors.Length > 0)
                        nearVertexColor = colors[triangles[vpWheelCollider.visualHit.triangleIndex * 3 + closestIndex]];
                }
            }
            else
            {
                UpdateTerrainPhysics();
            }
        }

        int FindClosestPointIndex(Transform rootTransform)
        {
            for (int i = 0; i < 3; i++)
            {
                // Both points are in world space, so the distance is measured from the wheel to
                // each transformed corner.
                distances[i] = Vector3.Distance(transform.position, vpWheelCollider.visualHit.collider.transform.TransformPoint(points[i]));
            }

            // IndexOf returns the first match, so ties go to the lowest corner; distances {0.4,
            // 0.2, 0.2} give 1.
            return distances.ToList().IndexOf(distances.Min());
        }

        void UpdateTerrainPhysics()
        {
            splatTextureIndex = TerrainSurface.GetMainTexture(vpWheelCollider.visualHit.point);
        }


    }
}
