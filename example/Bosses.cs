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
            Engine.RegisterScene("level_boss_l4", LevelBossL4);
            Engine.RegisterScene("level_boss_l7", LevelBossL7);
        }

        // The drill tank waits in the arena's right wall; walking right past the gate starts it.
        static void LevelBossL2()
        {
            Arena();
            FloorGun(GunsList.uzi, new Vector2(2, 0.15f));
            L2Boss(40);
            LevelCamera();
        }

        // The player starts on a high ledge by the boss's pit with a minigun: from there he sees it shoot and charge from
        // wall to wall, and drops in behind it.
        static void LevelBossL4()
        {
            var guy = Arena();
            Block("ledge", new Vector2(-3.75f, 3), new Vector2(12.5f, 6));
            guy.transform.position = new Vector2(-2, 6.6f);
            FloorGun(GunsList.GB_mini, new Vector2(1, 6.15f));
            L4Boss(new Vector2(12, 1.1f));
            LevelCamera();
        }

        // The machine hangs over the arena and its generator stands between it and the player; on each side three steps
        // lead up to the height of its turrets and exhaust, the top one wide to the wall.
        static void LevelBossL7()
        {
            Arena();
            FloorGun(GunsList.uzi, new Vector2(2, 0.15f));
            foreach (var side in new[] { -1, 1 })
                for (int i = 1; i <= 3; i++)
                    Block("stair" + i, new Vector2(15 + side * (i < 3 ? 16 + 2 * i : 24), 0.75f * i), new Vector2(i < 3 ? 2 : 6, 1.5f * i));
            L7Boss(15);
            LevelCamera();
        }
    }
}
