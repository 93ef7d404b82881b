/*
 * Remembers the layout of every descendant so an object that breaks apart can be pooled again.
 * Save records each descendant's parent, local position, rotation, scale and active flag before
 * the object explodes into its fragments; Restore puts every one of them back.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChildrenMemory : MonoBehaviour
{
    private readonly List<(Transform child, Transform parent, Vector3 position, Quaternion rotation, Vector3 scale, bool active)> memory =
        new List<(Transform, Transform, Vector3, Quaternion, Vector3, bool)>();

    public void Save()
    {
        memory.Clear();
        foreach (Transform t in GetComponentsInChildren<Transform>(true))
        {
            if (t != transform)
            {
                memory.Add((t, t.parent, t.localPosition, t.localRotation, t.localScale, t.gameObject.activeSelf));
            }
        }
    }

    public void Restore()
    {
        foreach (var m in memory)
        {
            m.child.SetParent(m.parent, false);
            m.child.localPosition = m.position;
            m.child.localRotation = m.rotation;
            m.child.localScale = m.scale;
            m.child.gameObject.SetActive(m.active);
        }
    }
}
