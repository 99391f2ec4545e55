/*
 * Sends the player's trimmed feedback text to the game service and locks the button and input
 * until the success or error callback returns. The text is cleared only on success.
 */
using ConnectionManagerEnums;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class SendFeedbackController : MonoBehaviour
{
    public Button btnSend;
    public InputField inputField;
    public void SendPressed()
    {
        string text = inputField.text.Trim();
        if (!string.IsNullOrEmpty(text))
        {
            ObmelorDictionary<string, string> data = Utils.CreateCommonDictionary("-1");
            // The message is URL-escaped before it is added to the request data.
            data.Add("message", WWW.EscapeURL(text));
            btnSend.interactable = false;
            inputField.interactable = false;
            StartCoroutine(ConnectionManager.Instance.CallService("player/feedback", "POST", data,
                      TextSent, TextNotSent, ConnectionManager.SERVICE.GAME));
        }
    }

    public void TextChanged()
    {
        // Whitespace-only text keeps the send button disabled.
        btnSend.interactable = !string.IsNullOrEmpty(inputField.text.Trim());
    }
    public void TextSent(JSONClass data)
    {
        btnSend.interactable = true;
        inputField.interactable = true;
        inputField.text = string.Empty;
        Debug.Log(data);
    }
    public void TextNotSent(string error)
    {
        // Both controls unlock again and the text stays in the field.
        btnSend.interactable = true;
        inputField.interactable = true;
        Debug.LogError(error);
    }
}
