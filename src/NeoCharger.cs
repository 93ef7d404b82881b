/*
 * Keeps a charge level between 0 and 1 and shows it by sliding a mask sprite along x over a fill
 * bar. Charge changes only while the Fill object is active; Activate and ShowFillBar turn it on,
 * and Deactivate and HideFillBar freeze the level. Reaching full plays particles and, under
 * CallbackAndDischarge, empties the meter, starts the icon animation and invokes a callback. Any
 * non-zero level below full can invoke a partial callback instead. NeighborMatches charges the
 * pieces set to ByAdjacentMatches.
 */
using UnityEngine;
using UnityEngine.Events;

public class NeoCharger : MonoBehaviour
{
    /// <summary>
    /// Charge added per unit; at 0.1, ten units fill the meter.
    /// </summary>
    public float ChargeUnit = 0.1f;
    public GameObject Icon;
    public GameObject Background;
    public GameObject Fill;
    public GameObject Mask;
    public GameObject OnChargedParticles;
    public GameObject OnFiredParticles;
    public CallbackInvoker callbackInvoker;
    public CallbackInvoker partialCallbackInvoker;

    public enum OnChargeAction { CallbackAndDischarge, None }
    public enum OnPartialChargeAction { Callback, None}

    public enum ChargeMethod { ByAdjacentMatches, None, AutomaticWithEachMove}

    public ChargeMethod chargeMethod;
    public OnChargeAction ChargeAction = OnChargeAction.None;
    public OnPartialChargeAction PartialChargeAction = OnPartialChargeAction.None;

    private float _charge;
    /// <summary>
    /// Boost target kept just under the 0.999 full threshold, so a boost never triggers the
    /// full-charge action.
    /// </summary>
    private readonly float ALMOST_CHARGED = 0.95f;

    /// <summary>
    /// Mask x at empty and full charge; a charge of 0.5 puts the mask at -0.9 + 0.9 * 0.5 = -0.45.
    /// </summary>
    const float MaskX0 = -0.9f; //0% charge
    const float MaskX1 = 0f; //100% charge;
    const float MaskXDiff = MaskX1 - MaskX0;

    public void Charge(int units)
    {
        float newCharge = _charge + units * ChargeUnit;
        SetCharge(newCharge);
        
    }

    public void ChargeWithDelta(float delta)
    {
        float newCharge = _charge + delta;
        SetCharge(newCharge);
    }

    /// <summary>
    /// Does nothing while inactive; otherwise it clamps the value to [0, 1], so negative deltas can
    /// lower the charge but never below zero.
    /// </summary>
    public void SetCharge(float value)
    {
        if (!IsActivated())
        {
            return;
        }

        _charge = Mathf.Clamp01(value);

        UpdateFillBar();

        if (IsMax())
        {
            if (OnChargedParticles != null)
            {
                OnChargedParticles.SetActive(true);
                OnChargedParticles.GetComponent<ParticleSystem>().Play();
            }
            // CallbackAndDischarge calls SetCharge(0) from inside here; that inner call is neither
            // full nor above zero, so it triggers nothing more.
            ProcessChargeAction();

        } else
        {
            // A charge of exactly zero fires no partial callback, so a discharge does not count as
            // partial.
            if (_charge > 0)
            {
                ProcessPartialChargeAction();
            }
        }
    }

    public void BoostCharge()
    {
        SetCharge(ALMOST_CHARGED);
    }

    /// <summary>
    /// A charge that would reach full is capped at ALMOST_CHARGED, e.g. 0.8 plus 3 units is 1.1 and
    /// becomes 0.95, while 0.8 plus 1 unit stays 0.9.
    /// </summary>
    public void BoostCharge(int units)
    {
        float newCharge = _charge + units * ChargeUnit;

        if (newCharge >= 0.999f)
        {
            newCharge = ALMOST_CHARGED;
        }

        SetCharge(newCharge);
    }

    private void UpdateFillBar()
    {
        if (Mask == null)
        {
            return;
        }

        Mask.transform.localPosition = new Vector2(MaskX0 + MaskXDiff * _charge , Mask.transform.localPosition.y);
    }

