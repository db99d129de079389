using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
public class ScratchIngame {
  [Fact]
  public void Scratch() {
    Harness h = new Harness();
    var live = new StreamWriter("/tmp/ingame-live.txt") { AutoFlush = true };
    Console.SetOut(live);
    GameManager gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
    gameManager.playerIndex = 8; gameManager.playerName = "Tester";
    gameManager.gameMode = new GameMode(GameMode.ENDLESS, 0);
    EngineHost.SceneLoaded += (scene, mode) => { if (scene.name == "InGameScene") { GameObject.Find("World").GetComponent<World>().specifiedSeed = 7; } };
    SceneManager.LoadScene("InGameScene");
    EngineHost.Wait(1);
    Game game = GameObject.Find("Game").GetComponent<Game>();
    foreach (string cmd in File.ReadAllLines("/tmp/ingame-cmds.txt")) {
      live.WriteLine("> " + cmd);
      if (cmd == "pos") { live.WriteLine(game.playerMonster.transform.position.x + "," + game.playerMonster.transform.position.y); continue; }
      if (cmd == "state") { live.WriteLine("ruler " + InputRuler.instance.state + " hud " + GameObject.Find("HUD").GetComponent<CanvasGroup>().blocksRaycasts + " info " + GameObject.Find("InfoPanelLeft").GetComponent<InvisibleTopHat>().isOn + " alpha " + GameObject.Find("InfoPanelLeft").GetComponent<CanvasGroup>().alpha); continue; }
      if (cmd == "items") { var pile = game.level.ItemsAt(game.playerMonster.transform.position); live.WriteLine("items here " + (pile == null ? -1 : pile.ItemCount())); continue; }
      if (cmd == "trap") { var d = new Vector3(1,0); Effect trap = EffectIndex.MakeEffect(18, game.playerMonster.transform.position + new Vector3(-1, 0)); trap.Init(null, game.level); game.level.AddEffect(trap); continue; }
      if (cmd == "down") { var st = game.level.stairsList.Find(x => x.direction > 0); game.playerMonster.SetPosition(st.transform.position, true); continue; }
      if (cmd.StartsWith("dbg ")) { game.ProcessCommand(cmd.Substring(4)); continue; }
      Start.Commands.Run(cmd, live);
    }
  }
}
