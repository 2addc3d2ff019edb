using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using GameFramework;

namespace LANVAZA.UI
{
    /// <summary>
    /// The team loading screen: runs the loading coroutine passed by message and shows each bot
    /// seat's percent in the row named after its seat id.
    /// </summary>
    public class TeamMatchingLoadingViewScript
    {
        public void StartLoading(CustomView view, IMessage message)
        {
            // The message body must be an IEnumerator; the coroutine runs on the view's
            // MonoBehaviour.
            view.StartCoroutine((IEnumerator)message.Body);
        }

        public void UpdateLoadingProgress(CustomView view, IMessage message)
        {
            // The body is the seat id and the type its whole percent.
            view.transform.Find("Seats/" + message.Body + "/percent").GetComponent<Text>().text = message.Type + "%";
        }
    }
}
