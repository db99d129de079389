/*
 * Area targeting mode that first builds the set of allowed cells from square borders around the
 * shooter, then lets the cursor move only onto those cells. Init fills trajectory with every
 * on-map, in-FOV, traversable border cell and keeps that same array as limits. After that,
 * MakeTrajectory replaces trajectory with the cursor cell alone. DrawTrajectory draws the whole
 * area on its first call and afterwards only re-creates the cursor symbol.
 */
using UnityEngine;
using System.Collections.Generic;

public class InsideArea : BaseMode{
    GameObject cursorSymbol;
    GameObject cursor;
    Vector2[] limits;
    public InsideArea(){}
    public InsideArea(GameObject trajectorySymbol, GameObject cursorSymbol){
        this.trajectorySymbol = trajectorySymbol;
        this.cursorSymbol = cursorSymbol;
    }

    public override void Init(Dictionary<string, object> dict){
        Vector2 shooter = (Vector2)dict["shooter"];
        FOV los = (FOV)dict["los"];
        cursorPosition = (Vector2)dict["cursor"];
        int range = (int)dict["range"];
        Level level = (Level)dict["level"];

        object targetsObject = null;
        if(dict.TryGetValue("targets", out targetsObject)){
            targets = (List<Vector2>)targetsObject;
            targetIndex = 0;
        }

        else{
            targets = null;
        }

        int shooterX = (int)shooter.x;
        int shooterY = (int)shooter.y;
        int totalLength = 0;
        List<int[,]> borderArrayList = new List<int[,]>();
        // Radii 1 through range are requested and radius 0 never is; with range 0 the list stays
        // empty, limits ends up empty and every MoveCursor returns 0.
        for(int i = 1;i <= range;i++){
            int[,] borderArray = FOV.SquareBorder(shooterX, shooterY, i);
            totalLength += borderArray.GetLength(0);
            borderArrayList.Add(borderArray);
        }

        // Sized for every border cell before filtering; j counts the kept cells and the Resize
        // below trims the unused tail.
        trajectory = new Vector2[totalLength];
        int j = 0;
        foreach(int[,] borderArray in borderArrayList){
            int bal = borderArray.GetLength(0);
            for(int i = 0;i < bal;i++){
                int x0 = borderArray[i, 0];
                int y0 = borderArray[i, 1];
                // Check if [x0, y0] is valid position and [x0, y0] is in active FOV.
                if(x0 >= 0 && x0 < level.width && y0 >= 0 && y0 < level.height && los.fovMap[y0, x0] == los.id && level.mapLayer[y0, x0].traversable){
                    trajectory[j++] = new Vector2(x0, y0);
                }
            }
        }

        System.Array.Resize(ref trajectory, j);
        // limits keeps this array, while later MakeTrajectory calls assign a new array to
        // trajectory, so limits still holds the full area.
        limits = trajectory;
        trajectoryDrawn = false;
    }

    public override float MoveCursor(int x, int y){
        float returnValue = 0f;

        // The move is accepted only when the destination equals one of the limit cells; otherwise
        // the cursor stays put and 0 is returned.
        int desiredX = (int)cursorPosition.x + x;
        int desiredY = (int)cursorPosition.y + y;
        Vector2 temp = new Vector2(desiredX, desiredY);

        foreach(Vector2 limit in limits){
            if(limit == temp){
                returnValue = inputDelay;
                cursorPosition = temp;
                MakeTrajectory();
                DrawTrajectory();
                break;
            }
        }

        return returnValue;
    }

    public override float MoveCursorToPosition(int x, int y){
        // Turns an absolute cell into an offset, so a click outside the area is refused the same
        // way as a key move.
        return MoveCursor(x - (int)cursorPosition.x, y - (int)cursorPosition.y);
    }

    public override void MakeTrajectory(){
        trajectory = new Vector2[]{cursorPosition};
    }

    // To save memory, the DrawTrajectory() method of in-area targeting draws the symbols for the whole area
    // in the first method call. Afterwards, it only moves a cursor to the target position.
    bool trajectoryDrawn;
    public override void DrawTrajectory(){
        if(!trajectoryDrawn){
            trajectoryDrawn = true;
            base.DrawTrajectory();
        }

        // Each call replaces the previous cursor symbol with a new one at the cursor position.
        MonoBehaviour.Destroy(cursor);
        cursor = MonoBehaviour.Instantiate(cursorSymbol, cursorPosition, Quaternion.identity);
    }

    public override void Clear(){
        base.Clear();
        MonoBehaviour.Destroy(cursor);
    }
}
