/*
 * Sends a wave front from the actor toward each cell on the square border at waveLength. Each
 * front follows a path that can reflect off the map and attacks any actor it meets other than the
 * caster.
 */
using UnityEngine;

public class KiWaves : GarravexAction
{
    private GameObject waveFront;
    private Ray ray;
    private Dice damage;
    private int waveLength;
    private int toHit;
    private float cellTime;
    private float lingerTime;

    public KiWaves(GameObject waveFront, int distance, Dice damage, int toHit, 
                               float timePerCell, float lingerTime, float duration)
    {
        this.waveFront = waveFront;
        this.waveLength = distance;
        this.damage = damage;
        this.toHit = toHit;
        this.cellTime = timePerCell;
        this.lingerTime = lingerTime;
        // The duration includes travel time: waveLength 3 at 0.1 s per cell adds 0.3 s.
        this.duration = duration + cellTime * waveLength;
        this.ray = new Ray ();
    }

    public override ActionResult OnPerform()
    {
        Vector3 yoPos = actor.transform.position;
        int xx = ((int)yoPos.x);
        int yy = ((int)yoPos.y);
        // SquareBorder gives rows of (x, y) around the actor's cell at distance waveLength.
        int[,] border = FOV.SquareBorder (xx, yy, waveLength);
        Level level = actor.game.level;
        // Reflection is bounded by the level's width and height.
        ray.SetBorders (0, 0, level.width, level.height);
        for (int i = 0, length = border.GetLength(0); i < length; i++) {
            Vector3 dest = new Vector3 (border[i, 0], border[i, 1], 0);
            // The straight line to the border cell is turned into a path of up to waveLength + 1
            // cells that reflects against mapLayer.
            Vector2[] trajectory = ray.Reflect(waveLength + 1, Brezenham.MakeLine(yoPos, dest, false), level.mapLayer, true);
            GameObject front = GameObject.Instantiate (waveFront, dest, Quaternion.identity);
            FollowContinousTrajectory move = front.GetComponent<FollowContinousTrajectory> ();
            // Travel time scales with the path length; the callback ignores the caster and reports
            // whether the attack hit.
            move.Init (trajectory, cellTime * trajectory.Length, lingerTime, delegate (Actor obstacle, int trajectoryIndex) {
                if (!obstacle.Equals(actor)) {
                    Attack attack = new Attack (damage.Roll (), toHit);
                    var info = attack.Perform(this, actor, obstacle);
                    return info.hit;
                }
                return false;
            }, true, level);
        }
        return Succeed ();
    }
}
