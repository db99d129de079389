// Stand-in for UnityEngine.RuntimeAnimatorController: the clips an Animator can play.
namespace UnityEngine;

public class RuntimeAnimatorController : Object
{
    public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
}
