/*
 * Removes the symbol by destroying the whole game object it sits on.
 */
using UnityEngine;

public class AiStateSymbol : MonoBehaviour
{
    public void RemoveSymbol()
    {
        Destroy(this.gameObject);
    }
}
