/*
 * Enlarges an icon while the mouse is over the frame holding this component, and snaps it back to
 * scale when the mouse leaves. The flag keeps each enter or leave to a single tween, and
 * StopHovers ends the behaviour by clearing the icon.
 */
using UnityEngine;
using DG.Tweening;

public class HalfHover : MonoBehaviour
{
	private GameObject _obj;
	public  GameObject obj 
	{ 
		set 
		{ 
			_obj = value; 
			scaling = false; 
		} 
		get => _obj; 
	}
	public float scale { get; set; }
	private bool scaling;

	/// <summary>
	/// Tests this component's own GameObject, not obj, against every collider under the mouse.
	/// </summary>
	private bool IsOnObject()
	{
		RaycastHit2D[] raycastHits = Physics2D.RaycastAll(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
		foreach (RaycastHit2D raycastHit in raycastHits)
		{
			if (raycastHit.collider == null) continue;
			if (raycastHit.collider.gameObject == null) continue;
			if (raycastHit.collider.gameObject == gameObject) return true;
		}
		return false;
	}

	void Update()
	{
		if (obj == null) return;
		if (IsOnObject())
		{
			if (!scaling)
			{
				if (DOTween.IsTweening(obj.transform)) obj.transform.DOKill(false);
				obj.transform.DOScale(new Vector3(0.02f, 0.02f, 1f), 0.2f);
				scaling = true;
			}
		}
		else
		{
			if (scaling)
			{
				if (DOTween.IsTweening(obj.transform)) obj.transform.DOKill(false);
				obj.transform.DOScale(new Vector3(scale, scale, 1f), 0f);
				scaling = false;	
			}
		}
	}

	public void StopHovers()
	{
		if (DOTween.IsTweening(obj.transform)) obj.transform.DOKill(false);
		obj = null;
	}
}
