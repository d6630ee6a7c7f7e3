// The bosses' scenes, each fight as its level holds it, with a floor gun near the start:
// `dotnet run --project example -- level_boss_l2` (level_boss_l4, level_boss_l7).
using Calretro.Game.Units.Player.Guns;
using UnityEngine;

namespace Calretro.Example
{
    public static partial class Scenes
    {
        static void RegisterBosses()
        {
            Engine.RegisterScene("level_boss_l2", LevelBossL2);
        }

        // The drill tank waits in the arena's right wall; walking right past the gate starts it.
        static void LevelBossL2()
        {
            Arena();
            FloorGun(GunsList.uzi, new Vector2(2, 0.15f));
            L2Boss(40);
            LevelCamera();
        }
    }
}
