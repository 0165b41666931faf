/*
 * On Awake, writes the three text fields, each passed through ArabicFixer.Fix and joined by line
 * breaks, into the TMP_Text on the same object.
 */
using UnityEngine;
using TMPro;
using ArabicSupport;

public class ArabicHelper : MonoBehaviour
{
    public string text;
    public string text1;
    public string text2;
    public TMP_Text tmpText;

    public void Awake()
    {
        tmpText = GetComponent<TMP_Text>();
        if (tmpText)
        {
            tmpText.text = ArabicFixer.Fix(text) + "\n" + ArabicFixer.Fix(text1) + "\n" + ArabicFixer.Fix(text2);
        }
    }
}
