/*
 * Moves a UI cursor to the position carried by the "cursor on" event and shows it, and hides it on
 * "cursor off"; both handlers are registered in OnEnable and removed in OnDisable.
 */
using UnityEngine;

public class GarravexCursor : MonoBehaviour {

    public RectTransform cursor;

    private void Awake()
    {
        Destroy(this);
    }

    private void OnEnable()
    {
        EventManager.StartListeningOneArg( "cursor on", CursorOnListener );
        EventManager.StartListeningNoArgs( "cursor off", CursorOffListener );
    }

    private void OnDisable()
    {
        EventManager.StopListeningOneArg( "cursor on", CursorOnListener );
        EventManager.StopListeningNoArgs( "cursor off", CursorOffListener );
    }

    private void CursorOnListener(object positionObject)
    {
        // The payload must be a boxed Vector3, and it sets the world-space position rather than
        // the anchored one.
        cursor.position = (Vector3)positionObject;
        cursor.gameObject.SetActive( true );
    }

    private void CursorOffListener()
    {
        if ( cursor != null ) { cursor.gameObject.SetActive( false ); }
    }
}
