using System;

namespace FenteRel.CSD
{
    /// <summary>
    /// One driver's run in a drag race. Times are game times (Time.time), so timeTo60 and timeTo100
    /// are the moments 60 and 100 km/h were reached, not durations; a value not after
    /// raceStartTime means the mark was never reached.
    /// </summary>
    [Serializable]
    public class DragRacePlayerState
    {
        public string playerName;
        public float raceStartTime;
        public float raceEndTime;
        /// <summary>
        /// Speed in km/h as the car crossed the finish line.
        /// </summary>
        public int raceFinishSpeed;
        public float timeTo60;
        public float timeTo100;
        public bool crossedFinishLine;
        /// <summary>
        /// Share of the track covered, from 0 at the start line to 1 at the finish.
        /// </summary>
        public float normalizeDistance;
    }
}
