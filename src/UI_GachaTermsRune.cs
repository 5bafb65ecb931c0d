/*
 * Sets a terms label, grows its background to fit the line count and stores the result as Height.
 */
using UnityEngine;

public class UI_GachaTermsRune : MonoBehaviour
{
    #region SerializeField
    [SerializeField]
    private float m_height;
    [SerializeField]
    private UISprite spriteBG;
    [SerializeField]
    UILabel labelTerms;
    #endregion

    public float Height
    {
        get
        {
            return m_height;
        }
    }

    private int getStringLineCount(string str)
    {
        if (string.IsNullOrEmpty(str)) return 1;
        // Counts newlines by removing them and comparing lengths: "a\nb" is 3 long and 2 without
        // them, giving 2 lines.
        return (str.Length - str.Replace("\n", string.Empty).Length) + 1;
    }

    public void SetTerms(string term)
    {
        if (null != labelTerms && null != spriteBG)
        {
            labelTerms.text = term;
            // Adds two extra lines of padding: font size 20 with 2 lines gives 80, and the
            // background adds 44 more for 124.
            labelTerms.height = labelTerms.fontSize * (getStringLineCount(term) + 2);

            spriteBG.height = labelTerms.height + 44;
            m_height = spriteBG.height;
        }
    }
}
