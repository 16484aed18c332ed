/*
 * Walks the menus with pad presses: the splash screen, the main menu's wrapping selection,
 * Instructions, the difficulty rows, and the join screen where pads join and ready up before a
 * game starts. Menu state is read from the game's own fields by name through Play.Field, so the
 * asserts check the selection index and the join table directly. Presses come from several pads,
 * since the menus answer to any pad while a started game is bound to the pads that joined.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using RocketNarwhal;
using Xunit;

namespace Game.Tests
{
    public class MenuTests
    {
        private static int MenuIndex(Play p)
        {
            return Play.Field<Game1.Menu>(p.Game1, "mainMenu").optionIndex;
        }

        [Fact]
        public void StartOpensTheMainMenuFromTheSplashScreen()
        {
            Play.Run(Script);
            IEnumerable<int> Script(Play p)
            {
                yield return 10;
                Assert.Equal(GameState.SplashScreen, Game1.CurrentState);
                // This 1280x720 viewport is the screen the position asserts in InputTests are
                // measured against.
                Assert.Equal(new Rectangle(0, 0, 1280, 720), p.Game1.GraphicsDevice.Viewport.Bounds);
                Assert.True(p.Game1.menuLoop.IsPlaying);
                // Pad four opens the main menu, so the splash screen answers to any pad.
                yield return p.Pad("4 start");
                Assert.Equal(GameState.MainMenu, Game1.CurrentState);
            }
        }

        [Fact]
        public void MainMenuWrapsOverFourItemsAndQuitEndsTheGame()
        {
            // The script ends by choosing Quit and waiting 600 frames, and Run's result must then
            // be false.
            Assert.False(Play.Run(Script));
            IEnumerable<int> Script(Play p)
            {
                yield return 10;
                yield return p.Pad("1 start");
                Assert.Equal(0, MenuIndex(p));
                // Stick up on pad two wraps row 0 to row 3, the last shown row; centring the stick
                // again keeps one push to one row.
                yield return p.Pad("2 ly 1");
                yield return p.Pad("2 ly 0");
                Assert.Equal(3, MenuIndex(p));
                // Down from row 3 wraps back to row 0.
                yield return p.Pad("1 down");
                Assert.Equal(0, MenuIndex(p));
                yield return p.Pad("1 ly -1");
                yield return p.Pad("1 ly 0");
                yield return p.Pad("1 down");
                Assert.Equal(2, MenuIndex(p));
                // Row 4 exists in menuOptions but is neither visible nor enabled, so only four
                // rows take part in the wrapping.
                Game1.MenuItem buy = Play.Field<Game1.Menu>(p.Game1, "mainMenu").menuOptions[4];
                Assert.False(buy.Visible || buy.Enabled);
                // Three presses up from row 2 pass rows 1 and 0 and wrap to row 3, which A then
                // chooses.
                yield return p.Pad("1 up");
                yield return p.Pad("1 up");
                yield return p.Pad("1 up");
                Assert.Equal(3, MenuIndex(p));
                yield return p.Pad("1 a");
                yield return 600;
            }
        }

        [Fact]
        public void InstructionsOpenAndBGoesBack()
        {
            Play.Run(Script);
            IEnumerable<int> Script(Play p)
            {
                yield return 10;
                yield return p.Pad("1 start");
                // Two rows down from row 0, Adventure, is Instructions.
                yield return p.Pad("1 down");
                yield return p.Pad("1 down");
                yield return p.Pad("1 a");
                Assert.Equal(GameState.Instructions, Game1.CurrentState);
                // B from pad four returns to the main menu.
                yield return p.Pad("4 b");
                Assert.Equal(GameState.MainMenu, Game1.CurrentState);
            }
        }

        [Fact]
        public void DifficultyRowsSetTheDifficultyAndBGoesBack()
        {
            Play.Run(Script);
            IEnumerable<int> Script(Play p)
            {
                yield return 10;
                yield return p.Pad("1 start");
                // The A that chose Adventure, still held, chooses nothing on the next screen.
                yield return p.Pad("4 a 1", 20);
                Assert.Equal(GameState.DifficultySelect, Game1.CurrentState);
                yield return p.Pad("4 a 0");
                yield return p.Pad("4 b");
                Assert.Equal(GameState.MainMenu, Game1.CurrentState);
                GameDifficulty[] rows = { GameDifficulty.Easy, GameDifficulty.Normal, GameDifficulty.Hard };
                for (int row = 0; row < 3; row++)
                {
                    // The main menu is still on row 0, so A reopens the difficulty rows; one down
                    // press per pass reaches Hard on the third only because the difficulty menu
                    // keeps the row last chosen.
                    yield return p.Pad("1 a");
                    if (row > 0)
                        yield return p.Pad("1 down");
                    yield return p.Pad("1 a");
                    Assert.Equal(rows[row], Game1.Difficulty);
                    Assert.Equal(GameState.PlayerSelect, Game1.CurrentState);
                    // B with nobody joined leaves the join screen for the main menu.
                    yield return p.Pad("1 b");
                    Assert.Equal(GameState.MainMenu, Game1.CurrentState);
                }
            }
        }

        [Fact]
        public void JoinScreenStartsOnceEveryJoinedPadIsReady()
        {
            Play.Run(Script);
            IEnumerable<int> Script(Play p)
            {
                yield return 10;
                yield return p.Pad("1 start");
                yield return p.Pad("1 a");
                yield return p.Pad("1 a");
                // joinStatus is indexed by pad from zero and then 0 for joined and 1 for ready, so
                // [1, 0] is pad two joined.
                bool[,] join() => Play.Field<bool[,]>(p.Game1, "joinStatus");
                yield return p.Pad("3 a");
                yield return p.Pad("2 a");
                Assert.True(join()[1, 0] && join()[2, 0] && !join()[1, 1]);
                // A again on a joined pad marks it ready; the game waits while pad three is joined
                // but not ready.
                yield return p.Pad("2 a");
                Assert.True(join()[1, 1]);
                Assert.Equal(GameState.PlayerSelect, Game1.CurrentState);
                // B on a ready pad takes back only its ready mark.
                yield return p.Pad("2 b");
                Assert.True(join()[1, 0] && !join()[1, 1]);
                yield return p.Pad("2 a");
                // Pad three steps back out, so pad two alone is joined and ready.
                yield return p.Pad("3 b");
                Assert.Equal(GameState.RocketGame, Game1.CurrentState);
                // Only the pad that stayed gets a narwhal, bound to controller Two.
                Narwhal player = Assert.Single(InteractionManager.PlayerList);
                Assert.Equal(PlayerIndex.Two, player.ControllerIndex);
            }
        }
    }
}
