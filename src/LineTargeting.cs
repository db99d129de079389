/*
 * Line targeting mode: traces a Brezenham line from the shooter toward the cursor, passes it
 * through Ray.Restrict or Ray.Reflect against the map, cuts it at the first visible actor unless
 * piercing, and with a radius adds a square border of cells around its end. SetLimits has to run
 * before Init, because Init derives the cursor box from horizontal and vertical. MoveCursor keeps
 * the cursor inside that box, rebuilds the line only toward visible cells that CanMakeLine
 * accepts, and redraws. Update then animates a highlight running along the drawn symbols.
 */
using UnityEngine;
using System.Collections.Generic;

public class LineTargeting : BaseMode{
    public enum Mode { MOVING_LINE = Targeting.LINE_AIM, PERPENDICULAR_LINE = Targeting.DIRECTION_AIM }
    /// <summary>
    /// Pause in seconds after the highlight passes the end, and before the first step after each
    /// MakeTrajectory.
    /// </summary>
    float animRest = 0.1f;
    GameObject cursorSymbol;
    Vector2 shooter;
    FOV los;
    int range;
    Level level;
    GameObject cursor;
    int maxX, maxY, cursorMinX, cursorMaxX, cursorMinY, cursorMaxY;
    bool reflective;
    protected Vector2[] radiusTrajectory;
    /// <summary>
    /// The border cells without the line's second-to-last cell, which the line already draws.
    /// </summary>
    protected Vector2[] radiusTrajectoryForDrawing;
    protected GameObject[] radiusTrajectorySymbols;
    float animTimePile;
    Ray ray;
    float timePerSymbol;
    int symbolIndex;
    /// <summary>
    /// Half-width and half-height of the cursor box around the shooter; Init reads them, so without
    /// SetLimits they stay 0 and the cursor is pinned to the shooter cell.
    /// </summary>
    int horizontal;
    int vertical;
    int radius;
    bool piercing;
    bool shooting;
    Color trajectoryColor, activeSymbolColor;
    ArrayUtil arrayUtil;

    public LineTargeting(){
        radiusTrajectorySymbols = new GameObject[0];
        arrayUtil = new ArrayUtil();
    }

    public LineTargeting(GameObject trajectorySymbol, Color trajectoryColor, Color activeSymbolColor, GameObject cursorSymbol){
        this.trajectorySymbol = trajectorySymbol;
        this.trajectoryColor = trajectoryColor;
        this.activeSymbolColor = activeSymbolColor;
        this.cursorSymbol = cursorSymbol;
        radiusTrajectorySymbols = new GameObject[0];
        arrayUtil = new ArrayUtil();
    }

    public override void Init(Dictionary<string, object> dict){
        shooter = (Vector2)dict["shooter"];
        los = (FOV)dict["los"];
        cursorPosition = (Vector2)dict["cursor"];
        range = (int)dict["range"];
        level = (Level)dict["level"];
        reflective = (bool)dict["reflective"];

        shooting = false;
        object shootingObject = null;
        if(dict.TryGetValue("shooting", out shootingObject)){
            shooting = (bool)shootingObject;
        }
        
        object targetsObject = null;
        if(dict.TryGetValue("targets", out targetsObject)){
            targets = (List<Vector2>)targetsObject;
            targetIndex = 0;
        }

        else{
            targets = null;
        }

        object radiusObject = null;
        if(dict.TryGetValue("radius", out radiusObject)){
            radius = (int)radiusObject;
        }

        else{
            radius = 0;
        }

        object piercingObject = null;
        if(dict.TryGetValue("piercing", out piercingObject)){
            piercing = (bool)piercingObject;
        }

        else{
            piercing = false;
        }

        // Ray is clipped to the level's width and height, while maxX and maxY come from the map
        // array and bound the fovMap lookups in MoveCursor.
        ray = new Ray();
        ray.SetBorders(0, 0, level.width, level.height);
        maxY = level.mapLayer.GetLength(0);
        maxX = level.mapLayer.GetLength(1);
        // Example: shooter at (10, 5) with horizontal 4 and vertical 3 allows x 6 to 14 and y 2 to
        // 8, even where that lies off the map.
        cursorMinX = (int)shooter.x - horizontal;
        cursorMaxX = (int)shooter.x + horizontal;
        cursorMinY = (int)shooter.y - vertical;
        cursorMaxY = (int)shooter.y + vertical;
        // Builds the starting trajectory without drawing it; Targeting then calls MoveCursor(0,
        // 0), which draws.
        MakeTrajectory();
    }

