using System.Collections.Generic;
using UnityEngine;
#if NETFX_CORE
using System.Linq;
#endif

namespace TouchScript.Utils
{
    internal sealed class TimedSequence<T>
    {
        #region Private variables

        private List<T> points = new List<T>();
        private List<float> timestamps = new List<float>();

        #endregion

        #region Methods

        public void Add(T element)
        {
            Add(element, Time.unscaledTime);
        }

        public void Add(T element, float time)
        {
            points.Add(element);
            timestamps.Add(time);
        }

        public void Clear()
        {
            points.Clear();
            timestamps.Clear();
        }

        public IList<T> FindElementsLaterThan(float time)
        {
            var found = new List<T>();
            for (var i = points.Count - 1; i >= 0; i--)
            {
                if (timestamps[i] > time)
                    found.Add(points[i]);
                else
                    break;
            }
            found.Reverse();
            return found;
        }

        public IList<T> FindElementsLaterThan(float time, out float lastTime)
        {
            var found = new List<T>();
            var i = points.Count - 1;
            for (; i >= 0; i--)
            {
                if (timestamps[i] > time)
                    found.Add(points[i]);
                else
                    break;
            }
            found.Reverse();

            // Index of the first rejected item!
            if (i < points.Count - 1)
                lastTime = timestamps[i + 1];
            else
                // No new points found, so return same time as given
                lastTime = time;

            return found;
        }

        public IList<T> FindElementsLaterThan(float time, System.Predicate<T> predicate)
        {
            var found = new List<T>();
            for (var i = points.Count - 1; i >= 0; i--)
            {
                if (timestamps[i] > time)
                {
                    if (predicate(points[i])) found.Add(points[i]);
                }
                else
                {
                    break;
                }
            }
            found.Reverse();
            return found;
        }

        #endregion
    }
}
