/*
 * The three-answer picker of a dialogue question. Activate shows it with both result marks
 * hidden. Deactivate hides it and shows the correct or the wrong mark for one second where the
 * picked answer was. The marks must sit outside the picker object so they stay visible while it
 * is hidden; PopupText.Skip waits until they are gone.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

public class Answers : MonoBehaviour
{
    public TMP_Text Answer1TextMesh;
    public TMP_Text Answer2TextMesh;
    public TMP_Text Answer3TextMesh;
    public GameObject ImageCorrect;
    public GameObject ImageWrong;

    public void Activate()
    {
        ImageCorrect.SetActive(false);
        ImageWrong.SetActive(false);
        gameObject.SetActive(true);
    }

    /// <summary>
    /// pickedIndex counts the answers from 1, as DialogQuestion does. The mark is hidden by a
    /// tween rather than a coroutine, since this object is inactive by then.
    /// </summary>
    public void Deactivate(bool ok, int pickedIndex)
    {
        gameObject.SetActive(false);
        GameObject mark = ok ? ImageCorrect : ImageWrong;
        TMP_Text picked = pickedIndex == 1 ? Answer1TextMesh : pickedIndex == 2 ? Answer2TextMesh : Answer3TextMesh;
        mark.transform.position = picked.transform.position;
        mark.SetActive(true);
        DOTween.Sequence().AppendInterval(1.0f).AppendCallback(() => mark.SetActive(false));
    }

    public bool IsActive()
    {
        return gameObject.activeSelf;
    }
}
