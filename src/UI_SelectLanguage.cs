/*
 * Builds a vertical column of language buttons, one instantiated prefab per name in the list, and
 * removes itself once a language is picked. Init must run first: it stores the list and callback,
 * hides the object and sets the camera's active state. Open later shows the object, and shows the
 * close button only when the user camera is off. Pressing a language button writes that language's
 * 1-based position to both language fields of GlobalDataManager, then calls the callback with the
 * same number, then destroys this whole object.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// UI select language.
/// </summary>
public class UI_SelectLanguage : MonoBehaviour
{
    [SerializeField]
    private GameObject ButtonRoot;

    [SerializeField]
    private GameObject ButtonPrefab;

    [SerializeField]
    private GameObject Camera;

    [SerializeField]
    private GameObject CloseButton;


    private System.Action<int>         m_callback;
   
    private List<string> m_Languages = new List<string>();
    private List<UI_ButtonLanguage> m_ButtonList = new List<UI_ButtonLanguage>();
    private bool m_IsUserCamera = true;

    private static float DefaultPosition = 200.0f;

    public void Init(List<string> langusges, bool isUserCamera = true, System.Action<int> callback = null)
    {
        m_Languages = langusges;
        m_callback = callback;
        gameObject.SetActive( false );

        this.Camera.SetActive( isUserCamera );
        m_IsUserCamera = isUserCamera;

        float basePosition = DefaultPosition;
        // Ids start at 1, so the first language in the list gets id 1, not 0.
        var languageId = 1;
        foreach (var language in m_Languages)
        {
            var button = GameObject.Instantiate( this.ButtonPrefab ) as GameObject;
            if (button != null)
            {
                var b = button.GetComponent<UI_ButtonLanguage>();
                b.transform.parent = this.ButtonRoot.transform;
                b.transform.name   = language;
                b.transform.localScale = Vector3.one;
                // Buttons step downward by 100: the first sits at y 200, the second at 100, the
                // third at 0.
                b.transform.localPosition = new Vector3(0.0f, basePosition, 0.0f);
                basePosition -= 100.0f;
                // The lambda needs its own copy because languageId is shared by the whole loop;
                // without it, every button would report the final value, the count plus one.
                int callbackLanguageId = languageId;
                b.Init(()=>{
                    Singleton<GlobalDataManager>.I.PlayerLanguageId         =  callbackLanguageId;
                    Singleton<GlobalDataManager>.I.RegistPlayerLanguageId   =  callbackLanguageId;
                    if(m_callback != null){
                        m_callback(callbackLanguageId);
                    }
                    OnClose();
                });
                b.SetText(language);
                m_ButtonList.Add(b);
            }
            // The id still advances when instantiation fails, so each id stays tied to its
            // position in the list.
            ++languageId;
        }
    }


    /// <summary>
    /// Open this instance.
    /// </summary>
    public void Open()
    {
        gameObject.SetActive( true );
        this.CloseButton.gameObject.SetActive(!m_IsUserCamera);
    }
    

    public void OnClose()
    {
        Destroy( gameObject );
    }
}
