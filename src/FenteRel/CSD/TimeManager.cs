/*
 * Sets Unity's physics step, Time.fixedDeltaTime, to the value stored for a TimeSample key; a key
 * missing from the dictionary throws KeyNotFoundException.
 */
using System.Collections.Generic;
using UnityEngine;

namespace FenteRel.CSD
{
    public class TimeManager : Manager
    {
        public Dictionary<TimeSample, float> fixedTimeData = new Dictionary<TimeSample, float>();

        public void SetPhysicsTime(TimeSample timeSample)
        {
            Time.fixedDeltaTime = fixedTimeData[timeSample];
        }
    }
}
