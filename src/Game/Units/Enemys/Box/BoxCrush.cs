/*
 * Drives a falling crusher box as a chain of state coroutines. StFall moves the box down each
 * frame and uses CheckGround to see what lies below. Units in its path are killed and it keeps
 * falling. Ground, belts and no-crush boxes stop it. After it stops, StShakeGround bounces the
 * body, then hands over to StGround or StIdle. StIdle watches the object the box rests on and
 * switches to StReportFall once that object is gone or has moved. The flags firstStoped and
 * firstNotShake, set in Awake, decide whether the box may rest on units-layer objects and whether
 * the first landing shakes.
 */
using UnityEngine;
using Calretro.Game.State;
using System.Collections;
using System.Collections.Generic;
using Calretro.Game.Unit;
using Calretro.Game.Hit;

namespace Calretro.Game.Units.Enemys.Box
{
  /// <summary>
  /// Klasa która spada w dół i czeka na colizje z ziemią aby wykonac zadane zadanie
  /// </summary>
  public class BoxCrush : Box
  {
    #region Propeties

    [Tooltip(" BOXCRUSH - objekt po uderzeniu w ziemie")]
    public GameObject   showGroundHit;

    [Tooltip(" BOXCRUSH - maksymalna szybkosc spadania")]
	  public float fallSpeedMax = 7f;

    [Tooltip(" BOXCRUSH - czas jego wyswietlenia zanim wroci do poolisty")]
	  public float showGroundHitTime = 5f;

    public Vector2 showGroundHitPosition = Vector2.zero;

    [Tooltip(" Nie ma pierwszego trzesienia przy zetknieciu z ground czy innym boxem ")]
    public bool isFirstNoShake = true;

    [Tooltip(" BOXCRUSH - jezeli ON - to niszczy po aktywowaniu objektu - przydatne do razu spadajacych")]
    public bool   crushOnInitFall;

    private bool  firstStoped;
    private bool  firstNotShake;

    #endregion Propeties

    public override void Awake ()
    {
      base.Awake();

      // With crushOnInitFall on, the box starts in crushing mode. StFall then kills units-layer
      // objects instead of resting on them. CheckGround also returns non-ground hits without
      // snapping the box onto them.
      firstStoped     = crushOnInitFall;
      // When true, StShakeGround skips the bounce. StIdle clears it, so only landings before the
      // first rest are silent.
      firstNotShake   = isFirstNoShake;
    }

    /// <summary>
    /// Casts five downward rays from the bottom edge of the shrunken collider, spaced a quarter of
    /// the width apart. For example, a width of 1 gives x offsets of -0.5, -0.25, 0, 0.25 and 0.5
    /// from the collider centre. Each ray is 0.1 + |speed.y| long, so it reaches as far as this
    /// frame's fall. The first hit that is not a unit is returned. An enemy or player hit is only
    /// remembered and is returned when nothing else is found.
    /// </summary>
    protected override GameObject CheckGround (Vector2 speed, bool isTranslate = true)
    {
      // Without a collider nothing counts as ground, so callers keep moving the box.
      if (myCollider == null) return null;

	    Vector2 size      = myCollider.size;
      Vector2 offset    = myCollider.offset;

      float width = size.x * SHRINK_SIZE_X;
      Vector2 pos = transform.position;
      Vector2 space = new Vector2(width / 4f, 0);
      Vector2 position = pos + offset + new Vector2(-(width * 0.5f), -(size.y * 0.5f));

      int numberHits;
      GameObject resultGround = null;
      RaycastHit2D raycastHit;
	    Transform tr;
      int ly;

      for (int i = 0; i < 5; ++i)
      {
        // hits is a reused buffer, and only the first numberHits entries belong to this cast.
        numberHits = Physics2D.RaycastNonAlloc (position, Vector3.down, hits, 0.1f + Mathf.Abs(speed.y), layersGround);
        for (int n = 0; n < numberHits; ++n)
        {
          raycastHit = hits[n];
          if (raycastHit.collider != myCollider)
          {
            tr = raycastHit.transform;
            ly = tr.gameObject.layer;
            if (ly == LayersManager.LAYER_INDEX_ENEMY || ly == LayersManager.LAYER_INDEX_PLAYER)
            {
              resultGround = tr.gameObject;
              // Scanning continues, so ground or a box under a unit takes precedence over the unit
              // itself.
              continue;
            }
            else
            {
              // In crushing mode, a non-ground hit that is not a no-crush box is returned at once,
              // without the snap below.
              if (firstStoped && ly != LayersManager.LAYER_INDEX_GROUND && ly != LayersManager.LAYER_INDEX_GROUND_NO_EDGE)
              {
                Box b = tr.GetComponent<Box>();
                if (b == null || !b.isNoCrush) { return tr.gameObject; }
              }
            }

		        if (usedGravity && isTranslate)
		        {
              // Moves the box by the gap between ray origin and hit point, so it lands exactly on
              // the surface instead of sinking by this frame's speed.
              tform.Translate(raycastHit.point - position);
		        }

            return tr.gameObject;
          }
        }

        position += space;
      }

      return resultGround;
    }

