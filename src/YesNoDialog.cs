using UnityEngine;

public class YesNoDialog : MonoBehaviour {

    public UIButton Yes;
    public UIButton No;
    public UILabel Message;

    public void Show(string message, System.Action yes = null, System.Action no = null) {
        gameObject.SetActiveRecursively(true);
        Message.text = message;
        // Cleared first so repeated Show calls do not stack earlier callbacks. A null callback
        // just closes the dialog.
        Yes.onClick.Clear();
        Yes.onClick.Add(new EventDelegate(() => {
            if (yes != null)
                yes();
            // The callback runs before hiding, so it may call Show again.
            gameObject.SetActiveRecursively(false);
        }));
        No.onClick.Clear();
        No.onClick.Add(new EventDelegate(() => {
            if (no != null)
                no();
            gameObject.SetActiveRecursively(false);
        }));
    }
}
