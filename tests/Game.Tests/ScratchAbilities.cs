using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
public class ScratchAbilities {
  [Fact]
  public void ScratchAb() {
    if (!File.Exists("/tmp/ab/cmds.txt")) return;
    Harness h = new Harness();
    var live = new StreamWriter("/tmp/ab/live.txt") { AutoFlush = true };
    Console.SetOut(live);
    string[] lines = File.ReadAllLines("/tmp/ab/cmds.txt");
    GameManager gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
    gameManager.playerIndex = int.Parse(lines[0]); gameManager.playerName = "Tester";
    gameManager.gameMode = new GameMode(GameMode.ENDLESS, 0);
    EngineHost.SceneLoaded += (scene, mode) => { if (scene.name == "InGameScene") { GameObject.Find("World").GetComponent<World>().specifiedSeed = 7; } };
    SceneManager.LoadScene("InGameScene");
    EngineHost.Wait(1);
    Game game = GameObject.Find("Game").GetComponent<Game>();
    for (int i = 1; i < lines.Length; i++) {
      string cmd = lines[i];
      live.WriteLine("> " + cmd);
      try {
      if (cmd == "pos") { live.WriteLine(game.playerMonster.transform.position.x + "," + game.playerMonster.transform.position.y + " hp " + game.playerMonster.stats.hp.currentValue + "/" + game.playerMonster.stats.hp.maximumValue+ " sp " + game.playerMonster.stats.sp.currentValue + " ruler " + InputRuler.instance.state); continue; }
      if (cmd.StartsWith("dbg ")) { game.ProcessCommand(cmd.Substring(4)); continue; }
      if (cmd.StartsWith("mon ")) { var p = cmd.Split(' '); var a = GameObject.Find("World").GetComponent<World>().PlaceMonsterDebug(game, game.level, int.Parse(p[1]), game.playerMonster.transform.position + new Vector3(int.Parse(p[2]), int.Parse(p[3]))); live.WriteLine("placed " + (a == null ? "null" : a.name + " " + a.transform.position)); continue; }
      if (cmd == "lvl") { foreach (var ab in game.playerMonster.GetComponent<ActionPool>().GetAbilities()) ab.level = 0; EventManager.TriggerEventOneArg("ability update", game.playerMonster.GetComponent<ActionPool>().GetAbilities()); game.playerMonster.stats.sp.SetMax(50); game.playerMonster.stats.sp.Set(50); continue; }
      if (cmd == "map") { var l = game.level; var pp = game.playerMonster.transform.position; for (int y = (int)pp.y + 5; y >= (int)pp.y - 5; y--) { string s = ""; for (int x = (int)pp.x - 8; x <= (int)pp.x + 8; x++) { if (x<0||y<0||x>=l.width||y>=l.height) { s += " "; continue; } var a = l.ActorAt(new Vector3(x, y)); s += a == game.playerMonster ? "@" : a != null ? "M" : l.mapLayer[y, x] == null ? " " : l.mapLayer[y, x].traversable ? "." : "#"; } live.WriteLine(s); } continue; }
      Start.Commands.Run(cmd, live);
      } catch (Exception e) { live.WriteLine("EXC " + e); }
    }
  }
}
