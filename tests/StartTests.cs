// The start boots to the menu and plays a run.
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void EmptyDeviceBootsToTheMenuWithNothingEarned()
        {
            var run = new GameRun();
            // A new GameRun given only a "screen" command should start on Menu with zero coins and
            // zero high score.
            run.Play("screen");
            Assert.Equal("Menu", run.Scene);
            Assert.Equal("0", run.Text("Coins"));
            Assert.Equal("0", run.Text("HighScore"));
        }

        [Fact]
        public void PlayLoadsTheGameWhereTheScoreRisesChunksPassAndSwipesChangeLane()
        {
            var run = new GameRun();
            run.Play("click PlayButton", "wait 10", "swipe left");
            // ^2 indexes from the end, picking the next-to-last entry of Screens rather than the
            // final one.
            var afterWait = run.Screens[^2];
            Assert.Equal("Game", GameRun.Value(afterWait, "scene"));
            // A non-numeric score makes long.Parse throw, failing the test.
            Assert.True(long.Parse(GameRun.Value(afterWait, "text Score")) > 0);
            Assert.NotEqual("0", GameRun.Value(afterWait, "chunks"));
            Assert.Equal("0", GameRun.Value(afterWait, "car lane"));
            // Lane 0 earlier and -1 at the end means the left swipe moved the car one lane.
            Assert.Equal("-1", GameRun.Value(run.Screen, "car lane"));
        }
    }
}
