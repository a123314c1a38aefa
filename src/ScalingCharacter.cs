using System.Collections;
using System.Collections.Generic;
using LormeRel.Gameplay;
using UnityEngine;

public class ScalingCharacter : MonoBehaviour
{
    public AnimationCurve curveScale = new AnimationCurve();
    public float scaleIncrement = 4;
    public float speed = 1f;
    float offsetValue = 0;
    bool currentlyScaling = false;
    public int stackCounter = 0;

    /// <summary>
    /// Each call queues one growth. Calls during a running growth only raise stackCounter, and the
    /// queued ones then run one after another, each starting from the size the previous one
    /// reached.
    /// </summary>
    public void GrowSize()
    {
        stackCounter++;

        if (!currentlyScaling)
        {
            StartCoroutine(SampleCurve(speed));
        }
    }

    //Sample an animation curve over a designated amount of time
    IEnumerator SampleCurve(float speedValue)
    {
        currentlyScaling = true;
        float elapsedTime = 0f;
        //variable versions to adjust speed and total length of the scaling at runtime
        float targetTime = speedValue;
        // The curve needs at least one key. The last key's time is the curve length that progress
        // 0 to 1 is mapped onto.
        float curveTotalTime = curveScale.keys[curveScale.keys.Length - 1].time;

        offsetValue = transform.localScale.x;

        // Runs 0.1 s past targetTime, so progress overshoots 1 and the curve is sampled past its
        // last key; with speed 1 a growth lasts about 1.1 s.
        while (elapsedTime <= (targetTime + .1f))
        {
            float progress = elapsedTime / targetTime;
            elapsedTime += Time.deltaTime;
            //Use the incremental variables to change the scale of the curve
            float incrementedScale = (scaleIncrement * curveScale.Evaluate(curveTotalTime * progress)) + offsetValue;
            transform.localScale = new Vector3(incrementedScale, incrementedScale, incrementedScale);
            yield return new WaitForEndOfFrame();
        }

        yield return null;
        currentlyScaling = false;
        stackCounter--;
        if(stackCounter > 0)
        {
            StartCoroutine(SampleCurve(speed));
        }
    }
}
