using UnityEngine;

/// <summary>
/// A question shown on GUIController's dialog panel; the player's answer is raised once through OnComplete.
/// </summary>
public class Dialog
{
    public delegate void CompleteEventHandler(bool result);
    public event CompleteEventHandler OnComplete;

    public static Dialog Current { get; private set; }

    private bool answered;

    public static Dialog Create(string title, string message, string yes, string no)
    {
        GUIController.instance.OpenPanelDialog(title, message, yes, no);
        Current = new Dialog();
        return Current;
    }

    // An empty "no" text makes OpenPanelDialog show the yes button alone.
    public static Dialog Create(string title, string message)
    {
        return Create(title, message, "OK", string.Empty);
    }

    public void Answer(bool result)
    {
        // A second tap before the panel closes must not answer twice.
        if (answered)
        {
            return;
        }
        answered = true;
        if (OnComplete != null)
        {
            OnComplete(result);
        }
        GUIController.instance.ClosePanelDialog();
        Current = null;
    }
}
