// Stand-in for XNA's Microsoft.Xna.Framework.GamerServices (Xbox LIVE sign-in, trial mode and the
// marketplace), which no registry serves. It holds only the members the game calls. There is no
// sign-in service and no store: nobody is signed in, the game stays in trial mode unless a test
// sets SimulateTrialMode itself, and ShowMarketplace opens nothing.
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        /// <summary>
        /// Unpaid: true until a test's own call sets it to false.
        /// </summary>
        public static bool SimulateTrialMode { get; set; } = true;

        public static bool IsTrialMode { get { return SimulateTrialMode; } }

        /// <summary>
        /// There is no guide to show.
        /// </summary>
        public static bool IsVisible { get { return false; } }

        /// <summary>
        /// No store to open: the game stays in trial.
        /// </summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
        }
    }

    public class GuideAlreadyVisibleException : Exception
    {
        public GuideAlreadyVisibleException(string message) : base(message) { }
    }

    public abstract class Gamer
    {
        private static readonly List<SignedInGamer> signedInGamers = new List<SignedInGamer>();

        /// <summary>
        /// No sign-in service: always empty.
        /// </summary>
        public static IReadOnlyList<SignedInGamer> SignedInGamers { get { return signedInGamers; } }
    }

    public abstract class SignedInGamer : Gamer
    {
        public abstract PlayerIndex PlayerIndex { get; }

        public abstract bool IsGuest { get; }

        public abstract bool IsSignedInToLive { get; }
    }

    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game) { }
    }
}
