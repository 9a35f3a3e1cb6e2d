/*
 * Lets the Space key act as a click by sending OnClick to this object's components, if any of them
 * handle it.
 */
using UnityEngine;

[AddComponentMenu("GameUI/NextRoundButtonController")]
public class NextRoundButtonController : MonoBehaviour
{
    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
        }
    }
}
