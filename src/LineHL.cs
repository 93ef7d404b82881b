/*
 * Draws a two-point line between the backgrounds of two board cells and scrolls its texture every
 * frame while visible, giving a moving beam. HL sets the endpoints, sorting order, colors and
 * texture direction; Deactivate and BuildLayout hide the line.
 */
using UnityEngine;

public class LineHL : MonoBehaviour
{
    public enum LineHLMovement{Absorb,Repel};

    public SessionBoard board;
    public LineRenderer lineRenderer;

    Vector2 offsetSpeed = new Vector2(1.0f, 0); 
    Vector3[] points = new Vector3[2];
    const int pointsCount = 2;

    public void BuildLayout() {
        Deactivate();
    }

    public void Deactivate()
    {
        lineRenderer.gameObject.SetActive(false);
    }

    public void HL(int rowA, int colA, int rowB, int colB, LineHLMovement movement, bool offsetExtreme = true) {
        lineRenderer.gameObject.SetActive(true);

        GameObject distanceObjA = board.GetBackground(rowA, colA);
        GameObject distanceObjB = board.GetBackground(rowB, colB);

        // Each end is pulled toward the other cell by half a scaled cell width, so with a scaled
        // width of 1 the line starts 0.5 units in from cell A's center; MoveTowards stops at its
        // target, so an end never passes the other cell's center.
        float offsetMotion = SessionBoard.CELL_WIDTH  * board.GetCellScale().x * 0.5f;
        points[0] = Vector3.MoveTowards(distanceObjA.transform.position, distanceObjB.transform.position, offsetMotion);

        if(offsetExtreme) {
            points[1] = Vector3.MoveTowards(distanceObjB.transform.position, distanceObjA.transform.position , offsetMotion);
        }else{
            points[1] = distanceObjB.transform.position;
        }

        transform.localScale = board.GetCellScale(); 
        lineRenderer.sortingOrder = SortingOrders.WALL_ELECTRICAL;

        lineRenderer.positionCount = pointsCount;
        lineRenderer.SetPositions(points);
        lineRenderer.startColor = Color.white;
        lineRenderer.endColor = Color.yellow;

        bool leftToRight;
        switch (movement) {
            case LineHLMovement.Absorb:
                leftToRight = true;
                break;
            case LineHLMovement.Repel:
                leftToRight = false;
                break;
            default:
                leftToRight = true;
                break;
        }

        // Repel mirrors the texture horizontally, so the same scroll in Update appears to run the
        // opposite way.
        if (leftToRight) {
            lineRenderer.material.SetTextureScale("_MainTex", new Vector2(1, 1));
        }else{
            lineRenderer.material.SetTextureScale("_MainTex", new Vector2(-1, 1));
        }
    }

    private void Update() 
    {
        if (lineRenderer.gameObject.activeSelf) {
            // Scrolls by one texture width per second.
            lineRenderer.material.mainTextureOffset += offsetSpeed * Time.deltaTime; 
        }
    }
}
