using UnityEngine;

/// <summary>
/// Performs certain actions every processed turn.
/// </summary>
public class Ticker : MonoBehaviour
{
    public virtual void ProcessTurnLevel(Level level)
    {

    }

    public virtual void ProcessTurnInventory(Inventory inventory)
    {

    }
}
