using UnityEngine;
using Xunit;

public class GameStateTests : Scene
{
    [Fact]
    public void TimerFallsOneSecondPerSecond()
    {
        Camera();
        new GameObject("GameManager", typeof(GameManager));
        Run(1f / 60f);
        float start = GameManager.timer;
        Run(1f);
        Assert.Equal(start - 1f, GameManager.timer, 2);
    }
}
