using UnityEngine;
using UnityEngine.Events;

public class CheckAmount : MonoBehaviour
{
    //push the amount of coins you want required to use a powerup
    public int cost;

    //push the events you want to call when cost is met or not met
    public UnityEvent trueEvent;
    public UnityEvent falseEvent;

    //this function uses current star count, compares it to the cost
    //From there forward it calls the standard procedures in our save manager
    public void CheckCostAmount ()
    {
        // The cost is passed as a negative amount, so SetCurrentStars is taken to add to the
        // stored total rather than replace it.
        if (SaveManager.instance.GetCurrentStars() >= cost)
        {
            SaveManager.instance.SetCurrentStars(-cost);
            trueEvent.Invoke();
        } else
        {
            falseEvent.Invoke();
        }
    }

    //This method simple pushes out the true event without requested star cost
    public void FreePowerUp ()
    {
        trueEvent.Invoke();
    }
}
