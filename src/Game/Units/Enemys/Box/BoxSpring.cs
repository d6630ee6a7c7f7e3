/*
 * Launches whatever stands on a spring box. OnStepUnit and OnUnstepUnit maintain the list of units
 * on top and lock their own jumps. A separate state machine updated after the base Update moves
 * from idle to waiting once someone is on the box. After jumpTime seconds it sets every listed
 * unit's jumpVelocity to springSpeed. Animation, sound and the spawned effect are guarded by
 * isAnimation so they do not overlap.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

using Calretro.Game.State;
using Calretro.Game.Unit;
using Calretro.Game.Sound;


namespace Calretro.Game.Units.Enemys.Box
{
  public class BoxSpring : Box
  {
    #region Propeties

    [Tooltip("moc i kierunek wybicia")]
    public Vector2  springSpeed   = Vector2.up;

    [Tooltip("czas po ktorym wybija guya")]
    public float    jumpTime;

    [Tooltip("czas oczekiwania na odegranie animacji")]
    public float    waitForAnim   = 0.2f;

    [Tooltip("objekt po wybiciu ktory ma pokazac")]
    public GameObject showUnit;

    public float showUnitTime = 2f;

    private Animation anim;
    private SoundVolume soundVoluem;

    private States springStates;

    private List<UnitBase> springUnits = new List<UnitBase>();
    #endregion Propeties

    #region Gets/Sets

    public bool isAnimation { get; protected set; }

    #endregion Gets/Sets

    #region Functions

    public override void OnDrawGizmos()
    {
      base.OnDrawGizmos();
      Gizmos.color = Color.red;
      Gizmos.DrawRay(transform.position, springSpeed);
    }

    /// <summary>
    /// Adds each unit once and locks its own jump while it stands here.
    /// </summary>
    public override void OnStepUnit(UnitBase ub)
    {
      base.OnStepUnit(ub);
      lock (springUnits)
      {
        if (!springUnits.Exists(x => x == ub))
        {
          springUnits.Add(ub);
          ub.isLockJump = true;
        }
      }
    }

    public override void OnUnstepUnit(UnitBase ub)
    {
      lock (springUnits)
      {
        springUnits.Remove(ub);
      }
    }

    public override void Start()
    {
      base.Start();
      isAnimation = false;
      anim = GetComponent<Animation>();
      soundVoluem = GetComponent<SoundVolume>();
      // Kept separate from the base state machine so spring timing runs alongside the box's own
      // behaviour.
      springStates = new States(StSpringIdle, true);
    }

    public override void Update()
    {
      base.Update();
      if (springStates)
      {
        springStates.Update();
      }
    }

    #endregion Functions

    #region Extra

    private IEnumerator ShowUnit()
    {
      if (showUnit == null)
      {
        yield break;
      }

      GameObject unit = PoolManager.Instance.Pull(showUnit, tform.position, Quaternion.identity);
      yield return new WaitForSeconds(showUnitTime);
      if (unit != null)
      {
        PoolManager.Instance.Push(unit);
      }
    }
    #endregion Extra

    #region Stats

    private void ActionAnim()
    {
      if (!isAnimation)
      {
        StartCoroutine(EvtAnim());
      }
    }

    protected IEnumerator<bool> StSpringIdle()
    {
      while (true)
      {
        lock (springUnits)
        {
          if (springUnits.Count > 0)
          {
            springStates.SetState(StSpringSomeone);
            break;
          }
        }

        yield return true;
      }
    }

    /// <summary>
    /// Fires jumpTime seconds after entering, as long as someone is still on top. If the box stays
    /// empty for more than 0.25 seconds it returns to idle, and any unit arriving resets that grace
    /// period. For example, with jumpTime = 1, a unit that hops off and back within 0.2 seconds
    /// still gets launched at 1 second.
    /// </summary>
    protected IEnumerator<bool> StSpringSomeone()
    {
      ActionAnim();
      float time = 0.25f;
      float timeUsed = jumpTime + Time.time;

      while (true)
      {
        if (springUnits.Count < 1)
        {
          time -= Time.deltaTime;
          if (time < 0)
          {
            springStates.SetState(StSpringIdle);
            break;
          }
        }
        else { time = 0.25f; }

        if (Time.time > timeUsed)
        {
          springStates.SetState(StSpringUsed);
          break;
        }

        yield return true;
      }
    }

    /// <summary>
    /// Launches all current units, then returns to idle. Idle re-enters the waiting state on the
    /// next check if units are still listed, which restarts the jumpTime timer.
    /// </summary>
    protected IEnumerator<bool> StSpringUsed()
    {
      ActionAnim();
      lock (springUnits)
      {
        foreach (UnitBase u in springUnits)
        {
          u.jumpVelocity = springSpeed;
        }
      }
      springStates.SetState(StSpringIdle);

      yield return true;
    }

    /// <summary>
    /// isAnimation stays true for waitForAnim seconds. The second ActionAnim call in StSpringUsed
    /// is skipped if it falls inside that window.
    /// </summary>
    protected IEnumerator EvtAnim()
    {
      isAnimation = true;
      anim.Play();
      soundVoluem.PlaySound();
      StartCoroutine(ShowUnit());
      yield return new WaitForSeconds(waitForAnim);
      isAnimation = false;
    }

    #endregion Stats
  }
}
