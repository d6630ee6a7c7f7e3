/*
 * Runs a crusher that is moved from outside and measures its own motion as the position change
 * between FixedUpdate calls. Each step starts by marking crash zones active when the motion points
 * through them. Next, units overlapping the crusher's area are gathered. Those that are also
 * inside an eligible crash zone are killed, and trigger colliders that are not inside a zone get
 * pushed along. Elevator carrying runs last and resets backupPosition. The kill checks therefore
 * see the same displacement the elevator uses, and that order must be kept.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Calretro.Game.Unit;
using Calretro.Game.Hit;
using Calretro.Game.State;

namespace Calretro.Game.Units.Enemys.Box
{
  public class BoxCrushStatic : Enemy, IElevator
  {
    #region Classes

    [System.Serializable]
    public class CrashZone
    {
      public Transform unit;

      public bool     usedBox2DCollider;    // używa WseBox2DCollidera - w przeciwnym razie użyta jest wielkość pułapki           
      public float    offetBox2DCollider;   // offet na wielkość Box2D

      public AreaCollision colliArea = default(AreaCollision);

      // Show effects Hits
      public TargetHit[] targetsHit;

      #region Propeties

      /// <summary>
      /// Cooldown in seconds between bursts of hit effects for a zone.
      /// </summary>
      public static readonly float TIME = 1f;

      #endregion Propeties

      public CrashZone()
      {
        usedBox2DCollider  = true;
        offetBox2DCollider = 0.25f;
        isActive           = false;
        timeHit            = 0f;
      }

      #region Gets/Sets

      public bool isActive { get; set; }

      /// <summary>
      /// Zone centre in world space, or zero when no transform is assigned.
      /// </summary>
      public Vector2 position
      {
        get
        {
          if (unit != null)
          {
            return (Vector2)unit.position + colliArea.offset;
          }
          return Vector2.zero;
        }
      }

      #endregion Gets/Sets

      #region Functions

      public float timeHit { get; set; }

      #endregion Functions

      /// <summary>
      /// Builds a segment from currentPosition along the motion direction, with length equal to the
      /// distance to the zone centre. The zone becomes active if that segment crosses any of the
      /// four rectangle edges. For a crusher at (0,0) and a zone at (3,0) of size 1×1, moving right
      /// gives the segment to (3,0), which crosses the left edge at x = 2.5. Moving left gives a
      /// segment to (-3,0), which crosses nothing.
      /// </summary>
      public void SetActive(Vector2 offsetPosition, Vector2 currentPosition)
      {
        if (unit != null)
        {
          // calkowite przesunięcie na i do celu
          Vector2 newPosition = (offsetPosition.normalized * (position - currentPosition).magnitude);
          // z powodu tego ze obiekty lali na swoej osi musze odjac polowe wielkosci - bo position  = to center
          Vector2 v0 = position - (colliArea.size * 0.5f);
          Vector2 v1 = position + (colliArea.size * 0.5f);
        
          Vector2 vLine0 = v1 - new Vector2(0, colliArea.size.y);
          Vector2 vLine1 = v0 + new Vector2(0, colliArea.size.y);

          // v0 is bottom-left and v1 top-right. vLine0 is bottom-right and vLine1 top-left. The
          // four tests cover the bottom, top, left and right edges.
          if (Utils.AreLineSegmentsCrossing(v0, vLine0, currentPosition, currentPosition + newPosition)) { isActive = true; return; }
          if (Utils.AreLineSegmentsCrossing(vLine1, v1, currentPosition, currentPosition + newPosition)) { isActive = true; return; }
          if (Utils.AreLineSegmentsCrossing(v0, vLine1, currentPosition, currentPosition + newPosition)) { isActive = true; return; }
          if (Utils.AreLineSegmentsCrossing(v1, vLine0, currentPosition, currentPosition + newPosition)) { isActive = true; return; }

          isActive = false;
        }
      }


      /// <summary>
      /// Throttled. A call that comes before timeHit only pushes the deadline back. While a zone
      /// keeps being touched every frame, effects show once and can repeat only after TIME seconds
      /// without calls.
      /// </summary>
      public void ShowAllHit()
      {
        if (timeHit > Time.time)
        {
          timeHit = Time.time + TIME;
          return;
        }

        timeHit = Time.time + TIME;

        // testy przypadki gdy obiekty się zaczyna nakladac na siebie i jest crush check
        foreach (TargetHit hit in targetsHit)
        {
          if (PoolManager.Instance != null)
          {
            PoolManager.Instance.StartCoroutine(ShowTargetHit(hit));
          }
        }
      }

      /// <summary>
      /// Pulls one effect at the zone centre plus its offset and returns it to the pool after
      /// showTime seconds.
      /// </summary>
      protected IEnumerator ShowTargetHit(TargetHit hit)
      {
        if (hit.unit == null)
        {
          yield break;
        }
        GameObject hitObject = PoolManager.Instance.Pull(hit.unit, position + hit.position, Quaternion.identity);
        yield return new WaitForSeconds(hit.showTime);
        if (hitObject != null)
        {
          PoolManager.Instance.Push(hitObject);
        }
      }
    }

    /// <summary>
    /// Pairs a found unit with the collider through which it was detected, so FixedUpdate can check
    /// isTrigger.
    /// </summary>
    protected class CatchUnit
    {
      public UnitBase unit;
      public Collider2D collider;

      public CatchUnit(UnitBase ub, Collider2D coll)
      {
        unit = ub;
        collider = coll;
      }
    }

    [System.Serializable]
    public struct AreaCollision
    {
      public Vector2 offset;
      public Vector2 size;
    }

    [System.Serializable]
    public struct TargetHit
    {
      public GameObject unit;
      public Vector2 position;
      public float showTime;
    }

    #endregion Classes

    #region Propeties

    [Tooltip("prefab for destroing box")]
    public GameObject destroyPrefab;

    [Tooltip("we show destroy prefab which seconds")]
    public float destroyPrefabTime;

    [Tooltip("is direction for destroing prefab - direciton of bullet hit")]
    public bool exploHitDirection;

    public bool   isElevator;

    [Tooltip("kierunek prędkości używany jest przy zgniataniu")]
    public bool   useSpeedDirToCursh;

    public AreaCollision colliArea    = default(AreaCollision);

    // Test multi zones
    public CrashZone[]  secondCrashTarget;
    // end test multi zones

    protected HitMessage hitMsg;
    protected States state;
    protected Vector2 backupPosition;
    protected Vector2 currentSpeed;
    private LinkedList<CatchUnit> _catchUnit = new LinkedList<CatchUnit>();
    protected LinkedList<UnitBase>  liftUnits = new LinkedList<UnitBase>();

    #endregion Propeties

    #region Gets/Sets 

    /// <summary>
    /// Runs a physics overlap query on every access and refills the single shared _catchUnit list.
    /// A returned list is therefore overwritten by the next access. As a side effect, colliders
    /// that belong to a zone transform trigger that zone's hit effects. The crusher itself is
    /// excluded.
    /// </summary>
    protected LinkedList<CatchUnit> catchUnit
    {
      get
      {
        Vector2 pos = (Vector2) tform.position + colliArea.offset;
        Vector2 offset = colliArea.size * 0.5f;
        Vector2 a = pos - offset;
        Vector2 b = pos + offset;

        Collider2D[] coll = Physics2D.OverlapAreaAll(a, b);
        UnitBase ub = null;
        CrashZone zone = null;
        _catchUnit.Clear();

        foreach (Collider2D c in coll)
        {
          if (IsTarget(c, out zone))
          {
            zone.ShowAllHit();
          }

          ub = c.GetComponent<UnitBase>();
          if (ub != null && ub != this) 
          { 
			      _catchUnit.AddLast(new CatchUnit(ub, c));
		      }
        }

        return _catchUnit;
      }
    }

    public Vector2 elevatorVelocity { get; private set; }

    #endregion Gets/Sets

    #region Functions

    /// <summary>
    /// Keeps the latest hit message in hitMsg before the base handling.
    /// </summary>
    public override void OnHit(HitMessage hitMsg)
    {
      this.hitMsg = hitMsg;
      base.OnHit(hitMsg);
    }

    /// <summary>
    /// Besides drawing, this resizes zones from their BoxCollider2D the same way OnEnable does, so
    /// the editor view matches runtime.
    /// </summary>
    public void OnDrawGizmos()
    {
      Vector2 position = (Vector2) transform.position + colliArea.offset;

      Gizmos.color = Color.red;
      Gizmos.DrawWireCube(position, colliArea.size);
      if (secondCrashTarget == null)
      {
        return;
      }

      foreach (CrashZone c in secondCrashTarget)
      {
        if (c.unit == null)
        {
          continue;
        }
        if (c.usedBox2DCollider)
        {
          BoxCollider2D boxCollider = c.unit.GetComponent<BoxCollider2D>();
          if (boxCollider != null)
          {
            c.colliArea.offset  = boxCollider.offset;
            c.colliArea.size    = new Vector2(boxCollider.size.x + c.offetBox2DCollider, boxCollider.size.y + c.offetBox2DCollider);
          }
        }

        Vector2 targetPosition = (Vector2)c.unit.position + c.colliArea.offset;
		    // Show Gizmos
        Gizmos.color = Color.blue;
        Gizmos.DrawWireCube(targetPosition, c.colliArea.size);

        Gizmos.color = Color.red;
        Gizmos.DrawLine(position, targetPosition);
      }
    }

    /// <summary>
    /// Resetting backupPosition makes the first measured displacement zero. Zone areas are taken
    /// from the BoxCollider2D, grown by offetBox2DCollider on both axes. For example, a 1×2
    /// collider with 0.25 becomes 1.25×2.25.
    /// </summary>
    public override void OnEnable()
    {
      base.OnEnable();
      backupPosition = tform.position;

      BoxCollider2D boxCollider = null;
      foreach (CrashZone c in secondCrashTarget)
      {
        if (c.unit != null && c.usedBox2DCollider)
        {
          boxCollider = c.unit.GetComponent<BoxCollider2D>();
          if (boxCollider != null)
          {
            c.colliArea.offset  = boxCollider.offset;
            c.colliArea.size    = new Vector2(boxCollider.size.x + c.offetBox2DCollider, boxCollider.size.y + c.offetBox2DCollider);
          }
        }
      }
    }

    /// <summary>
    /// Only records units when isElevator is set, with no duplicates. ElevatorUpdate clears the
    /// list every step, so units must be registered again each step to be carried.
    /// </summary>
    public virtual void OnStepUnit(UnitBase ub)
    {
      if (isElevator)
      if (liftUnits.Find(ub) == null)
      {
        liftUnits.AddLast(ub);
      }
    }

    public virtual void OnUnstepUnit(UnitBase ub)
    {
    }

    public void FixedUpdate()
    {
      CrashZonesNewPositon();
      LinkedList<CatchUnit> catchUnit = this.catchUnit;
      foreach (CatchUnit catchU in catchUnit)
      {
        if (IsUnitCrashZone(catchU.unit))
        {
          catchU.unit.OnInstancKill(new HitMessage().SetHit(HitType.Crush).SetSpeed(catchU.unit.Direction));
        }
        else
        {
          if (catchU.collider.isTrigger)
          {
            // Trigger-collider units that are not inside a zone are not killed. Instead they are
            // given the crusher's displacement since the last step as extra velocity.
            catchU.unit.additionalVelocity = UnitBase.ConvertTransformToVelosity((Vector2) tform.position - backupPosition);
          }
        }
      }

      ElevatorUpdate();
    }

    /// <summary>
    /// Carries registered units by the crusher's displacement, with any upward part removed. For
    /// example, (0,2)→(0.1,1.9) gives (0.1,-0.1), and (0,2)→(0,2.1) gives (0,0). A unit moves only
    /// if its lastHitLeft or lastHitRight is this object. When body is null, elevatorVelocity keeps
    /// its previous value.
    /// </summary>
    protected virtual void ElevatorUpdate()
    {
      if (body != null)
      {
        if (isElevator)
        {
          elevatorVelocity = (Vector2) tform.position - backupPosition;
          if (elevatorVelocity.y > 0)
          {
            elevatorVelocity = new Vector2(elevatorVelocity.x, 0);
          }
        }
        else
        {
          elevatorVelocity = Vector2.zero;
        }
      }

      GameObject gStatic = gameObject;
      foreach (UnitBase ub in liftUnits)
      {
        if (ub.lastHitLeft == gStatic || ub.lastHitRight == gStatic)
        {
          ub.transform.Translate(elevatorVelocity);
        }
      }

      liftUnits.Clear();

      // Must stay last: every earlier step in FixedUpdate measures motion against this stored
      // position.
      backupPosition = tform.position;
    }

    protected void CrashZonesNewPositon()
    {
      // With useSpeedDirToCursh off, zones keep whatever isActive they have, but IsUnitCrashZone
      // ignores it.
      currentSpeed = (Vector2) tform.position - backupPosition;
      if (useSpeedDirToCursh)
      {
        foreach (CrashZone zone in secondCrashTarget)
        {
          zone.SetActive(currentSpeed, (Vector2) tform.position + colliArea.offset);
        }
      }
    }

    /// <summary>
    /// Returns at the first zone containing ub. It answers false when ub is another BoxCrushStatic
    /// or a Box flagged isElevator, so those are never crushed.
    /// </summary>
    protected bool IsUnitCrashZone(UnitBase ub)
    {
      foreach (CrashZone zone in secondCrashTarget)
      {
        if (zone.unit != null)
        {
          if (!useSpeedDirToCursh || zone.isActive)
          {
            Vector2 v = zone.colliArea.size * 0.5f;
            Vector2 a = zone.position - v;
            Vector2 b = zone.position + v;

            Collider2D[] hits = Physics2D.OverlapAreaAll(a, b);
            UnitBase tmpUb = null;
            foreach (Collider2D h in hits)
            {
              tmpUb = h.GetComponent<UnitBase>();
              if (tmpUb == ub)
              {
                return !(tmpUb is BoxCrushStatic) && (!(tmpUb is Box) || !((Box)tmpUb).isElevator);
              }
            }
          }
        }
      }

      return false;
    }

    /// <summary>
    /// Matches by transform identity, so only the zone's own object counts, not its children.
    /// </summary>
    protected bool IsTarget(Collider2D c, out CrashZone zone)
    {
      foreach (CrashZone z in secondCrashTarget)
      {
        if ((z.unit != null) && (z.unit == c.transform))
        {
          zone = z;
          return true;
        }
      }

      zone = null;
      return false;
    }

    #endregion Functions
  }
}
