/*
 * Spawns a horizontal group of randomly chosen ball prefabs at the spawner's position, parented
 * under a new object that carries PinchoGroup. Restart and SpawnNext both draw the group length
 * from MinBalls to MaxBalls inclusive, so with both at 2 every group has two balls.
 */
using UnityEngine;

public class PinchoSpawner : MonoBehaviour
{
    public GameObject[] Balls;
    [HideInInspector]
    public int MinBalls = 2;
    [HideInInspector]
    public int MaxBalls = 2;

    public void Restart()
    {
        SpawnNext();
    }

    GameObject CreateRandomGroup(int length)
    {
        GameObject group = new GameObject(Constants.PinchoGroupName);
        float xOffset = 0;
        float yOffset = 0;

        for (int i = 0; i < length; i++)
        {
            GameObject ball = CreateRandomBall();
            ball.transform.SetParent(group.transform);
            ball.transform.position = new Vector3(xOffset, yOffset, 0);
            xOffset++;
        }

        // The group stays at the world origin while its balls are placed, so their offsets 0, 1, 2
        // act as local ones and move with the group when it is placed here.
        group.transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z);
        group.AddComponent<PinchoGroup>();

        return group;
    }

    GameObject CreateRandomBall()
    {
        int selectedBall = Random.Range(0, Balls.Length);
        GameObject ball = Instantiate(Balls[selectedBall], transform.position, Quaternion.identity);
        // The ball's index in Balls becomes its PinchoBallType, so the array order must follow the
        // enum order.
        ball.AddComponent<PinchoBall>().Type = (PinchoBallType) selectedBall;

        return ball;
    }

    public void SpawnNext()
    {
        CreateRandomGroup(Random.Range(MinBalls, MaxBalls + 1));
    }

}
