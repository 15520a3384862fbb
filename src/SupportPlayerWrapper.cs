/*
 * Opens a support email through a static Java method of an Android plugin class, and maps the
 * plugin's string result codes to log messages, warning on "-1" and logging an error on "2".
 */
using UnityEngine;

public class SupportPlayerWrapper
{
	static AndroidJavaClass plugin;

	public void WriteToSupport()
	{
		plugin = new AndroidJavaClass("com.peldador.supportplayerlib.SupportCoreActivity");
		plugin.CallStatic("OpenEmail", "support@studio.example", "Cubo Rush Support");
	}

	private void OnMailFinished(string result)
	{
		switch(result)
		{
			case "-1":
			{
				Debug.LogWarning("No mailAccount");
				return;
			}
			case "0":
			case "1":
			{				
				break;
			}
			case "2":
			{
				Debug.LogError("Fail to send");
				break;
			}
			case "3":
			{

				break;
			}					
		}		
	}
}
