using Calretro.Game;
using Calretro.Game.Hit;
using UnityEngine;
using Xunit;

namespace Calretro.Tests
{
    public class Resettable : MonoBehaviour
    {
        public int enables;
        public int hits;
        public void OnEnable() { enables++; hits = 0; }
    }

    public class CoreTests
    {
        [Fact]
        public void ThePoolGivesBackAPushedObjectActiveAndReset()
        {
            World.Fresh();
            GameObject prefab = null;
            Engine.Build(() =>
            {
                new GameObject("PoolManager").AddComponent<PoolManager>();
                prefab = new GameObject("shell");
                prefab.AddComponent<Resettable>();
                prefab.SetActive(false);
            });
            var first = PoolManager.Instance.Pull(prefab, new Vector3(1, 2, 0), Quaternion.identity);
            first.GetComponent<Resettable>().hits = 3;
            PoolManager.Instance.Push(first);
            Assert.False(first.activeSelf);

            var again = PoolManager.Instance.Pull(prefab, new Vector3(5, 0, 0), Quaternion.identity);
            Assert.Same(first, again);
            Assert.True(again.activeInHierarchy);
            Assert.Equal(new Vector3(5, 0, 0), again.transform.position);
            Assert.Equal(0, again.GetComponent<Resettable>().hits);
            Assert.Equal(2, again.GetComponent<Resettable>().enables);
            Assert.NotSame(again, PoolManager.Instance.Pull(prefab, Vector3.zero, Quaternion.identity));
            Assert.Null(PoolManager.Instance.Pull((GameObject)null, Vector3.zero, Quaternion.identity));
        }

        [Fact]
        public void TheIntRangeIncludesItsMaximum()
        {
            var seen = new bool[3];
            for (int i = 0; i < 300; i++) seen[Utils.RandomRange(0, 2)] = true;
            Assert.All(seen, Assert.True);
        }

        [Fact]
        public void AHitMessageChainsItsSetters()
        {
            var sender = new GameObject("guy");
            var msg = new HitMessage().SetHit(HitType.Crush).SetSpeed(new Vector3(-2, 1, 0)).SetPower(7).SetParentSender(sender);
            Assert.Equal(HitType.Crush, msg.Hit);
            Assert.Equal(new Vector2(-2, 1), msg.Speed);
            Assert.Equal(7, msg.Power);
            Assert.Same(sender, msg.ParentSender);
        }
    }
}
