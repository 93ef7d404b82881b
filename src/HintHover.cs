/*
 * Shows a hint object after the pointer has lingered 1.5 seconds, placed beside this object on the
 * side toward the origin, and hides it on demand.
 */
using UnityEngine;

public class HintHover : MonoBehaviour
{
    //Adiciona dica ao jogo
    public GameObject HintMessage;
    readonly float WAIT_TIME = 1.5f;
    private float delay;

    private void Start()
    {
        if (HintMessage != null)
        {
            HintMessage.SetActive(false);
        }
    }

    /// <summary>
    /// Adds one frame's deltaTime per call, so it must be called every frame while hovering; the
    /// hint appears once the sum passes WAIT_TIME.
    /// </summary>
    public void ShowHint()
    {
        if (HintMessage == null) return;

        if (!HintMessage.activeSelf)
        {
            delay += 1f * Time.deltaTime;
            if (delay > WAIT_TIME)
            {
                delay = 0;

                // Example: at (3, -2) the hint goes to (0.2, -0.8), shifted 2.8 left and 1.2 up
                // toward the middle.
                float _tempPositionX = this.gameObject.transform.position.x;
                float _tempPositionY = this.gameObject.transform.position.y;
                float _offSetX = 2.8f;
                float _offSetY = 1.2f;

                //PosiÃ§Ã£o x
                if (_tempPositionX > 0) _tempPositionX = this.gameObject.transform.position.x - _offSetX;
                else _tempPositionX = this.gameObject.transform.position.x + _offSetX;

                //PosiÃ§Ã£o y
                if (_tempPositionY > 0) _tempPositionY = this.gameObject.transform.position.y - _offSetY;
                else _tempPositionY = this.gameObject.transform.position.y + _offSetY;

                HintMessage.transform.position = new Vector2(_tempPositionX, _tempPositionY);
                HintMessage.SetActive(true);
            }
        }
    }

    public void HideHint()
    {
        if (HintMessage != null)
        {
            delay = 0;
            HintMessage.SetActive(false);
        }
    }
}
