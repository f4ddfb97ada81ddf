/*
 * Runs a code-redemption dialog. Enabling it registers the static instance, restarts the
 * outside-tap cooldown, initializes CodeStats and clears the field and message. Continue
 * normalizes the typed text and passes it to CodeStats.Redeem. Failure and Success show a
 * localized result, and Success closes the dialog when asked to. Closing only deactivates the
 * GameObject.
 */
using System;
using Firebase.Analytics;
using LitJson;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Code : MonoBehaviour
{
	/// <summary>
	/// Points at the most recently enabled dialog, because OnEnable assigns it each time.
	/// </summary>
	public static Code instance = null;

    public InputField field;
    public Text message;

    public Color messageColor,failureColor,successColor;
	
	/// <summary>
	/// Outside taps are ignored until this reaches zero; it is reset each time the dialog opens and
	/// only counts down in Update, so only while the dialog is active.
	/// </summary>
	private float closeCooldown = 1;

    public void Back()
    {
		gameObject.SetActive(false);
    }
	
	public void Update()
	{
		if (closeCooldown > 0)
		{
			closeCooldown -= Time.deltaTime;
		}
	}
	
	public void CloseOutside()
	{
		if (closeCooldown <= 0)
		{
			Back();
		}
	}

    private void OnEnable()
    {
	    instance = this;
	    closeCooldown = 1;
	    CodeStats.Initialize();
        field.text = string.Empty;
        message.text = string.Empty;
        message.color = messageColor;
    }

    public void Failure(int _error)
    {
        if (message != null)
        {
            // The error number picks an entry from the "codeerrors" text table; Success uses entry
            // 3 for its message.
            message.text = Localization.GetText("codeerrors", _error);
            message.color = failureColor;
        }
    }

    public void Success(bool _hasPopup)
    {
        if (message != null)
        {
            message.text = Localization.GetText("codeerrors", 3);
            message.color = successColor;
        }
        if (_hasPopup)
            Close();
    }

    public void Close()
    {
        Back();
    }

    public void Continue()
    {
	    MelvovexAudio.WEvent("button");
        string text = field.text;
        text = text.Trim();
        // Trimming and invariant upper-casing make " abc12 " redeem as "ABC12".
        text = text.ToUpperInvariant();
        CodeStats.Redeem(text);
    }

    public void BackButton()
    {
	    MelvovexAudio.WEvent("button");
        Close();
    }
}