    #region Extra

    /// <summary>
    /// Spawns the landing effect from the pool at the box position plus showGroundHitPosition, then
    /// returns it to the pool after showGroundHitTime seconds.
    /// </summary>
    protected IEnumerator ShowGroundHit()
    {
      GameObject currentDie = PoolManager.Instance.Pull(showGroundHit, (Vector2) tform.position + showGroundHitPosition, Quaternion.identity);
      yield return new WaitForSeconds(showGroundHitTime);
      if (currentDie != null)
      {
        PoolManager.Instance.Push(currentDie);
      }
    }
    #endregion Extra

    #region Stats

    /// <summary>
    /// Resting state. It ends only when the supporting object is missing, inactive, or has moved
    /// STAN_CONST_MAGNITUDE or more from the position stored in stand.
    /// </summary>
    protected override IEnumerator<bool> StIdle()
    {
      float time = Time.time + 2f;

      if (fxStand != null)
      {
        fxStand.SetActive(true);
      }

      // Later landings will run the shake in StShakeGround.
      firstNotShake = false;
      while (true)
      {
        if (stand == null || stand.Target == null || !stand.Target.activeSelf ||
          (stand.Position - (Vector2) stand.Target.transform.position).magnitude >= STAN_CONST_MAGNITUDE)
        {
          stand = null;
          state.SetState(StReportFall);
          break;
        }

        if (Time.time > time)
        {
          // After two seconds of resting, the box switches to crushing mode. Its next fall then
          // kills units-layer objects instead of standing on them.
          firstStoped = true;
        }

        yield return true;
      }
    }

    /// <summary>
    /// Each frame takes the displacement from currentSpeed using an angle that grows by ANGLE_CONST
    /// per second and is limited by fallSpeedMax. It then checks what is below and either stops or
    /// keeps falling.
    /// </summary>
    protected override IEnumerator<bool> StFall()
    {
      float angle = 0f;
      Vector3 speed = Vector3.zero;
      GameObject target = null;
      if (fxStand != null)
      {
        fxStand.SetActive(false);
      }

      while (true)
      {
        speed = currentSpeed(angle, fallSpeedMax);
        target = CheckGround(speed, true);

        if (target != null)
        {
          if (target.tag == Tags.TAG_BELT)
			    {
				    state.SetState(StBelt);
				    break;
			    }
          else
          if (target.layer == LayersManager.LAYER_INDEX_GROUND)
          {
            SendMsgStepBox(target);
            // StShakeGround reads this marker to pick StGround rather than StIdle.
            state.SetMarkerBool("is ground", true); // kiedy zatrzymal sie na  ziemi
            state.SetState(StShakeGround);
            break;
          }
          else
          if (target.layer == LayersManager.LAYER_INDEX_ENEMY || target.layer == LayersManager.LAYER_INDEX_PLAYER)
          {
            UnitBase uB = target.GetComponent<UnitBase>();
            if (uB != null)
            {
              // Killing an enemy or player does not stop the fall. The box still translates at the
              // end of the loop.
              uB.OnInstancKill(new HitMessage().SetHit(HitType.Crush).SetSpeed(uB.Direction));
            }
          }
          else
          {
            Box b = target.GetComponent<Box>();
            if (b != null && b.isNoCrush)
            {
              b.OnStepBox(this);
              state.SetState(StShakeGround);
              // Stores the target and its current position, which StIdle compares against to
              // detect that the support has moved.
              stand = new Stand(target, target.transform.position);
              break;
            } 
            else
            if (!firstStoped && target.layer == LayersManager.LAYER_INDEX_UNITS)
            {
              if (b != null) { b.OnStepBox(this); }
              // wskakuje na niego
			        state.SetState(StIdle);
              stand = new Stand(target, target.transform.position);
              break;
            }
            else
            {
              UnitBase uB = target.GetComponent<UnitBase>();
              if (uB != null)
              {
                // Any other object with a UnitBase is crushed, and the fall continues.
                target.GetComponent<UnitBase>().OnInstancKill(new HitMessage().SetHit(HitType.Crush).SetSpeed(uB.Direction));
              }
            }
          }
        }

        // Only reached when no branch broke out, so a box that just landed is not moved past the
        // snap done in CheckGround.
        tform.Translate(speed);
        angle += ANGLE_CONST * Time.deltaTime;
        yield return true;
      }
    }

