/*
 * Serializable dialogue description that queues an informational modal through the ModalDialogue
 * singleton and invokes OnDialogueClose when confirmed.
 */
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class ModalDataObject
{
    public string Header;
    public string ConfirmText = "Ok";
    public ModalDialogue.Content[] Content;
    public UnityEvent OnDialogueClose;

    public void Show()
    {
        Singleton<ModalDialogue>.Instance.ShowInformational(
            Header,
            ConfirmText,
            new UnityAction(OnDialogueClose.Invoke),
            Content);
    }
}
