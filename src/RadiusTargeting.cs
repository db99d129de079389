/*
 * Fixed-area mode whose trajectory is every on-map, in-FOV, traversable cell on the square borders
 * of radius 1 through range around the shooter, and around each additional shooter when given. All
 * the work happens in Init. The cursor never moves: MoveCursor only returns the input delay and
 * NextTarget returns 0.
 */
using UnityEngine;
using System.Collections.Generic;

public class RadiusTargeting : BaseMode{
    public RadiusTargeting(){}

    public RadiusTargeting(GameObject trajectorySymbol){
        this.trajectorySymbol = trajectorySymbol;
    }

    public override void Init(Dictionary<string, object> dict){
        Vector2 shooter = (Vector2)dict["shooter"];
        int range = (int)dict["range"];
        Level level = (Level)dict["level"];
        FOV los = (FOV)dict["los"];

        int shooterX = (int)shooter.x;
        int shooterY = (int)shooter.y;
        int totalLength = 0;
        List<int[,]> borderArrayList = new List<int[,]>();
        for(int i = 1;i <= range;i++){
            int[,] borderArray = FOV.SquareBorder(shooterX, shooterY, i);
            totalLength += borderArray.GetLength(0);
            borderArrayList.Add(borderArray);
        }

        // Only the key's presence matters; its value is never read, so even false adds the
        // shooter's own cell.
        object includeShooterObject = null;
        if(dict.TryGetValue("include shooter", out includeShooterObject)){
            borderArrayList.Add(new int[,]{{shooterX, shooterY}});
            totalLength++;
        }

        object additionalShootersObject = null;
        if(dict.TryGetValue("additional shooters", out additionalShootersObject)){
            Vector2[] additionalShooters = (Vector2[])additionalShootersObject;
            // Each extra shooter adds its own borders without merging, so a cell near two shooters
            // can appear in the trajectory more than once.
            foreach(Vector2 shooter2 in additionalShooters){
                for(int i = 1;i <= range;i++){
                    int[,] borderArray = FOV.SquareBorder((int)shooter2.x, (int)shooter2.y, i);
                    totalLength += borderArray.GetLength(0);
                    borderArrayList.Add(borderArray);
                }
            }
        }

        List<Vector2> tempTrajectory = new List<Vector2>();
        foreach(int[,] borderArray in borderArrayList){
            int bal = borderArray.GetLength(0);
            for(int i = 0;i < bal;i++){
                int x0 = borderArray[i, 0];
                int y0 = borderArray[i, 1];
                // Check if [x0, y0] is valid position and [x0, y0] is in active FOV.
                if(x0 >= 0 && x0 < level.width && y0 >= 0 && y0 < level.height && los.fovMap[y0, x0] == los.id && level.mapLayer[y0, x0] != null){
                    if(level.mapLayer[y0, x0].traversable){
                        tempTrajectory.Add(new Vector2(x0, y0));
                    }
                }
            }
        }
        trajectory = tempTrajectory.ToArray();
    }

    /// <summary>
    /// Returns inputDelay although nothing moves, so the caller still waits before reading input
    /// again.
    /// </summary>
    public override float MoveCursor(int x, int y){
        return inputDelay;
    }

    public override float NextTarget(int direction){
        // Do nothing.
        return 0f;
    }
}
