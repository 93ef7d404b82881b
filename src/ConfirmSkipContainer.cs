/*
 * Only holds two object references, Container and Window; it defines no behaviour.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ConfirmSkipContainer : MonoBehaviour {
	public GameObject Container;
	public GameObject Window;
}
