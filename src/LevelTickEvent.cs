/*
 * Serializable UnityEvent that carries a Level argument, so listeners can be wired in the
 * inspector.
 */
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class LevelTickEvent : UnityEvent<Level>
{

}
