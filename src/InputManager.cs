using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace RocketNarwhal
{
    /// <summary>
    /// Reads one narwhal's own gamepad every frame: the left stick moves it, A fires, Start pauses,
    /// and once the body has fallen below the screen a new press of A respawns it.
    /// </summary>
    public class InputManager
    {
        private Narwhal player;
        private Game1 game;
        private GamePadState previousState;
        private int shotTimer;

        public InputManager(Narwhal player, Game1 game)
        {
            this.player = player;
            this.game = game;
            // Buttons still held from the screen before count as old presses, so they neither
            // pause nor respawn.
            this.previousState = GamePad.GetState(player.ControllerIndex);
            this.shotTimer = 0;
        }

        public void Update()
        {
            GamePadState state = GamePad.GetState(player.ControllerIndex);

            if (player.Life)
            {
                // Stick up is screen up, so the stick's Y is subtracted.
                player.Position += new Vector2(state.ThumbSticks.Left.X * player.Speed.X, -state.ThumbSticks.Left.Y * player.Speed.Y);
                Fire(state);
            }
            else
            {
                player.ActiveWeapon.EndFiring();
                // "Respawn" is offered (ShowDead) only once the body is below the window.
                if (!player.Removable && player.Position.Y > Game1.ActiveWindow.Bottom && NewPress(state, Buttons.A))
                {
                    player.Respawn();
                    player.PreviousLifeStatus = true;
                }
            }

            // While paused this Update is not called, so previousState still holds the press of
            // Start that paused and a Start held through Resume is not a new press.
            if (NewPress(state, Buttons.Start))
                Game1.CurrentState = GameState.Paused;

            previousState = state;
        }

        private void Fire(GamePadState state)
        {
            if (shotTimer > 0)
                shotTimer--;

            if (state.IsButtonDown(Buttons.A))
            {
                Weapon weapon = player.ActiveWeapon;
                weapon.BeginFiring();
                switch (weapon.TypeOfWeapon)
                {
                    // The beam is added once and then pinned to the player by the weapon; the
                    // charge laser fires only once ChargeLaser has filled the charge.
                    case Weapon.WeaponType.BeamLaser:
                        weapon.Shoot(game);
                        break;
                    case Weapon.WeaponType.ChargeLaser:
                        weapon.ChargeLaser();
                        weapon.Shoot(game);
                        break;
                    default:
                        // Every other weapon adds bullets on each Shoot, so shots are spaced by a
                        // number of frames per weapon.
                        if (shotTimer == 0)
                        {
                            weapon.Shoot(game);
                            shotTimer = FramesBetweenShots(weapon.TypeOfWeapon);
                        }
                        break;
                }
            }
            else
                player.ActiveWeapon.EndFiring();
        }

        private static int FramesBetweenShots(Weapon.WeaponType type)
        {
            switch (type)
            {
                case Weapon.WeaponType.Shotgun:
                    return 30;
                case Weapon.WeaponType.Railgun:
                    return 25;
                case Weapon.WeaponType.Minigun:
                    return 4;
                case Weapon.WeaponType.None:
                    return 15;
                default:
                    return 10;
            }
        }

        private bool NewPress(GamePadState state, Buttons button)
        {
            return state.IsButtonDown(button) && previousState.IsButtonUp(button);
        }
    }
}
