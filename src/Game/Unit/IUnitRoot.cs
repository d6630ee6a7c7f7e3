using UnityEngine;

namespace Calretro.Game.Unit
{
    /// <summary>
    /// Read-only view of a unit's state. Direction is the only member that can be set through it.
    /// </summary>
    public interface IUnitRoot
    {
        bool IsActive { get; }
        Vector3 Direction { get; set; }
        bool isJumped { get; }
        bool isShoots { get; }
        bool IsMoved { get; }
        bool IsGrounded { get; }
        GameObject gObject { get; }
    }

    /// <summary>
    /// A platform that carries the units standing on it.
    /// </summary>
    public interface IElevator
    {
        void OnStepUnit(UnitBase unit);
        void OnUnstepUnit(UnitBase unit);
    }
}
