using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
public class ScratchSweep {
  [Fact]
  public void ScratchSw() {
    if (!File.Exists("/tmp/ab/sweep.txt")) return;
    var live = new StreamWriter("/tmp/ab/sweep-live.txt") { AutoFlush = true };
    int[] which = File.ReadAllText("/tmp/ab/sweep.txt").Split(new[]{' ','\n'}, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();
    foreach (int yi in which) {
      Harness h = new Harness();
      Console.SetOut(live);
      live.WriteLine("=== yokai " + yi);
      GameManager gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
      gameManager.playerIndex = yi; gameManager.playerName = "Tester";
      gameManager.gameMode = new GameMode(GameMode.ENDLESS, 0);
      EngineHost.SceneLoaded += (scene, mode) => { if (scene.name == "InGameScene") { GameObject.Find("World").GetComponent<World>().specifiedSeed = 7; } };
      SceneManager.LoadScene("InGameScene");
      EngineHost.Wait(1);
      Game game = GameObject.Find("Game").GetComponent<Game>();
      int n = game.playerMonster.actionPool.GetAbilities().Length;
      for (int k = 1; k <= n; k++) {
        try {
          Actor p = game.playerMonster;
          live.WriteLine("--- ability " + k + " " + p.actionPool.GetAction(k).GetType().Name + " on " + p.name);
          foreach (var ab in p.actionPool.GetAbilities()) { if (ab.level < 0) ab.level = 0; ab.activeCooldown = 0; }
          EventManager.TriggerEventOneArg("ability update", p.actionPool.GetAbilities());
          p.stats.sp.SetMax(60); p.stats.sp.Set(60); p.stats.hp.SetMax(60); p.stats.hp.Set(60);
          // a sturdy monster next to the player
          Vector3 at = new[]{ new Vector3(1,0), new Vector3(-1,0), new Vector3(0,1), new Vector3(0,-1)}.Select(d => p.transform.position + d).FirstOrDefault(q => p.CanOccupy(q) && game.level.ActorAt(q) == null);
          if (game.level.ActorAt(p.transform.position + new Vector3(1,0)) == null && at != Vector3.zero) {
            var m = GameObject.Find("World").GetComponent<World>().PlaceMonsterDebug(game, game.level, 26, at);
            if (m != null) { m.stats.hp.SetMax(200); m.stats.hp.Set(200); }
          }
          EngineHost.Wait(0.2f);
          EventManager.TriggerEventOneArg("use ability", k);
          EngineHost.Wait(0.3f);
          Targeting t = EngineHost.GameObjects().Select(g => g.GetComponent<Targeting>()).FirstOrDefault(x => x != null && x.isActive);
          if (t != null) { live.WriteLine("targeting"); t.TouchInput("confirm"); }
          EngineHost.Wait(2f);
          t = EngineHost.GameObjects().Select(g => g.GetComponent<Targeting>()).FirstOrDefault(x => x != null && x.isActive);
          if (t != null) { live.WriteLine("targeting again"); t.TouchInput("cancel"); EngineHost.Wait(1f);}
          var log = string.Join(" / ", game.messageLog.text.text.Split('\n').Take(3)) + " | cd " + p.actionPool.GetAbilities()[k-1].activeCooldown;
          live.WriteLine("log: " + log + " | sp " + game.playerMonster.stats.sp.currentValue + " player " + game.playerMonster.name + " ruler " + InputRuler.instance.state);
        } catch (Exception e) { live.WriteLine("EXC " + e); }
      }
    }
  }
}
