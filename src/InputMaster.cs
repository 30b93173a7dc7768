/*
 * Groups thirteen input actions under Player and switches them all on or off together.
 * InputMaster's Enable and Disable only pass the call on to PlayerActions, which walks its fixed
 * list of actions.
 */
using UnityEngine.InputSystem;

/// <summary>
/// The game's input actions, in the shape the Input System generates: one Player map whose actions
/// the host binds and feeds.
/// </summary>
public class InputMaster
{
    /// <summary>
    /// Made once by the constructor and never replaced, so every reader of Player shares the same
    /// action objects.
    /// </summary>
    public PlayerActions Player { get; }

    public InputMaster()
    {
        Player = new PlayerActions();
    }

    public void Enable()
    {
        Player.Enable();
    }

    public void Disable()
    {
        Player.Disable();
    }

    public class PlayerActions
    {
        // Values: Look and Move are Vector2, WeaponSwitching is the scroll as a float.
        public InputAction Look { get; } = new InputAction("Look");
        public InputAction Move { get; } = new InputAction("Move");
        public InputAction WeaponSwitching { get; } = new InputAction("WeaponSwitching");

        // Buttons.
        public InputAction Fire { get; } = new InputAction("Fire");
        public InputAction Run { get; } = new InputAction("Run");
        public InputAction WeaponWheel { get; } = new InputAction("WeaponWheel");
        public InputAction FirstWeapon { get; } = new InputAction("FirstWeapon");
        public InputAction SecondWeapon { get; } = new InputAction("SecondWeapon");
        public InputAction ThreeWeapon { get; } = new InputAction("ThreeWeapon");
        public InputAction FourWeapon { get; } = new InputAction("FourWeapon");
        public InputAction FiveWeapon { get; } = new InputAction("FiveWeapon");
        public InputAction SixWeapon { get; } = new InputAction("SixWeapon");
        public InputAction Interaction { get; } = new InputAction("Interaction");

        /// <summary>
        /// A new array on each read, listing every action declared above; an action added to the
        /// class but not to this list would never be enabled.
        /// </summary>
        private InputAction[] All => new[]
        {
            Look, Move, WeaponSwitching, Fire, Run, WeaponWheel,
            FirstWeapon, SecondWeapon, ThreeWeapon, FourWeapon, FiveWeapon, SixWeapon, Interaction
        };

        public void Enable()
        {
            // Until this runs, reading an action's value gives its default, e.g. a zero Vector2
            // for Move.
            foreach (InputAction action in All) action.Enable();
        }

        public void Disable()
        {
            foreach (InputAction action in All) action.Disable();
        }
    }
}
