using System;

 /// <summary>
 /// Only stores the bounds and does not check that min is at most max.
 /// </summary>
 public class MinMaxRangeAttribute : Attribute
 {
   public float Min { get; private set; }
   public float Max { get; private set; }

   //attribute used to make a float or int variable in a script be restricted to a specific range
   public MinMaxRangeAttribute(float min, float max)
   {
     this.Min = min;
     this.Max = max;
   }
}
