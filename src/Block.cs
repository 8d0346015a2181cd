/*
 * A board tile that draws a weighted random value from 1 to 6 on Start and shows its sprite;
 * static helpers sort values into numbers (1–3) and operators (4–6) and check combo codes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Block : MonoBehaviour {
    public Sprite[] sprites;
    public GameObject shadow;

    GameObject icon;
    public int value;

    private static
    int[] values = new int[] { 1, 2, 3, 4, 5, 6 };

    /// <summary>
    /// These are indexes into values: 0, 1 and 2 appear twice, so values 1–3 each have 2/9 odds and
    /// values 4–6 have 1/9.
    /// </summary>
    private
    static int[] inputValues = new int[] { 0, 0, 1, 1, 2, 2, 3, 4, 5, };

    void Start() {
        value = values[inputValues[Random.Range(0, inputValues.Length)]];
        GetComponent<SpriteRenderer>().sprite = sprites[value - 1];
        shadow.GetComponent<SpriteRenderer>().sprite = sprites[value - 1];
    }

    private
    static int[] validComboArray = new int[] { 98,  163, 225, 169, 234, 107, 113, 178, 243 };
    private
    static HashSet < int > validComboSet = new HashSet < int > (validComboArray);
    public
    static bool isValidCombo(int combo) {
        return Block.validComboSet.Contains(combo);
    }

    public
    static bool isNumber(int value) {
        return value >= 1 && value <= 3;
    }

    public
    static bool isOperator(int value) {
        return value >= 4 && value <= 6;
    }

    public IEnumerator AnimatedDestroy() {
        // Shrinks y by 0.1 per frame, so a tile of height 1 vanishes in about ten frames.
        while (transform.localScale.y > 0.0f) {
            transform.localScale -= new Vector3(0.0f, 0.1f, 0.0f);
            yield return new WaitForEndOfFrame();
        }
        Destroy(gameObject);
    }
}
