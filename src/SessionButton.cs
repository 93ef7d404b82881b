/*
 * Holds a board button's action, NONE by default; Push fires whatever callbacks the
 * callbackInvoker holds and does not read the action itself.
 */
using UnityEngine;

public class SessionButton : MonoBehaviour
{
    public enum Action
    {
        REVEAL_INVISIBLE_GROUP_1,
        REVEAL_INVISIBLE_GROUP_2,
        REVEAL_INVISIBLE_GROUP_3,
        REVEAL_INVISIBLE_GROUP_4,
        REVEAL_INVISIBLE_GROUP_5,
        REVEAL_INVISIBLE_GROUP_6,
        REVEAL_INVISIBLE_GROUP_7,
        REVEAL_INVISIBLE_GROUP_8,
        REVEAL_INVISIBLE_GROUP_9,
        NONE,
    }

    public Action action { get; set; } = Action.NONE;

    public CallbackInvoker callbackInvoker;

    public void Push()
    {
        callbackInvoker.Invoke();
    }
}
