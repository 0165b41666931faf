/*
 * PID controller returning a clamped output from the error, its running integral and its rate of
 * change; the step is Time.fixedDeltaTime, so it expects one call per physics step.
 */
using UnityEngine;


[System.Serializable]
public class PIDController
{
    public float pCoeff = 0.8f;
    public float iCoeff = 0.0002f;
    public float dCoeff = 0.2f;

    public float minimum = -1f;
    public float maximum = 1f;

    private float integral;
    private float lastProportional;

    public float Seek(float seekValue, float currentValue)
    {
        float deltaTime = Time.fixedDeltaTime;

        float proportional = seekValue - currentValue;

        // On the first call lastProportional is 0, so an error of 1 at a 0.02 step gives
        // derivative 50, and 0.2 times that alone clamps to 1.
        float derivative = (proportional - lastProportional) / deltaTime;
        integral += proportional * deltaTime;

        lastProportional = proportional;

        float output = pCoeff * proportional + iCoeff * integral + dCoeff * derivative;
        output = Mathf.Clamp(output, minimum, maximum);

        return output;
    }
}
