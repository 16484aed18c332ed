using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using RocketNarwhal;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Runs a new Game1 as Program does, with the virtual pads attached, and steps a test's script
    /// once a frame from inside the game loop; the script yields how many frames to wait. A frame
    /// here is one pass of the loop (pads read, updates, one draw), so the script runs in Draw.
    /// </summary>
    public class Play : DrawableGameComponent
    {
        // MonoGame keeps the first thread that uses it as its own, so every game runs on this one.
        private static readonly BlockingCollection<Action> GameThread = new BlockingCollection<Action>();

        static Play()
        {
            new Thread(() => { foreach (Action action in GameThread.GetConsumingEnumerable()) action(); }) { IsBackground = true }.Start();
        }

        private static bool attached;
        // Held so that no finalizer tears down a window or device of a game that has ended.
        private static readonly List<Game1> Games = new List<Game1>();
        private readonly IEnumerator<int> script;
        private readonly List<(int frame, string command)> releases = new List<(int, string)>();
        private int wait;

        public Game1 Game1 { get; }
        public GameTime Time { get; private set; }
        public int Frame { get; private set; }
        public bool Finished { get; private set; }
        public Exception Failure { get; private set; }

        private Play(Game1 game, Func<Play, IEnumerable<int>> script) : base(game)
        {
            Game1 = game;
            this.script = script(this).GetEnumerator();
        }

        /// <summary>
        /// Runs the script in a new game; false when the game ended before the script did.
        /// </summary>
        public static bool Run(Func<Play, IEnumerable<int>> script, int seconds = 120)
        {
            Play play = null;
            Exception failure = null;
            var done = new ManualResetEventSlim();
            GameThread.Add(() =>
            {
                try
                {
                    Guide.SimulateTrialMode = true;
                    // Games are left undisposed: disposing one shuts SDL and OpenAL down for good
                    // in this process. So the four pads attached once stay pads One to Four.
                    Game1 game = new Game1();
                    Games.Add(game);
                    if (!attached)
                        VirtualGamePad.Attach();
                    attached = true;
                    // Every pad starts the game at rest, whatever the last game left held.
                    for (int pad = 1; pad <= 4; pad++)
                        foreach (string control in "a b x y back start lb rb ls rs up down left right lx ly rx ry lt rt".Split(' '))
                            VirtualGamePad.Command(pad + " " + control + " 0");
                    play = new Play(game, script);
                    game.Components.Add(play);
                    game.Run();
                    failure = play.Failure;
                }
                catch (Exception e) { failure = e; }
                done.Set();
            });
            Assert.True(done.Wait(TimeSpan.FromSeconds(seconds)), "The game did not end in time.");
            if (failure != null)
                ExceptionDispatchInfo.Throw(failure);
            return play.Finished;
        }

        /// <summary>
        /// A pad command; a button without a value is seen down for one frame.
        /// </summary>
        public int Pad(string command, int frames = 6)
        {
            if (command.Split(' ', StringSplitOptions.RemoveEmptyEntries).Length == 2)
            {
                VirtualGamePad.Command(command + " 1");
                releases.Add((Frame + 1, command + " 0"));
            }
            else
                VirtualGamePad.Command(command);
            return frames;
        }

        public T Component<T>() where T : IGameComponent
        {
            return Game1.Components.OfType<T>().First();
        }

        public static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        public static void SetField(object owner, string name, object value)
        {
            owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(owner, value);
        }

        public static Narwhal Player(int index = 0)
        {
            return InteractionManager.PlayerList[index];
        }

        /// <summary>
        /// A cod that stays where it is put.
        /// </summary>
        public static Enemy Cod(Vector2 position, int health = 1, float scale = 1)
        {
            var cod = new Enemy(Enemy.EnemyType.Cod, health, position, Vector2.Zero, new Vector2(scale), 0.5f, new Point(60, 25), new Point(4, 2), 60);
            InteractionManager.EnemyList.Add(cod);
            return cod;
        }

        /// <summary>
        /// Stops the spawners, so only the enemies a test adds are in play.
        /// </summary>
        public void NoSpawns()
        {
            SetField(Component<EnemySpawnManager>(), "spawnTimer", int.MaxValue);
            SetField(Component<UnicornGame>(), "spawnTimer", float.MaxValue);
            InteractionManager.EnemyList.Clear();
        }

        /// <summary>
        /// Waits up to the given frames for a condition, failing if it never holds.
        /// </summary>
        public IEnumerable<int> Until(Func<bool> condition, int frames, string what)
        {
            for (int i = 0; !condition(); i++)
            {
                Assert.True(i < frames, "Never happened: " + what);
                yield return 0;
            }
        }

        public override void Draw(GameTime gameTime)
        {
            Time = gameTime;
            Frame++;
            foreach (var release in releases.FindAll(r => r.frame <= Frame))
                VirtualGamePad.Command(release.command);
            releases.RemoveAll(r => r.frame <= Frame);
            if (Finished || Failure != null || wait-- > 0)
                return;
            try
            {
                if (script.MoveNext())
                    wait = script.Current;
                else
                {
                    Finished = true;
                    Game.Exit();
                }
            }
            catch (Exception e)
            {
                Failure = e;
                Game.Exit();
            }
        }

        /// <summary>
        /// From the splash screen to play: Adventure (or Unicorn Mode), Normal, and each given pad
        /// joins and readies.
        /// </summary>
        public IEnumerable<int> StartGame(bool adventure, params int[] pads)
        {
            yield return 10;
            yield return Pad("1 start");
            if (!adventure)
                yield return Pad("1 down");
            yield return Pad("1 a");
            if (adventure)
                yield return Pad("1 a");
            foreach (int pad in pads)
            {
                yield return Pad(pad + " a");
                yield return Pad(pad + " a");
            }
            yield return 2;
        }
    }
}
