using UnityEngine;

/// Уничтожает эффекты находящиеся под конкретными клетками траектории (у которого есть компонент EffectDestroyer), если перед этим использован компонент FollowTrajectory
/// Все остальные компоненты, пришвартованные к траектории, должны находиться ниже в списке Edit>Project Settings>Script Execution Order
public class FollowPathEffectDestroyerBridge : MonoBehaviour {
    
    /// <summary>
    /// Hooks the destroyer to the end of the flight, so effects are removed at the cell where the
    /// projectile stops.
    /// </summary>
    void Start() {
        FollowTrajectory follower = GetComponent<FollowTrajectory>();
        EffectDestroyer effectDestroyer = GetComponent<EffectDestroyer>();
        // Does nothing unless both components are on the same object.
        if (follower == null || effectDestroyer == null) {
            return;
        }
        follower.reachedTheEnd.AddListener(delegate(Level level) {
            effectDestroyer.DestroyEffects(new []{ transform.position }, level);
        });
    }
}
