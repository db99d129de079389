using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class ScratchPolish {
  readonly ITestOutputHelper o;
  public ScratchPolish(ITestOutputHelper o) { this.o = o; }

  [Theory]
  [InlineData(8, 0)] [InlineData(2, 1)] [InlineData(21, 2)] [InlineData(19, 3)] [InlineData(7, 4)]
  public void Run(int yokai, int part) {
    Harness h = new Harness();
    GameManager gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
    gameManager.playerIndex = yokai;
    gameManager.gameMode = new GameMode(GameMode.ENDLESS, 0);
    UnityEngine.SceneManagement.SceneManager.LoadScene("InGameScene");
    string log = h.Run("wait 2");
    Game game = GameObject.Find("Game").GetComponent<Game>();
    game.ProcessCommand("god 1");
    for (int m = part * 6; m < part * 6 + 6 && m < 27; m++) {
      if (m == 27) continue;
      for (int dx = -2; dx <= 2; dx++) for (int dy = -2; dy <= 2; dy++) if (dx != 0 || dy != 0) {
        Vector3 p = game.playerMonster.transform.position + new Vector3(dx, dy);
        if (game.playerMonster.CanOccupy(p) && game.level.ActorAt(p) == null) { game.ProcessCommand("mon " + m + " " + dx + " " + dy); dx = 9; dy = 9; }
      }
    }
    game.ProcessCommand("testSefLogs 0 0");
    System.Random r = new System.Random(yokai);
    for (int i = 0; i < 40; i++) {
      int d = r.Next(6);
      log += h.Run(d == 0 ? "press MoveHorizontal 1" : d == 1 ? "press MoveHorizontal -1" : d == 2 ? "press MoveVertical 1" : d == 3 ? "press MoveVertical -1" : d == 4 ? "press Ability" + (1 + r.Next(2)) : "press Rest", "wait 0.7");
    }
    foreach (string l in log.Split('\n').Where(l => l.Contains("Error") || l.Contains("Exception") || l.StartsWith("   at") ).Distinct().Take(60)) o.WriteLine(l);
  }
}
