/*
 * Displays a non-negative integer as a row of SpriteNumber digit objects kept as children of this
 * object. RenderNumber grows or trims the numbers list to match the digit count, then sets each
 * digit's sprite from the decimal string of the value.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Debug = UnityEngine.Debug;

public class NumberRenderer : MonoBehaviour
{
    public List<SpriteNumber> numbers;

    public GameObject genaricNumber;

    /// <summary>
    /// Negative input logs an error, pauses the editor and leaves the display unchanged. Example:
    /// 205 gives three digits set to 2, 0 and 5, and any previous fourth digit is destroyed.
    /// </summary>
    public void RenderNumber(int aNum) {
        if(aNum < 0) {
            Debug.LogError("Can not submit negative numbers! yet!");
            Debug.Break();
            return;
        }

        int num = aNum.ToString().Length;
        
        char[] nums = aNum.ToString().ToCharArray();

        if(numbers.Count == 0) {
            GameObject go = Instantiate(genaricNumber, transform.position,Quaternion.identity);
            go.transform.parent = gameObject.transform;
            numbers.Add(go.GetComponent<SpriteNumber>());
        }
        
        for (int i = 0; i < num; i++) {

            if (num> numbers.Count) {
                // Each new digit is placed to the right of the current last digit, offset by that
                // digit's renderer width, so the row extends rightward.
                GameObject go = Instantiate(genaricNumber, numbers[numbers.Count-1].gameObject.transform.position + new Vector3(numbers[numbers.Count - 1].render.bounds.size.x, 0, 0),Quaternion.identity);
                go.transform.parent = gameObject.transform;
                numbers.Add(go.GetComponent<SpriteNumber>());
            }

        }


        if (num < numbers.Count) {
            int tempSize = 0;
            for (int i = num; i < numbers.Count; i++) {
                DestroyImmediate(numbers[i].gameObject);
                tempSize = tempSize + 1;
            }
            numbers.RemoveRange(num,tempSize);    
        }


        

        for(int i=0; i<numbers.Count;i++) {
            numbers[i].SetNumber(int.Parse(nums[i].ToString()));
        }

        
    }

}
