/*
 * Animation states an enemy can be in.
 */
namespace Calretro.Game.Units.Enemys
{
    public enum EnemyAnimStates { idle, run, walk, fall, attack, waitLittle, jump }
}