    /// <summary>
    /// Returns this so it can chain after the constructor, as Targeting does before Init.
    /// </summary>
    public LineTargeting SetLimits(int horizontal, int vertical){
        this.horizontal = horizontal;
        this.vertical = vertical;
        return this;
    }

    public override void Update(float dt){
        // Animates only when two or more line symbols exist. Each time animTimePile runs out, the
        // symbol at symbolIndex gets activeSymbolColor and all others trajectoryColor, symbolIndex
        // advances and the timer is set to timePerSymbol. Past the end, every symbol returns to
        // trajectoryColor, the timer waits animRest and symbolIndex becomes -1, so the next step
        // highlights nothing before starting again at 0.
        if(trajectorySymbols.Length > 1){
            int symbolCount = trajectorySymbols.Length;
            animTimePile -= dt;
            if(animTimePile <= 0f){
                if(symbolIndex == symbolCount){
                    // The last symbol, and with a radius the border symbols and the second-to-last
                    // symbol, still carry the active color from the previous step.
                    trajectorySymbols[symbolCount - 1].GetComponent<SpriteRenderer>().color = trajectoryColor;
                    if(radius > 0){
                        for(int i = 0, rtsl = radiusTrajectorySymbols.Length;i < rtsl;i++){
                            radiusTrajectorySymbols[i].GetComponent<SpriteRenderer>().color = trajectoryColor;
                        }
                        if(symbolCount > 1){
                            trajectorySymbols[symbolCount - 2].GetComponent<SpriteRenderer>().color = trajectoryColor;
                        }                        
                    }
                    animTimePile = animRest;
                    symbolIndex = -1;
                }
                else{
                    for(int i = 0;i < symbolCount;i++){
                        trajectorySymbols[i].GetComponent<SpriteRenderer>().color = i == symbolIndex ? activeSymbolColor : trajectoryColor;
                    }
                    if(radius > 0){
                        // When the highlight reaches the line's end, the border symbols and the
                        // symbol before the end light up together with it.
                        if(symbolIndex == symbolCount - 1){
                            for(int i = 0, rtsl = radiusTrajectorySymbols.Length;i < rtsl;i++){
                                radiusTrajectorySymbols[i].GetComponent<SpriteRenderer>().color = activeSymbolColor;
                            }
                            if(symbolCount > 1){
                                trajectorySymbols[symbolCount - 2].GetComponent<SpriteRenderer>().color = activeSymbolColor;
                            }
                        }
                    }
                    symbolIndex++;
                    animTimePile = timePerSymbol;
                }
            }
        }
    }

    public override float MoveCursor(int x, int y){
        float returnValue = 0f;
        int desiredX = (int)cursorPosition.x + x;
        int desiredY = (int)cursorPosition.y + y;
        
        // Outside the box the move is refused and 0 is returned, so no input delay is set.
        if(desiredX >= cursorMinX && desiredX <= cursorMaxX && desiredY >= cursorMinY && desiredY <= cursorMaxY){
            returnValue = inputDelay;
            cursorPosition = new Vector2(desiredX, desiredY);
            // Emptied first, so a cursor on an unseen or unreachable cell is drawn with no line.
            trajectory = new Vector2[0];
            if(radius > 0){
                radiusTrajectoryForDrawing = new Vector2[0];
            }
            // fovMap is indexed [y, x]; the line is rebuilt only for an on-map cell in the active
            // FOV that is either the shooter's own cell or accepted by CanMakeLine within range.
            if(desiredX >= 0 && desiredX < maxX && desiredY >= 0 && desiredY < maxY && los.fovMap[desiredY, desiredX] == los.id){
                if(shooter == cursorPosition || Brezenham.CanMakeLine(shooter, cursorPosition, range, level, shooting, true)){
                    MakeTrajectory();
                }
            }
            // Drawn even when no line was built, so the cursor symbol still follows every accepted
            // move.
            DrawTrajectory();
        }
        return returnValue;
    }