    /// <summary>
    /// Jitters the body SHAKE_COUNT_REPEAT times, once every SHAKE_ONE_VIBRATION seconds. It then
    /// resets the body pose and starts falling. The do-while waits at least one frame before each
    /// jitter.
    /// </summary>
    protected virtual IEnumerator<bool> StReportCrush()
    {
      float wait = SHAKE_ONE_VIBRATION;
      for (int i = 0; i < SHAKE_COUNT_REPEAT; ++i)
      {
        do
        {
          wait -= Time.deltaTime;
          yield return true;
        }
        while (wait > 0f);

        shakeBody.localPosition    = new Vector2(Utils.RandomRange(-SHAKE_POSITION_CHANGE, SHAKE_POSITION_CHANGE), Utils.RandomRange(-SHAKE_POSITION_CHANGE, SHAKE_POSITION_CHANGE));
        shakeBody.rotation         = Quaternion.Euler(0f, 0f, Utils.RandomRange(-SHAKE_ROTATION_ANGLE, SHAKE_ROTATION_ANGLE));

        wait = SHAKE_ONE_VIBRATION;
        yield return true;
      }

      shakeBody.localPosition    = Vector3.zero;
      shakeBody.rotation         = Quaternion.identity;
      state.SetState(StFall);
    }

    /// <summary>
    /// The bounce steps i from 0 to 420 in steps of 15, giving 29 frames. The height is 0.3·|sin
    /// i|·max, and max shrinks by 2% each frame. At i = 90 (the seventh frame), max ≈ 0.886, so the
    /// offset is ≈ 0.266.
    /// </summary>
    protected virtual IEnumerator<bool> StShakeGround()
    {
      if (!firstNotShake)
      {
        // Started on the PoolManager instance, so the effect coroutine's lifetime follows that
        // object rather than this box.
        PoolManager.Instance.StartCoroutine(ShowGroundHit());

        float max = 1;
        for (float i = 0; i < 360f * 1.2f; i += 15f)
        {
          shakeBody.localPosition = new Vector2(0, max * Mathf.Abs(Mathf.Sin(Mathf.Deg2Rad * i)) * 0.3f);
          max *= 0.98f;

          yield return true;
        }
      }

      shakeBody.localPosition = Vector3.zero;

      // This is the marker set when the box landed on ground in StFall. Landing on a box or unit
      // leads to StIdle instead.
      if (state.GetMarkerBoolAndClean("is ground"))
      {
        state.SetState(StGround);
      }
      else
      {
        state.SetState(StIdle);
      }

      yield break;
    }

    /// <summary>
    /// Movement here comes from elsewhere. The displacement since the last frame is passed as the
    /// speed, so the ray length follows the actual motion. Any non-ground object with a UnitBase
    /// that the box runs into is crushed.
    /// </summary>
    protected override IEnumerator<bool> StNoGravity()
    {
      Vector3 lastPosition = tform.position;
      GameObject target;
      while (true)
      {
        target = CheckGround(tform.position - lastPosition);
        if (target != null)
        {
          if (target.layer != LayersManager.LAYER_INDEX_GROUND && target.layer != LayersManager.LAYER_INDEX_GROUND_NO_EDGE)
          {
            UnitBase uB = target.GetComponent<UnitBase>();
            if (uB != null)
            {
              uB.OnInstancKill(new HitMessage().SetHit(HitType.Crush).SetSpeed(uB.Direction));
            }
          }
        }
        lastPosition = tform.position;
        yield return true;
      }
    }

    #endregion Stats
  }
}
