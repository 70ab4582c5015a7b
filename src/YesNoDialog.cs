/*
 * Reusable confirmation dialog: Show makes it visible with a message and rebinds both buttons so
 * each one hides the dialog and then runs its optional callback.
 */
using UnityEngine;

public class YesNoDialog : MonoBehaviour {

    public UIButton Yes;
    public UIButton No;
    public UILabel Message;

    public void Show(string message, System.Action yes = null, System.Action no = null) {
        gameObject.SetActiveRecursively(true);
        Message.text = message;
        // Clearing first drops handlers from earlier Show calls, so only this call's callbacks
        // fire.
        Yes.onClick.Clear();
        Yes.onClick.Add(new EventDelegate(() => {
            // Hidden before the callback runs, so it may call Show again.
            gameObject.SetActiveRecursively(false);
            if (yes != null)
                yes();
        }));
        No.onClick.Clear();
        No.onClick.Add(new EventDelegate(() => {
            gameObject.SetActiveRecursively(false);
            if (no != null)
                no();
        }));
    }
}
