/*
 * Checks PoolManager's round trip: a copy of an inactive prefab is pulled, pushed back (which
 * deactivates it), then pulled again as the same object. On the second pull it is active at the
 * new position and has gone through OnEnable a second time.
 */
using Calretro.Game;
using UnityEngine;
using Xunit;

namespace Calretro.Tests
{
    /// <summary>
    /// hits is cleared on each enable, so a value left over from before the push shows whether the
    /// pooled object was re-enabled.
    /// </summary>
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
            // Two enables: one on the first pull and one on the second.
            Assert.Equal(2, again.GetComponent<Resettable>().enables);
            // The pooled copy is in use again, so a further pull gives a different object.
            Assert.NotSame(again, PoolManager.Instance.Pull(prefab, Vector3.zero, Quaternion.identity));
            // A null prefab gives null rather than an object.
            Assert.Null(PoolManager.Instance.Pull((GameObject)null, Vector3.zero, Quaternion.identity));
        }
    }
}
