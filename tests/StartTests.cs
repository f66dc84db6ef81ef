// The start: Boot → server query → account entry → login → island with its HUD; and the start's refusals.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartTests
{
    static string Shown(AnimText t) { return t.GetComponent<Text>().text; }

    [Fact]
    public void StartLogsInAndReachesTheIslandWithTheProfileOnScreen()
    {
        using (var game = new Game())
        {
            game.Until(() => Game.IsOpen<MainUI>() && Game.IsOpen<PlayerInfoTopUI>(), what: "MainUI and PlayerInfoTopUI");
            Assert.Equal(1, game.Requests("/account/entry"));
            Assert.Equal(1, game.Requests("/player/login"));
            Assert.Equal(SystemInfo.deviceUniqueIdentifier, game.Server.Received.First(r => r.Path == "/account/entry").Form["pid"]);

            var top = Game.Find<PlayerInfoTopUI>();
            Assert.Equal("1", top.m_txtLevel.text);
            Assert.Equal(Utility.NumberToString(5000), Shown(top.m_txtCoin));
            Assert.Equal(Utility.NumberToString(300), Shown(top.m_txtDiamond));
            Assert.True(Core.Instance.CurrentIsland != null, "the island scene registered itself");
            Assert.True(Game.IsOpen<StoryUI>(), "a new player sees the first story");
        }
    }
}
