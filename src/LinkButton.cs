/*
 * Opens url through Application.OpenURL whenever this object receives OnClick.
 */
using UnityEngine;

public class LinkButton : MonoBehaviour
{
    public string url;
    
    void OnClick()
    {
        Application.OpenURL(url);
    }
}
