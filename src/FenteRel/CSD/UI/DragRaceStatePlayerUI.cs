/*
 * Holds one result row for the drag-race UI: it copies a DragRacePlayerState, adds isWinner, and
 * formats the race time, finishing speed, 0-60 and 0-100 times as TextMeshPro rich-text strings.
 * Winner values are shown in white and all others in a dark color. Every time is measured from
 * raceStartTime.
 */
using UnityEngine;

namespace FenteRel.CSD.UI
{
    public class DragRaceStatePlayerUI : DragRacePlayerState
    {
        public bool isWinner = false;

        public DragRaceStatePlayerUI()
        {

        }

        /// <summary>
        /// The constructor copies eight fields one by one, so the new object holds only what is
        /// listed here.
        /// </summary>
        public DragRaceStatePlayerUI(DragRacePlayerState state)
        {
            playerName = state.playerName;
            raceStartTime = state.raceStartTime;
            raceEndTime = state.raceEndTime;
            raceFinishSpeed = state.raceFinishSpeed;
            timeTo60 = state.timeTo60;
            timeTo100 = state.timeTo100;
            crossedFinishLine = state.crossedFinishLine;
            normalizeDistance = state.normalizeDistance;
        }

        public string RaceTimeString
        {
            get
            {
                // A racer who has not crossed the line shows two dashes for both time and speed,
                // whatever isWinner is.
                if(!crossedFinishLine)
                {
                    return "--";
                }

                if (isWinner)
                {
                    // For example, a start of 2.0 and an end of 12.3456 give 10.3456, formatted as
                    // 10.346 with at least two integer digits. The winner's time is drawn at size
                    // 90 and the others at size 60.
                    return "<color=white><size=90>" + (raceEndTime - raceStartTime).ToString("00.000") + "<size=30>s";
                }
                else
                {
                    return "<color=#5D2D0BFF><size=60>" + (raceEndTime - raceStartTime).ToString("00.000") + "<size=30>s";
                }
            }
        }

        public string TopSpeedString
        {
            get
            {
                if (!crossedFinishLine)
                {
                    return "--";
                }

                if (isWinner)
                {
                    // The speed is appended with its default ToString, without rounding.
                    return "<color=white><size=60>" + raceFinishSpeed + "<size=30>kmph";
                }
                else
                {
                    return "<color=#551E0FFF><size=60>" + raceFinishSpeed + "<size=30>kmph";
                }
            }
        }

        public string Time60String
        {
            get
            {
                // This split does not check crossedFinishLine. A timeTo60 not later than
                // raceStartTime, for example still 0 with a start of 2.0, gives N/A.
                if (timeTo60 - raceStartTime > 0)
                {
                    if (isWinner)
                    {
                        // The two-decimal format turns a split of 4.567 s into 04.57.
                        return "<color=white><size=60>" + (timeTo60 - raceStartTime).ToString("00.00") + "<size=30>s";
                    }
                    else
                    {
                        return "<color=#551E0FFF><size=60>" + (timeTo60 - raceStartTime).ToString("00.00") + "<size=30>s";
                    }
                }
                else
                {
                    // N/A always uses the non-winner color, even for the winner.
                    return "<color=#551E0FFF><size=60>N/A";
                }
            }
        }

        public string Time100String
        {
            get
            {
                if (timeTo100 - raceStartTime > 0)
                {
                    if (isWinner)
                    {
                        return "<color=white><size=60>" + (timeTo100 - raceStartTime).ToString("00.00") + "<size=30>s";
                    }
                    else
                    {
                        return "<color=#551E0FFF><size=60>" + (timeTo100 - raceStartTime).ToString("00.00") + "<size=30>s";
                    }
                }
                else
                {
                    return "<color=#551E0FFF><size=60>N/A";
                }
            }
        }
    }

}
