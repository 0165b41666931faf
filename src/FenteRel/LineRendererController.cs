/*
 * Each frame draws the attached LineRenderer through the current world positions of the linePoints
 * transforms, and shows or hides the renderer along with this component.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace FenteRel
{
    public class LineRendererController : MonoBehaviour
    {
        public LineRenderer lineRenderer;
        public List<Transform> linePoints;

        void Awake()
        {
            // Replaces any inspector value with the LineRenderer on this GameObject; if none is
            // found, Update draws nothing.
            lineRenderer = GetComponent<LineRenderer>();
        }

        void Update()
        {
            if (lineRenderer)
            {
                // SetPositions does not change positionCount, so the renderer's count is set to
                // the points returned first.
                Vector3[] points = GetPoints();
                lineRenderer.positionCount = points.Length;
                lineRenderer.SetPositions(points);
            }
        }

        private void OnEnable()
        {
            lineRenderer.enabled = true;
        }

        private void OnDisable()
        {
            lineRenderer.enabled = false;
        }

        /// <summary>
        /// Null or destroyed entries are skipped, so the line has fewer points; an empty list gives
        /// zero points.
        /// </summary>
        public Vector3[] GetPoints()
        {
            List<Vector3> points = new List<Vector3>();
            foreach(Transform point in linePoints)
            {
                if (point != null)
                    points.Add(point.position);
            }
            return points.ToArray();
        }
    }
}
