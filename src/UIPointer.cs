using UnityEngine;
using LormeRel.AI;
using LormeRel.City;
using LormeRel.Gameplay;

/// <summary>
/// A pooled on-screen arrow pointing from the player toward a bot or a power-up vehicle; it goes
/// back to the pool once its target has been eaten.
/// </summary>
public class UIPointer : MonoBehaviour
{
    public bool inUse;

    private Transform target;
    private Bot targetBot;
    private VehicleEntity targetVehicle;

    public void InitPointer(Bot bot)
    {
        target = bot.transform;
        targetBot = bot;
        targetVehicle = null;
        inUse = true;
    }

    public void InitPointer(VehicleEntity vehicle)
    {
        target = vehicle.transform;
        targetBot = null;
        targetVehicle = vehicle;
        inUse = true;
    }

    public void ResetPointer()
    {
        target = null;
        targetBot = null;
        targetVehicle = null;
        inUse = false;
    }

    private void Update()
    {
        if (!inUse)
        {
            return;
        }

        if (TargetEaten())
        {
            ResetPointer();
            gameObject.SetActive(false);
            return;
        }

        // World +z is up on screen and +x is right, so the ground direction becomes a turn about
        // z, with 0 pointing up.
        Vector3 direction = target.position - GameplayManager.instance.player.transform.position;
        float angle = -Mathf.Atan2(direction.x, direction.z) * Mathf.Rad2Deg;
        transform.localRotation = Quaternion.Euler(0f, 0f, angle);
    }

    private bool TargetEaten()
    {
        if (targetBot != null)
        {
            return targetBot.eatenBy != "" || !targetBot.gameObject.activeSelf;
        }
        return targetVehicle.eaten;
    }
}
