/*
 * Resets a pooled object when the pool takes it back, through the ISuperPoolNotifier callback. It
 * reinitializes whichever of Shape, SessionSequentiable and BackgroundTile the object carries, and
 * stops its tweens. It also restores white tint, a visible sprite, upright rotation, unit scale
 * and an enabled collider, and hides any hint.
 */
using DG.Tweening;
using UnityEngine;

public class ShapeReturnedToPool : MonoBehaviour, ISuperPoolNotifier
{
    public void OnCreatedOrDequeuedFromPool(bool created)
    {
    }

    public void OnEnqueuedToPool()
    {
        Shape shape = GetComponent<Shape>();
        if (shape != null)
        {
            shape.Reinitialize();
        }

        SessionSequentiable sessionSequentiable = GetComponent<SessionSequentiable>();
        if (sessionSequentiable != null)
        {
            sessionSequentiable.Reinitialize();
        }

        BackgroundTile backgroundTile = GetComponent<BackgroundTile>();
        if (backgroundTile != null)
        {
            if (backgroundTile.ColorTweenSequence != null)
            {
                if (backgroundTile.ColorTweenSequence.active)
                {
                    backgroundTile.ColorTweenSequence.Kill();
                }
                backgroundTile.ColorTweenSequence = null;
            }

            if (backgroundTile.ExitSequence != null)
            {
                // A sequence that has already finished or been killed is only dropped, not killed
                // again.
                if (backgroundTile.ExitSequence.active)
                {
                    backgroundTile.ExitSequence.Kill();
                }
                backgroundTile.ExitSequence = null;
            }
        }

        SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
        // The tint target is the root SpriteRenderer, else a NeoCharger's icon renderer. Only when
        // both are missing are all child renderers reset instead.
        if (spriteRenderer == null && GetComponent<NeoCharger>() != null && GetComponent<NeoCharger>().Icon != null)
        {
            spriteRenderer = GetComponent<NeoCharger>().Icon.GetComponent<SpriteRenderer>();
        }
        if (spriteRenderer == null)
        {
            var childrenSpriteRenderers = GetComponentsInChildren<SpriteRenderer>();
            foreach (var spriteRend in childrenSpriteRenderers)
            {
                spriteRend.material.color = Color.white;
                spriteRend.color = Color.white;
            }
        }
        if (spriteRenderer != null)
        {
            spriteRenderer.material.color = Color.white;
            spriteRenderer.color = Color.white;
            spriteRenderer.enabled = true;
        }

        if (GetComponent<HintHover>() != null)
        {
            GetComponent<HintHover>().HideHint();
        }

        // Transform tweens are killed before rotation and scale are reset, so a running tween
        // cannot overwrite the reset values.
        transform.DOKill();
        transform.rotation = Quaternion.Euler(0, 0, 0);
        transform.localScale = Vector3.one;
        
        BoxCollider2D collider2d = GetComponent<BoxCollider2D>();
        if (collider2d != null)
        {
            collider2d.enabled = true;
        }
    }
}
