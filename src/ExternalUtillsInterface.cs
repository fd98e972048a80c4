using UnityEngine;

public class ExternalUtillsInterface 
{	
	/// <summary>
	/// Longer mailto links may fail to open.
	/// </summary>
	private const int MAX_CHARACTERS_IN_URL = 1500;
		
	public ExternalUtillsInterface()
	{
	}
	
	public virtual string getCurrentLanguage()
	{
		return string.Empty;
	}
	
	public virtual void showActivitySpinner()
	{
	}
	
	public virtual void hideActivitySpinner()
	{
	}
	
	public virtual bool isEmailAvailable()
	{
		return true;
	}
	
	public virtual void showMailComposer(DataManager.EmailDescription emailDescription)
	{
	}
	
	public virtual void showMailComposerWithAttachment(string filePathToAttachment, string attachmentMimeType, string attachmentFilename, DataManager.EmailDescription emailDescription)
	{
	}
	
	public virtual bool isSMSAvailable()
	{
		return true;
	}
	
	public virtual void showSMSComposer(string body)
	{
	}
	
	protected void SendEmail(string toAddress, string subject, string body)
	{
		// EscapeURL turns spaces into "+", which mailto subjects and bodies would show literally, so
		// they become %20.
		string url = "mailto:" + toAddress + "?subject=" + WWW.EscapeURL(subject).Replace("+","%20") + "&body=" + WWW.EscapeURL(body).Replace("+","%20");
		if (url.Length > MAX_CHARACTERS_IN_URL)
		{
			string cutAddition = "[" + ((url.Length - MAX_CHARACTERS_IN_URL).ToString()) + " characters was cutted out. See your logfile for details]";
			
			// The note takes the tail's place, so the result is at most 1500 characters.
			// Example: a 1600-character link gets a 61-character note for 100, keeping the first
			// 1439 characters, or up to two fewer so that no escape such as %20 is split.
			int cutIndex = url.LastIndexOf('%', MAX_CHARACTERS_IN_URL - cutAddition.Length - 1, 2);
			url = url.Substring(0, cutIndex >= 0 ? cutIndex : MAX_CHARACTERS_IN_URL - cutAddition.Length);
			url += cutAddition;   
		}       
		Application.OpenURL(url);
	}		
}
