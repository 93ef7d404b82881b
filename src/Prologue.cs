/*
 * Steps through three intro texts with a typewriter and moves to the next scene after the last
 * one. Next appears only once typing has finished.
 */
using UnityEngine;

public class Prologue : MonoBehaviour
{
    private GameObject buttonNext;
    private GameObject buttonSkip;
    private TypewriterText text;
    private int messageIndex;

    void Start()
    {
        buttonNext = GameObject.Find("ButtonNext");
        buttonSkip = GameObject.Find("ButtonSkip");
        buttonNext.SetActive(false);
        text = GameObject.Find("Dialogue").GetComponent<TypewriterText>();
        text.OnDone = delegate ()
        {
            buttonNext.SetActive(true);
        };

        NextMessage();
    }

    void Update()
    {
    }

    public void NextMessage()
    {
        buttonNext.SetActive(false);
        // Incremented before use, so Start shows prologue-1 and the fourth call leaves the scene.
        // Skip jumps straight to that exit.
        messageIndex++;
        if (messageIndex >= 4)
        {
            SceneManager.GotoNextScene();
        }
        else
        {
            text.ShowText(MiscStrings.Get(string.Format("prologue-{0}", messageIndex)));
        }
    }

    public void ForceComplete()
    {
        text.ForceComplete();
    }

    public void Skip()
    {
        messageIndex = 4;
        SceneManager.GotoNextScene();
    }
}