    public override float MoveCursorToPosition(int x, int y){
        return MoveCursor(x - (int)cursorPosition.x, y - (int)cursorPosition.y);
    }

    public override void MakeTrajectory(){
        if(shooter != cursorPosition){
            if(reflective){
                trajectory = ray.Reflect(range, Brezenham.MakeLine(shooter, cursorPosition, false), level.mapLayer, shooting);
            }
            else{
                trajectory = ray.Restrict(Brezenham.MakeLine(shooter, cursorPosition, false), level.mapLayer, shooting);
            }
            trajectory = ray.arrayUtil.DiscardFirst(trajectory);
        }
        else{
            // With the cursor on the shooter, the trajectory is that single cell.
            trajectory = new Vector2[]{cursorPosition};
        }

        // An empty result skips the actor cut, the timing and the border cells.
        if(trajectory.Length > 0){
            if(!piercing){
                Actor actor;
                Vec2d v = new Vec2d();
                // Without piercing the line ends at the first cell holding a visible actor,
                // keeping that cell: an actor at index 2 of a 6-cell line leaves cells 0 to 2.
                for(int i = 0, m = trajectory.Length;i < m;i++){
                    v.x = (int)trajectory[i].x;
                    v.y = (int)trajectory[i].y;
                    actor = level.ActorAt(v);
                    if(actor != null && actor.visibility.visible){
                        trajectory = arrayUtil.Sub(trajectory, 0, i + 1);
                        break;
                    }
                }
            }
            
            // The sweep takes about 0.3 s in all but each step lasts at least 0.1 s: 2 cells give
            // 0.15 s each, 5 cells give 0.1 s each.
            timePerSymbol = Mathf.Max(0.1f, 0.3f / trajectory.Length);

            if(radius > 0){
                // The border is centred on the line's last cell and keeps only on-map, in-FOV,
                // traversable cells.
                Vector2 last = trajectory[trajectory.Length - 1];
                int[,] borderArray = FOV.SquareBorder((int)last.x, (int)last.y, radius);
                int bal = borderArray.GetLength(0);
                List<Vector2> tempList = new List<Vector2>();
                for(int i = 0;i < bal;i++){
                    int x = borderArray[i, 0];
                    int y = borderArray[i, 1];
                    if(x >= 0 && x < level.width && y >= 0 && y < level.height && los.fovMap[y, x] == los.id && level.mapLayer[y, x].traversable){
                        tempList.Add(new Vector2(x, y));
                    }
                }
                // The full border is what GetSecondaryTrajectory returns; only the drawing copy
                // below drops the line's second-to-last cell.
                radiusTrajectory = tempList.ToArray();
                if(trajectory.Length > 1){
                    tempList.Remove(trajectory[trajectory.Length - 2]);
                }
                radiusTrajectoryForDrawing = tempList.ToArray();
            }
        }

        // Restarts the highlight animation from the first symbol after animRest.
        animTimePile = animRest;
        symbolIndex = 0;
    }

    public override void DrawTrajectory(){
        base.DrawTrajectory();
        if(radius > 0){
            // Border symbols are kept in their own array, built from the drawing copy, and cleared
            // separately in Clear.
            radiusTrajectorySymbols = MakeObjects(trajectorySymbol, radiusTrajectorySymbols, radiusTrajectoryForDrawing);
        }
        MonoBehaviour.Destroy(cursor);
        cursor = MonoBehaviour.Instantiate(cursorSymbol, cursorPosition, Quaternion.identity);
    }

    public override void Clear(){
        base.Clear();
        if(radius > 0){
            ClearSymbols(radiusTrajectorySymbols);
        }
        MonoBehaviour.Destroy(cursor);
    }

    public override Vector2[] GetSecondaryTrajectory(){
        return radiusTrajectory;
    }

    /// <summary>
    /// The target is ignored; the current line is returned.
    /// </summary>
    public override Vector2[] GetTrajectoryForTarget(Vector2 target){
        return trajectory;
    }
}
