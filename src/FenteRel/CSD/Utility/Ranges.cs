/*
 * Min/max pairs for floats and ints. The parameterless constructors leave both bounds at 0.
 */
using System;
using UnityEngine;

namespace FenteRel.CSD.Utility
{
    [System.Serializable]
    public class Range
    {
        public float MinValue;
        public float MaxValue;

        public Range(){

        }
		
	    public Range(float MinValue ,float MaxValue){
	        this.MinValue = MinValue;
	        this.MaxValue = MaxValue;
	    }
    }
	
    [System.Serializable]
    public class RangeInt
    {
        public int MinValue;
        public int MaxValue;
		
	    public RangeInt(){

	    }
		
	    public RangeInt(int MinValue ,int MaxValue){
            this.MinValue = MinValue;
            this.MaxValue = MaxValue;
	    }

        /// <summary>
        /// Both ends are inclusive: with 1 to 5, both 1 and 5 pass and 6 fails. If MinValue is
        /// greater than MaxValue, no value passes.
        /// </summary>
        public bool InRange(int value)
        {
            if(value < MinValue || value > MaxValue)
                return false;
            return true;
        }
    }
}
