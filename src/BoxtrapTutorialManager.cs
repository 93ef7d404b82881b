/*
 * Plays the trap minigame's tutorial as a timed sequence. Three hint boxes appear 2, 5.5 and 9
 * seconds after Activate, followed by a tap animation placed on the UI canvas. Deactivate stops
 * the sequence wherever it is and removes everything shown, while DeactivateTap removes only the
 * tap animation.
 */
using System.Collections;
using UnityEngine;

public class BoxtrapTutorialManager : MonoBehaviour
{
    public GameObject TutorialBox1;
    public GameObject TutorialBox2;
    public GameObject TutorialBox3;
    public GameObject TutorialAnimationPrefab;

    private GameObject Tap;
    private Coroutine ShowTutorialCoroutine;

    private void Start()
    {
        TutorialBox1.SetActive(false);
        TutorialBox2.SetActive(false);
        TutorialBox3.SetActive(false);
        Tap = null;
    }

    public void Activate()
    {
        ShowTutorialCoroutine = StartCoroutine(ShowTutorials());
    }

    public IEnumerator ShowTutorials()
    {
        yield return new WaitForSeconds(2f);
        TutorialBox1.GetComponent<TutorialBox>().Activate(3.92f, -2.88f, 0f);
        yield return new WaitForSeconds(3.5f);
        TutorialBox2.GetComponent<TutorialBox>().Activate(1.54f, -4.03f, 0f);
        yield return new WaitForSeconds(3.5f);
        TutorialBox3.GetComponent<TutorialBox>().Activate(-4.468f, -2.116f, 0f);
        Tap = Instantiate(TutorialAnimationPrefab, new Vector3(-3.5f, 0, 0), Quaternion.identity);
        Tap.transform.SetParent(GameObject.Find("CanvasUI").transform);
        // As the canvas's first child, the tap animation draws behind the other UI elements.
        Tap.transform.SetAsFirstSibling();
        Tap.transform.localScale = new Vector3(4f, 4f, 1f);
    }

    public void Deactivate()
    {
        if(ShowTutorialCoroutine != null)
        {
            StopCoroutine(ShowTutorialCoroutine);
        }
        TutorialBox1.SetActive(false);
        TutorialBox2.SetActive(false);
        TutorialBox3.SetActive(false);
        if(Tap != null)
        {
            // The animation is hidden at once and destroyed a second later; clearing the field
            // keeps a later call from touching it again.
            Tap.SetActive(false);
            Destroy(Tap, 1f);
            Tap = null;
        }
    }

    public void DeactivateTap()
    {
        if (Tap != null)
        {
            Tap.SetActive(false);
            Destroy(Tap, 1f);
            Tap = null;
        }
    }
}
