/*
 * When the text is clicked, opens the link ID of the TextMesh Pro link under the pointer as a URL.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;

[RequireComponent(typeof(TextMeshProUGUI))]
public class LinkHandler : MonoBehaviour, IPointerClickHandler
{
    private TextMeshProUGUI tmpro;

    void Awake()
    {
        tmpro = GetComponent<TextMeshProUGUI>();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        int linkIndex = TMP_TextUtilities.FindIntersectingLink(tmpro, Input.mousePosition, Camera.main);

        // -1 means the click hit no link, so nothing opens.
        if (linkIndex != -1)
        {
            TMP_LinkInfo linkInfo = tmpro.textInfo.linkInfo[linkIndex];
            Application.OpenURL(linkInfo.GetLinkID());
        }
    }
}
