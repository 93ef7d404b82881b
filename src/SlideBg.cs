/*
 * On start, moves SliderImage's world position to (400, 0, 0) over ten seconds with a DOTween
 * tween and writes a debug line.
 */
using DG.Tweening;
using UnityEngine;

public class SlideBg : MonoBehaviour
{
    // Start is called before the first frame update
    public GameObject SliderImage;
    void Start()
    {
        SliderImage.transform.DOMove(new Vector3(400, 0, 0), 10f);
        Debug.Log("So?");
    }

    // Update is called once per frame
    void Update()
    {

    }
}
