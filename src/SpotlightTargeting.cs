/*
 * Single-cell targeting mode: the cursor moves within a box around the shooter set by SetLimits,
 * and the trajectory is the cursor cell alone when that cell is on the map, in the active FOV and
 * not a wall; otherwise it is empty. Each accepted move rebuilds the trajectory and redraws the
 * base symbols and the cursor symbol. No line or range check is made between shooter and cursor.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpotlightTargeting : BaseMode{
    GameObject cursorSymbol;
    Vector2 shooter;
    FOV los;
    Level level;
    GameObject cursor;
    int maxX, maxY, cursorMinX, cursorMaxX, cursorMinY, cursorMaxY;
    int horizontal;
    int vertical;

    public SpotlightTargeting(){}
    public SpotlightTargeting(GameObject trajectorySymbol, GameObject cursorSymbol){
        this.trajectorySymbol = trajectorySymbol;
        this.cursorSymbol = cursorSymbol;
    }

    public override void Init(Dictionary<string, object> dict){
        // Unboxing through Vector3 means the dictionary values must be boxed Vector3s; the z part
        // is dropped.
        shooter = (Vector2)(Vector3)dict["shooter"];
        los = (FOV)dict["los"];
        cursorPosition = (Vector2)(Vector3)dict["cursor"];
        level = (Level)dict["level"];
        maxY = level.mapLayer.GetLength(0);
        maxX = level.mapLayer.GetLength(1);
        // Box from SetLimits; SetLimits has to run before Init or the box collapses to the shooter
        // cell.
        cursorMinX = (int)shooter.x - horizontal;
        cursorMaxX = (int)shooter.x + horizontal;
        cursorMinY = (int)shooter.y - vertical;
        cursorMaxY = (int)shooter.y + vertical;
        // The starting trajectory is the cursor cell without the visibility and wall checks
        // MoveCursor applies.
        MakeTrajectory();
    }

    public SpotlightTargeting SetLimits(int horizontal, int vertical){
        this.horizontal = horizontal;
        this.vertical = vertical;
        return this;
    }

    public override float MoveCursor(int x, int y){
        float returnValue = 0f;
        int desiredX = (int)cursorPosition.x + x;
        int desiredY = (int)cursorPosition.y + y;
        
        if(desiredX >= cursorMinX && desiredX <= cursorMaxX && desiredY >= cursorMinY && desiredY <= cursorMaxY){
            returnValue = inputDelay;
            cursorPosition = new Vector2(desiredX, desiredY);
            // Emptied first, so an accepted move onto an unseen cell or wall draws only the
            // cursor.
            trajectory = new Vector2[0];
            if(desiredX >= 0 && desiredX < maxX && desiredY >= 0 && desiredY < maxY && los.fovMap[desiredY, desiredX] == los.id && !level.mapLayer[desiredY, desiredX].wall){
                MakeTrajectory();
            }
            DrawTrajectory();
        }
        return returnValue;
    }

    public override float MoveCursorToPosition(int x, int y){
        return MoveCursor(x - (int)cursorPosition.x, y - (int)cursorPosition.y);
    }

    public override void MakeTrajectory(){
        trajectory = new Vector2[]{cursorPosition};
    }

    public override void DrawTrajectory(){
        base.DrawTrajectory();
        MonoBehaviour.Destroy(cursor);
        cursor = MonoBehaviour.Instantiate(cursorSymbol, cursorPosition, Quaternion.identity);
    }

    public override void Clear(){
        base.Clear();
        MonoBehaviour.Destroy(cursor);
    }
}