    /// <summary>
    /// Judged by Fill alone, so Fill must be assigned before any charging.
    /// </summary>
    public bool IsActivated()
    {
        return Fill.activeSelf;

    }

    public void Activate()
    {
        if (Icon != null)
        {
            Icon.GetComponent<SpriteRenderer>().sortingOrder = SortingOrders.EXTRA;
            Icon.SetActive(true);

            if (Icon.GetComponent<Animator>() != null)
            {
                // Freezes the icon animation until a full charge sets the speed back to 1.
                Icon.GetComponent<Animator>().speed = 0;
            }
        }

        if (Background != null)
        {
            Background.GetComponent<SpriteRenderer>().sortingOrder = SortingOrders.SHAPES_BAR_BACKGROUND;
            Background.SetActive(true);
        }

        if (Fill != null)
        {
            Fill.GetComponent<SpriteRenderer>().sortingOrder = SortingOrders.SHAPES_BAR_FILL;
            Fill.SetActive(true);
        }

        if (Mask != null)
        {
            Mask.SetActive(true);
        }

        if (OnChargedParticles != null)
        {
            OnChargedParticles.SetActive(false);
        }

        if (OnFiredParticles != null)
        {
            OnFiredParticles.SetActive(false);
        }
    }
    public void Deactivate()
    {
        if (Icon != null)
        {
            Icon.SetActive(false);
        }

        if (Background != null)
        {
            Background.SetActive(false);
        }

        if (Fill != null)
        {
            Fill.SetActive(false);
        }

        if (Mask != null)
        {
            Mask.SetActive(false);
        }

        if (OnChargedParticles != null)
        {
            OnChargedParticles.SetActive(false);
        }

        if (OnFiredParticles != null)
        {
            OnFiredParticles.SetActive(false);
        }
    }

    public void ShowFillBar()
    {
        if (Background != null)
        {
            Background.SetActive(true);
        }

        if (Fill != null)
        {
            Fill.SetActive(true);
        }

        if (Mask != null)
        {
            Mask.SetActive(true);
        }
    }

    public void HideFillBar()
    {
        if (Background != null)
        {
            Background.SetActive(false);
        }

        if (Fill != null)
        {
            Fill.SetActive(false);
        }

        if (Mask != null)
        {
            Mask.SetActive(false);
        }
    }

    /// <summary>
    /// The threshold sits below 1 so that summed float steps, such as ten additions of 0.1 that may
    /// land a hair under 1, still count as full.
    /// </summary>
    public bool IsMax()
    {
        return _charge >= 0.999f;
    }

    private void ProcessChargeAction()
    {
        switch (ChargeAction)
        {
            case OnChargeAction.CallbackAndDischarge:
                // Discharged before the callback runs, so the callback sees an empty meter.
                SetCharge(0);
                if (OnFiredParticles != null)
                {
                    OnFiredParticles.SetActive(true);
                    OnFiredParticles.GetComponent<ParticleSystem>().Play();
                }

                // This branch reads Icon without a null check, so Icon must be assigned when using
                // CallbackAndDischarge; the animation restarts from its first frame.
                if (Icon.GetComponent<Animator>() != null)
                {
                    Icon.GetComponent<Animator>().speed = 1;
                    Icon.GetComponent<Animator>().Play("Magnet", -1, 0);

                }

                callbackInvoker.Invoke();

                break;

        }
    }

    private void ProcessPartialChargeAction()
    {
        switch (PartialChargeAction)
        {
            case OnPartialChargeAction.Callback:
            
                partialCallbackInvoker.Invoke();
                break;

        }

    }

    /// <summary>
    /// Rotates the icon and the parent of the fired particles together so the effect stays aligned
    /// with the icon.
    /// </summary>
    public void SetRotation(float x, float y, float z)
    {
        Icon.transform.rotation = Quaternion.Euler(x, y, z);

        if (OnFiredParticles != null)
        {
            OnFiredParticles.transform.parent.rotation = Quaternion.Euler(x, y, z);
        }
    }

}
