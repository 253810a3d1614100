using UnityEngine;

// unfortunately necessary since further data in the UIEventData needs to be sent, which only works in a MonoBehavior, not a Delegate
// CAREFUL: Only works with CallMethodsFlag = SendMessage in the EventDelegate!
public class ButtonWithParameter : MonoBehaviour
{
    public GameObject Target;
    public string Method;

    void OnClick()
    {
        // Sends its own GameObject, so the receiver can tell which button was clicked. Target must
        // be assigned.
        Target.SendMessage(Method, gameObject, SendMessageOptions.DontRequireReceiver);
    }
}
