using System.Collections.Generic;
using UnityEngine;

public class Diet : MonoBehaviour
{
    // calory factor: by default it is 1, but may be greater if some hungry monster eat the decaying food
    // e.g. Gouryou: ... is unusually hungry, and often eats decaying meat in the physical world (66% hunger increase)
    public bool cannotEat;
    public GameObject[] allowedFood;
    public int caloryFactor;
    public string explanation;

    private List<int> ids;

    void Start()
    {
        ids = new List<int>();
        foreach (GameObject food in allowedFood) 
        {
            ids.Add(ItemIndex.GetItemCode(food));
        }
    }

    /// <summary>
    /// When the food is allowed, its nutrition is multiplied in place on every call, so checking
    /// the same item twice multiplies it twice.
    /// </summary>
    public bool CanEat(Item food)
    {
        if (cannotEat)
        {
            return false;
        }

        // ids is built in Start, so CanEat must not be called before Start has run.
        if (ids.Contains(food.itemIndex))
        {
            food.GetComponent<Edible>().nutrition *= caloryFactor;
            return true;
        }

        return false;
    }
}
